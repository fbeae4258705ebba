/*
 * Each grid cell of the board is a UI image with its own small state machine. Callers place a cell
 * with SetPos and an X and Y index, give it a colour with SetBlockType, and then start a
 * piece-burst removal with SetDelete or an Animator removal with SetDestroy. Update moves through
 * those steps using mTime, which grows by Global.FpsRate each frame. A cell returns to an empty
 * Idle state through SetBlockType(None). While held, it shakes sideways if the parent Floor
 * reports danger and hands the press on to its FloatBlock. Demo cells skip all of this and just
 * scroll until they leave the canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.EventSystems;
using UnityEngine.AI;

public class Block : MonoBehaviour
{
    public Block.Type GetBlockType()
    {
        return mType;
    }
    public int X
    {
        get { return mX; }
        set { mX = value; }
    }
    public int Y
    {
        get { return mY; }
        set { mY = value; }
    }
    public int SyncCounter
    {
        get { return mSyncCounter; }
        set { mSyncCounter = value; }
    }

    /// <summary>
    /// The position shown on screen is the logical position plus the X and Y offsets. Offsets such
    /// as the danger shake therefore never change mPos.
    /// </summary>
    public void SetPos(Vector2 pos)
    {
        mPos = pos;
        mRectTransform.localPosition = new Vector3(pos.x + mOftX, pos.y + mOftY, 0.0f);
    }
    /// <summary>
    /// This stores the offset and then redraws from the unchanged logical position.
    /// </summary>
    public void SetOftY(float oft)
    {
        mOftY = oft;

        SetPos(new Vector2(mPos.x, mPos.y));
    }
    public void SetOftX(float oft)
    {
        mOftX = oft;
        SetPos(new Vector2(mPos.x, mPos.y));
    }

    public Vector2 GetPos() { return mPos; }
    public float GetOftY() { return mOftY; }
    /// <summary>
    /// This is used only by demo cells, as the vertical distance moved per frame.
    /// </summary>
    public float OftYY
    {
        get { return mOftYY; }
        set { mOftYY = value; }
    }
    public float GetOftX() { return mOftX; }
    public void ClickCancel() { mNowClick = false; }
    public void ClickSet() { mNowClick = true; }
    public void SetParent(Floor parent) { mParent = parent; }
    public Floor GetParent() { return mParent; }
    public void SetFloatBlock(FloatBlock floatblock) { mFloatBlock = floatblock; }

    //状態
    public void SetIdle() { mStep = Step.Idle; }
    public void SetExtent() { mStep = Step.Extent; }
    public void SetCheck() { mStep = Step.Check; }
    public void SetDrop() { mStep = Step.Drop; }
    public void SetCollapse() { mStep = Step.Collapse; }

    public void Active(bool flg)
    {
        mImage.enabled = flg;
    }
    public bool IsActive()
    {
        return mImage.enabled;
    }
    public void SetDummy(bool dummy)
    {
        mDummy = dummy;
    }
    public void SetDemo()
    {
        mDemo = true;
    }
    public bool IsIdle()
    {
        return (mStep == Step.Idle) ? true : false;
    }
    public bool IsDelete()
    {
        return (mStep == Step.Delete) ? true : false;
    }
    public bool IsDestroy()
    {
        return (mStep == Step.Destroy) ? true : false;
    }
    public bool IsCheck()
    {
        return (mStep == Step.Check) ? true : false;
    }
    public bool IsDrop()
    {
        return (mStep == Step.Drop) ? true : false;
    }
    public bool IsExtent()
    {
        return (mStep == Step.Extent) ? true : false;
    }
    public bool IsCollapse()
    {
        return (mStep == Step.Collapse) ? true : false;
    }

    public bool IsNone()
    {
        return (mType == Type.None) ? true : false;
    }
    public bool IsFloatBlock()
    {
        return (mFloatBlock == null) ? false : true;
    }
    /// <summary>
    /// This is true only while a Delete step has not yet advanced mTime, which SetDelete resets to
    /// 0.
    /// </summary>
    public bool IsDeleteImmiedate()
    {
        return IsDelete() && mTime <= float.Epsilon;
    }
    public bool IsDummy()
    {
        return mDummy;
    }
    public bool IsDark()
    {
        return mDark;
    }

    /// <summary>
    /// The break pieces must exist before any SetDelete or SetBlockType call, because both of those
    /// touch all three of them.
    /// </summary>
    void Awake()
    {
        //イベントの初期化
        mRectTransform = GetComponent<RectTransform>();
        mImage = this.GetComponent<Image>();

        //位置初期化
        mOftY = 0.0f;
        mOftX = 0.0f;

        //初期値
        mNowClick = false;
        mFloatBlock = null;
        mDummy = false;
        mDark = false;
        mStep = Step.Idle;

        //消去エフェクト初期化
        mBreakBlock = this.transform.Find("BreakBlock").gameObject;
        mBreakImage[ 0 ] = mBreakBlock.transform.Find( "Image1" ).GetComponent<Image>();
        mBreakImage[ 1 ] = mBreakBlock.transform.Find( "Image2" ).GetComponent<Image>();
        mBreakImage[ 2 ] = mBreakBlock.transform.Find( "Image3" ).GetComponent<Image>();
        mBreakImage[ 0 ].enabled = false;
        mBreakImage[ 1 ].enabled = false;
        mBreakImage[ 2 ].enabled = false;
    }

    // Use this for initialization
    void Start()
    {
        mRectTransform.localScale = Vector3.one;
    }

    // Update is called once per frame
    void Update()
    {
        // A demo cell adds mOftYY to its position every frame. Once it passes half the canvas
        // height plus one block height in the direction it moves, it hides and destroys itself;
        // otherwise it stays visible.
        if ( mDemo ) {
            mPos.y += mOftYY;
            if ( mOftYY < 0.0f && mPos.y < -Global.CanvasRefHeight()/2-Global.BlockSizeH ||
                 mOftYY > 0.0f && mPos.y > Global.CanvasRefHeight() / 2 + Global.BlockSizeH )
            {
                Active( false );

                Destroy( gameObject );
                return;
            }
            else
            {
                Active( true );
            }
            SetOftY( 0.0f );
            SetPos( mPos );
            return;
        }

        // The animation frame count advances even for dummy cells, so AnimIsEnd keeps working for
        // them.
        AnimUpdate();

        //何もいらないやつ
        if (mDummy)
        {
            return;
        }

        switch (mStep)
        {
            case Step.Idle:
                // Only a filled cell that is not floating and whose Floor is in danger shakes.
                if (!IsNone() &&
                    !IsFloatBlock() &&
                    mParent.IsDanger())
                {
                    //コレは微妙かなぁ・・・
                    int tt = ((mX + mY) % 2)*5;
                    // The variable tt is 0 or 5, so neighbouring cells run out of phase. Example:
                    // X+Y is odd and mTime is 3.4, so (int)(8.4) % 7 = 1 and rate is 1/6, giving a
                    // shake of sin(60°) × 1.5 ≈ 1.30.
                    float rate = ((int)(mTime + tt) % 7) / 6.0f;
                    float shakeX = Mathf.Sin(Mathf.Deg2Rad * rate * 360.0f) *1.5f;
                    SetOftX(shakeX);
                }
                else
                {
                    SetOftX(0);
                }
                break;

                //消え演出中
                case Step.Delete:
                        // The burst lasts 30 time units. At mTime 15, it is 0.5, so each piece has
                        // moved half a block, is at half scale and half alpha, and is rotated 45°,
                        // -90° and 135° respectively.
                        float it = mTime / 30.0f;

                        mBreakImage[0].transform.localPosition = new Vector3(-Global.BlockSizeW*it, Global.BlockSizeH*it, 0);
                        mBreakImage[1].transform.localPosition = new Vector3(Global.BlockSizeW*it, Global.BlockSizeH*it, 0);
                        mBreakImage[2].transform.localPosition = new Vector3(0, -Global.BlockSizeH * it, 0);
                        mBreakImage[0].transform.localScale = new Vector3( 1 - it, 1-it, 1f);
                        mBreakImage[1].transform.localScale = new Vector3(1 - it, 1 - it, 1f);
                        mBreakImage[2].transform.localScale = new Vector3(1 - it, 1 - it, 1f);
                        mBreakImage[0].transform.localRotation = Quaternion.Euler(0, 0, 90.0f * it);
                        mBreakImage[1].transform.localRotation = Quaternion.Euler(0, 0, -90.0f*2.0f * it );
                        mBreakImage[2].transform.localRotation = Quaternion.Euler(0, 0, 90.0f * 3.0f * it );
                        mBreakImage[0].color = new Color(mBreakImage[0].color.r, mBreakImage[0].color.g, mBreakImage[0].color.b, 1 - it);
                        mBreakImage[1].color = new Color(mBreakImage[1].color.r, mBreakImage[1].color.g, mBreakImage[1].color.b, 1 - it);
                        mBreakImage[2].color = new Color(mBreakImage[2].color.r, mBreakImage[2].color.g, mBreakImage[2].color.b, 1 - it);

                        // When the burst ends, SetBlockType(None) hides the pieces, clears the
                        // cell and resets the step and timer.
                        if (mTime >= 30.0f)
                        {
                            mBreakImage[0].enabled = false;
                            mBreakImage[1].enabled = false;
                            mBreakImage[2].enabled = false;
                            this.SetBlockType(Type.None);

                            mStep = Step.Idle;
                            mTime = 0.0f;

                        }
                        break;
                //消え演出中アニメ版
		        case Step.Destroy:
                        // SetDestroy has already set the type to None. This step only waits for
                        // the Delete animation to finish before the full reset.
                        if (AnimIsEnd())
                        {
                            this.SetBlockType( Type.None );

                            mStep = Step.Idle;
                            mTime = 0.0f;

                        }
                        break;

                //調査中
                case Step.Check:
                        break;
                //ドロップ中(使わん)
                case Step.Drop:
                        break;
                //圧縮中(使わん)
                case Step.Collapse:
                        break;
        }

        //マウスから離すと押しているかを戻す
        if (!Global.GetClick())
        {
            mNowClick = false;
        }

        //ネットワーク実況中は干渉不可に
        if (mParent != null && mParent.IsNetRecever())
        {
        }
        else
        if ( mFloatBlock && mNowClick )
        {
            // While held, the press is passed to the FloatBlock on every frame, not only on
            // pointer down.
            mFloatBlock.SetNowClick( this.GetComponent<Block>() );
        }

        // The timer advances after the step logic. The first frame of a new step therefore still
        // sees mTime at 0.
        mTime += Global.FpsRate();
    }

    //消去
    public void SetDelete()
    {
        if (IsNone())
        {
            return;
        }

        // BlockColors is indexed by the Type value. Dark cells get their pieces dimmed by the same
        // 0.75 factor that SetDark applies to the main image.
        Color blockcol = BlockColors[(int)mType];
        if( mDark )
        {
            blockcol.r *= 0.75f;
            blockcol.g *= 0.75f;
            blockcol.b *= 0.75f;
        }
        for ( int i = 0; i < 3; i++ )
        {
            mBreakImage[ i ].color = blockcol;
            mBreakImage[ i ].enabled = true;
            mBreakImage[ i ].transform.localPosition = Vector3.zero;
            mBreakImage[ i ].transform.localScale = Vector3.one;
            mBreakImage[ i ].transform.localRotation = Quaternion.Euler(0, 0, 0.0f);
        }

        // The main image is hidden, so only the three pieces are seen, starting centred at full
        // size.
        mImage.enabled = false;

        //消えるよ
        mStep = Step.Delete;
        mTime = 0.0f;
    }

	public void SetDestroy()
	{
		if (IsNone()) {
			return;
		}

		// The type is cleared at once, so IsNone is already true while the Destroy animation still
		// plays.
		AnimPlay ("Delete");
		mType = Type.None;

		//消えるよ
		mStep = Step.Destroy;
		mTime = 0.0f;
	}
	
    //タイプ
    public void SetBlockType(Type type)
    {
        // Any value at or above Max is treated as empty, the same as None.
        if (type == Type.None || type >= Type.Max)
        {
            SetOftY(0.0f);

            mImage.enabled = false;
            mType = Type.None;

            ClickCancel();
        }
        else
        {
            mImage.sprite = SingletonMonoBehaviour<Global>.Instance.GetBlockSprite(type);
            AnimPlay("Idle");
            mImage.enabled = true;
            mType = type;
        }

        // Every type change resets the step, timer and sync counter and hides the break pieces,
        // whatever step the cell was in.
        mStep = Step.Idle;
        mTime = 0.0f;
        mSyncCounter = 0;

        mBreakImage[0].enabled = false;
        mBreakImage[1].enabled = false;
        mBreakImage[2].enabled = false;
    }

    public void SetSize(float sizew, float sizeh)
    {
        mRectTransform.sizeDelta = new Vector2(sizew, sizeh);
    }
    /// <summary>
    /// Empty cells and cells in any step other than Idle ignore presses.
    /// </summary>
    public void OnPointerDown(BaseEventData data)
    {
        if (IsNone())
        {
            return;
        }
        if (!IsIdle())
        {
            return;
        }

        mNowClick = true;
        if (mFloatBlock)
        {
            mFloatBlock.SetNowClick(this.GetComponent<Block>());
        }
    }

    public void OnPointerUp(BaseEventData data)
    {
        mNowClick = false;
    }

    public void SetDark(bool flg)
    {
        // If the state is unchanged, the call returns early and the image colour is left alone.
        if (flg == mDark)
        {
            return;
        }

        mDark = flg;
        float col = (flg) ? 0.75f : 1.0f;
        mImage.color = new Color(col,col,col);
    }

    public void AnimPlay( string name )
    {
        Animator animator = GetComponent<Animator>();
        // The playback speed follows the frame-rate scale, and the clip restarts from normalized
        // time 0 on layer 0. The frame count is also reset, which AnimIsEnd relies on.
        animator.speed = Global.FpsRate()*1;
        animator.Play(name, 0, 0.0f);
        mAnimTime = 0;
    }
    public bool AnimIsEnd()
    {
        //AnimPlayする前に一応やっておく判定
        if (mAnimTime <= 1)
        {
            return false;
        }
        Animator animator = GetComponent<Animator>();
        // A normalized time of 1 or more means the current state has played through once.
        if (animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
        {
            return true;
        }
        return false;
    }
    public void AnimEnabled(bool flg = true)
    {
        Animator animator = GetComponent<Animator>();
        animator.enabled = flg;
    }

    private void AnimUpdate()
    {
        mAnimTime++;
    }

    public void DrawBlockLine(Color color)
    {
    }

    //色
    public static Color[] BlockColors = new Color[]
    {
        new Color(0/255.0f, 0/255.0f, 0/255.0f, 0/255.0f),
        new Color(103/255.0f, 103/255.0f, 255/255.0f, 255/255.0f),
        new Color(255/255.0f, 109/255.0f, 114/255.0f, 255/255.0f),
        new Color(153/255.0f, 255/255.0f, 110/255.0f, 255/255.0f),
        new Color(255/255.0f, 255/255.0f, 100/255.0f, 255/255.0f),
        new Color(201/255.0f, 109/255.0f, 255 / 255.0f, 255/255.0f),
        new Color(255 / 255.0f, 165 / 255.0f, 102 / 255.0f, 255/255.0f),
    };

    public enum Side : int
    {
        Up = 0,
        Left,
        Down,
        Right,

        Max,
    }
    public enum Type : int
    {
        None = 0,
        Blue,
        Red,
        Green,
        Yellow,
        Purple,
        Orange,
        Max,
    }

    /// <summary>
    /// Only Idle, Delete and Destroy have work in Update. The remaining steps only record the state
    /// for the Is checks.
    /// </summary>
    private enum Step : int
    {
        Idle = 0,
        Delete,
        Destroy,
        Check,
        Extent,
        Drop,
        Collapse,
        Max,
    }
    [SerializeField]
    private Type mType;
    private int mX;
    private int mY;
    private Step mStep;         //状態
    private float mTime;        //状態動くの
    private Image mImage;
    private Floor mParent;
    private FloatBlock mFloatBlock;
    private Vector2 mPos;
    private float mOftY;
    private float mOftYY;
    private float mOftX;
    private RectTransform mRectTransform;
    private bool mNowClick;
    private bool mDummy;
    private bool mDemo;
    private bool mDark;

    private Image[] mBreakImage = new Image[3];

    //べす
    private GameObject mBreakBlock;
    /// <summary>
    /// SetBlockType resets this to 0.
    /// </summary>
    private int mSyncCounter;     //天井調整用カウンター

    /// <summary>
    /// This counts the frames since the last AnimPlay.
    /// </summary>
    private int mAnimTime;
}

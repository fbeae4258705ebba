/*
 * Moves a sprite character over a grid of blocks owned by a Floor, which calls SetParent and
 * Active and then drives it through ManualUpdate each tick, since Update does nothing.
 * ManualUpdate runs a step machine: Idle waits, SetTgt picks a walk or jump target, Move and Jump
 * travel to it, and Surprise, Win and Lose/LoseRise are entered through SetSurprise, SetWin and
 * SetLose. The logical position mPos is kept apart from the drawn position, which adds the
 * vertical offset mOftY used for jump arcs and the losing fall. GetTgtBlock turns mPos into block
 * coordinates through the Floor and scans along one direction. Animations are started by state
 * name on the Animator.
 */
using UnityEngine;
using UnityEngine.UI;



//!
//! @brief フロアのブロック上を移動するキャラクター
//!
public class Character : MonoBehaviour
{
	/// <summary>
	/// Values index CharTextName, CharObjName and CharTexName, each with seven entries; max is only
	/// a count and has no entry.
	/// </summary>
	public enum CharType
	{
		shiba,
		siropochi,
		boo,
		kuronyaa,
		maru,
		ron,
		mayuge,
		max
	}

	//! タイプの名前
	public static string[] CharTextName = new string[]{
		"しばきゅー",
		"しろぽち",
		"ぶー",
		"くろにゃー",
		"まる",
		"ロン",
		"マユゲ先生"
	};

	public static string[] CharObjName = new string[]{
		"CharaShiba",
		"CharaSiropochi",
		"CharaBoo",
		"CharaKuronyaa",
		"CharaMaru",
		"CharaRon",
		"CharaMayuge"
	};
	//! タイプの名前
	public static string[] CharTexName = new string[]{
		"shiba",
		"siropochi",
		"boo",
		"kuronyaa",
		"maru",
		"ron",
		"mayuge"
	};

	//! キャラクターのスピード	
	public const float CHARACTER_SPEED = ( 3.0f );

	/// <summary>
	/// ManualUpdate tests mStep &lt; Step.Lose to keep the hurry indicator running, so Lose and
	/// LoseRise must stay after the other steps.
	/// </summary>
	enum Step
	{
		Idle,
		SetTgt,
		Move,
		Jump,
		Surprise,
		Win,
		Lose,
		LoseRise,
		Max
	}

	/// <summary>
	/// Values index AnimationName, so both must stay in the same order; Max has no name.
	/// </summary>
	public enum AnimType
	{
		RunDown,
		RunUp,
		RunLeft,
		RunRight,
		JumpDown,
		JumpUp,
		JumpLeft,
		JumpRight,
		WaitDown,
		WaitUp,
		WaitLeft,
		WaitRight,
		Drop,
		Lose,
		Surprise,
		Max
	}


	/// <summary>
	/// Per-character generator for direction shuffles, distances and wait times.
	/// </summary>
	Xorshift	mRandom = new Xorshift ();
	public CharType	mCharType;
	public GameObject mBlockBase;
	Floor		mParent;
	Image		mImage;
	RectTransform	mRectTransform;
	Vector2		mPos;
	/// <summary>
	/// Added only to the drawn y, never to mPos.
	/// </summary>
	float		mOftY;
	/// <summary>
	/// Fall velocity during Lose: starts at -0.5 and is multiplied by 1.1 each tick.
	/// </summary>
	float		mOftYY;
	/// <summary>
	/// Entries 0 and 1 alternate for down and left, 2 and 3 for up and right.
	/// </summary>
	Sprite[]	mHurrySprite = new Sprite[ 4 ];
	Step		mStep;
	/// <summary>
	/// Advanced by Global.FpsRate() at the end of ManualUpdate and reset on each step change.
	/// </summary>
	float		mTime;
	float		mWaitTime;
	bool		mActive;
	/// <summary>
	/// 0 down, 1 up, 2 left, 3 right, the same coding GetTgtBlock uses.
	/// </summary>
	int		mDir;
	Block		mTgtBlock;
	/// <summary>
	/// Start of the current trip; Jump divides by its distance to the target to shape the arc.
	/// </summary>
	Vector2		mFromPos;
	Sprite		mShadowSprite;
	Image		mHurryImage;
	static string[] AnimationName = new string[]{
		"RunDown",
		"RunUp",
		"RunLeft",
		"RunRight",
		"JumpDown",
		"JumpUp",
		"JumpLeft",
		"JumpRight",
		"WaitDown",
		"WaitUp",
		"WaitLeft",
		"WaitRight",
		"Drop",
		"Lose",
		"Surprise"
	};
	/// <summary>
	/// Created in Awake only when a BlockBase object exists.
	/// </summary>
	GameObject	mLoseBlock;
	/// <summary>
	/// Set by SetWin and applied by ManualUpdate only from Idle, SetTgt, Move or Surprise, so a
	/// jump lands before the win pose starts.
	/// </summary>
	bool		mWinReq;
	int			mAnimTime;

	//!
	//! 親を設定する
	//!
	public void	SetParent (Floor parent)
	{
		mParent = parent;
	}
	//!
	//! アクティブフラグの設定
	//!
	//!	@param[in]	flg	ON OFF
	//!
	public void	Active (bool flg)
	{
		// An inactive character is hidden and ManualUpdate returns at once, so mTime also stops.
		mActive = flg;
		mImage.enabled = flg;
	}
	//! 
	//! キャラクターの折れ線座標を指定する
	//!
	public void	SetPos (Vector2 pos)
	{
		mPos = pos;
		// Example: pos (10, 20) with mOftY 150 is drawn at (10, 170).
		mRectTransform.localPosition = new Vector3 (pos.x, pos.y + mOftY, 0.0f);
	}

	//!
	//! キャラクター画像のY座標のオフセットをセットする
	//!
	//!	@param[in]	oft
	//!
	public void	SetOftY (float oft)
	{
		mOftY = oft;
		// Re-applies mPos so the new offset shows at once.
		SetPos (new Vector2 (mPos.x, mPos.y));
	}

	//!
	//! 折れ線座標の取得
	//!
	public Vector2	GetPos ()
	{
		return mPos;
	}

	//!
	//! キャラクター画像のY座標のオフセットを取得する
	//!
	public float	GetOftY ()
	{
		return mOftY;
	}

	//!
	//! 影の画像を返す
	//!
	public Sprite	GetShadowSprite ()
	{
		return mShadowSprite;
	}

	public Xorshift	GetXorshift()
	{
		return	mRandom;
	}

	//!
	//! Awake
	//!
	void	Awake ()
	{
		mRectTransform = GetComponent<RectTransform> ();
		mImage = GetComponent<Image> ();

		// The child object HurryImage must exist.
		mHurryImage = transform.Find("HurryImage").GetComponent<Image>();
		mHurryImage.enabled = false;

		// mCharType must be set before Awake because it selects the folder and sprite names;
		// Array.Find yields null for any sprite that is missing.
		Sprite[] list = Resources.LoadAll <Sprite>("Textures/Character/" + CharTexName[(int)mCharType]);
	    	mShadowSprite = System.Array.Find(list, (Sprite sprite) =>
			{
				return sprite.name.Equals( CharTexName[(int)mCharType] + "_150");
	    		}
		);
		mHurrySprite[0] = System.Array.Find(list, (Sprite sprite) =>
			{
				return sprite.name.Equals( CharTexName[(int)mCharType] + "_151");
	    		}
		);
		mHurrySprite[1] = System.Array.Find(list, (Sprite sprite) =>
			{
				return sprite.name.Equals( CharTexName[(int)mCharType] + "_152");
	    		}
		);
		mHurrySprite[2] = System.Array.Find(list, (Sprite sprite) =>
			{
				return sprite.name.Equals( CharTexName[(int)mCharType] + "_153");
	    		}
		);
		mHurrySprite[3] = System.Array.Find(list, (Sprite sprite) =>
			{
				return sprite.name.Equals( CharTexName[(int)mCharType] + "_154");
	    		}
		);

		if(GameObject.Find("BlockBase") != null)
		{
			mBlockBase = GameObject.Find("BlockBase").gameObject;
			mLoseBlock = Instantiate (Resources.Load ("Objects/LoseBlock")) as GameObject;
			mLoseBlock.transform.SetParent(mBlockBase.transform);
			mLoseBlock.transform. localScale = Vector3.one;

			//ランダムにブロックを選ぶ
			int blockIndex = UnityEngine.Random.Range(1,7);
			mLoseBlock.GetComponent<Image>().color = Block.BlockColors[blockIndex];
			mLoseBlock.name="LoseBlock";
			mLoseBlock.SetActive(false);
		}


	}
	//!
	//! Start
	//!
	void	Start ()
	{
		mWaitTime = 0.0f;
		// mWaitTime 0 lets the first Idle leave as soon as mTime grows past zero.
		AnimPlay (AnimType.WaitDown);

	    	mRectTransform.localScale = Vector3.one;

		mOftY = 0.0f;
		mOftYY = 0.0f;
		mWinReq = false;
	}
	//!
	//! Update
	//!
	void	Update ()
	{

	}

	//! 
	//! 親クラスから呼び出し用
	//!
	public void	ManualUpdate ()
	{
		if ( mActive == false ) {
			return;
		}
		if ( mParent == null ) {
			return;
		}

		bool flg = mParent.IsDanger();
		if ( mStep < Step.Lose ) {
		    	if ( flg == true ) {
		    		// Flips every 15 time units: mTime 0 to 14 picks the first sprite, 15 to 29
		    		// the second.
		    		bool firstSprite = (((int)mTime / 15)%2==0)?true:false;
					if ( mDir == 0 || mDir == 2 ) {
						mHurryImage.sprite = mHurrySprite[firstSprite?0:1];
					} else {
						mHurryImage.sprite = mHurrySprite[firstSprite?2:3];
					}
					AnimSpeed ( 2.0f );
					mHurryImage.enabled = true;
		    	} else {
		    		AnimSpeed ( 1.0f );
					mHurryImage.enabled = false;
		    	}
		    }

		// Block coordinates are recomputed each tick from mPos and the floor's reverse flag.
		int bx = mParent.Pos2BlockX ( mPos.x, mParent.IsReverse() );
		int by = mParent.Pos2BlockY ( mPos.y, mParent.IsReverse() );

		if ( mWinReq == true ) {
			if ( mStep != Step.Win ) {
				if ( mStep == Step.Idle || mStep == Step.SetTgt || mStep == Step.Move || mStep == Step.Surprise ) {
			    		AnimPlay ( AnimType.WaitDown );
			    		mStep = Step.Win;
			    		mTime = 0.0f;
				}
			}
		}
		switch ( mStep ) {
	    	case Step.Idle:
    			{
	    			Block work = mParent.GetBlock ( bx, by );
	    			// Idle ends early when the block underfoot is gone or not idle.
	    			if ( work == null || work.IsIdle() == false ) {
	    				mTime = 0.0f;
						mStep = Step.SetTgt;
	    			} else if ( mTime > mWaitTime ) {
						mTime = 0.0f;
						mStep = Step.SetTgt;
					}
				}
			break;
	    	case Step.SetTgt:
	    		{
				mFromPos = mPos;

				Block blockWork = null;
				// Ten random swaps shuffle the four directions so no direction is favoured.
				int[]	dirList = new int[]{
					0,1,2,3
				};
				for ( int loop=0; loop<10; loop++ ) {
					int	from = mRandom.Rand(4);
					int	to0  = mRandom.Rand(4);
					int     work = dirList[from];
					dirList[from] = dirList[to0];
					dirList[to0] = work;
				}
				for ( int loop=0; loop<4; loop++ ) {
					int	dir = dirList[loop];
					// Rand(4) also serves as an index into the four-entry list, so leng runs from
					// 4 to 7 and GetTgtBlock checks cells 1 to leng-1 away; each direction tries a
					// walk first, then a jump.
					int leng = mRandom.Rand( 4 )+4;
					blockWork = GetTgtBlock ( dir, leng, false );
					if ( blockWork != null ) {
						mDir = dir;
						if ( mDir == 0 ) {
							AnimPlay(AnimType.RunDown);
						} else if ( mDir == 1 ) {
							AnimPlay(AnimType.RunUp);
						} else if ( mDir == 2 ) {
							AnimPlay(AnimType.RunLeft);
						} else if ( mDir == 3 ) {
							AnimPlay(AnimType.RunRight);
						}
						mTgtBlock = blockWork;
						mTime = 0.0f;
						mStep = Step.Move;
						break;
					}
		    			blockWork = GetTgtBlock ( dir, leng, true );
					if ( blockWork != null ) {
						mDir = dir;
						if ( mDir == 0 ) {
							AnimPlay(AnimType.JumpDown);
						} else if ( mDir == 1 ) {
							AnimPlay(AnimType.JumpUp);
						} else if ( mDir == 2 ) {
							AnimPlay(AnimType.JumpLeft);
						} else if ( mDir == 3 ) {
							AnimPlay(AnimType.JumpRight);
						}
						mTgtBlock = blockWork;
						mTime = 0.0f;
						mStep = Step.Jump;
						break;
					}
				}
				if ( mStep == Step.Move ) {
					break;
				}
				if ( mStep == Step.Jump ) {
					break;
				}
				// Fallback when no direction works: the idle, non-None block closest by squared
				// grid distance, e.g. from (2,3) a block at (3,4) scores 2 and beats (4,3) at 4;
				// the block underfoot scores 0. If none exists the step stays SetTgt and retries
				// next tick.
				Block blockNear = null;
				int nearLenSq = 99999999;
				for ( int xx=0; xx<mParent.GetWidth(); xx++ ) {
					for ( int yy=0; yy<mParent.GetHeight(); yy++ ) {
						blockWork = mParent.GetBlock ( xx, yy );
						if ( blockWork == null ) {
							continue;
						}
						if ( blockWork.IsNone() == true || blockWork.IsIdle() == false ) {
							continue;
						}
						int	lenSq = Mathf.Abs(bx-xx)*Mathf.Abs(bx-xx) + Mathf.Abs(by-yy)*Mathf.Abs(by-yy);
						if ( lenSq < nearLenSq ) {
							blockNear = blockWork;
							nearLenSq = lenSq;
						}
					}
				}
				if ( blockNear != null ) {
					mTgtBlock = blockNear;
					// The character faces along the larger offset.
					if ( Mathf.Abs(mTgtBlock.X - bx) > Mathf.Abs(mTgtBlock.Y - by) ) {
						mDir = (mTgtBlock.X < bx) ? 2 : 3;
					} else {
						// Equal offsets land here, so a diagonal target gets an up or down jump.
						mDir = (mTgtBlock.Y < by) ? 1 : 0;
					}
					if ( mDir == 0 ) {
						AnimPlay(AnimType.JumpDown);
					} else if ( mDir == 1 ) {
						AnimPlay(AnimType.JumpUp);
					} else if ( mDir == 2 ) {
						AnimPlay(AnimType.JumpLeft);
					} else if ( mDir == 3 ) {
						AnimPlay(AnimType.JumpRight);
					}
		    			mTime = 0.0f;
			    		mStep = Step.Jump;
				}
			}
			break;
	    	case Step.Move:
			// Replans when the target block vanishes or stops being idle during the walk.
			if ( mTgtBlock == null || mTgtBlock.IsNone() || mTgtBlock.IsIdle() == false ) {
				mTime = 0.0f;
				mStep = Step.SetTgt;
				break;
			}
			Vector2	tgtPos = mTgtBlock.GetPos();
			Vector2 to = new Vector2 ( tgtPos.x - mPos.x, tgtPos.y - mPos.y );
			// Snaps within 1.1 steps so the last step cannot overshoot; at FpsRate 1 that is 3.3
			// units.
			if ( to.magnitude <= CHARACTER_SPEED*1.1f*Global.FpsRate() ) {
				SetPos ( tgtPos );
				mTime = 0.0f;
				mStep = Step.SetTgt;
				// A 20 percent chance to rest in Idle for 60 plus Rand(60) time units before the
				// next target.
				if ( mRandom.Rand(100) < 20 ) {
					mWaitTime = mRandom.Rand(60)+60;
					mTime = 0.0f;
					if ( mDir == 0 ) {
						AnimPlay(AnimType.WaitDown);
					} else if ( mDir == 1 ) {
						AnimPlay(AnimType.WaitUp);
					} else if ( mDir == 2 ) {
						AnimPlay(AnimType.WaitLeft);
					} else if ( mDir == 3 ) {
						AnimPlay(AnimType.WaitRight);
					}
		    			mStep = Step.Idle;
				}
			} else {
				Vector2 to2 = to.normalized * CHARACTER_SPEED*Global.FpsRate();
				// The look-ahead tests the cell one step ahead, so the run stops at a hole.
				int	bx2 = mParent.Pos2BlockX ( mPos.x+to2.x, mParent.IsReverse() );
				int	by2 = mParent.Pos2BlockY ( mPos.y+to2.y, mParent.IsReverse() );
				Block	bw = mParent.GetBlock ( bx2, by2 );
				if ( bw == null || bw.IsNone() || bw.IsIdle() == false ) {
		    				mTime = 0.0f;
					mStep = Step.SetTgt;
				} else {
		    				SetPos ( new Vector2 ( mPos.x + to2.x, mPos.y + to2.y ) );
				}
			}
			break;
	    	case Step.Jump:
			// Jump uses no ground look-ahead, so it can cross holes that stop a walk.
			Vector2	pos3 = mTgtBlock.GetPos();
		    	Vector2 alllen = pos3 - mFromPos;
		    	float allmag = alllen.magnitude;
			Vector2 to3 = new Vector2 ( pos3.x - mPos.x, pos3.y - mPos.y );
			float	tomag = to3.magnitude;
			if ( to3.magnitude <= CHARACTER_SPEED * 1.6f*Global.FpsRate() ) {
				SetOftY ( 0.0f );
				SetPos ( pos3 );
				mTime = 0.0f;
				mStep = Step.SetTgt;
			} else {
				// len is 1 at take-off and near 0 on landing; sin(len×180°)×150 gives 0, then 150
				// at the midpoint, then 0. Horizontal speed is 1.5 steps, with a snap within 1.6.
				float	len = tomag / allmag;
				float	per = Mathf.Sin(len*Mathf.Deg2Rad*180.0f)*150.0f;
				SetOftY ( per );
				{
					Vector2 to4 = to3.normalized * CHARACTER_SPEED * 1.5f*Global.FpsRate();
					SetPos ( new Vector2 ( mPos.x + to4.x, mPos.y + to4.y ) );
				}
			}
			break;
	    	case Step.Surprise:
			// Surprise lasts 30 time units, then Idle with a short 10-unit wait.
			if ( mTime > 30.0f ) {
		    		AnimPlay(AnimType.WaitDown);
		    		mStep = Step.Idle;
		    		mWaitTime = 10.0f;
		    		mTime = 0.0f;
			}
			break;
	    	case Step.Win:
			// Only on a reversed floor and on its last row is the y matched to the block at row
			// by-1.
			if ( mParent.IsReverse() == false || by < mParent.GetHeight()-1 ) {
			} else {
				Block ww = mParent.GetBlock ( bx, by-1 );
				if ( ww != null ) {
					SetPos ( new Vector2 ( mPos.x, ww.GetPos().y ) );
				}
			}
			break;
	    	case Step.Lose:
			// Falls with growing speed: -0.5, -0.55, -0.605 per tick, until the offset passes
			// -100000.
			if ( GetOftY() > -100000.0f ) {
				SetOftY ( GetOftY() + mOftYY*Global.FpsRate() );
				mOftYY *= 1.1f;
			}
			// After 180 time units the character is placed at a fixed y chosen by the reverse
			// flag, its drawn offset is lowered to -1136, and the lose block is shown at its spot.
			if ( mTime >= 180 ) {
		    		float	dy = (mParent.IsReverse())?284.0f:-284.0f;
				AnimPlay ( AnimType.Lose );
				SetPos ( new Vector2( mPos.x, dy ) );
				SetOftY ( -1136.0f );

				mLoseBlock.SetActive(true);
				mLoseBlock.transform.localPosition = transform.localPosition;
		    		mHurryImage.enabled = false;

				mStep = Step.LoseRise;
				mTime = 0.0f;
			}
			break;
	    	case Step.LoseRise:
			{
				float	time = mTime/180.0f;
				// a is (sin(t×180°−90°)−1)/2: t 0 gives −1, t 0.5 gives −0.5, t 1 gives 0, so the
				// offset eases from −1136 to 0; past t 1 the scale changes to Global.BlockSizeH.
				float	a = (Mathf.Sin((time*180.0f-90.0f)*Mathf.Deg2Rad)-1.0f) * 0.5f;
				float	b = a * ((time<1.0f)?1136.0f:Global.BlockSizeH);
				SetOftY ( b );
				// The lose block follows 24 units below the character.
				mLoseBlock.transform.localPosition
					=  new Vector3(transform.localPosition.x
							, transform.localPosition.y-24
							, transform.localPosition.z);
			}
			break;
		}
		mTime += Global.FpsRate();
	}


	//!
	//! びっくり開始
	//!
	public void	SetSurprise ()
	{
		// The animation plays always, but during a jump the step stays Jump so the landing
		// completes.
		AnimPlay ( AnimType.Surprise );
		if ( mStep == Step.Jump ) {
			return;
		}
		mStep = Step.Surprise;
		mTime = 0.0f;
	}
	
	//!
	//! 勝利ポーズ開始
	//!
	public void	SetWin ()
	{
		mWinReq = true;
	}

	//!
	//! 敗北ポーズ開始
	//!
	public void	SetLose ()
	{
		// Taking effect at once from any step, this overrides a pending win; AnimSpeed comes after
		// AnimPlay because AnimPlay resets the speed.
		AnimPlay ( AnimType.Drop );
		AnimSpeed ( 2.0f );
		mOftYY = -0.5f;
		mStep = Step.Lose;
		mTime = 0.0f;
	}


	//!
	//! 現在地から指定の方向にブロックがあったら返す
	//!
	//! @param[in]	dir	0 DOWN 1 UP 2 LEFT 3 RIGHT
	//! @param[in]	leng	何ブロック離れたターゲットを返すか
	//! 
	Block	GetTgtBlock ( int dir, int leng, bool jump )
	{
		int	bx = mParent.Pos2BlockX ( mPos.x, mParent.IsReverse() );
		int	by = mParent.Pos2BlockY ( mPos.y, mParent.IsReverse() );
		// dy multiplies every offset, so on a reversed floor each direction steps the other way in
		// grid terms.
		int     dy = (mParent.IsReverse())?-1:1;
		Block	retBlock = null;
		if ( jump == false ) {
			// Walk: scans outward and stops at the first missing, None or busy cell, returning the
			// last good one; e.g. with leng 5 and cell 3 None it returns cell 2, and null if cell
			// 1 fails.
			for ( int loop=1; loop<leng; loop++ ) {
				Block w = null;
				if ( dir == 0 ) {
					w = mParent.GetBlock ( bx, by+(loop*dy) );
				} else if ( dir == 1 ) {
					w = mParent.GetBlock ( bx, by-(loop*dy) );
				} else if ( dir == 2 ) {
					w = mParent.GetBlock ( bx-(loop*dy), by );
				} else if ( dir == 3 ) {
					w = mParent.GetBlock ( bx+(loop*dy), by );
				}
				if ( w != null ) {
					if ( w.IsNone() == true || w.IsIdle() == false ) {
						return	retBlock;
					}
					retBlock = w;
				} else {
					return retBlock;
				}
			}
		} else {
			// Jump: scans from far to near, so the result is the nearest usable cell between 1 and
			// leng-1, ignoring bad cells before it; e.g. with cell 1 None and cells 3 and 4 usable
			// it returns cell 3.
			for ( int loop=(leng-1); loop>0; loop-- ) {
	    			Block w = null;
				if ( dir == 0 ) {
					w = mParent.GetBlock ( bx, by+(loop*dy) );
				} else if ( dir == 1 ) {
					w = mParent.GetBlock ( bx, by-(loop*dy) );
				} else if ( dir == 2 ) {
					w = mParent.GetBlock ( bx-(loop*dy), by );
				} else if ( dir == 3 ) {
					w = mParent.GetBlock ( bx+(loop*dy), by );
				}
				if ( w != null ) {
					if ( w.IsNone() == true || w.IsIdle() == false ) {
						w = null;
					}
				}
				if ( w != null ) {
					retBlock = w;
				}
			}
		}
		return	retBlock;
	}

	public void	AnimPlay ( AnimType type )
	{
		AnimPlay ( AnimationName[(int)type] );
	}

	public void	AnimPlay ( string name )
	{
		Animator anim = GetComponent<Animator> ();
		// Each play resets the speed to Global.FpsRate(); ManualUpdate re-sets it every tick
		// before Lose.
		anim.speed = 1.0f* Global.FpsRate();
		anim.Play ( name, 0, 0.0f );
		mAnimTime = 0;
	}

	public bool	AnimIsEnd ()
	{
		//再生直後は終了と判定しない
		if ( mAnimTime <= 1 ) {
			return	false;
		}

		Animator anim = GetComponent<Animator> ();
		// normalizedTime reaches 1 once the first loop of the current state has played.
		if ( anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f ) {
			return true;
		}
		return false;
	}

	public void	AnimSpeed ( float speed )
	{
		Animator anim = GetComponent<Animator> ();
		anim.speed = speed;
	}

	void	AnimUpdate ()
	{
		// The counter AnimIsEnd checks, cleared by AnimPlay.
		mAnimTime++;
	}
}

/*
 * Runs a falling piece of one to three blocks that the player or the COM drags over the opponent
 * floor's grid. When not dragged, it drifts toward a column and falls, then sticks on contact.
 * ManualUpdate is the per-frame entry. On the network receiving side it only interpolates toward
 * positions sent by the peer and applies the GFD, GFT and GFF messages. Otherwise it runs
 * MoveUpdate one or more times and, on the sending side, sends the position and fix messages.
 * FixAndDelete copies the block types into the opponent grid and hides the piece, and mParent must
 * already be assigned when Awake runs, since Awake reads IsReverse.
 */
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class FloatBlock : MonoBehaviour
{
    /// <summary>
    /// Fall distance per frame unit; MoveUpdate multiplies it by Global.FpsRate() and flips its
    /// sign on reversed floors.
    /// </summary>
    public const float FLOATBLOCK_SPEED = 0.10f;
    
    /// <summary>
    /// Owning floor; collisions and fixing use its opponent's grid, not this floor's.
    /// </summary>
    public Floor mParent;
    
    /// <summary>
    /// Kept at the same position as the piece by every SetPos call in ManualUpdate and MoveUpdate,
    /// and shown or hidden together with it in Active.
    /// </summary>
    public BlockRect mBlockRect;

    private RectTransform mRectTransform;

    /// <summary>
    /// Three blocks always exist; only the first mSize are shown, moved, rotated and fixed.
    /// </summary>
    private GameObject[] mBlocks = new GameObject[3] { null, null, null };

    /// <summary>
    /// Transparent 200x200 touch areas parented under each block; they stay null on reversed
    /// floors, so every use checks them first.
    /// </summary>
    private GameObject[] mRaycast = new GameObject[3] { null, null, null } ;


    /// <summary>
    /// Cached local position; GetPos returns this rather than reading the transform.
    /// </summary>
    private Vector2 mPos;

    private bool mActive;

    private int mSize;


    /// <summary>
    /// Set from outside through SetNowClick and cleared at the end of ManualUpdate, so a drag lasts
    /// only while the caller keeps setting it each frame.
    /// </summary>
    private Block mNowClick;

    /// <summary>
    /// Previous frame's click target; null here with a current click marks the first frame of a
    /// press, and non-null with no current click marks the release.
    /// </summary>
    private Block mNowClickOld;

    /// <summary>
    /// Click position at the end of the previous frame; the drag delta is measured from it.
    /// </summary>
    private Vector2 mClickPosOld;
    
    /// <summary>
    /// Position where the current press began, compared on release to detect a tap.
    /// </summary>
    private Vector2 mClick1stPos;

    /// <summary>
    /// Raw contact result of the last MoveUpdate, recorded before dragging clears the returned
    /// value.
    /// </summary>
    private bool mContact;

    /// <summary>
    /// Accumulates FpsRate each frame on the sender; the position is sent once it reaches 3.
    /// </summary>
    private float mNetSendTime;

    /// <summary>
    /// Latest peer position, already mirrored into this side's coordinates.
    /// </summary>
    private Vector2 mNetTgtPos;

    /// <summary>
    /// Set by MoveUpdate when a drag step had to be clamped, which makes ManualUpdate run another
    /// pass.
    /// </summary>
    private bool mRetry;

    public void SetBlock(GameObject block, int no)
    {
        mBlocks[no] = block;
    }

    public GameObject GetBlock(int no)
    {
        return mBlocks[no];
    }
    
    public Block.Type GetBlockType(int no)
    {
        return mBlocks[no].GetComponent<Block>().GetBlockType();
    }

    public void SetSize(int size)
    {
        mSize = size;
    }

    public int GetSize()
    {
        return mSize;
    }

    public void SetPos(Vector2 pos)
    {
        mPos = pos;
        mRectTransform.localPosition = new Vector3(pos.x, pos.y, 0);
    }

    public void SetNetTgtPos(Vector2 pos)
    {
        mNetTgtPos = pos;
    }

    public Vector2 GetPos()
    {
        return mPos;
    }

    public void SetNowClick(Block block)
    {
        mNowClick = block;
    }

    public bool IsActive()
    {
        return mActive;
    }

    public bool IsContact()
    {
        return mContact;
    }

    public bool IsCom()
    {
        return mParent.IsCom();
    }

    public bool IsReverse()
    {
        return mParent.IsReverse();
    }

    /// <summary>
    /// The sender is the non-reversed side; the reversed side mirrors the peer's piece.
    /// </summary>
    public bool IsNetSender()
    {
        return Global.IsNetwork() && !IsReverse() ? true : false;
    }

    public bool IsNetRecever()
    {
        return Global.IsNetwork() && IsReverse() ? true : false;
    }

    /// <summary>
    /// Returns 0 for an object that is not one of the three blocks, the same result as for the
    /// first block.
    /// </summary>
    public int GetBlockNo(GameObject block)
    {
        for (int i = 0; i < 3; ++i)
        {
            if (block == mBlocks[i])
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// The first block is loaded from resources and the other two are cloned from it; each is
    /// attached to this piece and starts hidden with type None.
    /// </summary>
    private void Awake()
    {
        mRectTransform = GetComponent<RectTransform>();
        mActive = false;
        mNetSendTime = 0;

        // ブロック生成
        for (int i = 0; i < 3; ++i)
        {
            if (i == 0)
            {
                mBlocks[i] = (GameObject)Instantiate(Resources.Load("Objects/block"));
            }
            else
            {
                mBlocks[i] = Instantiate(mBlocks[0]);
            }

            mBlocks[i].transform.SetParent(transform);

            Block block = mBlocks[i].GetComponent<Block>();

            // Non-reversed floors get an invisible enlarged hit area per block, while on reversed
            // floors the block image stops receiving raycasts so it cannot be touched.
            if (!mParent.IsReverse())
            {
                mRaycast[i] = new GameObject("raycastEX");
                mRaycast[i].AddComponent<Image>();
                mRaycast[i].transform.SetParent(mBlocks[i].transform);
                mRaycast[i].GetComponent<Image>().color = new Color(1, 1, 1, 0);
                mRaycast[i].SetActive(false);
                mRaycast[i].GetComponent<Image>().rectTransform.sizeDelta = new Vector2(200, 200);
            }
            else
            {
                Image img = block.GetComponent<Image>();
                img.raycastTarget = false;
            }

            block.SetParent(mParent);
            block.SetSize(Global.BlockSizeW, Global.BlockSizeH);
            block.SetBlockType(Block.Type.None);
            block.SetFloatBlock(GetComponent<FloatBlock>());
            block.Active(false);
        }
    }

    void Start()
    {

    }

    void Update()
    {
    }

    /// <summary>
    /// Returns true when the piece should be fixed: on contact locally, or when a GFF message
    /// arrived on the receiver.
    /// </summary>
    public bool ManualUpdate()
    {
        // ロビーでないネット対戦中
        if (IsNetRecever())
        {
            bool isFix = false;

            // 挙動補間
            Vector2 intplPos;
            // Covers 20% of the remaining distance each frame; from x=0 toward 100 it goes 20, 36,
            // 48.8 and so on.
            intplPos.x = mPos.x + ((mNetTgtPos.x - mPos.x) * 0.2f);
            intplPos.y = mPos.y + ((mNetTgtPos.y - mPos.y) * 0.2f);

            // 座標セット
            SetPos(intplPos);
            mBlockRect.SetPos(intplPos);

            // 受信箱にあるだけ処理する
            while (SingletonMonoBehaviour<Network>.Instance.Receive("GFD") != null)
            {
                string[] data = SingletonMonoBehaviour<Network>.Instance.GetReceivedData().Split(',');
                // Both axes are negated because the receiving floor is mirrored; a sent (30,-50)
                // becomes a target of (-30,50).
                intplPos.x = -float.Parse(data[0], CultureInfo.InvariantCulture);
                intplPos.y = -float.Parse(data[1], CultureInfo.InvariantCulture);

                mNetTgtPos = intplPos;
            }

            // 受信箱にあるだけ処理する
            while (SingletonMonoBehaviour<Network>.Instance.Receive("GFT") != null)
            {
                // One rotation per queued tap message, so the receiver stays in step with the
                // sender's taps.
                Change();
            }

            while (SingletonMonoBehaviour<Network>.Instance.Receive("GFF") != null)
            {
                // Jumps straight to the last received target instead of interpolating, so the
                // piece fixes where the sender sent it.
                SetPos(mNetTgtPos);
                isFix = true;
            }


            return isFix;
        }

        bool isContact = false;

        // 成功するまでやり直す
        for (int i = 5; i > 0; --i)
        {
            mRetry = false;
            isContact |= MoveUpdate();

            // 成功したので先に進む
            if (!mRetry)
            {
                break;
            }
        }

        // 書き込むのはネット対戦中の送信側
        if (IsNetSender())
        {
            // 時間切れ送信
            // A fix also sends the final position first, so the receiver places the piece where
            // the sender placed it.
            if (mNetSendTime >= 3 || isContact)
            {
                // Sent as "x,y" with the invariant culture so the receiver's invariant parse reads
                // it back regardless of locale.
                SingletonMonoBehaviour<Network>.Instance.Send("GFD", "" + mPos.x.ToString(CultureInfo.InvariantCulture) + "," + mPos.y.ToString(CultureInfo.InvariantCulture));
                mNetSendTime = 0;
            }

            if (isContact)
            {
                SingletonMonoBehaviour<Network>.Instance.Send("GFF", "");
            }

            // The timer is advanced after the check, so a send resets it and counting starts again
            // from the next frame.
            mNetSendTime += Global.FpsRate();
        }

        // Saved after all passes so the next frame's drag delta starts from here; mNowClick is
        // cleared so it must be set again by the caller.
        mClickPosOld = Global.GetClickPos();
        mNowClickOld = mNowClick;
        mNowClick = null;

        return isContact;
    }


    /// <summary>
    /// Moves the piece one step and returns true on contact; an inactive piece does nothing and
    /// returns false.
    /// </summary>
    public bool MoveUpdate()
    {
        if (!mActive)
        {
            return false;
        }

        Vector2 pos = GetPos();


        float addPosX = 0;
        float addPosY = 0;

        // 引っ付いたか
        mContact = false;

        if(mParent.IsCom())
        {
            mNowClick = mParent.GetCom().GetNowClick();
        }

        // フロートブロック以外触ると暗転してしまうので保証する
        if (mNowClick != null && !mNowClick.IsFloatBlock())
        {
            mNowClick = null;
        }

        // タップ
        bool isTap = false;

        // ドラッグしている場合
        if (mNowClick != null)
        {
            // はじめて押されたとき
            if (mNowClickOld == null)
            {
                mClick1stPos = Global.GetClickPos();
            }

            if (!mParent.IsCom())
            {
                // タッチ位置を垂直水平に使う
                Vector2 clickPos = Global.GetClickPos();

                // Raw drag movement since the previous frame.
                addPosX = clickPos.x - mClickPosOld.x;
                addPosY = clickPos.y - mClickPosOld.y;

                // 横幅の半分以上のドラッグが有れば引っ張る
                if (Mathf.Abs(clickPos.x - transform.position.x) > Global.BlockSizeW / 4f)
                {
                    addPosX += (clickPos.x - transform.position.x) * 0.2f;
                }

                // 自立はしていない
                float minY;
                float maxY;

                // Vertical span covered by the piece, which extends upward in y on normal floors
                // and downward on reversed ones; vertical pull applies only when the touch is
                // outside it.
                if (!mParent.IsReverse())
                {
                    minY = transform.position.y - Global.BlockSizeH / 2f;
                    maxY = transform.position.y + Global.BlockSizeH / 2f + Global.BlockSizeH * (mSize - 1);
                }
                else
                {
                    minY = transform.position.y - Global.BlockSizeH / 2f - Global.BlockSizeH * (mSize - 1);
                    maxY = transform.position.y + Global.BlockSizeH / 2f;
                }

                if (clickPos.y < minY || clickPos.y > maxY)
                {
                    // 横幅の半分以上のドラッグが有れば引っ張る
                    if (Mathf.Abs(clickPos.y - transform.position.y) > Global.BlockSizeH / 4f)
                    {
                        addPosY += (clickPos.y - transform.position.y) * 0.2f;
                    }
                }
            }
            else
            {
                // The COM supplies its displacement directly instead of a touch position.
                Vector2 addPos = mParent.GetCom().GetFloatMove();
                addPosX = addPos.x;
                addPosY = addPos.y;
            }

            // スケーリングも計算に入れる
            Canvas can = mParent.GetCanvas();
            RectTransform rect = can.GetComponent<RectTransform>();
            Vector2 scFl = rect.localScale;
            // Converts the screen movement to canvas units by dividing by the canvas scale; a
            // scale of 0.5 doubles the movement.
            addPosX *= 1 / scFl.x;
            addPosY *= 1 / scFl.y;

            // Each axis is limited to half a block per pass while keeping its sign (width 100
            // turns -130 into -50), and the rest is left to a retry pass.
            if (Mathf.Abs(addPosX) > Global.BlockSizeW / 2f)
            {
                addPosX *= (Global.BlockSizeW / 2f) / Mathf.Abs(addPosX);

                mRetry = true;
            }

            if (Mathf.Abs(addPosY) > Global.BlockSizeH / 2f)
            {
                addPosY *= (Global.BlockSizeH / 2f) / Mathf.Abs(addPosY);

                mRetry = true;
            }
        }
        // ドラッグしていない場合
        else
        {
            // Without a drag, x eases toward the nearest column center and the piece falls.
            float findX = pos.x;

            //偶数は列の境目を調整
            if(Global.GameBlockWNum % 2 == 0)
            {
                // With an even column count, column centers sit half a block off zero, so x is
                // shifted before rounding and shifted back after.
                findX -= (Global.BlockSizeW / 2f);
            }
            float cal = findX / Global.BlockSizeW;
            // Moves only halfway to the rounded column each frame; with width 100, odd columns and
            // x=240, cal is 2.4, cal2 is 2.2, so addPosX is -20.
            float cal2 = cal + (Mathf.Round(cal) - cal) * 0.5f;
            findX = cal2 * Global.BlockSizeW;

            //偶数は列の境目を調整
            if (Global.GameBlockWNum % 2 == 0)
            {
                findX += (Global.BlockSizeW / 2f);
            }

            // Y方向に落下
            addPosX += (findX - pos.x);
            addPosY += FLOATBLOCK_SPEED * (mParent.IsReverse() ? -1 : 1) * Global.FpsRate();

            // プレイヤだけ
            if (!mParent.IsCom() && mNowClickOld != null)
            {
                // 基準位置からほとんど動いていなければタップ
                if ((Global.GetClickPos() - mClick1stPos).magnitude < 4)
                {
                    isTap = true;
                }
            }
        }

        // COMならタップしたかどうかを取得する
        if (mParent.IsCom())
        {
            // For the COM, its own tap flag replaces the touch-based result.
            isTap = mParent.GetCom().GetNowTap();
        }

        // タップしてたら回転する
        if (isTap)
        {
            // 送ること
            if (IsNetSender())
            {
                // The tap is sent before rotating so the receiver's Change runs for the same tap.
                SingletonMonoBehaviour<Network>.Instance.Send("GFT", "");
            }

            Change();
        }

        // 引っ付きフラグ
        bool isContact = false;

        // Shrinks the piece box by 1 unit on each side so that edges that only touch do not count
        // as overlap.
        float ofs = 1.0f;

        // フロートブロックの座標と大きさを作成しておく
        float floatL = pos.x + addPosX - Global.BlockSizeW / 2f + ofs;
        float floatR = pos.x + addPosX + Global.BlockSizeW / 2f - ofs;
        float floatU;
        float floatD;

        if (!mParent.IsReverse())
        {
            floatU = pos.y + addPosY - Global.BlockSizeH / 2f + ofs;
            floatD = pos.y + addPosY + Global.BlockSizeH / 2f + Global.BlockSizeH * (mSize - 1) - ofs;
        }
        else
        {
            floatU = pos.y + addPosY - Global.BlockSizeH / 2f - Global.BlockSizeH * (mSize - 1) + ofs;
            floatD = pos.y + addPosY + Global.BlockSizeH / 2f - ofs;
        }

        // 天井の認識 要は画面外に出ないようにしている
        float roof = Global.GameBlockHNum * Global.BlockSizeH / 2f;
        roof += mParent.GetOpponent().GetAddLineOftY();
        if (floatD > roof)
        {
            addPosY += (roof - floatD);
            isContact = true;
        }
        if (floatU < -roof)
        {
            addPosY += -roof - floatU;
            isContact = true;
        }

        // 現在の座標に近いブロックを調べる

        // フロートブロックでブロック座標を作成しておく
        int tmpX = mParent.Pos2BlockX(pos.x, mParent.IsReverse());
        int tmpY = mParent.Pos2BlockY(pos.y, mParent.IsReverse());

        int fblX = mParent.ReverseX(tmpX);
        int fblY = mParent.ReverseY(tmpY);

        Floor opp = mParent.GetOpponent();

        // ブロック周囲を検索
        Block block;

        // Row step toward a neighbor in the opponent grid, -1 when the opponent floor is reversed;
        // used for the neighbor checks below.
        int higt = (opp.IsReverse() ? -1 : 1);

        // 横方向にずらすか
        float subX = 0;
        float subY = 0;
        // Scans three columns around the piece and rows from two before it to one past its length.
        for (int i = fblY - 2; i <= fblY + mSize + 1; ++i)
        {
            for (int j = fblX - 1; j <= fblX + 1; ++j)
            {
                block = opp.GetBlock(j, i);

                // 位置を比較して引っ付くか決める
                if (block != null && !block.IsNone())
                {
                    // ブロック座標とブロック判定をつくっておく
                    Vector2 blockPos = block.GetPos();
                    float blockOftY = block.GetOftY();
                    float blockL = blockPos.x - Global.BlockSizeW / 2f;
                    float blockR = blockPos.x + Global.BlockSizeW / 2f;
                    float blockU = blockPos.y - Global.BlockSizeH / 2f + blockOftY;
                    float blockD = blockPos.y + Global.BlockSizeH / 2f + blockOftY;

                    float subX2 = 0;
                    float subY2 = 0;

                    bool isReflectX = false;
                    bool isReflectY = false;

                    // フロートブロックがブロックと触れているか
                    if (blockL < floatR && floatL < blockR && blockU < floatD && floatU < blockD)
                    {
                        // デバッグ
                        block.DrawBlockLine(Color.red);

                        Block opb;

                        // 下に入ると上に押し出す
                        opb = opp.GetBlock(j, i + higt);

                        // Push back only when the neighboring cell is empty and just this edge of
                        // the piece entered the block; blockU=100, floatD=110, floatU=-90 gives
                        // subY2=-10.
                        if (opb != null && opb.IsNone() && blockU < floatD && floatD < blockD && floatU < blockU)
                        {
                            subY2 = blockU - floatD;

                            // Contact needs an idle block in the piece's own column; this
                            // direction counts only on normal floors, the opposite one below only
                            // on reversed floors.
                            if(j == fblX && block.IsIdle() && !mParent.IsReverse())
                            {
                                isContact = true;
                            }

                            isReflectY = true;
                        }

                        // 上に入ると下に押し出す
                        opb = opp.GetBlock(j, i - higt);

                        if (opb != null && opb.IsNone() && blockU < floatU && floatU < blockD && floatD > blockD)
                        {
                            subY2 = blockD - floatU;

                            if (j == fblX && block.IsIdle() && mParent.IsReverse())
                            {
                                isContact = true;
                            }

                            isReflectY = true;
                        }

                        // 左に入ると右に押し出す
                        opb = opp.GetBlock(j - higt, i);

                        // Sideways push-out follows the same rule, using the empty neighboring
                        // cell on that side.
                        if (opb != null && opb.IsNone() && blockL < floatR && floatR < blockR && floatL < blockL)
                        {
                            subX2 = blockL - floatR;

                            isReflectX = true;
                        }

                        // 右に入ると左したに押し出す
                        opb = opp.GetBlock(j + higt, i);

                        if (opb != null && opb.IsNone() && blockL < floatL && floatL < blockR && floatR > blockR)
                        {
                            subX2 = blockR - floatL;

                            isReflectX = true;
                        }


                        // When both axes apply, only the smaller correction is kept; subX2=-30
                        // with subY2=-5 leaves just the y push of -5.
                        if (isReflectX && isReflectY)
                        {
                            if (Mathf.Abs(subX2) > Mathf.Abs(subY2))
                            {
                                subX2 = 0;
                            }
                            else
                            {
                                subY2 = 0;
                            }
                        }
                    }

                    // Corrections from every overlapping block are merged per axis.
                    subX = Combine(subX2, subX);
                    subY = Combine(subY2, subY);
                }
            }
        }

        addPosX += subX;
        addPosY += subY;

        mContact = isContact;

        // ドラッグ中は引っ付かない
        if (mNowClick != null)
        {
            isContact = false;
        }

        // 引っ付くと
        if (isContact)
        {
            // On contact the piece snaps to the center of the opponent cell under its pre-move
            // position and this frame's movement is discarded.
            tmpX = mParent.Pos2BlockX(pos.x, mParent.IsReverse());
            tmpY = mParent.Pos2BlockY(pos.y, mParent.IsReverse());

            fblX = mParent.ReverseX(tmpX);
            fblY = mParent.ReverseY(tmpY);

            Block opb = opp.GetBlock(fblX, fblY);

            if (opb != null)
            {
                pos.x = opp.Block2PosX(fblX, opp.IsReverse());
                pos.y = opp.Block2PosY(fblY, opp.IsReverse());
            }

            addPosX = 0;
            addPosY = 0;
        }

        // 現在の座標に加算
        pos.x += addPosX;
        pos.y += addPosY;

        // 背景の範囲内で動くだけ
        float edge = Global.BlockSizeW * Global.GameBlockWNum / 2f - Global.BlockSizeW / 2f;

        if (pos.x > edge)
        {
            pos.x = edge;
        }

        if (pos.x < -edge)
        {
            pos.x = -edge;
        }

        // 求めた座標をセット
        SetPos(pos);
        mBlockRect.SetPos(pos);

        // リトライがある場合はドラッグ地点を移動させて前進を防ぐ
        if (mRetry)
        {
            // After a clamp, the next pass measures the drag from the piece's current world
            // position, so the remaining gap is handled by later passes.
            mClickPosOld = transform.position;
        }

        return isContact;
    }

    /// <summary>
    /// When both values have the same sign the one with the larger magnitude wins, and otherwise
    /// they add: (-5,-3) gives -5, (4,-3) gives 1, (1,2) gives 2; a tgt of 0 counts as positive.
    /// </summary>
    float Combine(float add, float tgt)
    {
        float ret = tgt;

        if (tgt < 0)
        {
            if (add < 0)
            {
                if (add < tgt)
                {
                    ret = add;
                }
            }
            else
            {
                ret += add;
            }
        }
        else
        {
            if (add >= 0)
            {
                if (add > tgt)
                {
                    ret = add;
                }
            }
            else
            {
                ret += add;
            }
        }

        return ret;
    }

    /// <summary>
    /// Lays the blocks one block apart going up in y, or down on reversed floors, and shows only
    /// the first size of them.
    /// </summary>
    public void Init(int size, Block.Type type0, Block.Type type1, Block.Type type2)
    {
        Block.Type[] type = new Block.Type[3];
        type[0] = type0;
        type[1] = type1;
        type[2] = type2;

        mSize = size;

        for (int i = 0; i < 3; ++i)
        {
            Block block = mBlocks[i].GetComponent<Block>();
            block.SetBlockType(type[i]);
            block.SetPos(new Vector2(0, Global.BlockSizeH * i * (mParent.IsReverse() ? -1f : 1f)));

            if (i <= mSize - 1)
            {
                block.Active(true);
                if (mRaycast[i]) { mRaycast[i].SetActive(true); }
            }
            else
            {
                block.Active(false);
                if (mRaycast[i]) { mRaycast[i].SetActive(false); }
            }
        }

        mNowClick = null;
        mNowClickOld = null;

        // Starting both click positions at the current click prevents a jump on the first drag
        // frame.
        mClickPosOld = Global.GetClickPos();
        mClick1stPos = mClickPosOld;
    }

    public void Active(bool flg)
    {
        mActive = flg;

        if (!flg)
        {
            for (int i = 0; i < 3; ++i)
            {
                mBlocks[i].GetComponent<Block>().Active(false);
                if (mRaycast[i]) { mRaycast[i].SetActive(false); }
            }

            mBlockRect.Active(false);
        }
        else
        {
            // Moving this piece, its blocks and its rect to the last sibling draws them above the
            // rest of the canvas.
            transform.SetAsLastSibling();
            for (int i = 0; i < 3; ++i)
            {
                mBlocks[i].GetComponent<Block>().Active(true);
                mBlocks[i].transform.SetAsLastSibling();
                if (mRaycast[i]) { mRaycast[i].SetActive(true); }
            }

            mBlockRect.Active(true);
            mBlockRect.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Rotates the types by one slot: three blocks A,B,C become C,A,B, and two blocks swap; other
    /// sizes change nothing and play no sound.
    /// </summary>
    public void Change()
    {
        if (mSize == 3)
        {
            Block.Type work;
            work = mBlocks[2].GetComponent<Block>().GetBlockType();
            mBlocks[2].GetComponent<Block>().SetBlockType(mBlocks[1].GetComponent<Block>().GetBlockType());
            mBlocks[1].GetComponent<Block>().SetBlockType(mBlocks[0].GetComponent<Block>().GetBlockType());
            mBlocks[0].GetComponent<Block>().SetBlockType(work);

            SingletonMonoBehaviour<Global>.Instance.SEPlay("change");
        }
        else if (mSize == 2)
        {
            Block.Type work;
            work = mBlocks[1].GetComponent<Block>().GetBlockType();
            mBlocks[1].GetComponent<Block>().SetBlockType(mBlocks[0].GetComponent<Block>().GetBlockType());
            mBlocks[0].GetComponent<Block>().SetBlockType(work);

            SingletonMonoBehaviour<Global>.Instance.SEPlay("change");
        }
    }

    public void FixAndDelete()
    {
        // Uses the same cell mapping as MoveUpdate to find the opponent cell under the piece.
        int tmpX = mParent.Pos2BlockX(mPos.x, mParent.IsReverse());
        int tmpY = mParent.Pos2BlockY(mPos.y, mParent.IsReverse());

        int fblX = mParent.ReverseX(tmpX);
        int fblY = mParent.ReverseY(tmpY);

        Floor opp = mParent.GetOpponent();

        // Writes types down the column at rows fblY to fblY+mSize-1, skipping missing cells.
        for(int i = 0; i < mSize; ++i)
        {
            Block opb = opp.GetBlock(fblX, fblY + i);

            if (opb)
            {
                opb.SetBlockType(GetBlockType(i));
                opb.SetCheck();
                if(Global.IsNetwork())
                {
                    opb.SyncCounter = 1;
                }
            }
        }

        // SEをならす
        SingletonMonoBehaviour<Global>.Instance.SEPlay("Hit");

        // 何かあるまで入れ続ける
        opp.ForceFixColumn(fblX);

        // チェックをかける
        opp.CheckRequest();

        // 荷物の部分からさようなら
        Active(false);
    }

    /// <summary>
    /// True when the size is not positive or any used block is None or hidden.
    /// </summary>
    public bool IsError()
    {
        if(mSize <= 0)
        {
            return true;
        }

        for(int i = 0; i < mSize; ++i)
        {
            Block block = mBlocks[i].GetComponent<Block>();

            if(block.IsNone())
            {
                return true;
            }

            if(!block.IsActive())
            {
                return true;
            }
        }

        return false;
    }
}

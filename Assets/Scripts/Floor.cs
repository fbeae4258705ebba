/*
 * Runs one player's board in a block-matching duel. The board is a width×height grid of Block
 * objects, plus a hidden row of dummy blocks below it that holds the next line to push up.
 * ManualUpdate drives it once per frame through two state machines that share the grid. mStep0
 * handles pressing a column down and, past half a block, lifting up to three blocks into
 * mFloatBlock. mStep1, run by UpdateSub, handles clearing, lines of three, falling blocks and
 * refills. In network play the unreversed floor sends its state as comma or digit strings and the
 * reversed floor applies what it receives; Init must run before anything that indexes the grid.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// フロアクラス
/// </summary>
public class Floor : MonoBehaviour
{
	/// <summary>
	/// STEP番号0
	/// </summary>
	enum Step0
	{
		/// <summary>
		/// Extent and ExtentStop together count as extending for IsStep0Extent; FloatBlock lasts
		/// until mFloatBlock reports it has finished or failed.
		/// </summary>
		Idle,                //待機
		Extent,              //伸長中
		ExtentStop,          //伸長停止
		FloatBlock,          //浮きブロック中
		Max
	}

	/// <summary>
	/// STEP番号1
	/// </summary>
	enum Step1
	{
		/// <summary>
		/// Delete waits for deleting blocks, DropCheck marks falling blocks, Drop moves them, and
		/// AddLine raises the whole grid by one row; chains loop back through Delete and Drop
		/// before returning to Idle.
		/// </summary>
		Idle,                //待機
		Delete,              //消去中
		DropCheck,           //落下チェック
		Drop,                //落下中
		AddLine,             //補充中
		Max
	}

	/// <summary>
	/// 伸長フレーム数最大
	/// </summary>
	public const int EXTENT_MAX = 3;

	/// <summary>
	/// ブロック落下時の速度
	/// </summary>
	public const int TIME_BLOCK_DROP = 5;

	/// <summary>
	/// ラインの補充時の速度
	/// </summary>
	public const int TIME_ADD_LINE = 5;

	/// <summary>
	/// 親のGameMainクラスのオブジェクト
	/// </summary>
	public GameMain mParent;

	/// <summary>
	/// キャンバス
	/// </summary>
	public Canvas mCanvas;

	/// <summary>
	/// 対戦相手
	/// </summary>
	public Floor mOpponent;

	/// <summary>
	/// ブロックのベース
	/// </summary>
	public GameObject mBlockBase;

	/// <summary>
	/// キャラクターのベース
	/// </summary>
	public GameObject mCharaBase;

	/// <summary>
	/// エフェクトのベース
	/// </summary>
	public GameObject mEffectBase;

	/// <summary>
	/// ブロック伸長時の枠
	/// </summary>
	public BlockRect mBlockRect;

	/// <summary>
	/// 浮き上がっているブロック
	/// </summary>
	public FloatBlock mFloatBlock;

	/// <summary>
	/// 闇ゲージ
	/// </summary>
	public Gauge mGauge;

	/// <summary>
	/// コンピュータのブロック位置を決定するクラス
	/// </summary>
	public Com mCom;

	/// <summary>
	/// キャラのシャドウ
	/// </summary>
	public Image mShadow;

	/// <summary>
	/// 残りブロック数表示用テキスト
	/// </summary>
	public Text mGaugeText;

	/// <summary>
	/// step0:ブロックの伸長
	/// </summary>
	Step0 mStep0;

	/// <summary>
	/// step1:消去
	/// </summary>
	Step1 mStep1;

	/// <summary>
	/// ステップ時間
	/// </summary>
	float mTime;

	/// <summary>
	/// 伸ばしている時間
	/// </summary>
	float mExtentTime;

	/// <summary>
	/// 伸びを通信で送る時間
	/// </summary>
	float mExtentSend;

	/// <summary>
	/// ブロックが落ちるときのフレーム時間
	/// </summary>
	float mDropTime;

	/// <summary>
	/// 横ブロック数
	/// </summary>
	int mWidth;

	/// <summary>
	/// 縦ブロック数
	/// </summary>
	int mHeight;

	/// <summary>
	/// 反転しているか否か
	/// </summary>
	[SerializeField] bool mReverse = false;

	/// <summary>
	/// COMであるか
	/// </summary>
	bool mIsCom;

	/// <summary>
	/// 全ブロックのオブジェクト
	/// </summary>
	GameObject[] mBlocks;

	/// <summary>
	/// キャラクターのオブジェクト
	/// </summary>
	GameObject mCharacter;

	/// <summary>
	/// 底辺のダミーブロックのオブジェクト群
	/// </summary>
	GameObject[] mDummyBlocks;

	/// <summary>
	/// 残りブロック数
	/// </summary>
	int[] mLineCount;

	/// <summary>
	/// 残りブロックを数えるための数
	/// </summary>
	int mActiveNum;

	/// <summary>
	/// 現在クリックしているブロック
	/// </summary>
	Block mNowClick;

	/// <summary>
	/// 直前のクリックしていたブロック
	/// </summary>
	Block mNowClickOld;

	/// <summary>
	/// 一回ブロックを消したあとに、再度確認するフラグ
	/// </summary>
	bool mChkReq;

	/// <summary>
	/// 伸長させているブロックの列番号
	/// </summary>
	int mExtentX0;

	/// <summary>
	/// 伸長させているブロックの行番号
	/// </summary>
	int mExtentY0;

	/// <summary>
	/// 伸長のためにクリックしたY
	/// </summary>
	float mExtentYClick;

	/// <summary>
	/// 伸長ブロックの大きさ
	/// </summary>
	int mExtentSize;

	/// <summary>
	/// ブロックの補充リクエスト数
	/// </summary>
	int mAddLineReq;

	/// <summary>
	/// 脅威に達した連続カウンター
	/// </summary>
	int mCounter;

	/// <summary>
	/// ゲームオーバーになった瞬間だけ立ちます
	/// </summary>
	bool mGameOver;

	/// <summary>
	/// UpdateSubの処理を行っている最中ならば、このフラグが立ってます。
	/// </summary>
	bool mBusyUpdateSub;

	/// <summary>
	/// 現在のブロックの消されてから落ちてくるまでの連鎖数
	/// </summary>
	int mChainCount;

	/// <summary>
	/// ブロックの補充ときのブロックの浮き具合
	/// </summary>
	float mAddLineOftY;

	/// <summary>
	/// ネットワーク対戦時の相手が現在掴んでいるブロック
	/// </summary>
	Block mNowClickNet;

	/// <summary>
	/// ネットワーク対戦時の伸長中時の押圧量
	/// </summary>
	float mOftYNet;

	/// <summary>
	/// フロア情報の通信間隔
	/// </summary>
	float mFSyncTime;

	/// <summary>
	/// 危険な状態に陥った時間、操作制約用
	/// </summary>
	int mDangerTime;

	/// <summary>
	/// xorshiftによる乱数パラメータ
	/// </summary>
	Xorshift mRandom = new Xorshift();

	/// <summary>
	/// ブロックを取得する
	/// </summary>
	/// <returns>ブロック情報</returns>
	/// <param name="x">x番目</param>
	/// <param name="y">y番目</param>
	public Block GetBlock(int x, int y)
	{
		// Out-of-range coordinates return null instead of throwing, so neighbour scans can probe
		// past the edges; storage is row-major, e.g. width 6 puts (2,3) at index 2+3*6=20.
		if (x < 0 || x >= mWidth || y < 0 || y >= mHeight) return null;
		return mBlocks[x + y * mWidth].GetComponent<Block>();
	}

	/// <summary>
	/// ブロック残数を取得する
	/// </summary>
	/// <returns>ライン数</returns>
	/// <param name="x">x番目</param>
	public int GetLineCount(int x)
	{
		// Holds the number of filled cells in column x, refreshed after deletes, drops and
		// refills; x must lie in 0..width-1.
		return mLineCount[x];
	}

	/// <summary>
	/// このフロアが反転しているかどうか
	/// </summary>
	/// <returns>反転していたらtrue</returns>
	public bool IsReverse()
	{
		return mReverse;
	}

	/// <summary>
	/// フロアの伸長が待機中か
	/// </summary>
	/// <returns>待機中ならtrue</returns>
	public bool IsStep0Idle()
	{
		return mStep0 == Step0.Idle;
	}

	/// <summary>
	/// フロアの伸長が浮き上がっているブロックを操作しているか
	/// </summary>
	/// <returns>操作中であればtrue</returns>
	public bool IsStep0FloatBlock()
	{
		return mStep0 == Step0.FloatBlock;
	}

	/// <summary>
	/// フロアの伸長処理しているか
	/// </summary>
	/// <returns>処理中であればtrue</returns>
	public bool IsStep0Extent()
	{
		return (mStep0 == Step0.Extent || mStep0 == Step0.ExtentStop);
	}

	/// <summary>
	/// フロアの消し処理の待機中であるか
	/// </summary>
	/// <returns>待機中であればtrue</returns>
	public bool IsStep1Idle()
	{
		return mStep1 == Step1.Idle;
	}

	/// <summary>
	/// 現在掴んでいるブロックを強制的に上書きする
	/// </summary>
	/// <param name="block">新しいブロック</param>
	public void SetNowClick(Block block)
	{
		// On COM floors this is overwritten from mCom every frame, and on any floor it is cleared
		// at the end of ManualUpdate when the pointer is up.
		mNowClick = block;
	}

	/// <summary>
	/// 親のメインクラスを取得する
	/// </summary>
	/// <returns>親のメインクラス</returns>
	public GameMain GetParent()
	{
		return mParent;
	}

	/// <summary>
	/// 浮きブロックを取得する
	/// </summary>
	/// <returns>浮きブロック</returns>
	public FloatBlock GetFloatBlock()
	{
		return mFloatBlock;
	}

	/// <summary>
	/// キャラを取得する
	/// </summary>
	/// <returns>キャラ</returns>
	public Character GetCharacter()
	{
		return mCharacter.GetComponent<Character>();
	}

	/// <summary>
	/// キャンバスを取得する
	/// </summary>
	/// <returns>キャンバス</returns>
	public Canvas GetCanvas()
	{
		return mCanvas;
	}

	/// <summary>
	/// 対戦相手を取得する
	/// </summary>
	/// <returns>対戦相手</returns>
	public Floor GetOpponent()
	{
		return mOpponent;
	}

	/// <summary>
	/// ブロックのベースを取得する
	/// </summary>
	/// <returns>ブロックベース</returns>
	public GameObject GetBlockBase()
	{
		return mBlockBase;
	}

	/// <summary>
	/// ブロックの枠を取得する
	/// </summary>
	/// <returns>ブロックの枠</returns>
	public BlockRect GetBlockRect()
	{
		return mBlockRect;
	}

	/// <summary>
	/// コンピュータクラスを取得する
	/// </summary>
	/// <returns>コンピュータクラス</returns>
	public Com GetCom()
	{
		return mCom;
	}

	/// <summary>
	/// ゲージを取得する
	/// </summary>
	/// <returns>ゲージ</returns>
	public Gauge GetGauge()
	{
		return mGauge;
	}

	/// <summary>
	/// ブロックの縦数を取得する
	/// </summary>
	/// <returns>ブロックの縦数</returns>
	public int GetHeight()
	{
		return mHeight;
	}

	/// <summary>
	/// ブロックの横数を取得する
	/// </summary>
	/// <returns>ブロックの横数</returns>
	public int GetWidth()
	{
		return mWidth;
	}

	/// <summary>
	/// ブロックの補充リクエストを追加する
	/// </summary>
	public void AddLineRequest()
	{
		// Requests accumulate; each one is used up by a single refill in UpdateSub's Idle case.
		mAddLineReq++;
	}

	/// <summary>
	/// COMであるかを取得する
	/// </summary>
	/// <returns>COMならtrue</returns>
	public bool IsCom()
	{
		return mIsCom;
	}

	/// <summary>
	/// ネットワーク対戦で送る側であるか
	/// </summary>
	/// <returns>送信側であるならtrue</returns>
	public bool IsNetSender()
	{
		// In network play the unreversed floor sends and the reversed floor receives; outside
		// network play both checks return false.
		return (Global.IsNetwork() && !mReverse);
	}

	/// <summary>
	/// ネットワーク対戦で受け取る側であるか
	/// </summary>
	/// <returns>受信側であるならtrue</returns>
	public bool IsNetRecever()
	{
		return (Global.IsNetwork() && mReverse);
	}

	/// <summary>
	/// ランダマイザを取得する
	/// </summary>
	/// <returns>ランダマイザ</returns>
	public Xorshift GetXorshift()
	{
		return mRandom;
	}

	/// <summary>
	/// 脅威ゲージが満タンになった後カウント
	/// </summary>
	/// <value>カウント</value>
	public int Counter { get { return mCounter; } set { mCounter = value; } }

	/// <summary>
	/// 脅威フラグが立っているか
	/// </summary>
	/// <returns>脅威であるならtrue</returns>
	public bool IsDanger()
	{
		// Danger starts within 10 blocks of the victory count, e.g. SettingVictory 20 means danger
		// at 30 or fewer active blocks.
		return mActiveNum <= Global.SettingVictory + 10;
	}

	/// <summary>
	/// ゲームオーバーになった瞬間だけ立ちます
	/// </summary>
	/// <returns>ゲームオーバーならtrue</returns>
	public bool IsGameOver()
	{
		return mGameOver;
	}

	/// <summary>
	/// シャドウ画像を取得する
	/// </summary>
	/// <returns>シャドウ画像</returns>
	public Image GetShadowImage()
	{
		return mShadow;
	}

	/// <summary>
	/// UpdateSubの中で作業中か？
	/// </summary>
	/// <returns>作業中であればtrue</returns>
	public bool IsBusyUpdateSub()
	{
		return mBusyUpdateSub;
	}

	/// <summary>
	/// 補充時のOftY座標を取得する
	/// </summary>
	/// <returns>OftY</returns>
	public float GetAddLineOftY()
	{
		return mAddLineOftY;
	}

	/// <summary>
	/// ブロック消しなどを再度チェックすることを要求する
	/// </summary>
	public void CheckRequest()
	{
		// Makes the next Idle pass of UpdateSub run BlockDeleteCheck; the flag stays set until a
		// pass finds nothing to clear.
		mChkReq = true;
	}

	/// <summary>
	/// アトリビュートの初期化
	/// </summary>
	void Awake()
	{
		// Grab pointers start empty; the grid itself is allocated later by Init.
		mNowClick = null;
		mNowClickOld = null;
		mNowClickNet = null;
	}

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		// The press frame stays hidden until a press starts in ManualUpdate.
		mBlockRect.Active(false);
		mBlockRect.SetBlockSize(Global.BlockSizeW, Global.BlockSizeH);
	}

	/// <summary>
	/// このフロア用の初期化
	/// </summary>
	/// <param name="width">横ブロック数</param>
	/// <param name="height">縦ブロック数</param>
	/// <param name="reverse">反転しているならtrue</param>
	/// <param name="com">プレイヤーではなくCOMならtrue</param>
	public void Init(int width, int height, bool reverse, bool com)
	{
		// Must run before InitBlock, CopyBlocks or ManualUpdate, since they all index mBlocks and
		// mLineCount, which are allocated here.
		mWidth = width;
		mHeight = height;
		mReverse = reverse;
		mIsCom = com;
		mLineCount = new int[mWidth];
		mCounter = 0;
		mChainCount = 0;
		mFSyncTime = 0;
		mChkReq = false;

		mBlocks = new GameObject[mWidth * mHeight];
		for (int i = 0; i < mWidth * mHeight; i++) {
			if (i == 0) {
				// Block 0 is loaded from Resources and each later block is cloned from it, then
				// gets its own parent, size, coordinates and position.
				mBlocks[i] = (GameObject)Instantiate(Resources.Load("Objects/block"));
			} else {
				mBlocks[i] = Instantiate(mBlocks[0]);
			}
			mBlocks[i].transform.SetParent(mBlockBase.transform);
			Block b = mBlocks[i].GetComponent<Block>();
			b.SetParent(this);
			b.SetSize(Global.BlockSizeW, Global.BlockSizeH);
			// Index i maps back to column i%width and row i/width, the inverse of GetBlock's
			// x+y*width.
			b.X = i % width;
			b.Y = i / width;
			b.transform.SetSiblingIndex(b.Y);

			b.SetPos(new Vector2(Block2PosX(b.X, reverse), Block2PosY(b.Y, reverse)));
			b.name = "block" + i + "(" + (reverse ? 1 : 0) + ")";
		}

		// Every block is set to None once all exist, so the grid starts empty until InitBlock or
		// CopyBlocks fills it.
		for (int i = mWidth * mHeight - 1; i >= 0; i--) {
			Block b = mBlocks[i].GetComponent<Block>();
			b.SetBlockType(Block.Type.None);
		}

		// ダミーのブロック
		mDummyBlocks = new GameObject[mWidth];
		// Dummy blocks sit at row mHeight, one row below the grid; SameBlockCheck reads them when
		// chkdummy is true, and AddLine moves them into the bottom row.
		for (int i = 0; i < mWidth; i++) {
			if (i == 0) {
				mDummyBlocks[i] = (GameObject)Instantiate(Resources.Load("Objects/block"));
			} else {
				mDummyBlocks[i] = Instantiate(mDummyBlocks[0]);
			}
			mDummyBlocks[i].transform.SetParent(mBlockBase.transform);
			Block b = mDummyBlocks[i].GetComponent<Block>();
			b.SetParent(this);
			b.SetSize(Global.BlockSizeW, Global.BlockSizeH);
			b.SetDummy(true);
			b.X = i;
			b.Y = mHeight;

			b.SetPos(new Vector2(Block2PosX(b.X, reverse), Block2PosY(b.Y, reverse)));
		}

		for (int i = 0; i < mWidth; i++) {
			Block b = mDummyBlocks[i].GetComponent<Block>();
			b.SetBlockType(Block.Type.None);
		}

		// mCom is a Unity object reference, so this tests whether one was assigned; the floor
		// hands itself to it.
		if (mCom) {
			mCom.Init(GetComponent<Floor>());
			mCom.Active(true);
		}

		// The unreversed floor uses the SettingChar0 character and the reversed floor the
		// SettingChar1 character; the character's shadow sprite goes to mShadow, which Update
		// keeps under it.
		if (!reverse) {
			mCharacter = (GameObject)Instantiate(Resources.Load("Objects/" + Character.CharObjName[Global.SettingChar0]));
		} else {
			mCharacter = (GameObject)Instantiate(Resources.Load("Objects/" + Character.CharObjName[Global.SettingChar1]));
		}
		mCharacter.transform.SetParent(mCharaBase.transform);
		Character c = mCharacter.GetComponent<Character>();
		c.SetParent(this);
		c.Active(true);
		mShadow.sprite = c.GetShadowSprite();
	}

	/// <summary>
	/// ブロックの列番号からX座標を求める
	/// </summary>
	/// <returns>X座標</returns>
	/// <param name="x0">列番号</param>
	/// <param name="reverse">反転しているならtrue</param>
	public float Block2PosX(int x0, bool reverse)
	{
		// Columns are centred on 0: start at the left edge -width*W/2, then add W per column plus
		// half a block; reverse mirrors around 0. Example: width 6, W 40 puts column 0 at
		// -120+20=-100, or +100 when reversed.
		float pos = -(mWidth * Global.BlockSizeW) / 2f * (reverse ? -1f : 1f);
		pos += (x0 * Global.BlockSizeW + Global.BlockSizeW / 2f) * (reverse ? -1f : 1f);
		return pos;
	}

	/// <summary>
	/// ブロックの行番号からY座標を求める
	/// </summary>
	/// <returns>Y座標</returns>
	/// <param name="y0">行番号</param>
	/// <param name="reverse">反転しているならtrue</param>
	public float Block2PosY(int y0, bool reverse)
	{
		// Row 0 sits (DELETE_ZONE-2) blocks above 0, and each further row is one block lower;
		// reverse flips the sign. For instance, with DELETE_ZONE 3 and H 40, row 0 is at 40 and
		// row 5 at -160.
		float pos = -y0 * Global.BlockSizeH * (reverse ? -1f : 1f);
		pos += (Global.DELETE_ZONE - 2) * Global.BlockSizeH * (reverse ? -1f : 1f);
		return pos;
	}

	/// <summary>
	/// X座標からブロックの列番号を求める
	/// </summary>
	/// <returns>列番号</returns>
	/// <param name="xpos">X座標</param>
	/// <param name="reverse">反転しているならtrue</param>
	public int Pos2BlockX(float xpos, bool reverse)
	{
		// Moves the origin to the canvas's left edge, divides by block width and truncates;
		// reversed floors then mirror the column with ReverseX.
		int x = (int)((xpos + Global.CanvasRefWidth() / 2) / Global.BlockSizeW);
		if (reverse) {
			x = ReverseX(x);
		}
		return x;
	}

	/// <summary>
	/// Y座標からブロックの行番号を求める
	/// </summary>
	/// <returns>行番号</returns>
	/// <param name="ypos">Y座標</param>
	/// <param name="reverse">反転しているならtrue</param>
	public int Pos2BlockY(float ypos, bool reverse)
	{
		// Adding 50 rows before the int cast keeps the value positive, so truncation acts as
		// rounding down, and the half-block shift rounds to the nearest row centre. Then the 50 is
		// removed and the sign flipped to invert Block2PosY. Example with H 40, DELETE_ZONE 3: y
		// -160 gives (−160+20+2000)/40 = 46, minus 50 is −4, and 4+1 = row 5.
		int y = (int)((ypos + Global.BlockSizeH / 2f + Global.BlockSizeH * 50f) / Global.BlockSizeH);
		y -= 50;
		y = -y + (Global.DELETE_ZONE - 2);
		if (reverse) {
			y = ReverseY(y);
		}
		return y;
	}

	/// <summary>
	/// 列番号を反転する
	/// </summary>
	/// <returns>反転した列番号</returns>
	/// <param name="x0">列番号</param>
	public int ReverseX(int x0)
	{
		// e.g. width 6 maps column 0 to 5 and 2 to 3.
		x0 = mWidth - x0 - 1;
		return x0;
	}

	/// <summary>
	/// 行番号を反転する
	/// </summary>
	/// <returns>反転した行番号</returns>
	/// <param name="y0">行番号</param>
	public int ReverseY(int y0)
	{
		// Unlike ReverseX, the offset subtracted here comes from Global.BlockZone() rather than 1.
		y0 = mHeight - y0 - Global.BlockZone();
		return y0;
	}

	/// <summary>
	/// 初期ブロックの配置
	/// </summary>
	/// <param name="height">縦の個数</param>
	public void InitBlock(int height)
	{
		// The top mHeight-height rows are emptied and the bottom height rows are filled, e.g.
		// mHeight 12 and height 8 fill rows 4–11. Because rows fill top to bottom and left to
		// right, GetRandomBlock sees earlier neighbours when avoiding lines of three.
		int i, j;
		for (j = 0; j < mHeight - height; j++) {
			for (i = 0; i < mWidth; i++) {
				GetBlock(i, j).SetBlockType(Block.Type.None);
			}
		}
		for (; j < mHeight; j++) {
			for (i = 0; i < mWidth; i++) {
				GetBlock(i, j).SetBlockType(GetRandomBlock(i, j));
			}
		}
		for (i = 0; i < mWidth; i++) {
			mLineCount[i] = height;
		}

		mActiveNum = height * mWidth;
		// The gauge shows active blocks minus the victory count, zero-padded to two digits, e.g.
		// 48 blocks with victory 20 shows 28.
		mGaugeText.text = string.Format("{0:00}", mActiveNum - Global.SettingVictory);
		mGaugeText.color = new Color(1, 1, 1, 1);

	}

	/// <summary>
	/// 現在のブロックを元にフロアの初期化する
	/// </summary>
	/// <param name="src">現在のブロックを保持したフロア</param>
	public void CopyBlocks(Floor src)
	{
		// Copies only block types and column counts from src; block states, offsets and the dummy
		// row of this floor are untouched.
		for (int j = 0; j < mHeight; j++) {
			for (int i = 0; i < mWidth; i++) {
				GetBlock(i, j).SetBlockType(src.GetBlock(i, j).GetBlockType());
			}
		}
		for (int i = 0; i < mWidth; i++) {
			mLineCount[i] = src.mLineCount[i];
		}

		mActiveNum = src.mActiveNum;
		mGaugeText.text = string.Format("{0:00}", mActiveNum - Global.SettingVictory);
		mGaugeText.color = new Color(1, 1, 1, 1);

	}

	/// <summary>
	/// 更新
	/// </summary>
	void Update()
	{
		// Runs on Unity's own Update, separate from ManualUpdate, and keeps the shadow 5 units
		// below the character.
		Vector2 pos = GetCharacter().GetPos();
		mShadow.transform.localPosition = new Vector3(pos.x, pos.y - 5, 0);
	}

	/// <summary>
	/// フレーム時間ごとに呼ばれる更新
	/// </summary>
	/// <returns>連鎖数（始めに消したブロックの数 + 連鎖数）</returns>
	public int ManualUpdate()
	{
		// A new grab is searched for only on the unreversed floor with nothing held and no float
		// block; other floors get mNowClick from mCom or from network messages further down.
		if (mNowClick == null && !mFloatBlock.IsActive() && !IsReverse()) {
			if (Global.GetClick()) {
				// ブロックをつかむ
				Vector2 clickpos = Global.GetClickPos();
				RectTransform cr = mCanvas.GetComponent<RectTransform>();
				Vector2 ss = cr.localScale;

				// Converts screen pixels to canvas-local units by moving the origin to the screen
				// centre and then undoing the canvas scale.
				clickpos.x -= Global.ScreenWidth() / 2;
				clickpos.y -= Global.ScreenHeight() / 2;
				clickpos.x *= 1 / ss.x;
				clickpos.y *= 1 / ss.y;

				int ex0 = Pos2BlockX(clickpos.x, mReverse);
				int ey0 = Pos2BlockY(clickpos.y, mReverse);
				// Searches 3 columns by 4 rows around the hit cell for the filled block whose
				// centre is nearest the click. A block only counts within 0.75 block horizontally
				// and 1.5 blocks vertically; if none qualifies, mNowClick stays null.
				float minlen = 999999;
				Block minblock = null;
				for (int j = ey0 - 1; j <= ey0 + 2; j++) {
					for (int i = ex0 - 1; i <= ex0 + 1; i++) {
						Block b = GetBlock(i, j);
						if (b == null) continue;
						if (b.IsNone()) continue;
						Vector2 blockpos = b.transform.localPosition;
						// 横位置のチェック
						if (Mathf.Abs(clickpos.x - blockpos.x) > Global.BlockSizeW * 0.75) continue;
						// 縦位置のチェック
						if (Mathf.Abs(clickpos.y - blockpos.y) > Global.BlockSizeH * 1.5f) continue;
						float len = (clickpos - blockpos).magnitude;
						if (len < minlen) {
							minlen = len;
							minblock = b;
						}
					}
				}
				mNowClick = minblock;
			}
		}

		int min = mActiveNum - Global.SettingVictory;
		if (min <= 0) min = 0;
		// While in danger, the gauge blinks between red and white every 30 counts of mDangerTime.
		// Only the unreversed floor changes the BGM pitch.
		if (IsDanger()) {
			if (!mReverse) SingletonMonoBehaviour<Global>.Instance.BGMPitch(1.25f);
			if (mDangerTime / 30 % 2 == 0)
				mGaugeText.color = new Color(1, 0, 0, 1);
			else
				mGaugeText.color = new Color(1, 1, 1, 1);
			mDangerTime++;
		} else {
			if (!mReverse) SingletonMonoBehaviour<Global>.Instance.BGMPitch(1f);
			mGaugeText.color = new Color(1, 1, 1, 1);
		}
		// Step1 runs before the grab checks and Step0, so this frame's clears, drops and refills
		// are already applied when a press is considered; its result becomes ManualUpdate's return
		// value.
		int fstep0 = UpdateSub();
		if (IsCom()) {
			mCom.ManualUpdate();
		}
		GetCharacter().ManualUpdate();
		// A COM floor takes its grab from mCom every frame, replacing anything set earlier in this
		// call.
		if (IsCom()) mNowClick = mCom.GetNowClick();
		if (mNowClick) {
			// L filled cells put the column top at row mHeight-L; a grab below its top three cells
			// is moved up to row mHeight-L+2. Example: mHeight 12, L 8: rows up to 6 are kept and
			// row 9 becomes row 6.
			if (mHeight - mNowClick.Y > mLineCount[mNowClick.X] - 3) {
				// 他のプレイヤーが押した
			} else {
				mNowClick = GetBlock(mNowClick.X, mHeight - mLineCount[mNowClick.X] + 3 - 1);
			}

			// The grab is dropped when the block is neither idle nor extending, is a dummy, lies
			// in the delete zone rows, or while a float block or refill is running.
			bool clickcancel_flg = false;
			if (!mNowClick.IsIdle() && !mNowClick.IsExtent()) {
				clickcancel_flg = true;
			}else if (mNowClick.IsDummy()) {
				clickcancel_flg = true;
			} else if (mNowClick.Y < Global.DELETE_ZONE) {
				// より上にはクリックさせない
				clickcancel_flg = true;
			} else if (mFloatBlock.IsActive()) {
				// 浮きブロック中はクリックさせない
				clickcancel_flg = true;
			} else if (mStep1 == Step1.AddLine) {
				// 補充中はクリックさせない
				clickcancel_flg = true;
			}
			if (clickcancel_flg) {
				if (mNowClick != null) {
					mNowClick.ClickCancel();
					mNowClick = null;
				}
			}
		}
		bool blockInfoSent = false;
		// The sender reports grabs only when they change, as "x,y" or "-1,-1" for none. Each
		// pending GLO message forces the count to the victory value and raises mGameOver.
		if (IsNetSender()) {
			// ブロック情報
			if (mNowClick != mNowClickOld) {
				if (mNowClick == null) {
					SingletonMonoBehaviour<Network>.Instance.Send("GNC", "-1,-1");
				} else {
					SingletonMonoBehaviour<Network>.Instance.Send("GNC", ""+mNowClick.X+","+mNowClick.Y);
				}
			}
			// ゲームオーバー情報
			while (SingletonMonoBehaviour<Network>.Instance.Receive("GLO") != null) {
				mActiveNum = Global.SettingVictory;
				mGameOver = true;
				mGaugeText.text = string.Format("{0:00}", 0);
			}
		} else if (IsNetRecever()) {
			// ブロック情報
			while (SingletonMonoBehaviour<Network>.Instance.Receive("GNC") != null) {
				string[] rcv = SingletonMonoBehaviour<Network>.Instance.GetReceivedData().Split(new char[]{ ',' });
				int[] v = new int[2];
				if (!TryParseInts(rcv, v)) continue;
				int x = v[0];
				int y = v[1];
				if (x < 0 && y < 0) {
					mNowClickNet = null;
				} else {
					mNowClickNet = GetBlock(x, y);
				}
			}
			mNowClick = mNowClickNet;
			// 押し下げ情報（伸長開始）
			while (SingletonMonoBehaviour<Network>.Instance.Receive("GES") != null) {
				string[] rcv = SingletonMonoBehaviour<Network>.Instance.GetReceivedData().Split(new char[]{ ',' });
				int[] v = new int[3];
				if (!TryParseInts(rcv, v)) continue;
				// A press start is accepted only for a cell inside the grid with size 0 to 3, the
				// most a float block holds.
				if (GetBlock(v[0], v[1]) == null || v[2] < 0 || v[2] > 3) continue;
				mExtentX0 = v[0];
				mExtentY0 = v[1];
				mExtentSize = v[2];
				mNowClick = mNowClickNet = GetBlock(mExtentX0, mExtentY0);
				mExtentYClick = 0;
				mOftYNet = 0;
				mBlockRect.SetSize(mExtentSize);
				mBlockRect.SetPos(new Vector2(mNowClick.transform.localPosition.x, mNowClick.transform.localPosition.y));
				mStep0 = Step0.Extent;
			}
			// 押し下げ情報（押し下げ中）
			while (SingletonMonoBehaviour<Network>.Instance.Receive("GED") != null) {
				string[] rcv = SingletonMonoBehaviour<Network>.Instance.GetReceivedData().Split(new char[]{ ',' });
				int[] v = new int[2];
				float oft;
				// Depth arrives as the third field and is negated, matching the mirrored floor
				// where Extent keeps offsets at or below zero; Extent then uses it in place of
				// pointer movement.
				if (!TryParseInts(rcv, v) || rcv.Length < 3 || !Single.TryParse(rcv[2], out oft)) continue;
				Block blk = GetBlock(v[0], v[1]);
				if (blk == null) continue;
				mOftYNet = -oft;
				mNowClick = mNowClickNet = blk;
				mStep0 = Step0.Extent;
			}
			// 押し下げ、浮上ブロック情報
			while (SingletonMonoBehaviour<Network>.Instance.Receive("GEC") != null) {
				string[] rcv = SingletonMonoBehaviour<Network>.Instance.GetReceivedData().Split(new char[]{ ',' });
				Block.Type[] ts = new Block.Type[3];
				int[] v = new int[6];
				if (!TryParseInts(rcv, v)) continue;
				// The payload has six integers: column, row, size and three block types. The float
				// block is built straight from the sent types, and blockInfoSent makes the Extent
				// case finish the lift without re-checking the column.
				if (GetBlock(v[0], v[1]) == null || v[2] < 0 || v[2] > ts.Length) continue;
				mExtentX0 = v[0];
				mExtentY0 = v[1];
				mExtentSize = v[2];
				ts[0] = (Block.Type)v[3];
				ts[1] = (Block.Type)v[4];
				ts[2] = (Block.Type)v[5];
				mNowClick = mNowClickNet = GetBlock(mExtentX0, mExtentY0);
				MakeFloatBlockMain(mExtentX0, mExtentY0, mExtentSize, ts);
				blockInfoSent = true;
				mStep0 = Step0.Extent;
			}
		}

		switch (mStep0) {
		case Step0.Idle:
			if (IsNetRecever()) {
				// 受け取り専用なのでスルー
				break;
			}
			if (mNowClick != null && mNowClick.IsIdle()) {
				// A press starts only within the top three filled cells, the same band the
				// redirect above enforces.
				if (mHeight - mNowClick.Y > mLineCount[mNowClick.X] - 3) {
					// 押し下げ開始
					mExtentYClick = Global.GetClickPos().y;
					mExtentX0 = mNowClick.X;
					mExtentY0 = mNowClick.Y;
					bool none = false;
					int nonecount = 0;
					// Scanning up from the pressed row, every cell must be idle and no filled cell
					// may sit above an empty one; otherwise the press is cancelled.
					for (int j = mExtentY0; j >= 0; j--) {
						if (GetBlock(mExtentX0, j).IsNone()) {
							nonecount++;
						}
						if (!GetBlock(mExtentX0, j).IsIdle()) {
							none = true;
							break;
						}
						if (!GetBlock(mExtentX0, j).IsNone() && nonecount > 0) {
							none = true;
							break;
						}
					}
					if (none) {
						mNowClick.ClickCancel();
						mNowClick = null;
						break;
					}
					// Press size counts consecutive filled idle cells going up from the pressed
					// row, at most 3, e.g. two filled cells then an empty one gives 2.
					int cnt = 0;
					for (int j = mExtentY0; j >= mExtentY0 - 2; j--) {
						if (GetBlock(mExtentX0, j).IsNone()) break;
						if (!GetBlock(mExtentX0, j).IsIdle()) break;
						cnt++;
					}
					mExtentSize = cnt;
					// Every cell from the pressed row up to row 0, empty ones included, is marked
					// extending so the whole column moves together with SetOftY.
					for (int j = mExtentY0; j >= 0; j--) {
						GetBlock(mExtentX0, j).SetExtent();
					}
					mBlockRect.SetSize(mExtentSize);
					mBlockRect.SetPos(new Vector2(mNowClick.transform.localPosition.x, mNowClick.transform.localPosition.y));
					if (IsNetSender()) {
						SingletonMonoBehaviour<Network>.Instance.Send("GES", ""+mExtentX0+","+mExtentY0+","+mExtentSize);
					}
					mOftYNet = 0;
					mStep0 = Step0.Extent;
				}
			}
			break;
		case Step0.Extent:
			mBlockRect.Active(true);
			if (mNowClick != null) {
				// ブロックの長さを決める
				float oftyy = Global.GetClickPos().y - mExtentYClick;
				Canvas canvas = GetCanvas();
				RectTransform cr = canvas.GetComponent<RectTransform>();
				Vector2 ss = cr.localScale;
				oftyy *= 1 / ss.y;
				// COM対戦の場合、自動でブロックを伸縮させます
				if (IsCom()) {
					float y = GetBlock(mExtentX0, mExtentY0).GetOftY();
					y += 4f * (mReverse ? -1 : 1);
					oftyy = y;
				}
				// Depth is clamped to one direction: never negative on a normal floor and never
				// positive on a reversed one.
				if (mReverse) {
					if (oftyy > 0) oftyy = 0;
				} else {
					if (oftyy < 0) oftyy = 0;
				}

				if (IsNetSender()) {
					// 送信専用
					if (mExtentSend > 3) {
						SingletonMonoBehaviour<Network>.Instance.Send("GED", ""+mNowClick.X+","+mNowClick.Y+","+(oftyy));
						mExtentSend = 0;
					}
				} else if (IsNetRecever()) {
					// 受信専用なので上書き
					oftyy = mOftYNet;
				}
				for (int j = mExtentY0; j >= 0; j--) {
					GetBlock(mExtentX0, j).SetOftY(oftyy);
				}

				mBlockRect.SetPos(new Vector2(mNowClick.transform.localPosition.x, mNowClick.transform.localPosition.y));
				if (!IsNetRecever()) {
					// Half a block of depth triggers the lift, e.g. with H 40 an offset of 20.
					if (Mathf.Abs(oftyy) >= Global.BlockSizeH / 2f) {
						blockInfoSent = true;
					}
				}
				if (blockInfoSent) {
					// ブロック伸縮を断念する
					if (!IsNetRecever()) {
						// MakeFloatBlock fails if any of the size cells is empty or busy, and the
						// press is then cancelled; with size 0 its loop does nothing and it
						// succeeds.
						if (!MakeFloatBlock(mExtentX0, mExtentY0, mExtentSize)) {
							mNowClick.ClickCancel();
							mNowClick = null;
							mStep0 = Step0.Idle;
							break;
						}
					}
					// 浮こうとした、伸長中のブロックは元に戻す
					for (int j = mExtentY0; j >= 0; j--) {
						Block b = GetBlock(mExtentX0, j);
						b.SetIdle();
						b.SetOftY(0);
						b.SetOftX(0);
						b.ClickCancel();
						b.SetBlockType(Block.Type.None);
					}
					mChkReq = true;
					if (IsNetSender()) {
						SingletonMonoBehaviour<Network>.Instance.Send("GEC", ""+mExtentX0+","+mExtentY0+","+mExtentSize+","+(int)mFloatBlock.GetBlockType(0)+","+(int)mFloatBlock.GetBlockType(1)+","+(int)mFloatBlock.GetBlockType(2));
					}
					// The local human floor darkens its whole grid while the float block is held;
					// the FloatBlock case undoes this.
					if (!IsCom() && !IsNetRecever()) {
						for (int j = 0; j < mWidth; j++) {
							for (int i = 0; i < mHeight; i++) {
								GetBlock(j, i).SetDark(true);
							}
						}
					}
					// The float block starts at the pressed cell's position plus the current
					// depth, so it continues from where the press left it.
					Vector2 pos = GetBlock(mExtentX0, mExtentY0).GetPos();
					pos.y += oftyy;
					mFloatBlock.SetPos(pos);
					mBlockRect.SetPos(pos);
					mFloatBlock.SetNetTgtPos(pos);
					mStep0 = Step0.FloatBlock;
					break;
				}
			} else {
				// With nothing held, a release without vertical movement restores the column at
				// once; otherwise the column springs back through ExtentStop.
				mBlockRect.Active(false);
				if (Mathf.Abs(Global.GetClickPos().y - mExtentYClick) < Mathf.Epsilon) {
					// 変化がないなら戻す
					for (int j = mExtentY0; j >= 0; j--) {
						GetBlock(mExtentX0, j).SetOftY(0);
						GetBlock(mExtentX0, j).SetOftX(0);
						GetBlock(mExtentX0, j).ClickCancel();
						if (GetBlock(mExtentX0, j).IsExtent()) {
							GetBlock(mExtentX0, j).SetIdle();
						}
					}
					mStep0 = Step0.Idle;
				}else {
					mStep0 = Step0.ExtentStop;
					mExtentTime = 0;
				}
			}
			break;
		case Step0.ExtentStop:
			// Offsets halve every frame, e.g. 16, 8, 4, 2, until 4 time units have passed. Then
			// the column returns to idle and its filled blocks play Trembling.
			if (mExtentTime >= 4) {
				for (int j = mExtentY0; j >= 0; j--) {
					GetBlock(mExtentX0, j).SetIdle();
					GetBlock(mExtentX0, j).SetOftY(0);
					GetBlock(mExtentX0, j).SetOftX(0);
					if (!GetBlock(mExtentX0, j).IsNone()) {
						GetBlock(mExtentX0, j).AnimPlay("Trembling");
					}
				}
				mExtentTime = 0;
				mStep0 = Step0.Idle;
			} else {
				// アニメ
				for (int j = mExtentY0; j >= 0; j--) {
					float oftyy = GetBlock(mExtentX0, j).GetOftY();
					oftyy *= 0.5f;
					GetBlock(mExtentX0, j).SetOftY(oftyy);
				}
			}
			break;
		case Step0.FloatBlock:
			// On success FixAndDelete places the float block's contents; on error it and the frame
			// are just hidden. If Step1 is idle and something now hangs over a gap, the fall
			// starts immediately.
			if (mFloatBlock.ManualUpdate() || mFloatBlock.IsError()) {
				if (!mFloatBlock.IsError()) {
					mFloatBlock.FixAndDelete();
				}else {
					mFloatBlock.Active(false);
					mBlockRect.Active(false);
				}
				if (!IsCom() && !IsNetRecever()) {
					for (int j = 0; j < mWidth; j++) {
						for (int i = 0; i < mHeight; i++) {
							GetBlock(j, i).SetDark(false);
						}
					}
				}

				if (IsStep1Idle() && BlockDropCheck() > 0) {
					mStep1 = Step1.Drop;
					mTime = 0;
					mDropTime = 0;
				}
				mStep0 = Step0.Idle;
				mExtentTime = 0;
			}
			break;
		}
		// mNowClickOld lets the sender detect grab changes next frame; once the pointer is up, the
		// grab is cleared.
		mNowClickOld = mNowClick;
		if (!Global.GetClick()) {
			mNowClick = null;
		}
		// All three timers advance by Global.FpsRate() per call, so thresholds such as 3, 4 and
		// TIME_ADD_LINE are in those units.
		mExtentTime += Global.FpsRate();
		mTime += Global.FpsRate();
		mExtentSend += Global.FpsRate();

		return fstep0;
	}

	/// <summary>
	/// フレーム時間ごとに呼ばれる更新のサブ
	/// </summary>
	/// <returns>一回ブロックを消した場合、連鎖数（始めに消したブロックの数 + 連鎖数）</returns>
	int UpdateSub()
	{
		// ret stays 0 unless a delete check in this call found lines, so callers see a nonzero
		// count only on frames where a clear starts.
		int ret = 0;

		// mAddLineOftY is nonzero only during the AddLine rise. mBusyUpdateSub stays true unless
		// the Idle case reaches its quiet branch, and the opponent checks it before declaring game
		// over.
		mAddLineOftY = 0;
		mBusyUpdateSub = true;
		string rcvLine = null;
		// ネットワーク対戦時の受取専用STEP1処理
		// （送信はTIME_ADD_LINE時に全行送ることで省略）
		if (IsNetRecever()) {
			// 補充情報
			if (SingletonMonoBehaviour<Network>.Instance.Receive("GAL") != null) {
				string data = SingletonMonoBehaviour<Network>.Instance.GetReceivedData();
				// IsDigits guarantees that the first mWidth characters are digits, so the
				// single-character Int32.Parse below cannot throw; only nonzero digits overwrite a
				// dummy block's type.
				if (IsDigits(data, mWidth)) {
					for (int i = 0; i < mWidth; i++) {
						int curl = Int32.Parse(data.Substring(i, 1));
						Block b = mDummyBlocks[i].GetComponent<Block>();
						if ((int)b.GetBlockType() != curl) {
							if (curl > 0) {
								b.SetBlockType((Block.Type)curl);
							}
						}
					}
					mStep1 = Step1.AddLine;
					mTime = 0;
				}
			}
			// フロア情報（ブロック情報）
			// 同じフレーム単位には処理しないことに注意
			while (SingletonMonoBehaviour<Network>.Instance.Receive("GFS") != null) {
				string data = SingletonMonoBehaviour<Network>.Instance.GetReceivedData();
				// Only the last valid full-grid string is kept, and it is applied in the Idle
				// quiet branch only when no block is busy and no press is active.
				if (IsDigits(data, mWidth * mHeight)) rcvLine = data;
			}
		}
		switch (mStep1) {
		case Step1.Idle:
			// Reaching Idle ends any chain, so the next clear starts again from break1.
			mChainCount = 0;
			if (mChkReq) {
				// A line of three found after a move starts Delete with a sound picked by chain
				// step, clamped to break1..break6. mChkReq stays set, so the check repeats when
				// Idle returns.
				ret = BlockDeleteCheck();
				if (ret > 0) {
					// 消去するブロックがあった
					int breakNo = mChainCount + 1;
					if (breakNo < 1) breakNo = 1;
					if (breakNo > 6) breakNo = 6;
					SingletonMonoBehaviour<Global>.Instance.SEPlay("break" + breakNo);
					mChainCount++;	// 始めのだけだったら1から
					mStep1 = Step1.Delete;
					mTime = 0;
					break;
				}
				mChkReq = false;
			}
			// 通常のブロック消し
			int delcount = 0;
			// Every idle filled block in the top DELETE_ZONE rows is destroyed; single-player
			// unreversed floors gain 50 score per block with a popup.
			for (int j = 0; j < Global.DELETE_ZONE; j++) {
				for (int i = 0; i < mWidth; i++) {
					if (GetBlock(i, j).IsNone()) continue;
					if (!GetBlock(i, j).IsIdle()) continue;
					GetBlock(i, j).SetDestroy();
					if (!Global.IsNetwork() && !mReverse) {
						int bs_score = 50;
						Global.Score += bs_score;
						MiniScore ms = ((GameObject)(Instantiate(Resources.Load("Objects/MiniScore")))).GetComponent<MiniScore>();
						ms.SetScore(bs_score);
						ms.transform.SetParent(mEffectBase.transform);
						ms.transform.localScale = Vector3.one;
						ms.transform.localPosition = GetBlock(i, j).transform.localPosition;
					}
					delcount++;
				}
			}
			if (delcount > 0) {
				SingletonMonoBehaviour<Global>.Instance.SEPlay("delete");
				mStep1 = Step1.Delete;
				mTime = 0;
			} else if (mAddLineReq > 0) {
				// ブロックの補充
				if (IsStep0Extent()) ForceFixColumn(mExtentX0);
				string ss = string.Empty;
				for (int i = 0; i < mWidth; i++) {
					// New colours are chosen at row mHeight, so SameBlockCheck with chkdummy
					// compares against the dummy row and the grid above; the sender joins them
					// into one digit per column.
					Block.Type t = GetRandomBlock(i, mHeight);
					Block b = mDummyBlocks[i].GetComponent<Block>();
					b.SetBlockType(t);
					b.SetOftY(0);
					b.SetOftX(0);
					if (IsNetSender()) {
						ss = ss + "" + ((int)t);
					}
				}
				if (IsNetSender()) {
					SingletonMonoBehaviour<Network>.Instance.Send("GAL", "" + ss);
				} else if (IsNetRecever()) {
					// 受け取り側が補充したいならば信じません
					mAddLineReq = 0;
					break;
				}
				SingletonMonoBehaviour<Global>.Instance.SEPlay("upblock");

				mStep1 = Step1.AddLine;
				mTime = 0;
				// One request is used per refill; remaining requests run on later Idle passes.
				mAddLineReq--;
			} else {
				mBusyUpdateSub = false;
				// フロアをスキャンして残りブロック数を数える
				mActiveNum = 0;
				bool fixBlockExist = false;
				for (int j = 0; j < mHeight; j++) {
					for (int i = 0; i < mWidth; i++) {
						if (!GetBlock(i, j).IsNone()) {
							mActiveNum++;
							// A filled block with an empty cell below it sends the machine to
							// DropCheck; the scan goes on, so every remaining block is counted.
							if (j < mHeight - 1) {
								if (GetBlock(i, j + 1).IsNone()) {
									mStep1 = Step1.DropCheck;
									mTime = 0;
								}
							}
						}
						if (!GetBlock(i, j).IsIdle()) {
							fixBlockExist = true;
						}
					}
				}
				// The sender sends the grid as mHeight*mWidth digits row by row, at most once per
				// 30 time units, only when nothing is busy. The receiver overwrites its grid from
				// the latest string; a cell with SyncCounter above 0 skips that snapshot and
				// decrements the counter instead.
				mFSyncTime += Global.FpsRate();
				if (!fixBlockExist && IsStep0Idle()) {
					if (IsNetSender()) {
						// 送信
						if (mFSyncTime > 30) {
							string ss = string.Empty;
							for (int j = 0; j < mHeight; j++) {
								for (int i = 0; i < mWidth; i++) {
									int v = (int)GetBlock(i, j).GetBlockType();
									ss = ss + "" + v;
								}
							}
							SingletonMonoBehaviour<Network>.Instance.Send("GFS", "" + ss);
							mFSyncTime = 0;
						}
					} else if (IsNetRecever() && rcvLine != null) {
						// 受信
						int cnt = 0;
						for (int j = 0; j < mHeight; j++) {
							for (int i = 0; i < mWidth; i++) {
								// The digits here were checked by IsDigits when rcvLine was
								// stored, so these parses cannot throw.
								int v = Int32.Parse(rcvLine.Substring(cnt, 1));
								if (GetBlock(i, j).SyncCounter > 0) {
									GetBlock(i, j).SyncCounter--;
								} else {
									GetBlock(i, j).SetBlockType((Block.Type)v);
								}
								cnt++;
							}
						}
						rcvLine = null;
					}
				}

				// mGameOver is recomputed on every quiet pass: it is true once the count reaches
				// the victory value, provided no float block is held and the opponent is not in
				// its own UpdateSub work.
				mGameOver = false;
				int min = mActiveNum - Global.SettingVictory;
				if (min <= 0) {
					min = 0;
					if (!IsStep0FloatBlock() && !mOpponent.IsBusyUpdateSub()) {
						// ヒロイン到達
						mGameOver = true;
						// The receiving floor sends GLO, and the other side's sender floor turns
						// it into its own game over.
						if (IsNetRecever()) {
							//送信
							SingletonMonoBehaviour<Network>.Instance.Send("GLO", string.Empty);
						}
					}
				}
				// e.g. 25 active blocks with victory 20 show 05, and anything at or below the
				// victory count shows 00.
				mGaugeText.text = string.Format("{0:00}", min);
			}
			break;
		case Step1.Delete:
			// Stays in Delete until no cell in the grid is still deleting.
			if (BlockDeleteUpdate()) {
				mStep1 = Step1.DropCheck;
				mTime = 0;
			}
			break;
		case Step1.DropCheck:
			// Either starts the fall or, when nothing is left hanging, refreshes the column counts
			// and returns to Idle.
			if (BlockDropCheck() > 0) {
				mStep1 = Step1.Drop;
				mTime = 0;
				mDropTime = 0;
			} else {
				// その列の残りブロック数を更新
				for (int i = 0; i < mWidth; i++) {
					int cnt = 0;
					for (int j = 0; j < mHeight; j++) {
						if (!GetBlock(i, j).IsNone()) cnt++;
					}
					mLineCount[i] = cnt;
				}
				mStep1 = Step1.Idle;
				mTime = 0;
			}
			break;
		case Step1.Drop:
			// When a fall lands, a new line of three counts as the next chain step, e.g. the
			// second clear in a chain plays break2.
			if (BlockDropUpdate()) {
				ret = BlockDeleteCheck();
				if (ret > 0) {
					// 消去するブロックがあった
					int breakNo = mChainCount + 1;
					if (breakNo < 1) breakNo = 1;
					if (breakNo > 6) breakNo = 6;
					SingletonMonoBehaviour<Global>.Instance.SEPlay("break" + breakNo);
					mChainCount++;
					for (int i = 0; i < mWidth; i++) {
						int cnt = 0;
						for (int j = 0; j < mHeight; j++) {
							if (!GetBlock(i, j).IsNone()) cnt++;
						}
						mLineCount[i] = cnt;
					}
					mStep1 = Step1.Delete;
					mTime = 0;
					break;
				}
				mStep1 = Step1.Idle;
				mTime = 0;
			}
			break;
		case Step1.AddLine:
			// After TIME_ADD_LINE units each row takes the type of the row below, and cells that
			// are being deleted or destroyed come up as empty. The bottom row takes the dummy row,
			// the dummy row empties, and row 0's old contents are dropped.
			if (mTime >= TIME_ADD_LINE) {
				for (int j = 0; j < mHeight; j++) {
					for (int i = 0; i < mWidth; i++) {
						Block.Type t = Block.Type.None;
						if (j < mHeight - 1) {
							t = GetBlock(i, j + 1).GetBlockType();
							if (GetBlock(i, j + 1).IsDelete() || GetBlock(i, j + 1).IsDestroy()) {
								t = Block.Type.None;
							}
						} else {
							t = mDummyBlocks[i].GetComponent<Block>().GetBlockType();
							mDummyBlocks[i].GetComponent<Block>().SetOftY(0);
							mDummyBlocks[i].GetComponent<Block>().SetBlockType(Block.Type.None);
						}
						GetBlock(i, j).SetBlockType(t);
						GetBlock(i, j).SetOftY(0);
						GetBlock(i, j).SetOftX(0);
						GetBlock(i, j).SetIdle();
					}
				}
				for (int i = 0; i < mWidth; i++) {
					int cnt = 0;
					for (int j = 0; j < mHeight; j++) {
						if (!GetBlock(i, j).IsNone()) cnt++;
					}
					mLineCount[i] = cnt;
				}
				// The same chain rules as Drop then apply: a line clears, otherwise gaps fall,
				// otherwise Idle; COM is reset because the grid moved.
				ret = BlockDeleteCheck();
				if (ret > 0) {
					// 消去するブロックがあった
					int breakNo = mChainCount + 1;
					if (breakNo < 1) breakNo = 1;
					if (breakNo > 6) breakNo = 6;
					SingletonMonoBehaviour<Global>.Instance.SEPlay("break" + breakNo);
					mChainCount++;
					mStep1 = Step1.Delete;
					mTime = 0;
				} else if (BlockDropCheck() > 0) {
					// 消去するブロックがなかったので、落下するブロックがあった
					mStep1 = Step1.Drop;
					mTime = 0;
					mDropTime = 0;
				} else {
					mStep1 = Step1.Idle;
					mTime = 0;
				}
				if (IsCom()) {
					mCom.Reset();
				}
			} else {
				// Until then the grid and dummy row rise linearly, e.g. at mTime 2.5 of 5 with H
				// 40 the offset is 20, negated on reversed floors.
				if (mTime <= TIME_ADD_LINE) {
					// 上に持ち上げる
					float gx = mTime / TIME_ADD_LINE * Global.BlockSizeH * (mReverse ? -1 : 1);
					mAddLineOftY = gx;
					for (int j = 0; j < mHeight; j++) {
						for (int i = 0; i < mWidth; i++) {
							GetBlock(i, j).SetOftY(gx);
							if (j == mHeight - 1) {
								mDummyBlocks[i].GetComponent<Block>().SetOftY(gx);
							}
						}
					}
				}
			}
			break;
		}

		return ret;
	}

	/// <summary>
	/// 指定した列の伸長ブロックを強制的にクリアする
	/// </summary>
	/// <param name="x0">列のIndex</param>
	public void ForceFixColumn(int x0)
	{
		// Does nothing unless x0 is the pressed column and a press is active. Otherwise it ends
		// the press, hides the frame and resets every cell in the column, returning extending
		// cells to idle.
		if (x0 != mExtentX0) return;
		if (!IsStep0Extent()) return;
		mBlockRect.Active(false);
		mStep0 = Step0.Idle;
		mExtentTime = 0;
		if (mNowClick != null) {
			mNowClick.ClickCancel();
		}
		mNowClick = null;
		for (int j = 0; j < mHeight; j++) {
			GetBlock(x0, j).SetOftY(0);
			GetBlock(x0, j).SetOftX(0);
			GetBlock(x0, j).ClickCancel();
			if (GetBlock(x0, j).IsExtent()) {
				GetBlock(x0, j).SetIdle();
			}
		}
	}

	/// <summary>
	/// 浮きブロックの作成
	/// </summary>
	/// <returns>浮きに成功したらtrue</returns>
	/// <param name="x0">左上隅x</param>
	/// <param name="y0">左上隅y</param>
	/// <param name="size">長さ</param>
	bool MakeFloatBlock(int x0, int y0, int size)
	{
		Block.Type[] ts = new Block.Type[3];
		ts[0] = Block.Type.None;
		ts[1] = Block.Type.None;
		ts[2] = Block.Type.None;
		int j = 0;
		// Collects types upward from the pressed row, so ts[0] is the pressed cell and unused
		// slots stay None; it fails on an empty cell or one that is neither idle nor extending.
		for (int i = y0; i > y0 - size; i--) {
			Block b = GetBlock(x0, i);
			if (j < size) ts[j++] = b.GetBlockType();
			if (b.IsNone()) {
				return false;
			}
			if (b.IsIdle()) continue;
			if (b.IsExtent()) continue;
			return false;
		}
		MakeFloatBlockMain(x0, y0, size, ts);
		return true;
	}

	/// <summary>
	/// 実際に行っている浮きブロック化の作成
	/// </summary>
	/// <param name="x0">列</param>
	/// <param name="y0">行</param>
	/// <param name="size">長さ</param>
	/// <param name="types">種類（上から最大3個まで）</param>
	void MakeFloatBlockMain(int x0, int y0, int size, Block.Type[] types)
	{
		// 浮こうとした先のブロックを消す
		for (int j = 0; j < mHeight; j++) {
			// Every block in the column that is neither deleting nor collapsing goes back to idle
			// with no offset, and every block's grab is cancelled, before the float block is built
			// from types.
			Block b = GetBlock(x0, j);
			if (!b.IsDelete() && !b.IsCollapse()) {
				b.SetIdle();
				b.SetOftY(0);
				b.SetOftX(0);
			}
			b.ClickCancel();
		}
		mFloatBlock.Active(true);
		mFloatBlock.Init(size, types[0], types[1], types[2]);
		// The float block's first block becomes its held block.
		mFloatBlock.GetBlock(0).GetComponent<Block>().ClickSet();
		mFloatBlock.SetNowClick(mFloatBlock.GetBlock(0).GetComponent<Block>());
	}

	/// <summary>
	/// 横・縦で接した同系ブロックを削除するチェック処理
	/// </summary>
	/// <returns>削除したブロックの数</returns>
	int BlockDeleteCheck()
	{
		int i, j, k;
		for (j = 0; j < mHeight; j++) {
			for (i = 0; i < mWidth; i++) {
				// Only idle or check-marked blocks start a line. Each tests all eight directions
				// for two more of its colour, so diagonals count and a line is found from both of
				// its ends.
				if (!GetBlock(i, j).IsIdle() && !GetBlock(i, j).IsCheck()) continue;
				BlockDeleteCheckSub(i, j, -1, 0);
				BlockDeleteCheckSub(i, j, 0, -1);
				BlockDeleteCheckSub(i, j, 1, 0);
				BlockDeleteCheckSub(i, j, 0, 1);
				BlockDeleteCheckSub(i, j, -1, -1);
				BlockDeleteCheckSub(i, j, 1, -1);
				BlockDeleteCheckSub(i, j, 1, 1);
				BlockDeleteCheckSub(i, j, -1, 1);
			}
		}
		int cnt;
		int delcount = 0;
		// Blocks for which IsDeleteImmiedate is true are counted as deleted. All other filled
		// blocks count toward the column total and lose their check mark.
		for (i = 0; i < mWidth; i++) {
			cnt = 0;
			for (j = 0; j < mHeight; j++) {
				Block b = GetBlock(i, j);
				if (!b.IsNone()) {
					if (b.IsDeleteImmiedate()) {
						delcount++;
					}else {
						cnt++;
						if (b.IsCheck()) {
							b.SetIdle();
						}
					}
				}
			}
			mLineCount[i] = cnt;
		}
		return delcount;
	}

	/// <summary>
	/// 横・縦で三個つながっているものを消すのチェック
	/// </summary>
	/// <param name="x">始めのX</param>
	/// <param name="y">始めのY</param>
	/// <param name="xx">次のX方向加算値</param>
	/// <param name="yy">次のY方向加算値</param>
	void BlockDeleteCheckSub(int x, int y, int xx, int yy)
	{
		// The far cell is tested before the near one, then all three are marked, far to near.
		// Cells already deleting are skipped, so overlapping lines are not marked twice. An empty
		// start never matches, because SameBlockCheck rejects None cells; e.g. (2,5) with
		// direction (1,0) tests (4,5), then (3,5).
		Block.Type color = GetBlock(x, y).GetBlockType();
		if (SameBlockCheck(x + xx * 2, y + yy * 2, color, false)) {
			if (SameBlockCheck(x + xx, y + yy, color, false)) {
				Block b;
				b = GetBlock(x + xx * 2, y + yy * 2);
				if (b != null && !b.IsDelete()) {
					BlockDeleteEffect(b);
					b.SetDelete();
					// Deleting a block in the pressed column stops the press first.
					if (IsStep0Extent() && b.X == mExtentX0) ForceFixColumn(b.X);
				}
				b = GetBlock(x + xx, y + yy);
				if (b != null && !b.IsDelete()) {
					BlockDeleteEffect(b);
					b.SetDelete();
					if (IsStep0Extent() && b.X == mExtentX0) ForceFixColumn(b.X);
				}
				b = GetBlock(x, y);
				if (b != null && !b.IsDelete()) {
					BlockDeleteEffect(b);
					b.SetDelete();
					if (IsStep0Extent() && b.X == mExtentX0) ForceFixColumn(b.X);
				}
			}
		}
	}

	/// <summary>
	/// ブロックが消える時のエフェクト
	/// </summary>
	/// <param name="block">消えるブロック</param>
	void BlockDeleteEffect(Block block)
	{

		// Each deleted block gets a Star effect, and from the second chain step on also Stardust,
		// since mChainCount is still 0 during the first clear's check.
		Effect e = ((GameObject)Instantiate(Resources.Load("Objects/Effect"))).GetComponent<Effect>();
		e.transform.SetParent(mEffectBase.transform);
		e.Init(Effect.Type.Star, block);
		e.transform.localPosition = block.transform.localPosition;

		if (mChainCount > 0) {
			// 同じフレームに連続して消されたとき0はイヤ
			e = ((GameObject)Instantiate(Resources.Load("Objects/Effect"))).GetComponent<Effect>();
			e.transform.SetParent(mEffectBase.transform);
			e.Init(Effect.Type.Stardust, block);
			e.transform.localPosition = block.transform.localPosition;
		}

		if (IsCom() && !Global.IsNetwork()) {
			// Non-network COM floors add 100 × chain step per block to the shared score, e.g.
			// three blocks in the second step add 3 × 200 = 600; only reversed ones show a popup.
			int score = 100 * (mChainCount + 1);		// 初めの消したブロックが1連鎖
			Global.Score += score;
			if (!Global.IsNetwork() && mReverse) {
				// ネットワーク対戦時にはここで加算しない
				MiniScore ms = ((GameObject)(Instantiate(Resources.Load("Objects/MiniScore")))).GetComponent<MiniScore>();
				ms.SetScore(score);
				ms.transform.SetParent(mEffectBase.transform);
				ms.transform.localScale = Vector3.one;
				ms.transform.localPosition = block.transform.localPosition;
			}
		}
	}

	/// <summary>
	/// 横・縦で接した同系ブロックを削除する
	/// </summary>
	/// <returns>すべてのブロックが削除できた場合にtrue</returns>
	bool BlockDeleteUpdate()
	{
		// Returns false on the first cell still deleting; true means the Delete step can move on.
		for (int j = 0; j < mHeight; j++) {
			for (int i = 0; i < mWidth; i++) {
				if (GetBlock(i, j).IsDelete()) return false;
			}
		}
		return true;
	}

	/// <summary>
	/// 落ちてくるブロックのあるかのチェック
	/// </summary>
	/// <returns>落ちてくるブロックの個数</returns>
	int BlockDropCheck()
	{
		int i, j, nulls;
		int ret = 0;
		for (i = 0; i < mWidth; i++) {
			nulls = 0;
			bool r = false;
			// Columns are scanned bottom-up; each filled block with empty cells below is marked
			// falling at gap × H / TIME_BLOCK_DROP per unit, so every block lands in the same
			// time. For example, gap 2 and H 40 give 16 per unit, 80 over 5 units. A press in that
			// column is ended.
			for (j = mHeight - 1; j >= 0; j--) {
				if (GetBlock(i, j).IsNone()) nulls++;
				else if (nulls > 0) {
					Block b = GetBlock(i, j);
					if (IsStep0Extent() && i == mExtentX0) r = true;
					b.SetDrop();
					b.SetOftY(0);
					b.SetOftX(0);
					b.OftYY = -(nulls * Global.BlockSizeH / TIME_BLOCK_DROP) * (mReverse ? -1 : 1);
					ret++;
				}
			}
			if (r) ForceFixColumn(i);
		}
		return ret;
	}

	/// <summary>
	/// 落ちてくるブロック
	/// </summary>
	/// <returns>落下終了でtrue</returns>
	bool BlockDropUpdate()
	{
		// Falling blocks move by speed × FpsRate each call; once mDropTime reaches
		// TIME_BLOCK_DROP, BlockDropFix puts them into their cells.
		bool ret = false;
		mDropTime += Global.FpsRate();
		if (mDropTime >= TIME_BLOCK_DROP) {
			ret = true;
		}
		for (int i = 0; i < mWidth; i++) {
			for (int j = mHeight - 1; j >= 0; j--) {
				if (GetBlock(i, j).IsDrop()) {
					float oft = GetBlock(i, j).GetOftY();
					float yy = GetBlock(i, j).OftYY;
					GetBlock(i, j).SetOftY(oft + yy * Global.FpsRate());
				}
			}
		}
		if (ret) {
			BlockDropFix();
		}
		return ret;
	}

	/// <summary>
	/// ブロックの落下の最終チェック
	/// </summary>
	void BlockDropFix()
	{
		// Compacts each column downward: idx is the next landing row from the bottom, and a block
		// with a gap below moves to idx, marked for checking and trembling. Example: bottom-up A,
		// empty, B moves B into row mHeight-2.
		for (int i = 0; i < mWidth; i++) {
			int j;
			int nulls = 0;
			int idx = mHeight - 1;
			for (j = mHeight - 1; j >= 0; j--) {
				if (GetBlock(i, j).IsNone()) nulls++;
				else if (nulls > 0) {
					Block.Type t = GetBlock(i, j).GetBlockType();
					GetBlock(i, j).SetOftY(0);
					GetBlock(i, j).SetOftX(0);
					GetBlock(i, j).SetBlockType(Block.Type.None);
					GetBlock(i, j).SetIdle();
					GetBlock(i, idx).SetBlockType(t);
					GetBlock(i, idx).SetCheck();

					GetBlock(i, idx).AnimPlay("Trembling");
					
					idx--;
				}else if (GetBlock(i, j).IsIdle()) {
					idx--;
				}
			}
		}
	}

	/// <summary>
	/// 同じ色であるかのチェック
	/// </summary>
	/// <returns>一致したらtrue</returns>
	/// <param name="x">x</param>
	/// <param name="y">y</param>
	/// <param name="type">一致色</param>
	/// <param name="chkdummy">一番下一列目をチェックする場合はtrue</param>
	bool SameBlockCheck(int x, int y, Block.Type type, bool chkdummy)
	{
		// Columns outside the grid never match, and rows outside return null, except row mHeight,
		// which reads the dummy row when chkdummy is true. Empty cells never match, even when type
		// is None.
		if (x < 0 || x >= mWidth) return false;
		Block b = GetBlock(x, y);
		if (chkdummy) {
			if (y == mHeight) {
				b = mDummyBlocks[x].GetComponent<Block>();
			}
		}
		if (b) {
			if (b.GetBlockType() == Block.Type.None) return false;
			if (b.GetBlockType() == type) return true;
		}
		return false;
	}

	/// <summary>
	/// ブロックの配色決定
	/// </summary>
	/// <returns>色</returns>
	/// <param name="x">x</param>
	/// <param name="y">y</param>
	Block.Type GetRandomBlock(int x, int y)
	{
		Block.Type ret = Block.Type.Blue;
		// The six colours are shuffled, then the first one that would not complete two
		// same-coloured neighbours in any of the eight directions is used; if all six would, the
		// last one tried is returned.
		Block.Type[] c = new Block.Type[7] {
			Block.Type.Blue, Block.Type.Red, Block.Type.Green, Block.Type.Yellow, Block.Type.Purple, Block.Type.Orange, Block.Type.None
		};
		int i, x0, x1;
		int rand = 10 + mRandom.Rand(11);	// 攪乱（10-20回）
		for (i = 0; i < rand; i++) {
			x0 = mRandom.Rand(6);
			x1 = mRandom.Rand(6);
			ret = c[x1];
			c[x1] = c[x0];
			c[x0] = ret;
		}
		for (i = 0; i < 6; i++) {
			ret = c[i];
			// 横に二つ同じもの
			if (SameBlockCheck(x - 2, y, ret, true) && SameBlockCheck(x - 1, y, ret, true)) continue;
			// 上
			if (SameBlockCheck(x, y - 2, ret, true) && SameBlockCheck(x, y - 1, ret, true)) continue;
			// 横に二つ同じもの
			if (SameBlockCheck(x + 2, y, ret, true) && SameBlockCheck(x + 1, y, ret, true)) continue;
			// 下
			if (SameBlockCheck(x, y + 2, ret, true) && SameBlockCheck(x, y + 1, ret, true)) continue;
			// 左上 => 右下
			if (SameBlockCheck(x - 2, y - 2, ret, true) && SameBlockCheck(x - 1, y - 1, ret, true)) continue;
			// 右上 => 左下
			if (SameBlockCheck(x + 2, y - 2, ret, true) && SameBlockCheck(x + 1, y - 1, ret, true)) continue;
			// 右下 => 左上
			if (SameBlockCheck(x + 2, y + 2, ret, true) && SameBlockCheck(x + 1, y + 1, ret, true)) continue;
			// 左下 => 右上
			if (SameBlockCheck(x - 2, y + 2, ret, true) && SameBlockCheck(x - 1, y + 1, ret, true)) continue;
			break;
		}
		return ret;
	}

	/// <summary>
	/// 受信データを整数列として読み取る
	/// </summary>
	/// <returns>必要な個数をすべて読み取れたらtrue</returns>
	/// <param name="src">受信データ</param>
	/// <param name="dst">読み取り先</param>
	bool TryParseInts(string[] src, int[] dst)
	{
		// Fields beyond dst's length are ignored, e.g. "3,5,2" fills an int[2] with 3 and 5; on
		// failure dst may already be partly overwritten.
		if (src == null || src.Length < dst.Length) return false;
		for (int i = 0; i < dst.Length; i++) {
			if (!Int32.TryParse(src[i], out dst[i])) return false;
		}
		return true;
	}

	/// <summary>
	/// 先頭から指定文字数が数字であるか
	/// </summary>
	/// <returns>数字であればtrue</returns>
	/// <param name="s">文字列</param>
	/// <param name="len">文字数</param>
	bool IsDigits(string s, int len)
	{
		// Only the first len characters are checked, so longer strings pass; only ASCII 0–9 count
		// as digits.
		if (s == null || s.Length < len) return false;
		for (int i = 0; i < len; i++) {
			if (s[i] < '0' || s[i] > '9') return false;
		}
		return true;
	}

	void OnGUI()
	{
	}
}

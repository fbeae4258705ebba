/*
 * A computer player for one Floor: while active, each ManualUpdate call advances a four-step state
 * machine. SelectBlock tries the top one to three blocks of each own column, in each rotation,
 * against each opponent column, and keeps the candidate that CountEraseBlocks scores highest. When
 * the scan finishes, the chosen block is exposed through GetNowClick, and the code waits in
 * ExtentBlock for the parent's float step. FloatBlock then reports taps through GetNowTap and a
 * move vector through GetFloatMove, and Wait restarts the scan. Init must run before ManualUpdate
 * because it sizes the scratch arrays from the parent.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Com : MonoBehaviour {

	public bool			mActive = false;
	
	Floor				mParent = null;
	FloatBlock			mFloatBlock = null;


	int					mWidth;
	int					mHeight;
	/// <summary>
	/// Height of each column in the simulated grid, rebuilt by CountEraseBlocks and after each
	/// simulated collapse.
	/// </summary>
	int[]				mLineCount;
	/// <summary>
	/// Scratch copy of the opponent grid, indexed x+y*mWidth with row 0 at the top;
	/// CountEraseBlocks overwrites it on every call.
	/// </summary>
	Block.Type[]		mBlocks = null;

	private enum Step {
		SelectBlock,
		ExtentBlock,
		FloatBlock,
		Wait,

		Max
	};

	Step				mStep;
	int					mTime;
	/// <summary>
	/// Scan cursor: mLookX is the own column, mTgtX the opponent column, mNowSize the stack depth
	/// from 1 to 3; the Max fields hold the best candidate so far.
	/// </summary>
	int					mLookX;
	int					mTgtX;
	int					mNowSize;
	int					mMaxCount;
	int					mMaxLookX;
	int					mMaxTgtX;
	int					mMaxSize;
	int					mMaxLcnt;
	Block.Type			mMaxType;
	//擦るブロックの入れ替えをした回数
	int					mMaxSwcnt;

	//最小合計3っの何れかのブロックの横1っの検索時退避パラメータ
	int					mSingleLookX;
	int					mSingleTgtX;
	/// <summary>
	/// Starts at 9999 so that the first single-neighbour hit always wins; it is then the distance
	/// of that hit from the centre column.
	/// </summary>
	int					mSingleMin;

	Block				mNowClick;
	bool				mNowTap;
	Vector2				mFloatMove;

	int					mLevel;


	Block.Type GetBlock( int x , int y ){
		return mBlocks[x+y*mWidth];
	}

	public void Active( bool active ){
		mActive = active;
	}

	public Block GetNowClick(){
		return mNowClick;
	}

	public bool GetNowTap(){
		return mNowTap;
	}
	
	public Vector2 GetFloatMove(){
		return mFloatMove;
	}
	
	public void SetLevel( int level ){
		mLevel = level;
	}
	
	void ClearNow(){
		mLookX = 0;
		mTgtX = 0;
		mNowSize = 1;
	}
	
	void ClearMax(){
		mMaxLookX = 0;
		mMaxTgtX = 0;
		mMaxSize = 0;
		mMaxCount = 0;
		mMaxLcnt = 0;
		mMaxSwcnt = 0;
		mMaxType = Block.Type.None;
		mSingleLookX = -1;
		mSingleTgtX = -1;
		mSingleMin = 9999;
	}
	
	public void Reset(){
		ClearNow();
		ClearMax();
	}
	
	// Use this for initialization
	void Awake () {
		mStep = Step.SelectBlock;
		mLookX = 0;
		mTgtX = 0;
		mNowSize = 1;
		ClearNow();
		ClearMax();
		mNowClick = null;
		mFloatMove = new Vector2( 0,0 );
	}
	
	// Use this for initialization
	void Start () {
	}
	
	public void Init( Floor parent ){
		mParent = parent;
		mWidth = mParent.GetWidth();
		mHeight = mParent.GetHeight();
		mLineCount = new int[ mWidth ];
		mBlocks = new Block.Type[ mWidth*mHeight ];
		mFloatBlock = mParent.GetFloatBlock();
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void ManualUpdate(){
		if( !mActive ){
			return;
		}

		mNowTap = false;
		switch( mStep ){
		case Step.SelectBlock:
			int num = 1;
			// Candidates tried per frame: 3 at level 5 and up, 2 at level 4, 1 at levels 2–3, 1 on
			// every second frame at level 1 and every third at level 0; the count is scaled by
			// FpsRate and truncated, so level 4 at rate 0.5 gives 1.
			if( mLevel >= 5 ){
				num = 3;
			}else if( mLevel >= 4 ){
				num = 2;
				
			}else if( mLevel >= 2 ){
				num = 1;
			}else if( mLevel == 1 ){
				num = 0;
				if( mTime % 2 == 0 ){
					num = 1;
				}
			}else if( mLevel == 0 ){
				num = 0;
				if( mTime % 3 == 0 ){
					num = 1;
				}
			}
			num = (int)(num*Global.FpsRate());
			for( int cnt = 0 ; cnt < num ; cnt ++ ){
				// The cursor advances like an odometer (mLookX, then mTgtX, then mNowSize), so one
				// full pass is mWidth*mWidth*3 candidates before a decision is made.
				if( mLookX >= mWidth ){
					mLookX = 0;
					mTgtX ++;
					if( mTgtX >= mWidth ){
						mTgtX = 0;
						mNowSize ++;
						if( mNowSize > 3 ){
							mNowSize = 1;
							// The deepest of the chosen blocks in the own column, at row
							// top+mMaxSize-1, is the block that gets clicked.
							Block tmp = mParent.GetBlock( mMaxLookX, mHeight-mParent.GetLineCount(mMaxLookX)+mMaxSize-1);
							// Nothing scored; level 3 and up fall back to the top block that would
							// only touch one same-type neighbour, clicked without rotation. The
							// breaks here leave the for loop, and after ClearMax the next frame
							// rescans from the start.
							if( mMaxCount <= 0 ){
								//擦れなくても、最大数が一杯のところ
								if( mLevel >= 3 ){
									if( mSingleLookX >= 0 && mSingleTgtX >= 0 ){
										tmp = mParent.GetBlock( mSingleLookX, mHeight-mParent.GetLineCount(mSingleLookX) );
										if( tmp == null || tmp.IsNone() || !tmp.IsIdle() ){
											ClearMax();
											break;
										}
										mNowClick = tmp;
										mMaxTgtX = mSingleTgtX;
										mMaxCount = 1;
										mMaxSwcnt = 0;
										mStep = Step.ExtentBlock;
										break;
									}
								}
								ClearMax();
								break;
							}
							if( tmp == null || tmp.IsNone() || !tmp.IsIdle() ){
								ClearMax();
								break;
							}
							// Level 3 and up also reject the pick if the column height or the
							// clicked block's type changed since it was scored.
							if( mLevel >= 3 ){
								if( mParent.GetLineCount(mMaxLookX) != mMaxLcnt
								   || mMaxType != tmp.GetBlockType() ){
									ClearMax();
									break;
								}
							}
							mNowClick = tmp;
							mStep = Step.ExtentBlock;
							break;
						}
					}
				}

				//たて1だけから、たて3っの順で走査する
				//たてにあるので、モード毎でも順序は入れ替えできない
				Block[] blocks = new Block[mNowSize];
				int size = mNowSize;
				//mNowSizeより少ないところは、空として処理する
				int lcnt = mParent.GetLineCount( mLookX );
				// Empty own column: nothing to take, so move to the next column.
				if( lcnt<=0 ){
					mLookX ++;
					break;
				}
				// Columns shorter than mNowSize are tried with fewer blocks, so they repeat
				// smaller depths already scored.
				if( size > lcnt){
					size = lcnt;
				}
				bool breakFlg = false;
				// Any missing, empty or busy block among those taken rules out this column for
				// this target and depth.
				for( int i = 0 ; i < size ; i ++ ){
					blocks[i] = mParent.GetBlock( mLookX, mHeight - lcnt+i );
					if( blocks[i] == null ){
						breakFlg = true;
						break;
					}
					if( blocks[i].IsNone() ){
						breakFlg = true;
						break;
					}
					if( !blocks[i].IsIdle() ){
						breakFlg = true;
						break;
					}
				}
				if( breakFlg ){
					mLookX ++;
					break;
				}
				//共通
				int count = 0;
				int swcount = 0;
				// Each rotation is scored separately and swcount records how many turns reach it:
				// for three blocks, (1,2,0) is one turn and (2,0,1) is two. Ties keep the earlier
				// order because the test is strict.
				if( size == 1){
					count = CountEraseBlocks( mTgtX, blocks[0].GetBlockType(), blocks[0].GetBlockType(), blocks[0].GetBlockType(), mLookX, 1 );
				}else if( size == 2){
					count = CountEraseBlocks( mTgtX, blocks[0].GetBlockType(), blocks[1].GetBlockType(), blocks[1].GetBlockType(), mLookX, 2 );
					int t = CountEraseBlocks( mTgtX, blocks[1].GetBlockType(), blocks[0].GetBlockType(), blocks[1].GetBlockType(), mLookX, 2 );
					if( t > count){
						count = t;
						swcount = 1;
					}
				}else if( size == 3){
					count = CountEraseBlocks( mTgtX, blocks[0].GetBlockType(), blocks[1].GetBlockType(), blocks[2].GetBlockType(), mLookX, 3 );
					int t = CountEraseBlocks( mTgtX, blocks[1].GetBlockType(), blocks[2].GetBlockType(), blocks[0].GetBlockType(), mLookX, 3 );
					if( t > count){
						count = t;
						swcount = 1;
					}
					t = CountEraseBlocks( mTgtX, blocks[2].GetBlockType(), blocks[0].GetBlockType(), blocks[1].GetBlockType(), mLookX, 3 );
					if( t > count){
						count = t;
						swcount = 2;
					}
				}
				// Strict comparison starting from 0, so zero-score candidates are never stored and
				// the first best one is kept.
				if( count > mMaxCount){
					mMaxLookX = mLookX;
					mMaxTgtX = mTgtX;
					mMaxSize = size;
					mMaxCount = count;
					mMaxLcnt = lcnt;
					mMaxSwcnt = swcount;
					Block tmp = mParent.GetBlock( mMaxLookX, mHeight-mParent.GetLineCount(mMaxLookX)+mMaxSize-1);
					mMaxType = tmp.GetBlockType();
				}
				mLookX ++;
				mNowClick = null;
			}
			break;
		case Step.ExtentBlock:
			// Waits until the parent reports its float step; if the chosen block vanishes first,
			// the scan starts over.
			if( mParent.IsStep0FloatBlock() ){
				mStep = Step.FloatBlock;
				break;
			}
			if( mNowClick == null || mNowClick.IsNone() ){
				ClearNow();
				ClearMax();
				mStep = Step.SelectBlock;
				mNowClick = null;
				break;
			}
			break;
		case Step.FloatBlock:
			
			// Pending rotations are spent one tap per frame, with no movement, before any
			// horizontal move.
			if( mMaxSwcnt > 0 ){
				mNowTap = true;
				mMaxSwcnt --;
				mFloatMove = new Vector2( 0,0 );
				break;
			}
			Floor enemy = mParent.GetOpponent();

			Vector2 floatpos = mFloatBlock.GetPos();
			//これの同じだけを止まるまで探す
			//x位置を求める
			
			float tgtx = enemy.Block2PosX( mMaxTgtX, enemy.IsReverse() );
			float tgtbase = 0.0f;
			float tgtpow = 0.0f;
			float powinit = 6.0f;
			float powup = powinit*1.2f;
			if( mLevel == 2){
				powinit = 7.0f;
				powup = powinit*1.4f;
			}else if( mLevel == 3){
				powinit = 10.0f;
				powup = powinit*1.5f;
			}else if( mLevel == 4){
				powinit = 12.0f;
				powup = powinit*1.6f;
			}else if( mLevel >= 5){
				powinit = 16.0f;
				powup = powinit*2.0f;
			}
			powinit *= Global.FpsRate();
			powup *= Global.FpsRate();
			UnityEngine.Canvas canvas = mParent.GetCanvas();
			UnityEngine.RectTransform trans = canvas.GetComponent<UnityEngine.RectTransform>();
			Vector2 scale = trans.localScale;
			powinit *= scale.x;
			powup *= scale.y;
			Block single = mFloatBlock.GetBlock(0).GetComponent<Block>();
			mNowClick = single;
			// Within 1.5 steps of the target the block snaps to it and pushes vertically, with the
			// sign flipped for a reversed parent. At level 3, rate 1 and scale 1, the window is
			// 15.
			if( Mathf.Abs( tgtx - floatpos.x) <= powinit*1.5f ){
				tgtbase = 0.0f;
				mFloatBlock.SetPos( new Vector2( tgtx, mFloatBlock.GetPos().y ) );
				
				tgtpow = powup*(mParent.IsReverse()?-1:1);
			}else {
				if( tgtx > floatpos.x ){
					tgtbase = powinit;
				}
				else if( tgtx < floatpos.x ){
					tgtbase = -powinit;
				}
			}

			mFloatMove = new Vector2( tgtbase, tgtpow );
			// Contact ends the move and starts the Wait timer.
			if( mFloatBlock.IsContact() ){
				mStep = Step.Wait;
				mTime = 0;
				break;
			}
			break;
		case Step.Wait:
			if( !mFloatBlock.IsContact() ){
				mStep = Step.FloatBlock;
				mTime = 0;
				break;
			}
			mNowClick = null;
			// mTime counts frames since Wait began; after 30, the scan restarts only once the
			// opponent reports idle.
			if( mTime >= 30 ){
				Floor opponent = mParent.GetOpponent();
				if( opponent.IsStep1Idle() ){
					ClearNow();
					ClearMax();
					mStep = Step.SelectBlock;
					break;
				}
			}
			break;
		}
		mTime ++;
	}
	//自身か対面でたまたま消せるところがある、そこだけ登録すれば良い
	int CountEraseBlocks( int x0, Block.Type block0, Block.Type block1, Block.Type block2, int lookx, int size){
		// Copies the opponent grid into mBlocks and counts column heights. It returns 0 at once
		// if, in the target column, a cell below an empty cell is not idle.
		Floor enemy = mParent.GetOpponent();
		for( int x = 0 ; x < mWidth ; x ++){
			int lineCnt = 0;
			for( int y = 0 ; y < mHeight ; y ++ ){
				if( !enemy.GetBlock( x, y ).IsNone() ){
					lineCnt ++;
				}
				mBlocks[x+y*mWidth] = enemy.GetBlock( x, y).GetBlockType();
				//自分のブロックが乗る場所に、凍っててブロックが無かったら駄目
				if( x == x0 && y > 0 ){
					if( enemy.GetBlock( x, y-1).IsNone()
					   && !enemy.GetBlock( x, y).IsIdle() ){
						return 0;
					}
				}
			}
			mLineCount[x] = lineCnt;


		}
		//たて
		int y0 = mHeight-mLineCount[x0]-1;
		if( y0 - ( size - 1 ) < 0 ){
			//土台にできない場所
			return 0;
		}
		bool isSame = false;
		// block0 goes at y0 and later blocks stack upward. With one block, the single-neighbour
		// fallback nearest |x0-mWidth/2| is also recorded; for width 6, column 2 gives 1.
		if( size == 1 ){
			mBlocks[x0 + y0*mWidth] = block0;
			if( SimpleCheck( x0, y0 ) ){
				isSame = true;
			}
			//単体判定のところ
			if( SingleCheck( x0, y0 ) ){
				
				int now = Mathf.Abs( x0 - mWidth/2);
				if( mSingleMin > now){
					mSingleLookX = lookx;
					mSingleTgtX = x0;
					mSingleMin = now;
				}
			}
		}else if( size == 2 ){
			mBlocks[x0 + y0*mWidth] = block0;
			mBlocks[x0 + (y0-1)*mWidth] = block1;
			if( SimpleCheck( x0, y0 ) ){
				isSame = true;
			}
			if( SimpleCheck( x0, y0-1 ) ){
				isSame = true;
			}
		}else if( size == 3 ){
			mBlocks[x0 + y0*mWidth] = block0;
			mBlocks[x0 + (y0-1)*mWidth] = block1;
			mBlocks[x0 + (y0-2)*mWidth] = block2;
			if( SimpleCheck( x0, y0 ) ){
				isSame = true;
			}
			if( SimpleCheck( x0, y0-1 ) ){
				isSame = true;
			}
			if( SimpleCheck( x0, y0-2 ) ){
				isSame = true;
			}
		}
		int cnt = 0;
		// A full count runs only if a placed cell ends a line of three. Above level 2, one
		// follow-up chain after the collapse is added.
		if( isSame ){
			cnt = CountBlocsDeleteCheck();
			if( mLevel > 2){
				//同じのでブロックが消えた時はもう一回確認する
				if( cnt > 0 ){
					cnt += CountBlocsDeleteCheck();
				}
			}
		}
		return cnt;
	}
	
	/// <summary>
	/// Each cell that ends a three-in-a-row in any of 8 directions marks the triple as Type.Max.
	/// Each column then drops marked cells, counts them and compacts the rest downward.
	/// </summary>
	int CountBlocsDeleteCheck(){
		int cnt = 0;
		for ( int y = 0; y < mHeight; y ++){
			for ( int x = 0; x < mWidth; x ++){
				CountBlockDeleteCheckSub( x, y, -1, 0 );
				CountBlockDeleteCheckSub( x, y, 0, -1 );
				CountBlockDeleteCheckSub( x, y, 1, 0 );
				CountBlockDeleteCheckSub( x, y, 0, 1 );
				CountBlockDeleteCheckSub( x, y, -1, -1 );
				CountBlockDeleteCheckSub( x, y, 1, -1 );
				CountBlockDeleteCheckSub( x, y, 1, 1 );
				CountBlockDeleteCheckSub( x, y, -1, 1 );
			}
		}
		for ( int x = 0; x < mWidth; x ++){
			//下から積めていく
			int at = 0;
			// at counts the cells kept so far; writes go to row mHeight-at-1, which is never above
			// the row being read.
			for( int y = mHeight-1 ; y >= 0 ; y --){
				if( GetBlock( x, y ) == Block.Type.Max){
					cnt ++;
					mBlocks[x+y*mWidth] = Block.Type.None;
				}
				if( GetBlock( x, y ) != Block.Type.None){
					mBlocks[x+(mHeight-at-1)*mWidth] = GetBlock( x, y );
					at ++;
				}
			}
			for( int y = mHeight-at-1 ; y >= 0 ; y --){
				mBlocks[x+y*mWidth] = Block.Type.None;
			}
			mLineCount[x] = at;
		}
		return cnt;
	}
	
	void CountBlockDeleteCheckSub( int x, int y, int xx, int yy){
		Block.Type type = GetBlock( x, y );
		if( SameBlockCheck( x+xx*2, y+yy*2, type )
		   && SameBlockCheck( x+xx, y+yy, type )){
			mBlocks[x+xx*2+(y+yy*2)*mWidth] = Block.Type.Max;
			mBlocks[x+xx+(y+yy)*mWidth] = Block.Type.Max;
			mBlocks[x+y*mWidth] = Block.Type.Max;
		}
	}
	
	//この座標から同じのが2っ先に同じの、1っ目はなし
	bool SimpleCheck( int x, int y ){
		if( SimpleCheckSub( x, y, -1, 0 ) ){
			return true;
		}
		if( SimpleCheckSub( x, y, 0, -1 ) ){
			return true;
		}
		if( SimpleCheckSub( x, y, 1, 0 ) ){
			return true;
		}
		if( SimpleCheckSub( x, y, 0, 1 ) ){
			return true;
		}
		if( SimpleCheckSub( x, y, -1, -1 ) ){
			return true;
		}
		if( SimpleCheckSub( x, y, 1, -1 ) ){
			return true;
		}
		if( SimpleCheckSub( x, y, 1, 1 ) ){
			return true;
		}
		if( SimpleCheckSub( x, y, -1, 1 ) ){
			return true;
		}
		return false;
	}
	bool SimpleCheckSub( int x, int y, int xx, int yy){
		Block.Type type = GetBlock( x, y );
		if( SameBlockCheck( x+xx*2, y+yy*2, type )
		   && SameBlockCheck( x+xx, y+yy, type )){
			return true;
		}
		return false;
	}
	
	//この座標から1っの同じのがある
	bool SingleCheck( int x, int y ){
		if( SingleCheckSub( x, y, -1, 0 ) ){
			return true;
		}
		if( SingleCheckSub( x, y, 1, 0 ) ){
			return true;
		}
		if( SingleCheckSub( x, y, -1, -1 ) ){
			return true;
		}
		if( SingleCheckSub( x, y, 1, -1 ) ){
			return true;
		}
		if( SingleCheckSub( x, y, 1, 1 ) ){
			return true;
		}
		if( SingleCheckSub( x, y, -1, 1 ) ){
			return true;
		}
		return false;
	}
	bool SingleCheckSub( int x, int y, int xx, int yy){
		Block.Type type = GetBlock( x, y );
		// Neighbour rows with index below Global.DELETE_ZONE never count.
		if( y + yy < Global.DELETE_ZONE ){
			//範囲外
			return false;
		}
		if( SameBlockCheck( x+xx, y+yy, type )){
			return true;
		}
		return false;
		
	}
	
	
	bool SameBlockCheck( int x, int y, Block.Type type ){
		// Out-of-range or empty cells never match, so callers can probe past the edges.
		if( x < 0 || x >= mWidth || y < 0 || y >= mHeight ){
			return false;
		}
		if( GetBlock( x, y ) == Block.Type.None ){
			return false;
		}
		if( GetBlock( x, y ) == type ){
			return true;
		}
		return false;
	}

	void OnGUI(){
	}

}

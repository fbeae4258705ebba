/*
 * Runs one two-player block match scene, either a stage against a computer-driven floor or a
 * networked match, as a step machine advanced once per frame in Update. Awake caches and hides the
 * canvas UI, and Start lays out the stage. Start also seeds both floors and both characters with
 * the same random seed and gives both floors the same starting blocks. During the Start and Game
 * steps, UpdateGame ticks both floors and turns their counters into line requests for the opposite
 * floor. After the result, the button handlers choose the next scene, usually through an
 * interstitial ad that Update polls through mNextScene.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameMain : MonoBehaviour 
{
	public Canvas mCanvas;

	public Floor mFloor0;
	public Floor mFloor1;

	/// <summary>
	/// The declaration order is relied on: Update advances the first steps with mStep++, and it
	/// only checks for disconnection while mStep is below Finish.
	/// </summary>
	enum Step
	{
		Idle,
		Ready,
		Start,
		Game,
		Finish,
		YouWin,
		YouLose,
		Disconnect,
		CharAdd,

		Max
	};
	
	Step mStep = Step.Idle;

	/// <summary>
	/// Time spent in the current step. It is increased by Global.FpsRate() at the end of each
	/// Update and reset to 0 on most transitions, so thresholds such as 150 and 120 are in these
	/// units.
	/// </summary>
	float mTime = 0;

	GameObject mGameBG1A;
	GameObject mGameBG1B;
	GameObject mReadyTelop;
	GameObject mStartTelop;
	GameObject mFinishTelop;
	GameObject mYouWinTelop;
	GameObject mYouLoseTelop;
	
	Button mButtonNext;
	Button mButtonReturn;

	Text mStageText;
	Text mVictoryText;
	Text mBonusText;

	Dialog mDialog;

	GameObject mUI;
	Text mScoreText;
	Text mBestText;
	Text mVSText;

	GameObject mBalloon0;
	GameObject mBalloon1;

	/// <summary>
	/// Set when a stage clear unlocks a stage whose index is a multiple of 3. OnClickNextButton
	/// then shows the new-character dialog instead of loading, and clears this flag.
	/// </summary>
	bool mCharAdd = false;

	/// <summary>
	/// Scene to load once the interstitial closes or fails. Empty means nothing is pending, and
	/// Update empties it after loading so the load is requested once.
	/// </summary>
	string mNextScene = string.Empty;

	AdMobInterstitial		mAdMobInterstitial; 

	/// <summary>
	/// Becomes true as soon as either floor reports game over. Update uses it to leave the Game
	/// step, and UpdateGame stops being called once it holds.
	/// </summary>
	public bool IsGameOver()
	{
		return mFloor0.IsGameOver() || mFloor1.IsGameOver();
	}
	
	string MESSAGE_VICTORY_1 = string.Empty;
	string MESSAGE_VICTORY_2 = string.Empty;
	
	string MESSAGE_DISCONNECT = string.Empty;

	string MESSAGE_CHARADD = string.Empty;

	/// <summary>
	/// Records that "GSN" has been sent during Idle, so it goes out once while the scene waits for
	/// the peer's "GSN".
	/// </summary>
	bool mNetSync = false;
	
	/// <summary>
	/// Looks up canvas children by name and hides every telop, text, button, dialog and balloon. If
	/// a child is renamed, Find returns null and the chained call throws here.
	/// </summary>
	void Awake()
	{
		Application.targetFrameRate = Global.FPS;

		mCanvas = GameObject.Find("Canvas").gameObject.GetComponent<Canvas>();

		mGameBG1A = mCanvas.transform.Find ("GameBG1A").gameObject;
		mGameBG1B = mCanvas.transform.Find ("GameBG1B").gameObject;
		mReadyTelop = mCanvas.transform.Find ("READYImage").gameObject;
		mStartTelop = mCanvas.transform.Find ("STARTImage").gameObject;
		mFinishTelop = mCanvas.transform.Find ("FINISHImage").gameObject;
		mYouWinTelop = mCanvas.transform.Find ("YOUWINImage").gameObject;
		mYouLoseTelop = mCanvas.transform.Find ("YOULOSEImage").gameObject;

		mStageText = mCanvas.transform.Find("StageText").GetComponent<Text>();
		mVictoryText = mCanvas.transform.Find("VictoryText").GetComponent<Text>();
		mBonusText = mCanvas.transform.Find("BonusText").GetComponent<Text>();

		mDialog = mCanvas.transform.Find("Dialog").GetComponent<Dialog>();

		mButtonNext = mCanvas.transform.Find("ButtonNext").GetComponent<Button>();
		mButtonReturn = mCanvas.transform.Find("ButtonReturn").GetComponent<Button>();

		mUI = mCanvas.transform.Find("UI").gameObject;

		mScoreText = mUI.transform.Find("ScoreText").GetComponent<Text>();
		mBestText = mUI.transform.Find("BestText").GetComponent<Text>();
		mVSText = mUI.transform.Find("VSText").GetComponent<Text>();
		
		mBalloon0 = mCanvas.transform.Find("Balloon0").gameObject;
		mBalloon1 = mCanvas.transform.Find("Balloon1").gameObject;
		
		mReadyTelop.SetActive(false);
		mStartTelop.SetActive(false);
		mFinishTelop.SetActive(false);
		mYouWinTelop.SetActive(false);
		mYouLoseTelop.SetActive(false);
		
		mStageText.gameObject.SetActive(false);
		mVictoryText.gameObject.SetActive(false);
		mBonusText.gameObject.SetActive(false);
		mDialog.gameObject.SetActive(false);

		mButtonNext.gameObject.SetActive(false);
		mButtonReturn.gameObject.SetActive(false);

		mVSText.gameObject.SetActive(false);

		mBalloon0.SetActive(false);
		mBalloon1.SetActive(false);

		mNextScene = string.Empty;

		mNetSync = false;

		mCharAdd = false;
		mStep = Step.Idle;
		mTime = 0;
	}
	
	void Start () 
	{
		// On iPhone X the gauge mask is shown, and the top masks and gauges are moved to fixed
		// positions; other devices only hide that mask.
		if (Global.IsIPhoneX ()) {
			mCanvas.transform.Find("GaugeMaskIPhoneX").gameObject.SetActive(true);
			mCanvas.transform.Find("Mask").Find("MaskU").localPosition = new Vector3 (0,1200,0);
			mCanvas.transform.Find("Mask").Find("GaugeMaskU").gameObject.SetActive(false);
			mCanvas.transform.Find("UI").Find("Gauge0").localPosition = new Vector3 (-160,616,0);
			mCanvas.transform.Find("UI").Find("Gauge1").localPosition = new Vector3 (160,616,0);
			mCanvas.transform.Find("UI").Find("GaugeText0").localPosition = new Vector3 (-280,616,0);
			mCanvas.transform.Find("UI").Find("GaugeText1").localPosition = new Vector3 (280,616,0);
		} else {
			mCanvas.transform.Find("GaugeMaskIPhoneX").gameObject.SetActive(false);
		}

		// Stage type 1 uses 9 gauge items, type 2 uses 10 and any other type uses 8. UpdateGame
		// repeats this mapping as maxGaugeCounter, so the two must stay in step.
		int stageType = SingletonMonoBehaviour<Global> .Instance.GetStageType();

		if (stageType == 1) {
			mGameBG1A.transform.localPosition = new Vector3(0,296.8f,0);
			mGameBG1B.transform.localPosition = new Vector3(0,-296.8f,0);
			mFloor0.GetGauge ().Init (9);
			mFloor1.GetGauge ().Init (9);
		} else if (stageType == 2) {
			mGameBG1A.transform.localPosition = new Vector3(0,284,0);
			mGameBG1B.transform.localPosition = new Vector3(0,-284,0);
			mFloor0.GetGauge ().Init (10);
			mFloor1.GetGauge ().Init (10);
		} else {
			mGameBG1A.transform.localPosition = new Vector3(0,314,0);
			mGameBG1B.transform.localPosition = new Vector3(0,-314,0);
			mFloor0.GetGauge ().Init (8);
			mFloor1.GetGauge ().Init (8);
		}

		if (!Global.IsNetwork ()) {
			// Stages are grouped in threes: for example, SettingStage 4 shows "STAGE 2-2".
			mStageText.text = "STAGE " + (Global.SettingStage / 3 + 1) + "-" + (Global.SettingStage % 3 + 1);
		} else {
			mStageText.text = string.Empty + SingletonMonoBehaviour<Global> .Instance.GetNetworkName () + " VS " + Global.OpponentName;
			mVSText.gameObject.SetActive(true);
			mVSText.text = string.Empty + SingletonMonoBehaviour<Global> .Instance.GetNetworkName () + "    VS    " + Global.OpponentName;
		}

		MESSAGE_VICTORY_1 = Global.GetMessage ((int)Localize.Message.Victory1);
		MESSAGE_VICTORY_2 = Global.GetMessage ((int)Localize.Message.Victory2);

		MESSAGE_DISCONNECT = Global.GetMessage ((int)Localize.Message.Disconnect);

		mVictoryText.text = MESSAGE_VICTORY_1 + Global.SettingVictory + MESSAGE_VICTORY_2;

		// Offline, the seed is the hash of the current millisecond; in network play the existing
		// Global.RandomSeed is used unchanged. Both floors and both characters get the same seed,
		// so their sequences start identically.
		if (!Global.IsNetwork ()) {
			
			// 乱数シード設定
			string str = "" + System.DateTime.Now.Millisecond;
			int seed = str.GetHashCode();
			Global.RandomSeed = seed;

		}
		mFloor0.GetXorshift().SetSeed((ulong)Global.RandomSeed);
		mFloor1.GetXorshift().SetSeed((ulong)Global.RandomSeed);

		// In network play floor 1 is created with its third argument true, matching the reversed
		// side in Gauge. Floor 0 gets its fourth argument true only in NetComTest, where its com
		// is set to level 4, or 5 on the server. The starting line count comes from the stage
		// type: 0 gives 5, 1 gives 6 and any other type gives 7.
		if (Global.IsNetwork ()) {
			if ( !Global.NetComTest ) {
				mFloor0.Init(Global.GameBlockWNum,Global.FloorBlockHNum,false,false);
			} else {
				mFloor0.Init(Global.FloorBlockWNum,Global.FloorBlockHNum,false,true);
				mFloor0.GetCom().SetLevel(4);
				if ( SingletonMonoBehaviour<Network> .Instance.IsServer() ) {
					mFloor0.GetCom().SetLevel(5);
				}
			}
			mFloor1.Init(Global.FloorBlockWNum,Global.FloorBlockHNum,true,false);
			mScoreText.enabled = false;
			mBestText.enabled = false;
			Global.SettingLines = (SingletonMonoBehaviour<Global> .Instance.GetStageType() == 0) ? 5 : (SingletonMonoBehaviour<Global> .Instance.GetStageType() == 1 ) ? 6 : 7;

			mNetSync = false;

			Firebase.Analytics.FirebaseAnalytics.LogEvent("GemeNet");

		} else {
			mFloor0.Init(Global.FloorBlockWNum,Global.FloorBlockHNum,false,false);
			mFloor1.Init(Global.FloorBlockWNum,Global.FloorBlockHNum,true,true);
			// The com level is the stage's group: for example, stage 7 gives level 2.
			mFloor1.GetCom().SetLevel(Global.SettingStage/3);
			mScoreText.enabled = true;
			mBestText.enabled = true;
			UpdateScoreText();

			Firebase.Analytics.FirebaseAnalytics.LogEvent("GemeStage");

		}

		// Floor 1 copies floor 0's blocks after they are filled, so both sides start with the same
		// layout.
		mFloor0.InitBlock(Global.SettingLines);
		mFloor1.CopyBlocks(mFloor0);

		Character p0 = mFloor0.GetCharacter ();
		Character p1 = mFloor1.GetCharacter ();

		p0.GetXorshift().SetSeed((ulong)Global.RandomSeed);
		p1.GetXorshift().SetSeed((ulong)Global.RandomSeed);

		// Each character is placed on the block in column 0 at row GetHeight() minus
		// GetLineCount(0). Floor 0's character sits 30 units lower.
		Vector2 pos = mFloor0.GetBlock (0, mFloor0.GetHeight () - mFloor0.GetLineCount (0)).transform.localPosition;
		Vector2 pos2 = mFloor1.GetBlock (0, mFloor1.GetHeight () - mFloor1.GetLineCount (0)).transform.localPosition;
		
		p0.SetPos (new Vector2 (pos.x,pos.y-30.0f));
		p1.SetPos (new Vector2 (pos2.x,pos2.y));
		mFloor0.GetShadowImage().enabled = true;
		mFloor1.GetShadowImage().enabled = true;
		mFloor0.Counter = 0;
		mFloor1.Counter = 0;

		// This runs offline on the first stage of each group of three. num = SettingStage / 3
		// indexes the six-entry serif arrays, so it is in range only for stages below 18.
		if (!Global.IsNetwork () && Global.SettingStage%3 == 0) {

			Localize.Message[] serif0 = {
				Localize.Message.Serif1A,
				Localize.Message.Serif2A,
				Localize.Message.Serif3A,
				Localize.Message.Serif4A,
				Localize.Message.Serif5A,
				Localize.Message.Serif6A,
			};
			Localize.Message[] serif1 = {
				Localize.Message.Serif1B,
				Localize.Message.Serif2B,
				Localize.Message.Serif3B,
				Localize.Message.Serif4B,
				Localize.Message.Serif5B,
				Localize.Message.Serif6B,
			};

			mBalloon0.SetActive(true);
			mBalloon1.SetActive(true);
			int num = Global.SettingStage / 3;
			mBalloon0.transform.Find("Text").GetComponent<Text>().text = Global.GetMessage((int)serif0[num]);
			mBalloon1.transform.Find("Text").GetComponent<Text>().text = Global.GetMessage((int)serif1[num]);
			mBalloon0.transform.localPosition = new Vector3(pos.x + 300,pos.y - 20,0);
			mBalloon1.transform.localPosition = new Vector3(pos2.x - 200,pos2.y + 20,0);
		}
	}
	
	void UpdateScoreText()
	{
		// Pads to seven digits: for example, 1234 shows "SCORE 0001234".
		mScoreText.text = "SCORE " + string.Format ("{0:0000000}", Global.Score);
		mBestText.text = "BEST " + string.Format ("{0:0000000}", SingletonMonoBehaviour<Global> .Instance.GetBestScore());
	}

	/// <summary>
	/// Global may already be gone when the scene is torn down, hence the null check before the BGM
	/// pitch is reset and the music stopped.
	/// </summary>
	void OnDestroy()
	{
		if (SingletonMonoBehaviour<Global> .Instance != null) {
			SingletonMonoBehaviour<Global> .Instance.BGMPitch (1.0f);
			SingletonMonoBehaviour<Global> .Instance.BGMStop ();
		}
	}
	
	void Update () 
	{
		// While the new-character dialog is open, Update does nothing, including ad polling and
		// mTime. Only OnClickDialogButton leaves this step.
		if (mStep == Step.CharAdd) {
			return;
		}

		// After CheckAdMobInterstitial, this waits until the ad has loaded and been closed, or has
		// reported an error, then loads mNextScene. Emptying it stops the load from being
		// requested again.
		if (mAdMobInterstitial != null) {
			if(mAdMobInterstitial._loaded && mAdMobInterstitial._closed && mNextScene != string.Empty){
				// 広告を閉じたら、次のシーンへ移行
				SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel(mNextScene, Global.FADE_TIME);
				mNextScene = string.Empty;
				return;
			}
			if(mAdMobInterstitial._error && mNextScene != string.Empty){
				SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel(mNextScene, Global.FADE_TIME);
				mNextScene = string.Empty;
				return;
			}
		}

		// Before Finish, a missing Network instance or a lost connection shows the disconnect
		// dialog and switches to Disconnect, which does nothing further. After the result is
		// decided, disconnection is ignored.
		if ( Global.IsNetwork () && mStep < Step.Finish) {
			if ( SingletonMonoBehaviour<Network> .Instance == null ) {
				// 通信が死亡している
				SingletonMonoBehaviour<FadeManager>.Instance.NowLoadingIcon(false);
				mDialog.gameObject.SetActive(true);
				mDialog.GetCharImageObject().SetActive(false);
				mDialog.SetText(MESSAGE_DISCONNECT);
				mStep = Step.Disconnect;
			} else if (!SingletonMonoBehaviour<Network> .Instance.IsConnect()) {
				// 通信が死亡している
				SingletonMonoBehaviour<FadeManager>.Instance.NowLoadingIcon(false);
				mDialog.gameObject.SetActive(true);
				mDialog.GetCharImageObject().SetActive(false);
				mDialog.SetText(MESSAGE_DISCONNECT);
				mStep = Step.Disconnect;
			}
		}

		switch (mStep) 
		{
			case Step.Idle:
				// Idle waits for the fade to end. In network play it also waits until the peer's
				// "GSN" arrives; Receive returns null until then.
				if (SingletonMonoBehaviour<FadeManager>.Instance.IsFading()) {
					break;
				}
				if (Global.IsNetwork ()) {
					if ( !mNetSync ) {
						SingletonMonoBehaviour<Network>.Instance.Send("GSN",string.Empty);
						mNetSync = true;
					}
					if (SingletonMonoBehaviour<Network>.Instance.Receive("GSN") == null) {
						break;
					}
				}
				SingletonMonoBehaviour<Global>.Instance.SEPlay("Whistle");
				mReadyTelop.SetActive(true);
				mStageText.gameObject.SetActive(true);
				mVictoryText.gameObject.SetActive(true);
				mStep++;
				mTime = 0;
			break;
			
			case Step.Ready:
				// READY stays up for 150 time units, then game BGM starts and START replaces it.
				if (mTime >= 150) {
					SingletonMonoBehaviour<Global>.Instance.SEStop();
					SingletonMonoBehaviour<Global>.Instance.BGMPlay("game",true);
					mReadyTelop.SetActive(false);
					mStartTelop.SetActive(true);
					mBalloon0.SetActive(false);
					mBalloon1.SetActive(false);
					mStep++;
					mTime = 0;
				}
			break;

			case Step.Start:
				// UpdateGame already runs during this step, so play starts while START is shown.
				// After 120 units the telop and stage texts are hidden.
				if (mTime >= 120) {
					mStartTelop.SetActive(false);
					mStageText.gameObject.SetActive(false);
					mVictoryText.gameObject.SetActive(false);
					mStep++;
					mTime = 0;
				}
			break;

			case Step.Game:
				if ( IsGameOver() ) {

					// If both floors are over in the same frame, floor 0 is taken as the loser.
					Floor loser = mFloor0.IsGameOver () ? mFloor0 : mFloor1;
					Floor winner = mFloor0.IsGameOver () ? mFloor1 : mFloor0;

					for (int y = 0; y < loser.GetHeight (); y++) {
						for (int x = 0; x < loser.GetWidth (); x++) {
							Block blk = loser.GetBlock (x, y);
							// Each loser block gets a random OftYY between -8 and -1, which Finish
							// uses as a growing per-frame offset.
							blk.OftYY = -Random.Range (1.0f, 8.0f);
						}
					}
					loser.GetCharacter ().SetLose ();
					loser.GetShadowImage().enabled = false;
					winner.GetCharacter ().SetWin ();

					mFloor0.GetBlockRect ().Active (false);
					mFloor1.GetBlockRect ().Active (false);
					mFloor0.GetFloatBlock ().Active (false);
					mFloor1.GetFloatBlock ().Active (false);

					if (!Global.IsNetwork ()) {
						// The saved value is the best score that Update has already raised to
						// Global.Score on earlier frames.
						SingletonMonoBehaviour<Global>.Instance.SaveBestScore(SingletonMonoBehaviour<Global>.Instance.GetBestScore());
					}

					SingletonMonoBehaviour<Global>.Instance.BGMPitch (1.0f);
					SingletonMonoBehaviour<Global>.Instance.BGMStop();
					SingletonMonoBehaviour<Global>.Instance.SEPlay("explosion");
					SingletonMonoBehaviour<Global>.Instance.SEPlay("Down");

					mFinishTelop.SetActive(true);
					mStep = Step.Finish;
					mTime = 0;
				}
			break;
			
			case Step.Finish:
			{
				// Each frame adds OftYY to the block offset and multiplies OftYY by 1.1: for
				// example, -2, then -2.2, then -2.42. A block stops moving once its offset reaches
				// -10000 or less.
				Floor loser = mFloor0.IsGameOver () ? mFloor0 : mFloor1;
				for (int y = 0; y < loser.GetHeight (); y++) {
					for (int x = 0; x < loser.GetWidth (); x++) {
						Block blk = loser.GetBlock (x, y);
						if (blk.GetOftY () > -10000) {
							blk.SetOftY (blk.GetOftY () + blk.OftYY);
							blk.OftYY *= 1.1f;
						}
					}
				}
			}
			mFloor0.GetCharacter().ManualUpdate();
			mFloor1.GetCharacter().ManualUpdate();
			// After 180 units the result is shown. Floor 0 being over means YOU LOSE and a Return
			// button. A network win also shows Return, while an offline win shows Next plus a
			// clear bonus.
			if(mTime > 180) {
				mFinishTelop.SetActive(false);
				if (mFloor0.IsGameOver ()) {
					mYouLoseTelop.SetActive(true);
					mButtonReturn.gameObject.SetActive(true);
					if(Global.IsNetwork()) {
						mBonusText.text = string.Empty + SingletonMonoBehaviour<Global> .Instance.GetNetworkName ();
						mBonusText.gameObject.SetActive(true);
					}
					mStep = Step.YouLose;
					SingletonMonoBehaviour<Global>.Instance.BGMPlay("lose",false);
				} else {
					mYouWinTelop.SetActive(true);
					mStep = Step.YouWin;
					SingletonMonoBehaviour<Global>.Instance.BGMPlay("win",false);
					if (Global.IsNetwork ()) {
						mButtonReturn.gameObject.SetActive(true);
						mBonusText.text = string.Empty + SingletonMonoBehaviour<Global> .Instance.GetNetworkName ();
						mBonusText.gameObject.SetActive(true);
					} else {
						mButtonNext.gameObject.SetActive(true);
						mBonusText.gameObject.SetActive(true);
						// Offline clear: the bonus is (stage + 1) * 1000, for example 5000 for
						// stage 4. The stage is then advanced and clamped to STAGE_MAX, and saved
						// as opened when it reaches the stored open stage.
						int bonus = (Global.SettingStage + 1) * 1000;
						Global.Score += bonus;
						mBonusText.text = "CLEAR BONUS " + bonus;
						Global.SettingStage++;
						if (Global.SettingStage > Global.STAGE_MAX) {
							Global.SettingStage = Global.STAGE_MAX;
						}
						if (Global.SettingStage <= Global.STAGE_MAX) {
							if (Global.SettingStage >= SingletonMonoBehaviour<Global> .Instance.GetStageOpen ()) {
								SingletonMonoBehaviour<Global> .Instance.SaveStageOpen (Global.SettingStage);

								if ((Global.SettingStage % 3) == 0) {
									mCharAdd = true;
								}
							}
						}
					}
				}
				mTime = 0;
			}
			break;
			
			case Step.YouWin:
			mFloor0.GetCharacter().ManualUpdate();
			mFloor1.GetCharacter().ManualUpdate();
			break;

			case Step.YouLose:
			mFloor0.GetCharacter().ManualUpdate();
			mFloor1.GetCharacter().ManualUpdate();
			break;

			case Step.Disconnect:
			break;

		case Step.CharAdd:
			break;

		}
	
		// The game advances only in Start and Game, and stops as soon as a floor is over.
		if (mStep == Step.Start || mStep == Step.Game) {
			if (!IsGameOver ()) {
				UpdateGame ();
			} 
		}

		// Offline, the best score follows the current score live and both texts are refreshed
		// every frame.
		if (!Global.IsNetwork ()) {
			if (Global.Score > SingletonMonoBehaviour<Global>.Instance.GetBestScore ()) {
				SingletonMonoBehaviour<Global>.Instance.SetBestScore (Global.Score);
			}
			UpdateScoreText ();
		}

		mTime += Global.FpsRate ();
	}
	
	/// <summary>
	/// Ticks both floors once and adds what each returns to its counter and gauge. A counter
	/// reaching the maximum flushes its gauge, requests a line on the opposite floor, keeps its own
	/// remainder and zeroes the opponent's counter. If both reach it in the same frame, each sends
	/// a line and keeps its remainder. Example with max 8: floor 0 goes from 6 to 9, so floor 1
	/// gets a line request, floor 0 keeps 1 and floor 1 drops to 0.
	/// </summary>
	void UpdateGame()
	{

		int stageType = SingletonMonoBehaviour<Global> .Instance.GetStageType();

		int maxGaugeCounter = 10;
		
		if (stageType == 1) {
			maxGaugeCounter = 9;
		} else if (stageType == 2) {
			maxGaugeCounter = 10;
		} else {
			maxGaugeCounter = 8;
		}

		int oldCounter = mFloor0.Counter;

		int add = mFloor0.ManualUpdate();
		int add1 = mFloor1.ManualUpdate();

		mFloor0.Counter += add;
		mFloor1.Counter += add1;

		mFloor0.GetGauge ().SetOn (mFloor0.Counter);
		mFloor1.GetGauge ().SetOn (mFloor1.Counter);

		if (mFloor0.Counter >= maxGaugeCounter && mFloor1.Counter >= maxGaugeCounter) {
			mFloor1.GetGauge().SetFlush();
			mFloor1.AddLineRequest();
			mFloor0.Counter -= maxGaugeCounter;
			mFloor0.GetGauge().SetFlush();
			mFloor0.AddLineRequest();
			mFloor1.Counter -= maxGaugeCounter;
		} else if (mFloor0.Counter >= maxGaugeCounter) {
			mFloor0.GetGauge().SetFlush();
			mFloor1.AddLineRequest();
			mFloor0.Counter -= maxGaugeCounter;
			mFloor1.Counter = 0;
		} else if (mFloor1.Counter >= maxGaugeCounter) {
			mFloor1.GetGauge().SetFlush();
			mFloor0.AddLineRequest();
			mFloor1.Counter -= maxGaugeCounter;
			mFloor0.Counter = 0;
		}

		// In network play the local counter is sent as "GCO" only when it changed this frame.
		// Every queued "GCO" is then read, and the last one overwrites floor 1's counter and
		// gauge. int.Parse throws on text that is not a number.
		if (Global.IsNetwork ()) {
			if (oldCounter != mFloor0.Counter) {
				SingletonMonoBehaviour<Network>.Instance.Send("GCO",string.Empty + mFloor0.Counter);
			}
			while (SingletonMonoBehaviour<Network>.Instance.Receive("GCO") != null) {
				string[] raws = SingletonMonoBehaviour<Network>.Instance.GetReceivedData ().Split(',');
				mFloor1.Counter = int.Parse(raws[0]);
				mFloor1.GetGauge().SetOn(mFloor1.Counter);
			}
		}

	}
	
	/// <summary>
	/// Handles both dialogs. In CharAdd, closing returns to YouWin and continues through
	/// OnClickNextButton; mCharAdd is already cleared there, so the next stage loads. Otherwise it
	/// disconnects, if networked, and loads Battle.
	/// </summary>
	public void OnClickDialogButton ()
	{
		if (SingletonMonoBehaviour<FadeManager>.Instance .IsFading ()) {
			return;
		}
		if (mStep == Step.CharAdd) {
			mDialog.GetCharImageObject().SetActive(false);
			mDialog.gameObject.SetActive(false);
			mStep = Step.YouWin;
			mTime = 0;

			OnClickNextButton();
			return;
		}
		if (Global.IsNetwork () && SingletonMonoBehaviour<Network> .Instance != null ) {
			SingletonMonoBehaviour<Network> .Instance.Disconnect ();
		}
		mDialog.gameObject.SetActive(false);
		SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel("Battle", Global.FADE_TIME);
	}
	
	/// <summary>
	/// SettingStage was already advanced when the stage was cleared. At STAGE_MAX this goes to
	/// Ending. Otherwise the first press may show the new-character dialog, and a later press loads
	/// settings for the next stage from the StageSelect tables indexed by stage and reloads
	/// GameMain.
	/// </summary>
	public void OnClickNextButton()
	{
		if (SingletonMonoBehaviour<FadeManager>.Instance .IsFading ()) {
			return;
		}
		int stageno = Global.SettingStage;
		if (stageno >= Global.STAGE_MAX) {
			SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel("Ending", Global.FADE_TIME);
		} else {
			if (mCharAdd) {
				// The new character number is stage/3+1. Its name message is NameShiba+charno.
				int charno = stageno / 3 + 1;

				mDialog.gameObject.SetActive(true);
				mDialog.SetImageType(charno);
				MESSAGE_CHARADD = Global.GetMessage((int)Localize.Message.AddChar1);
				MESSAGE_CHARADD += Global.GetMessage((int)Localize.Message.NameShiba+charno);
				MESSAGE_CHARADD += Global.GetMessage((int)Localize.Message.AddChar2);
				mDialog.SetText(MESSAGE_CHARADD);

				mStep = Step.CharAdd;
				mTime = 0;

				SingletonMonoBehaviour<Global>.Instance.SEPlay("charaadd");
				mCharAdd = false;
			} else {
				Global.SettingChar1 = stageno/3+1;

				SingletonMonoBehaviour<Global>.Instance.SetStageType(StageSelect.mTypes[stageno]);
				Global.SettingLines = StageSelect.mLines[stageno];
				Global.SettingVictory = StageSelect.mVictory[stageno];
				Global.SetIsNetwork(false);
				// This applies to every third stage except the first and the last.
				// CheckAdMobInterstitial returns true in every case, so the direct load below runs
				// only for the other stages.
				if ( stageno > 0 && stageno < Global.STAGE_MAX && (stageno%3) == 0 ) {
					// 広告を挟む
					if ( CheckAdMobInterstitial("GameMain") ) {
						return;
					}
				}
				SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel("GameMain", Global.FADE_TIME);
			}
		}
	}
	
	/// <summary>
	/// Network play disconnects and goes to Battle, while offline play goes to StageSelect. Both
	/// routes go through the ad, so the direct LoadLevel calls are not reached.
	/// </summary>
	public void OnClickReturnButton()
	{
		if (SingletonMonoBehaviour<FadeManager>.Instance .IsFading ()) {
			return;
		}
		if ( Global.IsNetwork () ) {
			if (SingletonMonoBehaviour<Network> .Instance != null ) {
				SingletonMonoBehaviour<Network> .Instance.Disconnect ();
			}
			if ( CheckAdMobInterstitial("Battle") ) {
				return;
			}
			SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel("Battle", Global.FADE_TIME);
		} else {
			if ( CheckAdMobInterstitial("StageSelect") ) {
				return;
			}
			SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel("StageSelect", Global.FADE_TIME);
		}
	}
	
	/// <summary>
	/// Disconnects whenever a Network instance exists, whatever the mode.
	/// </summary>
	public void OnClickBackButton()
	{
		if (SingletonMonoBehaviour<FadeManager>.Instance .IsFading ()) {
			return;
		}
		if (SingletonMonoBehaviour<Network> .Instance != null ) {
			SingletonMonoBehaviour<Network> .Instance.Disconnect ();
		}
		SingletonMonoBehaviour<FadeManager>.Instance.LoadLevel("StageSelect", Global.FADE_TIME);
	}

	/// <summary>
	/// Shows the loading icon, stops BGM, creates the ad prefab from Resources and records the
	/// target scene. It returns true in every case, which hands the scene load to Update's ad
	/// polling.
	/// </summary>
	private bool CheckAdMobInterstitial(string next) {
		SingletonMonoBehaviour<FadeManager>.Instance.NowLoadingIcon (true);
		SingletonMonoBehaviour<Global> .Instance.BGMStop ();
		mAdMobInterstitial = (Instantiate( Resources.Load ("AdMobInterstitial")) as GameObject).GetComponent<AdMobInterstitial>();
		mNextScene = next;
		return true;
	}

	void OnGUI () 
	{
	}
}

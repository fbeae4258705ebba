/*
 * Builds the stage select screen, which shows 18 stage buttons in a 6-row by 3-column grid,
 * localized menu labels, and a scroll window that can show either the story or the tutorial page.
 * Awake caches the UI objects and creates the scroll window. Start then fills in the text, creates
 * the buttons, locks or unlocks each one against Global.Instance.GetStageOpen(), and starts the
 * BGM. A stage click copies that stage's entries from the three static tables into Global's
 * settings and then loads GameMain. Every button handler does nothing while FadeManager is fading,
 * so a second tap cannot start a second scene load.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageSelect : MonoBehaviour 
{
	public Canvas mCanvas;

	GameObject mCharButtons;
	GameObject mSCrollWindowBack;
	GameObject mScrollWindowContainer;
	GameObject mScrollWindow;
	GameObject mOKButton;
	RectTransform mScrollRect;
	GameObject mStory;
	GameObject mTutorial;
	GameObject mEnding;
	Button mEndingButton;
	GameObject mKeyIcon;

	/// <summary>
	/// Each of these three tables has 18 entries, one per stage index 0–17, and
	/// OnClickStageSelectButton reads all three with the same index.
	/// </summary>
	public static int [] mTypes = 
	{
		0,0,0,0,0,0,1,1,1,1,1,1,2,2,2,2,2,2
	};
	public static int[] mLines =
	{
		4,4,4,5,5,5,5,5,5,6,6,6,7,7,7,7,7,7
	};
	public static int[] mVictory =
	{
		15,10,5,15,10,5,15,10,5,15,10,5,15,10,5,15,10,5
	};

	void Awake()
	{
		//Canvasを取得
		mCanvas = GameObject.Find("Canvas").gameObject.GetComponent<Canvas>();

		//キャラボタンを取得
		mCharButtons = mCanvas.transform.Find("CharButtons").gameObject;

		mEndingButton = mCanvas.transform.Find("ButtonEnding").gameObject.GetComponent<Button>();
		mKeyIcon = mEndingButton.transform.Find("KeyIcon").gameObject;

		// オブジェクトを取得
		mSCrollWindowBack = mCanvas.transform.Find ("ScrollWindowBack").gameObject;
		mScrollWindowContainer = mCanvas.transform.Find("ScrollWindowContainer").gameObject;
		// SetParent keeps the world position by default, so the local position and scale are reset
		// afterwards to seat the window at the container's origin at unit scale.
		mScrollWindow = Instantiate(Resources.Load("Objects/ScrollWindow")) as GameObject;
		mScrollWindow.transform.SetParent(mScrollWindowContainer.transform);
		mScrollWindow.transform.localPosition = Vector3.zero;
		mScrollWindow.transform.localScale = Vector3.one;

		GameObject maskImage = mScrollWindow.transform.Find("MaskImage").gameObject;
		mScrollRect = maskImage.transform.Find("ScrollRect").gameObject.GetComponent<RectTransform>();
		mStory = mScrollRect.transform.Find("Story").gameObject;
		mTutorial = mScrollRect.transform.Find("Tutorial").gameObject;
		mEnding = mScrollRect.transform.Find("Ending").gameObject;
		// All three pages start hidden. The Story and Tutorial handlers each turn on the page they
		// need.
		mStory.SetActive(false);
		mTutorial.SetActive(false);
		mEnding.SetActive(false);
	}

	// Use this for initialization
	void Start()
	{
		// ゲームから戻ってきたならバナーを見えるようにする
		if ((FadeManager.Instance.GetPrevLevel() == "GameMain") && (AdMobBanner.Instance.bannerView != null))
		{
			// The banner is shown again only when coming back from GameMain.
			// OnClickStageSelectButton hides it before it loads that scene.
			AdMobBanner.Instance.bannerView.Show();
		}

		mCanvas.transform.Find("Text").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.StageSelectTitle);
		GameObject.Find("ButtonStory").transform.Find("Text").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Story);
		GameObject.Find("ButtonTutorial").transform.Find("Text").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Tutorial);
		mCanvas.transform.Find("ButtonEnding").transform.Find("Text").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Ending);
		mCanvas.transform.Find("ButtonIntroduction").transform.Find("Text").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Intro);

		mStory.transform.Find("Text0").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Story);
		mStory.transform.Find("Text1").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Story1);
		mStory.transform.Find("Text2").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Story2);
		mStory.transform.Find("Text3").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Story3);
		mStory.transform.Find("Text4").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Story4);
		mTutorial.transform.Find("Text0").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Instruction);
		mTutorial.transform.Find("Text1").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Tutorial1);
		mTutorial.transform.Find("Text2").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Tutorial2);
		mTutorial.transform.Find("Text3").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Tutorial3);
		mTutorial.transform.Find("Text4").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Tutorial4);
		mTutorial.transform.Find("Text5").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Tutorial5);
		mTutorial.transform.Find("Text6").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Tutorial6);
		mTutorial.transform.Find("Text8").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Tutorial8);
		mTutorial.transform.Find("Text9A").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.ScreenInstruction);
		mTutorial.transform.Find("Text9B").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Tutorial9);
		// Only one of the two tutorial images stays active: the J image for Japanese, the E image
		// for any other language.
		if (Global.IsJP())
		{
			mTutorial.transform.Find("RawImage9J").gameObject.SetActive(true);
			mTutorial.transform.Find("RawImage9E").gameObject.SetActive(false);
		}
		else
		{
			mTutorial.transform.Find("RawImage9J").gameObject.SetActive(false);
			mTutorial.transform.Find("RawImage9E").gameObject.SetActive(true);
		}

		int idx = 0;
		for (int i = 0; i < 6; i++) 
		{
			for(int j = 0; j < 3; j++)
			{
				GameObject charButtonObj = Instantiate(Resources.Load("Objects/CharButton")) as GameObject;
				charButtonObj.transform.SetParent(mCharButtons.transform);
				charButtonObj.transform.localScale = Vector3.one;
				// Column j gives an x of -160, 0 or 160, and row i gives a y from -246 up to 379
				// in steps of 125. This puts stage 0 at the bottom-left and stage 17 at the
				// top-right.
				charButtonObj.transform.localPosition = new Vector3((j-1)*160, i*125-246, 0);

				// イメージをセット
				CharButton charButton = charButtonObj.GetComponent<CharButton>();
				// Each group of three stage indices forms one chapter. For example, idx 7 gives
				// n=3 and s=2, so the label reads "3-2". The chapter number n is also used as the
				// image type.
				int n = (idx/3)+1;
				int s = (idx%3)+1;
				charButton.SetText(""+n+"-"+s);
				if( s == 1 )
				{
					// Only the first stage of a chapter shows a name, from NameSiropochi to NameMayuge.
					charButton.SetNameText(Global.GetMessage((int)Localize.Message.NameShiba+n));
				}
				else
				{
					charButton.SetNameText(string.Empty);
				}
				charButton.ID = idx;
				// idx is declared outside the loops, so a lambda that captured it would see its
				// final value of 18 on every click. That index is past the end of the 18-entry
				// tables. The per-iteration copy bno fixes each button to its own stage.
				int bno = idx;
				charButton.GetComponent<Button>().onClick.AddListener(() => { OnClickStageSelectButton(bno); });

				// Stages up to and including the open index can be played, and the open stage
				// itself gets the top color. For example, if GetStageOpen() returns 4, stages 0–4
				// are clickable, stage 4 is highlighted, and stages 5–17 show the shadow image and
				// the key, with raycasts turned off.
				if( idx <= Global.Instance.GetStageOpen() )
				{
					charButton.SetImageType(n);
					charButton.SetKeyActive(false);
					charButton.SetNormalColor(CharButton.COLOR_UNLOCK);
					charButton.SetRaycastActive(true);
					if( idx == Global.Instance.GetStageOpen() )
					{
						charButton.SetNormalColor(CharButton.COLOR_UNLOCK_TOP);
					}
				}
				else
				{
					charButton.SetImageType(n+CharButton.CHARBUTTON_SHADOW_TOP);
					charButton.SetKeyActive(true);
					charButton.SetNormalColor(CharButton.COLOR_LOCK);
					charButton.SetRaycastActive(false);
				}
				
				charButton.SetFrameActive(true);

				idx++;
			}
		}

		mCharButtons.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
		mCharButtons.transform.localPosition = new Vector3(0f, 50f, 0f);
		// The ending button unlocks, and its key icon hides, only once the open stage index
		// reaches Global.STAGE_MAX.
		if (Global.Instance.GetStageOpen() >= Global.STAGE_MAX)
		{
			mEndingButton.interactable = true;
			mKeyIcon.SetActive(false);
		}
		else
		{
			mEndingButton.interactable = false;
			mKeyIcon.SetActive(true);
		}

		mOKButton = mScrollWindow.transform.Find("OKButton").gameObject;
		mOKButton.GetComponent<Button>().onClick.AddListener(() => { OnClickOKButton(); });

		// The scroll window and its backdrop stay hidden until Story or Tutorial opens them. OK
		// hides both again.
		mScrollWindow.SetActive(false);
		mSCrollWindowBack.SetActive(false);

		Global.Instance.BGMPlay("demo", true);
	}

	/// <summary>
	/// Stops the BGM that Start began. The call is skipped when Global.Instance is null.
	/// </summary>
	void OnDestroy()
	{
		if (Global.Instance != null)
		{
			Global.Instance.BGMStop();
		}
	}

	// Update is called once per frame
	void Update()
	{

	}

	/// <summary>
	/// ステージ選択ボタンが押された
	/// </summary>
	public void OnClickStageSelectButton(int no)
	{
		if (FadeManager.Instance.IsFading()) return;

		// セッティングに情報を入れる
		Global.SettingStage = no;
		// The opponent character equals the stage's chapter number, the same n used for the button
		// image. For example, stage 7 gives 3.
		Global.SettingChar0 = 0;
		Global.SettingChar1 = (no/3)+1;
		Global.Instance.SetStageType(mTypes[no]);
		Global.SettingLines = mLines[no];
		Global.SettingVictory = mVictory[no];
		Global.Score = 0;
		Global.SetIsNetwork(false);
		if ((AdMobBanner.Instance != null) && (AdMobBanner.Instance.bannerView != null))
		{
			AdMobBanner.Instance.bannerView.Hide();
		}
		FadeManager.Instance.LoadLevel("GameMain", Global.FADE_TIME);
	}

	/// <summary>
	/// 戻るボタンが押された
	/// </summary>
	public void OnClickBackButton()
	{
		if (FadeManager.Instance.IsFading()) return;
		FadeManager.Instance.LoadLevel("Title", Global.FADE_TIME);
	}

	/// <summary>
	/// あらすじボタンが押された
	/// </summary>
	public void OnClickStoryButton()
	{
		if (FadeManager.Instance.IsFading()) return;
		mScrollWindow.SetActive(true);
		mSCrollWindowBack.SetActive(true);
		// The top edge stays on its anchor and the bottom edge is pushed 1200 units down. This
		// sizes the scrolling content for the story page. The tutorial handler uses 2400 for its
		// longer page.
		mScrollRect.offsetMax = new Vector2(0f, 0f);
		mScrollRect.offsetMin = new Vector2(0f, -1200f);
		mStory.SetActive(true);
		mTutorial.SetActive(false);
	}

	/// <summary>
	/// チュートリアルボタンが押された
	/// </summary>
	public void OnClickTutorialButton()
	{
		if (FadeManager.Instance.IsFading()) return;
		mScrollWindow.SetActive(true);
		mSCrollWindowBack.SetActive(true);
		mScrollRect.offsetMax = new Vector2(0f, 0f);
		mScrollRect.offsetMin = new Vector2(0f, -2400f);
		mStory.SetActive(false);
		mTutorial.SetActive(true);
	}

	/// <summary>
	/// エンディングボタンが押された
	/// </summary>
	public void OnClickEndingButton()
	{
		if (FadeManager.Instance.IsFading()) return;
		FadeManager.Instance.LoadLevel("Ending", Global.FADE_TIME);
	}

	/// <summary>
	/// 裏話ボタンが押された
	/// </summary>
	public void OnClickIntroductionButton()
	{
		if (FadeManager.Instance.IsFading()) return;
		FadeManager.Instance.LoadLevel("Introduction", Global.FADE_TIME);
	}

	/// <summary>
	/// OKボタンが押された
	/// </summary>
	public void OnClickOKButton()
	{
		if (FadeManager.Instance.IsFading()) return;
		mScrollWindow.SetActive(false);
		mSCrollWindowBack.SetActive(false);
	}
}

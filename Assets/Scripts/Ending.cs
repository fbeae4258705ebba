/*
 * Runs the ending scene. Awake builds a scroll window from the ScrollWindow prefab and hides its
 * three content panels. Start fills the ending texts, shows only the ending panel, wires the OK
 * button and starts the ending music. The banner view is shown only when the previous scene was
 * GameMain. OK stops the music and returns to StageSelect when that was the previous scene,
 * otherwise to Title; OnDestroy also stops the music.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// エンディングクラス
/// </summary>
public class Ending : MonoBehaviour 
{
    // キャンバス
    public Canvas mCanvas;

    // スクロールウィンドウの背景
    private GameObject mSCrollWindowBack;
    // スクロールウィンドウの入れ物
    private GameObject mScrollWindowContainer;
    // スクロールウィンドウ
    private GameObject mScrollWindow;
    // OKボタン
    private GameObject mOKButton;

    // スクロールレクト
    private RectTransform mScrollRect;
    // ストーリー
    private GameObject mStory;
    // チュートリアル
    private GameObject mTutorial;
    // エンディング
    private GameObject mEnding;

    /// <summary>
    /// 起きた時
    /// </summary>
    void Awake()
    {
        // The public canvas field is overwritten here with the scene object named Canvas.
        mCanvas = GameObject.Find("Canvas").gameObject.GetComponent<Canvas>();

        mSCrollWindowBack = mCanvas.transform.Find ("ScrollWindowBack").gameObject;
        mScrollWindowContainer = mCanvas.transform.Find("ScrollWindowContainer").gameObject;

        mScrollWindow = Instantiate (Resources.Load("Objects/ScrollWindow")) as GameObject;

        // Re-parented under the container, then reset to zero position and unit scale so the
        // window sits at the container's origin.
        mScrollWindow.transform.SetParent (mScrollWindowContainer.transform);
        mScrollWindow.transform.localPosition = Vector3.zero;
        mScrollWindow.transform.localScale = Vector3.one;

        GameObject mask = mScrollWindow.transform.Find ("MaskImage").gameObject;
        mScrollRect = mask.transform.Find ("ScrollRect").gameObject.GetComponent<RectTransform> ();
        mStory = mScrollRect.transform.Find("Story").gameObject;
        mTutorial = mScrollRect.transform.Find("Tutorial").gameObject;
        mEnding = mScrollRect.transform.Find("Ending").gameObject;

        // All three panels start hidden; this scene enables only Ending, in Start.
        mStory.SetActive (false);
        mTutorial.SetActive (false);
        mEnding.SetActive (false);
     }
	
    /// <summary>
    /// 開始
    /// </summary>
    void Start()
    {
        if (FadeManager.Instance.GetPrevLevel () == "GameMain") {
            // The banner is shown only if a banner view exists.
            if (AdMobBanner.Instance.bannerView != null) {
                AdMobBanner.Instance.bannerView.Show ();
            }
        }

        Text text0 = mEnding.transform.Find ("Text0").GetComponent<Text>();
        text0.text = Global.GetMessage ((int)Localize.Message.Ending);

        Text text1 = mEnding.transform.Find ("Text1").GetComponent<Text>();
        text1.text = Global.GetMessage ((int)Localize.Message.Ending1);

        Text text2 = mEnding.transform.Find ("Text2").GetComponent<Text>();
        text2.text = Global.GetMessage ((int)Localize.Message.Ending2);

        Text text3 = mEnding.transform.Find ("Text3").GetComponent<Text>();
        text3.text = Global.GetMessage ((int)Localize.Message.Ending3);

        Text text4 = mEnding.transform.Find ("Text4").GetComponent<Text>();
        text4.text = Global.GetMessage ((int)Localize.Message.Ending4);

        Text text5 = mEnding.transform.Find ("Text5").GetComponent<Text>();
        text5.text = Global.GetMessage ((int)Localize.Message.Ending5);

        mOKButton = mScrollWindow.transform.Find("OKButton").gameObject;
        // The listener is added in code, so the prefab's button needs no scene reference.
        mOKButton.GetComponent<Button> ().onClick.AddListener (() => {
            OnClickOKButton ();
        });

        mScrollWindow.SetActive (true);
        mSCrollWindowBack.SetActive (true);
        // Top offset 0 and bottom offset -1800 stretch the scroll rect 1800 units below its bottom
        // anchor.
        mScrollRect.offsetMax = new Vector2 (0.0f, 0.0f);
        mScrollRect.offsetMin = new Vector2 (0.0f, -1800.0f);

        mEnding.SetActive(true);

        Global.Instance.BGMPlay("ending", false);
    }

    void OnDestroy()
    {
        // Global may already be gone when the scene is torn down, hence the null check.
        if (Global.Instance != null) {
            Global.Instance.BGMStop ();
        }
    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update()
    {
    }

    public void OnClickOKButton()
    {
        if (FadeManager.Instance.IsFading ()) {
            return;
        }

        Global.Instance.BGMStop();
        // Returns to StageSelect only when that scene opened the ending; any other origin, such as
        // GameMain, goes to Title.
        if (FadeManager.Instance.GetPrevLevel () == "StageSelect") {
            FadeManager.Instance.LoadLevel ("StageSelect", Global.FADE_TIME);
        } else {
            FadeManager.Instance.LoadLevel ("Title", Global.FADE_TIME);
        }
    }
}

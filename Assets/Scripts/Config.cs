/*
 * Drives the settings screen. Awake finds the canvas and hides the confirmation dialog. Start
 * fills every label from localized messages and checks the BGM and SE toggles that match the saved
 * choices. Each public handler first returns if FadeManager reports a fade, so input during a
 * scene transition is ignored. Resetting the best score takes two steps: the reset button only
 * shows the dialog, and the YES handler saves zero. Scene changes go through FadeManager.LoadLevel
 * to NameSetting or Title.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// コンフィグ画面クラス
/// </summary>
public class Config : MonoBehaviour 
{
    // キャンバス
    private Canvas mCanvas;
    // ダイアログ
    private Dialog mDialog;

    // BGMボタン
    public GameObject[] mBGMButtons = new GameObject[2];
    // SEボタン
    public GameObject[] mSEButtons = new GameObject[2];

    // ダイアログメッセージ
    private string MESSAGE_DIALOG_RESETBEST = string.Empty;

    /// <summary>
    /// 起きた時
    /// </summary>
    void Awake () 
    {
        // The canvas must be found here because Start and the dialog handlers look up their
        // children through mCanvas.
        mCanvas = GameObject.Find("Canvas").gameObject.GetComponent<Canvas>();
        mDialog = mCanvas.transform.Find("Dialog").GetComponent<Dialog> ();
        // The dialog starts hidden; only OnClickResetBestScoreButton shows it, and the YES and NO
        // handlers hide it again.
        mDialog.gameObject.SetActive (false);
    }

    /// <summary>
    /// 開始
    /// </summary>
    void Start () 
    {
        Text text = mCanvas.transform.Find("Text").GetComponent<Text> ();
        text.text = Global.GetMessage ((int)Localize.Message.ConfigTitle);

        Text nameSettingText = mCanvas.transform.Find ("ButtonNameSetting").transform.Find ("Text").GetComponent<Text>();
        nameSettingText.text = Global.GetMessage ((int)Localize.Message.ButtonNameSetting);

        Text resetBestText = mCanvas.transform.Find ("ButtonResetBest").transform.Find ("Text").GetComponent<Text>();
        resetBestText.text = Global.GetMessage ((int)Localize.Message.ButtonResetBest);

        Text storeText = mCanvas.transform.Find ("ButtonStoreReview").transform.Find ("Text").GetComponent<Text>();
        storeText.text = Global.GetMessage ((int)Localize.Message.StoreReview);

        Text siteText = mCanvas.transform.Find ("ButtonOfficialPage").transform.Find ("Text").GetComponent<Text>();
        siteText.text = Global.GetMessage ((int)Localize.Message.OfficialPage);

        Text pujia8Text = mCanvas.transform.Find("TextPujia8").GetComponent<Text>();
        pujia8Text.text = Global.GetMessage ((int)Localize.Message.Dornerex);

        // The reset prompt is cached here so the dialog text can be rebuilt each time the reset
        // button is pressed.
        MESSAGE_DIALOG_RESETBEST = Global.GetMessage((int)Localize.Message.ResetBest);

        // The saved BGM and SE values are used directly as array indexes, so they must lie within
        // the bounds of the two toggle arrays.
        mBGMButtons [Global.Instance.GetBGM ()].GetComponent<Toggle> ().isOn = true;
        mSEButtons [Global.Instance.GetSE ()].GetComponent<Toggle> ().isOn = true;
    }

    /// <summary>
    /// 更新
    /// </summary>
    void Update () 
    {
    }

    /// <summary>
    /// ゲームコンフィグボタンを押した時の反応
    /// </summary>
    public void OnClickGameConfigButton()
    {
        if (FadeManager.Instance.IsFading ()) {
            return;
        }
    }

    /// <summary>
    /// 名前設定
    /// </summary>
    public void OnClickNameSettingButton()
    {
        if (FadeManager.Instance.IsFading ()) {
            return;
        }

        FadeManager.Instance.LoadLevel ("NameSetting", Global.FADE_TIME);
    }

    /// <summary>
    /// ベストスコアリセット
    /// </summary>
    public void OnClickResetBestScoreButton()
    {
        if (FadeManager.Instance.IsFading ()) {
            return;
        }

        // ダイアログ表示
        mDialog.gameObject.SetActive(true);
        // The best score is zero-padded to seven digits, so 1234 shows as "BEST 0001234" two lines
        // below the prompt.
        mDialog.SetText (MESSAGE_DIALOG_RESETBEST + "\n\nBEST " + string.Format("{0:0000000}", Global.Instance.GetBestScore ()));
    }

    /// <summary>
    /// ダイアログYESボタンを押した時の反応
    /// </summary>
    public void OnClickDialogYESButton()
    {
        if (FadeManager.Instance.IsFading ()) {
            return;
        }

        // Only this handler writes the score; pressing NO or leaving the screen keeps the old
        // best.
        Global.Instance.SaveBestScore (0);
        mDialog.gameObject.SetActive(false);
    }

    /// <summary>
    /// ダイアログNOボタンを押した時の反応
    /// </summary>
    public void OnClickDialogNOButton()
    {
        if (FadeManager.Instance.IsFading ()) {
            return;
        }

        mDialog.gameObject.SetActive(false);
    }

    /// <summary>
    /// バックボタンを押した時の反応
    /// </summary>
    public void OnClickBackButton()
    {
        if (FadeManager.Instance.IsFading ()) {
            return;
        }

        FadeManager.Instance.LoadLevel ("Title", Global.FADE_TIME);
    }

    public void OnClickBGMButton(int no)
    {
        if (FadeManager.Instance.IsFading ()) {
            return;
        }
        // A call for a toggle that is off returns without saving, so the stored value only changes
        // to the index whose toggle is on.
        if (!mBGMButtons [no].GetComponent<Toggle> ().isOn) {
            return;
        }
        Global.Instance.SaveBGM (no);
    }

    public void OnClickSEButton(int no)
    {
        if (FadeManager.Instance.IsFading ()) {
            return;
        }
        if (!mSEButtons [no].GetComponent<Toggle> ().isOn) {
            return;
        }
        Global.Instance.SaveSE (no);
    }

    public void OnClickStoreReviewButton()
    {
        if (FadeManager.Instance.IsFading ()) {
            return;
        }

        // Builds a store link from the app's own identifier and hands it to Application.OpenURL.
        string url = "market://details?id=" + Application.identifier;
        Application.OpenURL(url);
    }

    public void OnClickOfficialPageButton()
    {
        if (FadeManager.Instance.IsFading ()) {
            return;
        }

        // Opens the page address held in Global, under the same fade guard as the other handlers.
        Application.OpenURL(Global.URLOfficialPage);
    }
}

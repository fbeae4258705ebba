/*
 * Shows the character gallery. Start lays out seven character buttons, making unlocked characters
 * clickable and showing locked ones as shadows, and plays the intro music. Picking a character
 * hides the selection panel, spawns that character's prefab with its name and introduction, and
 * starts animation 0; tapping the character steps through its animations. OK destroys the spawned
 * character and restores the selection panel. Back does the same cleanup before loading
 * StageSelect. mCharacter holds the single spawned character between these calls.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// イントロダクションクラス
/// </summary>
public class Introduction : MonoBehaviour 
{
    // キャンバス
    private Canvas mCanvas;
    // 選択したキャラ
    private GameObject mSelectChar;
    // OKボタン
    private Button mButtonOK;
    // キャラ
    private GameObject mCharacter;
    // アニメ番号
    private int mAnimNum;
    // キャラボタン
    private Button mButtonChar;
    // キャラ名テキスト
    private Text mCharNameText;
    // キャラ紹介テキスト
    private Text mCharIntroText;

    // キャラボタン
    public CharButton[] mCharButtons = new CharButton[7];
    /// <summary>
    /// 起きた時
    /// </summary>
    void Awake () 
    {
        mCanvas = GameObject.Find("Canvas").gameObject.GetComponent<Canvas>();
        mSelectChar = mCanvas.transform.Find("SelectCharacter").gameObject;
        mButtonOK = mCanvas.transform.Find ("ButtonOK").GetComponent<Button> ();
        // The detail view widgets all start hidden; OnClickCharSelectButton shows them and
        // OnClickOKButton hides them again.
        mButtonOK.gameObject.SetActive (false);
        mButtonChar = mCanvas.transform.Find ("ButtonChar").GetComponent<Button> ();
        mButtonChar.gameObject.SetActive (false);
        mCharNameText = mCanvas.transform.Find ("CharNameText").GetComponent<Text> ();
        mCharNameText.gameObject.SetActive (false);
        mCharIntroText = mCanvas.transform.Find ("CharIntroText").GetComponent<Text> ();
        mCharIntroText.gameObject.SetActive (false);
        mCharacter = null;
        mAnimNum = 0;
    }

    /// <summary>
    /// 開始
    /// </summary>
    void Start () 
    {
        Text text = mCanvas.transform.Find("Text").GetComponent<Text> ();
        text.text = Global.GetMessage ((int)Localize.Message.Intro);

        // Seven buttons are expected, matching mCharButtons and the character indexes used for
        // messages and unlock checks.
        for (int i = 0; i < 7; i++) {
            CharButton charBtnObj = mCharButtons [i];

            // Indexes 0-3 form the lower row at y -140 with x at -225, -75, 75 and 225; indexes
            // 4-6 form the upper row at y 0 with x at -150, 0 and 150.
            charBtnObj.transform.localPosition = new Vector3 (i < 4 ? (i - 2) * 150.0f + 75.0f :
                (i - 5) * 150.0f,
                i < 4 ? -140.0f : 0.0f, 0.0f);
            charBtnObj.SetFrameActive (false);
            // Name messages are consecutive from NameShiba, so button i shows the message
            // NameShiba + i.
            charBtnObj.SetNameText (Global.GetMessage ((int)Localize.Message.NameShiba+i));
            charBtnObj.SetText (string.Empty);
            charBtnObj.transform.Find("Back").gameObject.SetActive(true);

            // The button index doubles as the character type for the unlock check.
            if (Global.Instance.GetCharaOpen ((Character.CharType)i)) {
                charBtnObj.SetImageType (i);
                charBtnObj.SetKeyActive (false);
                charBtnObj.SetNormalColor (CharButton.COLOR_UNLOCK);
                charBtnObj.SetRaycastActive (true);

            } else {
                // Locked characters use the shadow image at offset CHARBUTTON_SHADOW_TOP and take
                // no raycasts, so they cannot be clicked.
                charBtnObj.SetImageType (i + CharButton.CHARBUTTON_SHADOW_TOP);
                charBtnObj.SetKeyActive (true);
                charBtnObj.SetNormalColor (CharButton.COLOR_LOCK);
                charBtnObj.SetRaycastActive (false);

            }

            // A fresh copy on each iteration gives each listener its own index; capturing i
            // directly would leave every listener seeing the loop's final value of 7.
            int charNo = i;
            charBtnObj.GetComponent<Button> ().onClick.AddListener (() => {
                OnClickCharSelectButton (charNo);
            });
        }

        Global.Instance.BGMPlay ("demo2", true);
    }
	
	/// <summary>
    /// 更新
    /// </summary>
	void Update () 
    {
	}

    /// <summary>
    /// キャラ選択ボタンを押した時の反応
    /// </summary>
    /// <param name="no">紐付けている番号.</param>
    public void OnClickCharSelectButton(int no) 
    {
        if (FadeManager.Instance.IsFading ()) {
            return;
        }

        mSelectChar.SetActive (false);
        mButtonOK.gameObject.SetActive (true);
        mButtonChar.gameObject.SetActive (true);
        mCharNameText.gameObject.SetActive (true);
        mCharIntroText.gameObject.SetActive (true);

        // The prefab path is "Objects/" plus the CharObjName entry for the pressed button's
        // number, loaded from Resources.
        mCharacter = Instantiate (Resources.Load("Objects/" + Character.CharObjName [no])) as GameObject;

        mCharacter.transform.SetParent (mCanvas.transform);
        Character chara = mCharacter.GetComponent<Character>();
        chara.SetParent (null);
        chara.Active (true);
        // Placed 160 units left of the canvas center and sized 256 by 256.
        mCharacter.transform.localPosition = new Vector3 (-160.0f, 0.0f, 0.0f);
        RectTransform charaT = mCharacter.GetComponent<RectTransform>();
        charaT.sizeDelta = new Vector2 (256.0f, 256.0f);

        mCharNameText.text = Global.GetMessage ((int)Localize.Message.NameShiba + no);
        // Name and intro messages start at NameShiba and Intro1, indexed by character number.
        mCharIntroText.text = Global.GetMessage ((int)Localize.Message.Intro1 + no);

        // Each new selection restarts the animation cycle at 0.
        mAnimNum = 0;
        chara.AnimPlay ((Character.AnimType)mAnimNum);
    }

    /// <summary>
    /// キャラボタンを押した時の反応
    /// </summary>
    public void OnClickCharaButton()
    {
        if (FadeManager.Instance.IsFading ()) {
            return;
        }

        // This relies on a character having been spawned; the button is shown only while the
        // detail view is open.
        Character chara = mCharacter.GetComponent<Character>();
        mAnimNum++;
        // Cycles through animation indexes 0 to 13, wrapping back to 0 after 13.
        if (mAnimNum >= 14) {
            mAnimNum = 0;
        }
        chara.AnimPlay ((Character.AnimType)mAnimNum);
    }

    /// <summary>
    /// OKボタンを押した時の反応
    /// </summary>
    public void OnClickOKButton()
    {
        if (FadeManager.Instance.IsFading ()) {
            return;
        }

        mSelectChar.SetActive (true);
        mButtonOK.gameObject.SetActive (false);
        mButtonChar.gameObject.SetActive (false);
        mCharNameText.gameObject.SetActive (false);
        mCharIntroText.gameObject.SetActive (false);

        // The null check skips cleanup when no character has been spawned.
        if (mCharacter != null) {
            mCharacter.SetActive (false);
            Destroy (mCharacter);
            mCharacter = null;
        }
    }

    /// <summary>
    /// バックボタンを押した時の反応
    /// </summary>
	public void OnClickBackButton()
    {
        if (FadeManager.Instance.IsFading ()) {
            return;
        }

        // Clears the spawned character before the scene change starts.
        if (mCharacter != null) {
            mCharacter.SetActive (false);
            Destroy (mCharacter);
            mCharacter = null;
        }

        FadeManager.Instance.LoadLevel ("StageSelect", Global.FADE_TIME);
    }
}

/*
 * Edits the player's network name. Awake loads the saved name, Start builds a 4-by-10 on-screen
 * keyboard from mKeyTexts, and key, space and delete presses change mString. Every change goes
 * through TextUpdate, which refreshes the display and enables Accept only when the name is not
 * empty. Accept saves the name. Accept and Back return to Config when that was the previous scene;
 * otherwise Accept goes to Battle and Back goes to Title.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 名前入力クラス
/// </summary>
public class NameSetting : MonoBehaviour 
{
    // 文字長さ上限
    private const int STRING_MAX = 8;
    // 削除・スペース用
    private readonly string[] mKeyTexts = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "0" ,
        "Q", "W", "E", "R", "T", "Y", "U", "I", "O", "P",
        "A", "S", "D", "F", "G", "H", "J", "K", "L", " ", " ",
        "Z", "X", "C", "V", "B", "N", "M", " ", " " };

    // 文字
    private string mString;
    // キャンバス
    private Canvas mCanvas;
    // キーボタン
    private GameObject mKeyButtons;
    // 決定ボタン
    private Button mButtonAccept;
    // 入力テキスト
    private Text mInputText;

    /// <summary>
    /// 起きた時
    /// </summary>
    void Awake()
    {
        mCanvas = GameObject.Find("Canvas").gameObject.GetComponent<Canvas>();
        mKeyButtons = mCanvas.transform.Find ("KeyButtons").gameObject;
        mButtonAccept = mCanvas.transform.Find ("ButtonAccept").GetComponent<Button> ();
        mInputText = mCanvas.transform.Find ("InputText").GetComponent<Text> ();

        mString = Global.Instance.GetNetworkName ();
        mInputText.text = mString;
        // Accept starts disabled when no name is saved, so an empty name cannot be confirmed.
        if (mString == string.Empty) {
            mButtonAccept.interactable = false;
        } else {
            mButtonAccept.interactable = true;
        }
    }

    /// <summary>
    /// 開始
    /// </summary>
    void Start () 
    {
        Text text = mCanvas.transform.Find("Text").GetComponent<Text> ();
        text.text = Global.GetMessage ((int)Localize.Message.NameSettingTitle);
        Text text2 = mCanvas.transform.Find("Text2").GetComponent<Text> ();
        text2.text = Global.GetMessage ((int)Localize.Message.NameSettingInput);

        Text accText = mButtonAccept.transform.Find ("Text").GetComponent<Text> ();
        accText.text = Global.GetMessage ((int)Localize.Message.Accept);

        // no walks the 40 entries of mKeyTexts in row order, one per key button; no = i * 10 + n.
        int no = 0;
        for (int i = 0; i < 4; i++) {
            for (int n = 0; n < 10; n++) {
                GameObject keyObj = Instantiate (Resources.Load ("Objects/KeyButton")) as GameObject;
                keyObj.transform.SetParent (mKeyButtons.transform);
                keyObj.transform.localScale = Vector3.one;
                // Column n gives x = (n - 5) * 64 + 32, running from -288 to 288; row i gives y =
                // 100 - 64i, so the rows sit at 100, 36, -28 and -92.
                keyObj.transform.localPosition = new Vector3 ((n - 5) * 64.0f + 32.0f, -i * 64.0f + 100.0f, 0.0f);
                Button button = keyObj.GetComponent<Button>();
                Text keyText = button.transform.Find ("Text").GetComponent<Text>();
                keyText.text = mKeyTexts [no];

                // Entries that are a single space become disabled keys.
                if (mKeyTexts [no] == " ") {
                    button.interactable = false;
                }

                // Copied on each iteration so each listener keeps its own key index rather than
                // the loop's final value.
                int num = no;
                button.onClick.AddListener (() => {
                    OnClickKeyButton (num);
                });

                no++;
            }
        }
    }
	
    /// <summary>
    /// 更新
    /// </summary>
	void Update () 
    {
	}

    /// <summary>
    /// The display uses str, but the Accept check reads mString, so callers must update mString
    /// first.
    /// </summary>
    private void TextUpdate(string str)
    {
        mInputText.text = str;
        if (mString.Length <= 0) {
            mButtonAccept.interactable = false;
        } else {
            mButtonAccept.interactable = true;
        }
    }

    private void TextAdd(string str)
    {
        // Below the limit, a character is appended; at the 8-character limit, the last character
        // is replaced instead, so "ABCDEFGH" plus "X" gives "ABCDEFGX".
        if (mString.Length < STRING_MAX) {
            mString += str;
        } else {
            mString = mString.Remove(STRING_MAX-1);
            mString += str;
        }

        TextUpdate (mString);
    }

    public void OnClickKeyButton(int no)
    {
        if (FadeManager.Instance.IsFading ()) {
            return;
        }
        TextAdd (mKeyTexts [no]);
    }

    public void OnClickDeleteButton()
    {
        if (FadeManager.Instance.IsFading ()) {
            return;
        }

        // Deleting from an empty name does nothing.
        if (mString.Length <= 0) {
            return;
        }

        mString = mString.Remove(mString.Length-1);
        TextUpdate (mString);
    }

    public void OnClickSpaceButton()
    {
        if (FadeManager.Instance.IsFading ()) {
            return;
        }

        TextAdd (" ");
    }

    public void OnClickAcceptButton()
    {
        if (FadeManager.Instance.IsFading ()) {
            return;
        }

        // Saves the current text exactly as typed, including any spaces.
        Global.Instance.SaveNetworkName (mString);

        if (FadeManager.Instance.GetPrevLevel () == "Config") {
            FadeManager.Instance.LoadLevel ("Config", Global.FADE_TIME);
        } else {
            FadeManager.Instance.LoadLevel ("Battle", Global.FADE_TIME);
        }
    }

    public void OnClickBackButton()
    {
        if (FadeManager.Instance.IsFading ()) {
            return;
        }

        if (FadeManager.Instance.GetPrevLevel () == "Config") {
            FadeManager.Instance.LoadLevel ("Config", Global.FADE_TIME);
        } else {
            FadeManager.Instance.LoadLevel ("Title", Global.FADE_TIME);
        }
    }
}

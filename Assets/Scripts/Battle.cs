/*
 * Runs the two-player network lobby. The player hosts or joins a room, then both sides swap names,
 * pick a character, block size and victory count, and once both press Start a shared random seed
 * is fixed and GameMain loads. Update drives a Step state machine once per frame. It polls Network
 * for tagged messages: SNM for the name, BSB, BSV and BSC for settings, BSR for ready, and BRS for
 * the seed. Button handlers only open or close connections and change settings. A lost link in any
 * connected step opens a dialog whose button returns to Idle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;


public class Battle : MonoBehaviour
{
    /// <summary>
    /// The case order matters: Next finishes with ++mStep, so the step after Next must be one that
    /// no case handles.
    /// </summary>
    private enum Step : int
    {
        Idle = 0,
        WaitConnect,
        WaitName,		// 名前交換
        Setting,
        Disconnect,
        WaitOpponent,	// 対戦相手待ち
        Next,			// バトルへ進む
        /// <summary>
        /// Reached only by ++mStep from Next. No case handles it, so Update stops advancing once
        /// the level load has been requested.
        /// </summary>
        Max,
    };
    private Canvas mCanvas;
    private EventSystem mEventSystem;
    private Text mNameText1;
    private Text mNameText2;
    private Text mMessageText;
    private Button mButtonMakeRoom;
    private Button mButtonFindRoom;
    private Button mButtonCancel;
    private Button mButtonStart;
    private GameObject mBattleSetting;
    private Dialog mDialog;
    private bool mIsServer;
    private GameObject mRaycastMask;

    private Button mButtonNetComTest;

    /// <summary>
    /// Start reads entries 0 to 6 and casts each index to Character.CharType, so all seven must be
    /// set before Start runs.
    /// </summary>
    public CharButton[] mCharButtons = new CharButton[7];	// 自分が選択するキャラ
    /// <summary>
    /// The chosen index is passed to Global.Instance.SetStageType when the battle starts.
    /// </summary>
    public GameObject[] mBlockButtons = new GameObject[3];	// ブロックの大きさ
    /// <summary>
    /// The chosen index becomes a win count in Next: 0 gives 5, 1 gives 10, 2 gives 20.
    /// </summary>
    public GameObject[] mVictoryButtons = new GameObject[3];	// 取れた個数で勝利
    /// <summary>
    /// These indices are the values carried by BSC, BSB and BSV, both when sent and when received.
    /// </summary>
    private int mCharButtonsNo;
    private int mBlockButtonsNo;
    private int mVictoryButtonsNo;
    /// <summary>
    /// The opponent's character from the last valid BSC message. It stays 0 if none arrives.
    /// </summary>
    private int mOpponentChara;
    /// <summary>
    /// Set by any BSR message and cleared only in ConnectCancel. WaitOpponent waits on it.
    /// </summary>
    private bool mOpponentReady;
    /// <summary>
    /// -1 means no seed yet, and Next waits while it holds -1. The host sets it in WaitOpponent;
    /// the client takes it from BRS.
    /// </summary>
    private int mRandomSeed;

    /// <summary>
    /// These stay empty until Start fills them from the localized message table.
    /// </summary>
    private string MESSAGE_WAIT_SERVER = string.Empty;
    private string MESSAGE_WAIT_CLIENT = string.Empty;
    private string MESSAGE_BATTLE_SETTING = string.Empty;
    private string MESSAGE_WAIT_OPPONENT = string.Empty;
    private string MESSAGE_DISCONNECT = string.Empty;

    private Step mStep;
    /// <summary>
    /// Counts Update calls. It only drives the waiting-dots animation.
    /// </summary>
    private int mTime;

    void Awake()
    {
        // Every lookup below needs the named object under Canvas, or under BattleSetting for
        // RaycastMask; a missing one throws here.
        mCanvas = GameObject.Find("Canvas").gameObject.GetComponent<Canvas>();
        mEventSystem = GameObject.Find("EventSystem").gameObject.GetComponent<EventSystem>();
        mNameText1 = mCanvas.transform.Find("NameText1").GetComponent<Text>();
        mNameText2 = mCanvas.transform.Find("NameText2").GetComponent<Text>();
        mMessageText = mCanvas.transform.Find("MessageText").GetComponent<Text>();
        mButtonMakeRoom = mCanvas.transform.Find("ButtonMakeRoom").GetComponent<Button>();
        mButtonFindRoom = mCanvas.transform.Find("ButtonFindRoom").GetComponent<Button>();
        mButtonCancel = mCanvas.transform.Find("ButtonCancel").GetComponent<Button>();
        mButtonStart = mCanvas.transform.Find("ButtonStart").GetComponent<Button>();
        mBattleSetting = mCanvas.transform.Find("BattleSetting").gameObject;
        mRaycastMask = mBattleSetting.transform.Find("RaycastMask").gameObject;
        mDialog = mCanvas.transform.Find("Dialog").GetComponent<Dialog>();

        // These start hidden and are shown by the steps that need them: Cancel while connecting,
        // Start in Setting, the dialog on disconnect, the mask while waiting for the opponent.
        mButtonCancel.gameObject.SetActive(false);
        mButtonStart.gameObject.SetActive(false);
        mDialog.gameObject.SetActive(false);
        mRaycastMask.gameObject.SetActive(false);

        mButtonNetComTest = mCanvas.transform.Find("ButtonNetComTest").GetComponent<Button>();
        mButtonNetComTest.gameObject.SetActive(false);

        // -1 is the "no seed received" marker that Next checks.
        mRandomSeed = -1;

        mIsServer = false;
        mOpponentReady = false;
        mStep = Step.Idle;
        mTime = 0;

        if (Network.Instance != null)
        {
            // Flushed before Update begins reading tagged messages for this scene.
            Network.Instance.Flush();
        }
    }

    void Start()
    {
        // バナー表示。ゲームの次にバトルを戦う場合に表示する
        if (FadeManager.Instance.GetPrevLevel() == "GameMain")
        {
            // Shown only when arriving from GameMain. Next hides it again before loading GameMain.
            if (AdMobBanner.Instance.bannerView != null)
            {
                AdMobBanner.Instance.bannerView.Show();
            }
        }

        mNameText1.text = Global.Instance.GetNetworkName();
        mNameText2.text = string.Empty;
        mMessageText.text = string.Empty;
        mCanvas.transform.Find("Text").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.BattleTitle);
        mCanvas.transform.Find("Text2").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.BattleWiFi);
        mButtonMakeRoom.transform.Find("Text").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.BattleMakeRoom);
        mButtonFindRoom.transform.Find("Text").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.BattleFindRoom);
        mButtonCancel.transform.Find("Text").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Cancel);
        mButtonStart.transform.Find("Text").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Start);

        mBattleSetting.transform.Find("SelectCharacter").Find("Text").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Character);
        mBattleSetting.transform.Find("ToggleBlockSize").Find("Text").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.BlockSize);
        mBattleSetting.transform.Find("ToggleBlockSize").Find("Toggle0").Find("Label").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Large);
        mBattleSetting.transform.Find("ToggleBlockSize").Find("Toggle1").Find("Label").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Medium);
        mBattleSetting.transform.Find("ToggleBlockSize").Find("Toggle2").Find("Label").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.Small);
        mBattleSetting.transform.Find("ToggleVictory").Find("Text").GetComponent<Text>().text = Global.GetMessage((int)Localize.Message.VictoryCondition);

        MESSAGE_WAIT_SERVER = Global.GetMessage((int)Localize.Message.WaitServer);
        MESSAGE_WAIT_CLIENT = Global.GetMessage((int)Localize.Message.WaitClient);
        MESSAGE_BATTLE_SETTING = Global.GetMessage((int)Localize.Message.BattleSetting);
        MESSAGE_WAIT_OPPONENT = Global.GetMessage((int)Localize.Message.WaitOpponent);
        MESSAGE_DISCONNECT = Global.GetMessage((int)Localize.Message.Disconnect);

        // キャラ選択
        mCharButtonsNo = 0;
        // Defaults are the first character and the middle block size and victory toggle, where
        // victory index 1 means 10 wins.
        mBlockButtonsNo = 1;
        mVictoryButtonsNo = 1;
        // Turning the stored toggles on makes the UI match the indices. Nothing is sent here,
        // because the handlers send only while connected.
        mBlockButtons[mBlockButtonsNo].GetComponent<Toggle>().isOn = true;
        mVictoryButtons[mVictoryButtonsNo].GetComponent<Toggle>().isOn = true;
        mOpponentChara = 0;

        for (int no = 0; no < 7; no++)
        {
            CharButton button = mCharButtons[no];
            // Two rows. For no 0 to 3, x = (no-2)*150+75 gives -225, -75, 75, 225 at y -180. For
            // no 4 to 6, x = (no-5)*150 gives -150, 0, 150 at y -70.
            button.transform.localPosition = new Vector3(
                                                  no < 4 ? (no - 2) * 150 + 75 : (no - 5) * 150,
                                                  no < 4 ? -180 : -70,
                                                  0);
            button.SetFrameActive(false);
            button.SetNameText(Global.GetMessage((int)Localize.Message.NameShiba + no));
            button.SetText(string.Empty);
            button.transform.Find("Back").gameObject.SetActive(false);
            // A locked character gets the shadow sprite at no + CHARBUTTON_SHADOW_TOP, the key
            // icon and no raycast, so it cannot be clicked.
            if (Global.Instance.GetCharaOpen((Character.CharType)no) == true)
            {
                button.SetImageType(no);
                button.SetKeyActive(false);
                button.SetNormalColor(CharButton.COLOR_UNLOCK);
                button.SetRaycastActive(true);
            }
            else
            {
                button.SetImageType(no + CharButton.CHARBUTTON_SHADOW_TOP);
                button.SetKeyActive(true);
                button.SetNormalColor(CharButton.COLOR_LOCK);
                button.SetRaycastActive(false);
            }
            // The selected button is marked by the red top color plus the frame;
            // OnClickCharSelectButton moves this mark.
            if (no == mCharButtonsNo)
            {
                button.SetNormalColor(CharButton.COLOR_UNLOCK_TOP);
                button.SetFrameActive(true);
            }
            // Copied so each listener captures its own index. Capturing the for-loop variable
            // would give every listener the final value, 7.
            int bno = no;
            button.GetComponent<Button>().onClick.AddListener(() => { OnClickCharSelectButton(bno); });
        }

        // Stays hidden until the opponent's name arrives in WaitName.
        mBattleSetting.SetActive(false);
    }

    void Update()
    {
        // In every step that needs a live link, a missing or closed Network switches to Disconnect
        // and opens the dialog. The rest of this Update still runs.
        if (mStep == Step.WaitName || mStep == Step.Setting || mStep == Step.WaitOpponent || mStep == Step.Next)
        {
            bool flg = false;
            if (Network.Instance == null)
            {
                flg = true;
            }
            else if (Network.Instance.IsConnect() == false)
            {
                flg = true;
            }
            if (flg)
            {
                FadeManager.Instance.NowLoadingIcon(false);
                mDialog.gameObject.SetActive(true);
                mDialog.SetText(MESSAGE_DISCONNECT);
                mStep = Step.Disconnect;
            }
        }

        if (Network.Instance != null)
        {
            if (mStep == Step.Setting || mStep == Step.WaitOpponent)
            {
                // Each loop calls Receive until it returns null, so every queued message with that
                // tag is drained. The last valid one wins. Non-numeric or out-of-range values are
                // dropped.
                while (Network.Instance.Receive("BSB") != null)
                {
                    int no;
                    if (int.TryParse(Network.Instance.GetReceivedData(), out no) && no >= 0 && no < mBlockButtons.Length)
                    {
                        // The local index is set first, so the toggle's handler does not send
                        // the received value back.
                        mBlockButtonsNo = no;
                        mBlockButtons[no].GetComponent<Toggle>().isOn = true;
                    }
                }
                // Handled the same way as BSB: the index is stored before the toggle turns on, so
                // OnClickVictoryButton sees no change and sends nothing back.
                while (Network.Instance.Receive("BSV") != null)
                {
                    int no;
                    if (int.TryParse(Network.Instance.GetReceivedData(), out no) && no >= 0 && no < mVictoryButtons.Length)
                    {
                        mVictoryButtonsNo = no;
                        mVictoryButtons[no].GetComponent<Toggle>().isOn = true;
                    }
                }
                while (Network.Instance.Receive("BSC") != null)
                {
                    int no;
                    if (int.TryParse(Network.Instance.GetReceivedData(), out no) && no >= 0 && no < mCharButtons.Length)
                    {
                        // Stored only. WaitOpponent copies it into Global.SettingChar1.
                        mOpponentChara = no;
                    }
                }
                while (Network.Instance.Receive("BSR") != null)
                {
                    // BSR has no payload that matters; receiving it at all means the opponent
                    // pressed Start.
                    mOpponentReady = true;
                }
            }
        }

        // The client accepts BRS in any step. The host sends it as soon as it sees the client
        // ready, which can be before the client reaches Next.
        if (mIsServer == false && Network.Instance != null)
        {
            while (Network.Instance.Receive("BRS") != null)
            {
                int seed;
                if (int.TryParse(Network.Instance.GetReceivedData(), out seed))
                {
                    mRandomSeed = seed;
                }
            }
        }

        switch (mStep)
        {
            case Step.Idle:
                {
                    break;
                }
            case Step.WaitConnect:
                {
                    if (Network.Instance != null)
                    {
                        if (Network.Instance.IsConnect() == true)
                        {
                            // Sends our name as soon as the link is up; the opponent's SNM moves
                            // both sides into Setting. Settings kept from an earlier opponent are
                            // told too: the host's block size and victory, and each side's character.
                            Network.Instance.Send("SNM", Global.Instance.GetNetworkName());
                            if (mIsServer)
                            {
                                // Only the host pushes block size and victory on connect, so the
                                // host's retained choices override the client's defaults.
                                Network.Instance.Send("BSB", string.Empty + mBlockButtonsNo);
                                Network.Instance.Send("BSV", string.Empty + mVictoryButtonsNo);
                            }
                            Network.Instance.Send("BSC", string.Empty + mCharButtonsNo);
                            mStep = Step.WaitName;
                        }
                    }
                    break;
                }
            case Step.WaitName:
                {
                    if (Network.Instance != null)
                    {
                        // Setting up the settings screen happens inside the loop, so repeated SNM
                        // messages just redo it with the latest name.
                        while (Network.Instance.Receive("SNM") != null)
                        {
                            string rcvStr = Network.Instance.GetReceivedData();
                            mNameText2.text = rcvStr;
                            // Kept in Global so the next scene can show the opponent's name.
                            Global.OpponentName = rcvStr;
                            mMessageText.text = MESSAGE_BATTLE_SETTING;
                            mButtonMakeRoom.gameObject.SetActive(false);
                            mButtonFindRoom.gameObject.SetActive(false);
                            mButtonCancel.gameObject.SetActive(false);
                            FadeManager.Instance.NowLoadingIcon(false);
                            mBattleSetting.SetActive(true);
                            mButtonStart.gameObject.SetActive(true);
                            mStep = Step.Setting;
                        }
                    }
                    break;
                }
            case Step.Setting:
                {
                    break;
                }
            case Step.Disconnect:
                {
                    break;
                }
            case Step.WaitOpponent:
                {
                    // Runs only after this side pressed Start, because only OnClickStartButton
                    // enters WaitOpponent.
                    if (mOpponentReady == true)
                    {
                        // Each side stores its own character as Char0 and the opponent's as Char1.
                        Global.SettingChar0 = mCharButtonsNo;
                        Global.SettingChar1 = mOpponentChara;
                        if (mIsServer && Network.Instance != null)
                        {
                            // Only the host makes the seed: the hash of the current millisecond as
                            // a string, for example the hash of "123". It keeps the value and
                            // sends it, so both sides use the same number.
                            string seed = string.Empty + DateTime.Now.Millisecond;
                            int hashCode = seed.GetHashCode();
                            mRandomSeed = hashCode;
                            Network.Instance.Send("BRS", string.Empty + hashCode);
                        }
                        mStep = Step.Next;
                    }
                }
                break;
            case Step.Next:
                {
                    // The client stays in Next, one frame at a time, until BRS has set the seed.
                    if (mRandomSeed == -1)
                    {
                        break;
                    }
                    // ランダムシードを相手と統一させないとブロックが生成されないので注意する
                    Global.RandomSeed = mRandomSeed;
                    FadeManager.Instance.NowLoadingIcon(false);
                    Global.SetIsNetwork(true);
                    Global.Instance.SetStageType(mBlockButtonsNo);
                    // With index 0, the expression falls through to 5.
                    Global.SettingVictory = (mVictoryButtonsNo == 1 ? 10 : (mVictoryButtonsNo == 2 ? 20 : 5));

                    if (AdMobBanner.Instance.bannerView != null)
                    {
                        AdMobBanner.Instance.bannerView.Hide();
                    }
                    FadeManager.Instance.LoadLevel("GameMain", Global.FADE_TIME);
                    // Moves to Max, so the load is requested only once.
                    ++mStep;
                    break;
                }
        }

        if (mStep == Step.WaitConnect || mStep == Step.WaitName || mStep == Step.WaitOpponent)
        {
            // The dots change every 30 Update calls and cycle through four states. For example,
            // mTime 0–29 shows none, 30–59 one dot, 90–119 three, and 120 starts again with none.
            int no = (mTime / 30) % 4;
            string str = (no == 3 ? "..." : (no == 2 ? ".." : (no == 1 ? "." : string.Empty)));
            if (mStep == Step.WaitOpponent)
            {
                mMessageText.text = MESSAGE_WAIT_OPPONENT + "\n" + str;
            }
            else if (mIsServer)
            {
                mMessageText.text = MESSAGE_WAIT_SERVER + "\n" + str;
            }
            else
            {
                mMessageText.text = MESSAGE_WAIT_CLIENT + "\n" + str;
            }
        }
        ++mTime;
    }

    public void OnClickNetComTest()
    {
        // Switches Global.NetComTest and updates the label to match. The button itself is hidden
        // in Awake.
        if (Global.NetComTest == true)
        {
            mButtonNetComTest.transform.Find("Text").GetComponent<Text>().text = "NetComTest(Off)";
            Global.NetComTest = false;
        }
        else
        {
            mButtonNetComTest.transform.Find("Text").GetComponent<Text>().text = "NetComTest(On)";
            Global.NetComTest = true;
        }
    }

    public void OnClickMakeRoomButton()
    {
        // Ignored during a fade, outside Idle, or when Network.Instance is missing. This stops a
        // second connection from starting.
        if (FadeManager.Instance.IsFading() == true)
        {
            return;
        }
        if (mStep != Step.Idle)
        {
            return;
        }
        if (Network.Instance == null)
        {
            return;
        }
        // Connect(true) hosts the room. mIsServer then decides who sends the host settings and the
        // seed.
        Network.Instance.Connect(true);
        FadeManager.Instance.NowLoadingIcon(true);
        mButtonMakeRoom.gameObject.SetActive(false);
        mButtonFindRoom.gameObject.SetActive(false);
        mButtonCancel.gameObject.SetActive(true);
        mIsServer = true;
        mStep = Step.WaitConnect;
    }

    public void OnClickFindRoomButton()
    {
        if (FadeManager.Instance.IsFading() == true)
        {
            return;
        }
        if (mStep != Step.Idle)
        {
            return;
        }
        if (Network.Instance == null)
        {
            return;
        }
        // Connect(false) joins a room. As the client, this side waits for the seed instead of
        // making one.
        Network.Instance.Connect(false);
        FadeManager.Instance.NowLoadingIcon(true);
        mButtonMakeRoom.gameObject.SetActive(false);
        mButtonFindRoom.gameObject.SetActive(false);
        mButtonCancel.gameObject.SetActive(true);
        mIsServer = false;
        mStep = Step.WaitConnect;
    }

    public void OnClickCancelButton()
    {
        if (FadeManager.Instance.IsFading() == true)
        {
            return;
        }
        // ConnectCancel leaves mStep alone, so each caller must set Idle itself.
        ConnectCancel();
        mStep = Step.Idle;
    }

    /// <summary>
    /// Closes the link and restores the Idle screen. The selected indices are kept, so WaitConnect
    /// resends them on the next connect.
    /// </summary>
    void ConnectCancel()
    {
        if (Network.Instance != null)
        {
            Network.Instance.Disconnect();
        }
        mButtonMakeRoom.gameObject.SetActive(true);
        mButtonFindRoom.gameObject.SetActive(true);
        mButtonCancel.gameObject.SetActive(false);
        FadeManager.Instance.NowLoadingIcon(false);
        mRaycastMask.gameObject.SetActive(false);
        mBattleSetting.SetActive(false);
        mButtonStart.gameObject.SetActive(false);
        // Clears the UI selection so no button stays highlighted as selected.
        mEventSystem.SetSelectedGameObject(null);
        mNameText2.text = string.Empty;
        mMessageText.text = string.Empty;
        mOpponentReady = false;
    }

    public void OnClickBackButton()
    {
        if (FadeManager.Instance.IsFading() == true)
        {
            return;
        }
        // Disconnects before leaving for Title, so the link does not outlive the lobby.
        if (Network.Instance != null)
        {
            Network.Instance.Disconnect();
        }
        mStep = Step.Idle;
        FadeManager.Instance.LoadLevel("Title", Global.FADE_TIME);
    }

    public void OnClickDialogButton()
    {
        if (FadeManager.Instance.IsFading() == true)
        {
            return;
        }
        // Runs from the disconnect dialog, which returns everything to the Idle screen.
        ConnectCancel();
        mDialog.gameObject.SetActive(false);
        mStep = Step.Idle;
    }

    // キャラ選択ボタンクリックイベントハンドラ
    public void OnClickCharSelectButton(int no)
    {
        if (FadeManager.Instance.IsFading() == true)
        {
            return;
        }
        // Removes the highlight and frame from the current selection before moving them to the new
        // one.
        CharButton button = mCharButtons[mCharButtonsNo];
        button.SetNormalColor(CharButton.COLOR_UNLOCK);
        button.SetFrameActive(false);
        mEventSystem.SetSelectedGameObject(null);
        // Sends only a real change while connected, so re-clicking the current character sends
        // nothing.
        if (no != mCharButtonsNo && Network.Instance && Network.Instance.IsConnect())
        {
            Network.Instance.Send("BSC", string.Empty + no);
        }
        mCharButtonsNo = no;
        button = mCharButtons[mCharButtonsNo];
        button.SetNormalColor(CharButton.COLOR_UNLOCK_TOP);
        button.SetFrameActive(true);
    }

    // ブロック大きさボタンクリックイベントハンドラ
    public void OnClickBlockSizeButton(int no)
    {
        if (FadeManager.Instance.IsFading() == true)
        {
            return;
        }
        // Returns when the toggle at no is off, so only the toggle being turned on changes the
        // index.
        if (mBlockButtons[no].GetComponent<Toggle>().isOn == false)
        {
            return;
        }
        // Sends only when the index differs. A received BSB has already set mBlockButtonsNo, so it
        // is not echoed back.
        if (no != mBlockButtonsNo && Network.Instance && Network.Instance.IsConnect())
        {
            Network.Instance.Send("BSB", string.Empty + no);
        }
        mBlockButtonsNo = no;
    }

    // 勝利条件クリックイベントハンドラ
    public void OnClickVictoryButton(int no)
    {
        if (FadeManager.Instance.IsFading() == true)
        {
            return;
        }
        if (mVictoryButtons[no].GetComponent<Toggle>().isOn == false)
        {
            return;
        }
        // Same rule as block size: only a changed index is sent, which keeps received BSV values
        // from bouncing back.
        if (no != mVictoryButtonsNo && Network.Instance && Network.Instance.IsConnect())
        {
            Network.Instance.Send("BSV", string.Empty + no);
        }
        mVictoryButtonsNo = no;
    }

    //	スタートボタンクリックイベントハンドラ
    public void OnClickStartButton()
    {
        if (FadeManager.Instance.IsFading() == true)
        {
            return;
        }
        // A second press while already waiting does nothing, so BSR is not sent twice.
        if (mStep == Step.WaitOpponent)
        {
            return;
        }
        // The mask sits over the settings to block further changes while waiting for the opponent.
        mRaycastMask.gameObject.SetActive(true);
        FadeManager.Instance.NowLoadingIcon(true);
        mStep = Step.WaitOpponent;
        if (Network.Instance && Network.Instance.IsConnect())
        {
            Network.Instance.Send("BSR", string.Empty);
        }
    }
}

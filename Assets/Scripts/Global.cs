/*
 * Holds app-wide game state in one persistent singleton. Static fields carry the match settings,
 * score, opponent name and board geometry from scene to scene. The instance owns the cached
 * sprites, the audio sources and the saved preferences. Awake builds the sprite arrays, adds one
 * music AudioSource and a pool of effect sources, and loads saved values, so it must run before
 * any sprite getter, BGMPlay or SEPlay is called. SetStageType rewrites the static geometry that
 * BlockZone and the size properties report. The Save methods write through to PlayerPrefs, and
 * LoadApplicationData reads those values back.
 */
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;

public class Global : SingletonMonoBehaviour<Global>
{
    public static string URLPolicyIosJP = "http://www.puzzle-studio.example/sibakyu/policy/policy_ios_jp.html";
    public static string URLPolicyIosEN = "http://www.puzzle-studio.example/sibakyu/policy/policy_ios_en.html";
    public static string URLPolicyAndJP = "http://www.puzzle-studio.example/sibakyu/policy/policy_and_jp.html";
    public static string URLPolicyAndEN = "http://www.puzzle-studio.example/sibakyu/policy/policy_and_en.html";
    public static string URLOfficialPage = "http://www.puzzle-studio.example/index.html";
    public static string URLStoreIosJP = "https://itunes.apple.com/jp/app/itunes-u/idYOUR_APP_ID?action=write-review";
    public static string URLStoreIosEN = "https://itunes.apple.com/us/app/itunes-u/idYOUR_APP_ID?action=write-review";
    public static string URLStoreIosCN = "https://itunes.apple.com/cn/app/itunes-u/idYOUR_APP_ID?action=write-review";
    /// <summary>
    /// Rows taken off the floor height by BlockZone: with the default floor of 9 rows this leaves 9
    /// - 4 = 5.
    /// </summary>
    public static int DELETE_ZONE = 4;
    public static int STAGE_MAX = 18;

    /// <summary>
    /// Used both as the frame rate requested in Awake and as the nominal frame length (1/60 s) that
    /// FpsRate compares against.
    /// </summary>
    public static int FPS = 60;
    public static float FADE_TIME = 0.2f;

    private static bool mIsNetwork = false;

    private static bool mNetComTest = false;

    private static int mSettingChar0 = 0;
    private static int mSettingChar1 = 0;
    private static int mSettingStage = 0;

    private static int mSettingLines = 4;
    private static int mSettingVictory = 10;
    private static int mRandomSeed = 0;
    private static int mScore = 0;
    private static string mOpponentName = string.Empty;
    
    /// <summary>
    /// These defaults equal what SetStageType writes for any type other than 1 or 2, so the
    /// geometry is already the standard layout before SetStageType is first called.
    /// </summary>
    private static float mBlockSizeW = 80.0f;
    private static float mBlockSizeH = 83.692f;
    
    /// <summary>
    /// The game grid and the floor grid are sized separately; in every stage type the floor has the
    /// same width but fewer rows.
    /// </summary>
    private static int mGameBlockWNum = 8;
    private static int mGameBlockHNum = 13;
    
    private static int mFloorBlockWNum = 8;
    private static int mFloorBlockHNum = 9;
    
    private static int mStageType = 0;

    private AudioSource mBGMSource = null;

    /// <summary>
    /// Size of the effect AudioSource pool, so at most five effects can sound at once; a sixth
    /// reuses the oldest source.
    /// </summary>
    private static int SE_MAX = 5;
    private AudioSource[] mSESource = null;
    /// <summary>
    /// Index of the pool source SEPlay will use next; it cycles 0..SE_MAX-1.
    /// </summary>
    private int mSENow = 0;

    public static bool _first = true;
    public float _fps;
    private GUIStyle _style;

    private Sprite[] mBlockSprites = null;
    private Sprite[] mGaugeSprites = null;
    private Sprite[] mCharButtonSprites = null;
    private Sprite[] mEffectSprites = null;

	/// <summary>
	/// PlayerPrefs key names; renaming any of them means values saved under the old name are no
	/// longer read.
	/// </summary>
	private const string PREF_KEY = "sibakyu_";
	private const string KEY_NETWORK_NAME = "sibakyu_NetworkName";
	private const string KEY_STAGEOPEN = "sibakyu_StageOpen";
	private const string KEY_BESTSCORE = "sibakyu_BestScore";
    private const string KEY_BGM = "sibakyu_BGM";
    private const string KEY_SE = "sibakyu_SE";

	private string mNetworkName = string.Empty;
	private int mStageOpen = 0;
	private int mBestScore = 0;
    /// <summary>
    /// Sound switches: 0 means off and any other value means on, as BGMPlay and SEPlay only test
    /// for 0.
    /// </summary>
    private int mBGM = 1;
    private int mSE = 1;

    /// <summary>
    /// All click queries read mouse button 0, so press, hold, release and position come from the
    /// same input.
    /// </summary>
    public static bool GetClickDown()
    {
        return Input.GetMouseButtonDown(0);
    }

    public static bool GetClick()
    {
        return Input.GetMouseButton(0);
    }

    public static bool GetClickUp()
    {
        return Input.GetMouseButtonUp(0);
    }

    public static Vector2 GetClickPos()
    {
        return Input.mousePosition;
    }

    public static int ScreenWidth()
    {
        return Screen.width;
    }

    public static int ScreenHeight()
    {
        return Screen.height;
    }

    /// <summary>
    /// Fixed reference canvas size, independent of the real Screen size returned above.
    /// </summary>
    public static int CanvasRefWidth()
    {
        return 640;
    }

    public static int CanvasRefHeight()
    {
        return 1136;
    }

    /// <summary>
    /// Depends on the current stage type through FloorBlockHNum: type 1 gives 10 - 4 = 6 and type 2
    /// gives 11 - 4 = 7.
    /// </summary>
    public static int BlockZone()
    {
        return FloorBlockHNum - DELETE_ZONE;
    }

    /// <summary>
    /// Returns how many nominal 60 fps frames the last frame lasted, for scaling per-frame
    /// movement.
    /// </summary>
    public static float FpsRate()
    {
        float dt = Time.deltaTime;

        // Example: a 1/30 s frame gives (1/30) / (1/60) = 2; a 1/120 s frame gives 0.5.
        float cmp = dt / (1f / FPS);
        // Caps the rate at 2, so a 0.05 s hitch (ratio 3) still moves things only two frames'
        // worth; there is no lower bound.
        if (cmp > 2f)
        {
            cmp = 2f;
        }
        return cmp;
    }

	public static void SetIsNetwork(bool flg)
	{
		mIsNetwork = flg;
	}

	public static bool IsNetwork()
	{
		return mIsNetwork;
	}
    
    /// <summary>
    /// These static properties hold values while scenes change, so they are how one scene hands
    /// settings and results to the next.
    /// </summary>
    public static bool NetComTest
    {
		get { return mNetComTest; }
        set { mNetComTest = value; }
    }

    public static int SettingChar0
    {
		get { return mSettingChar0; }
        set { mSettingChar0 = value; }
    }

    public static int SettingChar1
    {
		get { return mSettingChar1; }
        set { mSettingChar1 = value; }
    }

    public static int SettingStage
    {
		get { return mSettingStage; }
        set { mSettingStage = value; }
    }

    public static int SettingLines
    {
		get { return mSettingLines; }
        set { mSettingLines = value; }
    }

    public static int SettingVictory
    {
		get { return mSettingVictory; }
        set { mSettingVictory = value; }
    }

    public static int RandomSeed
    {
		get { return mRandomSeed; }
        set { mRandomSeed = value; }
    }

    public static int Score
    {
		get { return mScore; }
        set { mScore = value; }
    }

    public static string OpponentName
    {
		get { return mOpponentName; }
        set { mOpponentName = value; }
    }

    public static float BlockSizeW
    {
		get { return mBlockSizeW; }
        set { mBlockSizeW = value; }
    }

    public static float BlockSizeH
    {
		get { return mBlockSizeH; }
        set { mBlockSizeH = value; }
    }

    public static int GameBlockWNum
    {
		get { return mGameBlockWNum; }
        set { mGameBlockWNum = value; }
    }

    public static int GameBlockHNum
    {
		get { return mGameBlockHNum; }
        set { mGameBlockHNum = value; }
    }

    public static int FloorBlockWNum
    {
		get { return mFloorBlockWNum; }
        set { mFloorBlockWNum = value; }
    }

    public static int FloorBlockHNum
    {
		get { return mFloorBlockHNum; }
        set { mFloorBlockHNum = value; }
    }

    /// <summary>
    /// Matches exact portrait pixel sizes only; the same screens reported with width and height
    /// swapped, or any other size, return false.
    /// </summary>
    public static bool IsIPhoneX()
    {
        if (Screen.width == 1125 && Screen.height == 2436) return true;
        if (Screen.width == 828 && Screen.height == 1792) return true;
        if (Screen.width == 1242 && Screen.height == 2688) return true;
        return false;
    }

    /// <summary>
    /// Block.Type value 1 reads index 0, so type values are offset by one; a value of 0 would index
    /// -1 and throw IndexOutOfRangeException.
    /// </summary>
    public Sprite GetBlockSprite(Block.Type type)
    {
        return mBlockSprites[(int)type - 1];
    }

    /// <summary>
    /// Gauge types index directly; Awake fills indices 0 to 3.
    /// </summary>
    public Sprite GetGaugeSprite(GaugeItem.Type type)
    {
        return mGaugeSprites[(int)type];
    }

    public Sprite GetCharButtonSprite(int type)
    {
        return mCharButtonSprites[type];
    }

    /// <summary>
    /// Effect sprites come from the blocks sheet; index 0 is blocks_9 and index 1 is blocks_10.
    /// </summary>
    public Sprite GetEffectSprite(Effect.Type type)
    {
        return mEffectSprites[(int)type];
    }

    /// <summary>
    /// Japanese is checked first, then Chinese; every other language, including ChineseTraditional,
    /// falls back to the English table. The number must be a valid index in whichever table is
    /// chosen.
    /// </summary>
    public static string GetMessage(int no)
    {
        string str = string.Empty;

        if (IsJP())
        {
            str = Localize.MessageJP[no];
        }
        else if (IsCN())
        {
            str = Localize.MessageCN[no];
        }
        else
        {
            str = Localize.MessageEN[no];
        }

        return str;
    }

    public static bool IsJP()
    {
        if (Application.systemLanguage == SystemLanguage.Japanese)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Only the generic and simplified Chinese settings count; ChineseTraditional returns false.
    /// </summary>
    public static bool IsCN()
    {
        if (Application.systemLanguage == SystemLanguage.Chinese ||
            Application.systemLanguage == SystemLanguage.ChineseSimplified)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    
    public static int GetiOSVersion()
    {
        return -1;
    }
	
	/// <summary>
	/// Order matters: the duplicate check comes first, PlayerPrefs defaults are written before
	/// LoadApplicationData, and the audio sources are created before anything can call BGMPlay or
	/// SEPlay.
	/// </summary>
	private void Awake()
	{
        // A second copy removes only this component, not its GameObject, and stops before touching
        // shared state or adding audio sources.
        if (this != SingletonMonoBehaviour<Global>.Instance)
        {
            Destroy(this);
            return;
        }

        _first = true;

        Application.targetFrameRate = FPS;

        // Keeps this object, and the AudioSources added to it below, alive across scene loads.
        DontDestroyOnLoad(this.gameObject);

        if (IsIPhoneX())
        {
            MultipeerConnectivityInterface.StatusBarOn();
        }
        
        int i = 0;
        mBlockSprites = new Sprite[7];
        mBlockSprites[i++] = GetSprite("Textures/Game/blocks", "blocks_0");
        mBlockSprites[i++] = GetSprite("Textures/Game/blocks", "blocks_1");
        mBlockSprites[i++] = GetSprite("Textures/Game/blocks", "blocks_2");
        mBlockSprites[i++] = GetSprite("Textures/Game/blocks", "blocks_3");
        mBlockSprites[i++] = GetSprite("Textures/Game/blocks", "blocks_4");
        mBlockSprites[i++] = GetSprite("Textures/Game/blocks", "blocks_5");

        i = 0;
        mGaugeSprites = new Sprite[4];
        mGaugeSprites[i++] = GetSprite("Textures/Game/gauge", "gauge_0");
        mGaugeSprites[i++] = GetSprite("Textures/Game/gauge", "gauge_1");
        mGaugeSprites[i++] = GetSprite("Textures/Game/gauge", "gauge_2");
        mGaugeSprites[i++] = GetSprite("Textures/Game/gauge", "gauge_3");

        i = 0;
        // The array length comes from CharButton.CHARBUTTON_IMAGE_MAX, while fifteen sprites
        // (indices 0 to 14) are filled here.
        mCharButtonSprites = new Sprite[CharButton.CHARBUTTON_IMAGE_MAX];
        mCharButtonSprites[i++] = GetSprite("Textures/UI/CharSelect", "CharSelect_0");
        mCharButtonSprites[i++] = GetSprite("Textures/UI/CharSelect", "CharSelect_1");
        mCharButtonSprites[i++] = GetSprite("Textures/UI/CharSelect", "CharSelect_2");
        mCharButtonSprites[i++] = GetSprite("Textures/UI/CharSelect", "CharSelect_3");
        mCharButtonSprites[i++] = GetSprite("Textures/UI/CharSelect", "CharSelect_4");
        mCharButtonSprites[i++] = GetSprite("Textures/UI/CharSelect", "CharSelect_5");
        mCharButtonSprites[i++] = GetSprite("Textures/UI/CharSelect", "CharSelect_6");
        mCharButtonSprites[i++] = GetSprite("Textures/UI/CharSelect", "CharSelect_7");
        mCharButtonSprites[i++] = GetSprite("Textures/UI/CharSelect", "CharSelect_8");
        mCharButtonSprites[i++] = GetSprite("Textures/UI/CharSelect", "CharSelect_9");
        mCharButtonSprites[i++] = GetSprite("Textures/UI/CharSelect", "CharSelect_10");
        mCharButtonSprites[i++] = GetSprite("Textures/UI/CharSelect", "CharSelect_11");
        mCharButtonSprites[i++] = GetSprite("Textures/UI/CharSelect", "CharSelect_12");
        mCharButtonSprites[i++] = GetSprite("Textures/UI/CharSelect", "CharSelect_13");
        mCharButtonSprites[i++] = GetSprite("Textures/UI/CharSelect", "CharSelect_14");

        i = 0;
        mEffectSprites = new Sprite[2];
        mEffectSprites[i++] = GetSprite("Textures/Game/blocks", "blocks_9");
        mEffectSprites[i++] = GetSprite("Textures/Game/blocks", "blocks_10");

		mNetworkName = string.Empty;
		mIsNetwork = false;

        // A missing key returns the -1 default, which means first launch; writing 1 makes
        // LoadApplicationData, which reads with the default 0, load sound as on.
        if (PlayerPrefs.GetInt(KEY_BGM, -1) == -1)
        {
            SaveBGM(1);
        }

        if (PlayerPrefs.GetInt(KEY_SE, -1) == -1)
        {
            SaveSE(1);
        }

        mBGMSource = this.gameObject.AddComponent<AudioSource>();
        mBGMSource.playOnAwake = false;

        // Builds the effect pool that SEPlay cycles through with mSENow.
        mSESource = new AudioSource[SE_MAX];
        for (i = 0; i < SE_MAX; i++)
        {
            mSESource[i] = this.gameObject.AddComponent<AudioSource>();
            mSESource[i].playOnAwake = false;
        }

        LoadApplicationData();
    }

    private void Start()
    {
    }

    /// <summary>
    /// Loads every sprite at the resource path on each call and returns the first whose name
    /// matches exactly; Array.Find returns null when none does.
    /// </summary>
    private Sprite GetSprite(string fileName, string spriteName)
    {
        Sprite[] sprites = Resources.LoadAll<Sprite>(fileName);
        return System.Array.Find<Sprite>(sprites, sprite => sprite.name.Equals(spriteName));
    }

	private void Update()
	{
	}

    /// <summary>
    /// Each layout spans the 640-unit reference width: 8 × 80 = 640, 9 × 71.111 ≈ 640 and 10 × 64 =
    /// 640. Any type other than 1 or 2 restores the defaults, but mStageType still stores the value
    /// given.
    /// </summary>
    public void SetStageType(int type)
    {
        mStageType = type;

        if (type == 1)
        {
            mBlockSizeW = 71.111f;
            mBlockSizeH = 72.533f;
            
            mGameBlockWNum = 9;
            mGameBlockHNum = 15;
            
            mFloorBlockWNum = 9;
            mFloorBlockHNum = 10;
        }
        else if (type == 2)
        {
            mBlockSizeW = 64f;
            mBlockSizeH = 64f;
            
            mGameBlockWNum = 10;
            mGameBlockHNum = 17;
            
            mFloorBlockWNum = 10;
            mFloorBlockHNum = 11;
        }
        else
        {
            mBlockSizeW = 80f;
            mBlockSizeH = 83.692f;
            
            mGameBlockWNum = 8;
            mGameBlockHNum = 13;
            
            mFloorBlockWNum = 8;
            mFloorBlockHNum = 9;
        }
    }

    public int GetStageType()
    {
        return mStageType;
    }
    
    /// <summary>
    /// Does nothing while music is off. Otherwise it replaces the current clip, which stops what
    /// was playing, and plays the new one; looping is off unless asked for.
    /// </summary>
    public void BGMPlay(string bgmstr, bool loop = false)
    {
        if (GetBGM() == 0)
        {
            return;
        }

        AudioClip audioClip = (AudioClip)Resources.Load("Sound/" + bgmstr);
        mBGMSource.clip = audioClip;
        mBGMSource.loop = loop;
        mBGMSource.Play();
    }

    public void BGMStop()
    {
        mBGMSource.Stop();
    }

    /// <summary>
    /// Pitch stays set on the music source, and BGMPlay does not reset it.
    /// </summary>
    public void BGMPitch(float pitch)
    {
        mBGMSource.pitch = pitch;
    }
    
    /// <summary>
    /// Does nothing while effects are off; otherwise each effect takes the next pool source in
    /// turn.
    /// </summary>
    public void SEPlay(string sestr)
    {
        if (GetSE() == 0)
        {
            return;
        }

        AudioClip audioClip = (AudioClip)Resources.Load("Sound/" + sestr);
        mSESource[mSENow].clip = audioClip;
        mSESource[mSENow].loop = false;
        mSESource[mSENow].Play();

        // Example: after playing on source 4, mSENow becomes 5, equals SE_MAX and wraps to 0, so
        // the sixth effect in a row cuts off the first if it is still playing.
        if (++mSENow >= SE_MAX)
        {
            mSENow = 0;
        }
    }

    public void SEStop()
    {
        for (int i = 0; i < SE_MAX; i++)
        {
            mSESource[i].Stop();
        }
    }

	public string GetNetworkName()
	{
		return mNetworkName;
	}

    /// <summary>
    /// Characters unlock in steps of three opened stages, using integer division.
    /// </summary>
    public bool GetCharaOpen(Character.CharType type)
    {
		// Example: stage-open 0 gives rank 1 and stage-open 7 gives 7 / 3 + 1 = 3; types with a
		// value up to the rank count as open.
		int rank = GetStageOpen() / 3 + 1;

		if ((int)type <= rank)
		{
			return true;
		}

		return false;
    }

	public int GetStageOpen()
	{
		return mStageOpen;
	}

	public int GetBestScore()
	{
		return mBestScore;
	}

    public int GetBGM()
    {
        return mBGM;
    }

    public int GetSE()
    {
        return mSE;
    }
    
    /// <summary>
    /// Changes only the value held in memory; SaveBestScore also writes it to PlayerPrefs.
    /// </summary>
    public void SetBestScore(int score)
    {
        mBestScore = score;
    }

	/// <summary>
	/// Each Save method updates the field and the matching PlayerPrefs key together, keeping memory
	/// and stored values equal.
	/// </summary>
	public void SaveNetworkName(string name)
	{
        mNetworkName = name;
        PlayerPrefs.SetString(KEY_NETWORK_NAME, mNetworkName);
	}

	public void SaveStageOpen(int stage)
	{
        mStageOpen = stage;
        PlayerPrefs.SetInt(KEY_STAGEOPEN, mStageOpen);
	}

	public void SaveBestScore(int score)
	{
        mBestScore = score;
        PlayerPrefs.SetInt(KEY_BESTSCORE, mBestScore);
	}

    public void SaveBGM(int bgm)
    {
        mBGM = bgm;
        PlayerPrefs.SetInt(KEY_BGM, mBGM);
    }

    public void SaveSE(int se)
    {
        mSE = se;
        PlayerPrefs.SetInt(KEY_SE, mSE);
    }

	/// <summary>
	/// Keys never written read as an empty string or 0, so a fresh install has no network name,
	/// stage-open 0 and best score 0.
	/// </summary>
	public void LoadApplicationData()
	{
        mNetworkName = PlayerPrefs.GetString(KEY_NETWORK_NAME);
        mStageOpen = PlayerPrefs.GetInt(KEY_STAGEOPEN);
        mBestScore = PlayerPrefs.GetInt(KEY_BESTSCORE);
        mBGM = PlayerPrefs.GetInt(KEY_BGM);
        mSE = PlayerPrefs.GetInt(KEY_SE);
	}

    void OnGUI()
    {
    }
}

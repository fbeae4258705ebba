/*
 * Runs the title screen. It localizes the menu buttons, picks the title image for the current
 * language, and keeps columns of decorative blocks spawning. Update counts down mTime and spawns a
 * new column off-screen each time it runs out. Each button handler loads its scene through
 * FadeManager, and does nothing while a fade is in progress. CheckAdMobInterstitial can instead
 * store a target scene, which Update loads once the interstitial reports both loaded and closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Title : MonoBehaviour 
{
	GameObject mDemoBlocks;
	int mTime;

	string mNextScene = string.Empty;
	AdMobInterstitial mAdMobInterstitial;

	// Use this for initialization
	void Awake()
	{
		mDemoBlocks = GameObject.Find ("DemoBlocks");

		// This is set in Awake so the block size is ready before Start uses BlockSizeH to place
		// the first demo blocks.
		Global.BlockSizeW = Global.BlockSizeH = 80;
	}

	// Use this for initialization
	void Start()
	{
		// 起動からタイトルに来たならバナーを見えるようにする
		if ((FadeManager.Instance.GetPrevLevel() == "Boot") && (AdMobBanner.Instance.bannerView != null))
		{
			AdMobBanner.Instance.bannerView.Show();
		}

		// The integer Random.Range excludes its upper bound, so 4–7 columns are placed at random
		// heights across the screen.
		int num = Random.Range(4, 8);
		for (int i = 0; i < num; i++ )
		{
			MakeRandomDemoBlock(false);
		}
		mTime = Random.Range(120, 180);

		GameObject.Find("ButtonPlay").transform.Find("Text").GetComponent<Text>().text = Global.GetMessage( (int)Localize.Message.Play );
		GameObject.Find("ButtonVS").transform.Find("Text").GetComponent<Text>().text = Global.GetMessage( (int)Localize.Message.Battle );
		GameObject.Find("ButtonConfig").transform.Find("Text").GetComponent<Text>().text = Global.GetMessage( (int)Localize.Message.Config );
		GameObject.Find("ButtonPolicy").transform.Find("Text").GetComponent<Text>().text = Global.GetMessage( (int)Localize.Message.Policy );

		if (Global.IsJP())
		{
			GameObject.Find("TitleImage2").gameObject.SetActive(true);
			GameObject.Find("TitleImage2en").gameObject.SetActive(false);
			GameObject.Find("TitleImage2cn").gameObject.SetActive(false);
		}
		else if (Global.IsCN())
		{
			GameObject.Find("TitleImage2").gameObject.SetActive(false);
			GameObject.Find("TitleImage2en").gameObject.SetActive(false);
			GameObject.Find("TitleImage2cn").gameObject.SetActive(true);
		}
		else
		{
			GameObject.Find("TitleImage2").gameObject.SetActive(false);
			GameObject.Find("TitleImage2en").gameObject.SetActive(true);
			GameObject.Find("TitleImage2cn").gameObject.SetActive(false);
		}

		Global.Instance.BGMPlay("title", false);
	}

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
		// Post-decrement compares the old value. A new off-screen column therefore appears once
		// every 120–179 frames, and the timer is then re-rolled.
		if (mTime-- <= 0)
		{
			MakeRandomDemoBlock(true);
			mTime = Random.Range(120, 180);
		}

		// ゲームスタートへ遷移する
		if( mAdMobInterstitial != null && mAdMobInterstitial._loaded && mAdMobInterstitial._closed && mNextScene != string.Empty)
		{
			FadeManager.Instance.LoadLevel(mNextScene, Global.FADE_TIME);
			// Clearing the stored scene makes this load fire only once.
			mNextScene = string.Empty;
		}
	}

	/// <summary>
	/// PLAYボタンが押された
	/// </summary>
	public void OnClickPlayButton()
	{
		if (FadeManager.Instance.IsFading()) return;
		FadeManager.Instance.LoadLevel("StageSelect", Global.FADE_TIME);
	}

	/// <summary>
	/// VSボタンが押された
	/// </summary>
	public void OnClickVSButton()
	{
		if (FadeManager.Instance.IsFading()) return;
		// A player without a network name is sent to NameSetting before Battle.
		if( Global.Instance.GetNetworkName() == string.Empty )
		{
			FadeManager.Instance.LoadLevel("NameSetting", Global.FADE_TIME);
		}
		else
		{
			FadeManager.Instance.LoadLevel("Battle", Global.FADE_TIME);
		}
	}

	/// <summary>
	/// コンフィグボタンが押された
	/// </summary>
	public void OnClickConfigButton()
	{
		if (FadeManager.Instance.IsFading()) return;
		FadeManager.Instance.LoadLevel("Config", Global.FADE_TIME);
	}

	/// <summary>
	/// 方針ボタンが押された
	/// </summary>
	public void OnClickPolicyButton()
	{
		if (FadeManager.Instance.IsFading()) return;
		if (Global.IsJP())
		{
			Application.OpenURL(Global.URLPolicyAndJP);
		}
		else
		{
			Application.OpenURL(Global.URLPolicyAndEN);
		}
	}


	/// <summary>
	/// Acts only while Global._first is true, then clears it, so at most one interstitial is
	/// created. It stops the BGM, records the next scene for Update to load, and returns true so
	/// the caller does not load the scene itself. Otherwise it returns false.
	/// </summary>
	private bool CheckAdMobInterstitial(string next)
	{
		if (Global._first == true)
		{
			Global.Instance.BGMStop();
			mAdMobInterstitial = (Instantiate(Resources.Load("AdMobInterstitial")) as GameObject).GetComponent<AdMobInterstitial>();
			Global._first = false;
			mNextScene = next;
			return true;
		}
		return false;
	}

	void MakeRandomDemoBlock(bool outer)
	{
		// ランダムにブロックを生成
		float x = Random.Range(-Global.CanvasRefWidth() / 2, Global.CanvasRefWidth() / 2);
		float y = 0;
		// oftyy falls in the range 1 to 5 and has its sign flipped half the time. The column's
		// start edge is chosen from that sign.
		float oftyy = Random.Range(1f, 5f);

		if (Random.Range(0, 100) < 50)
		{
			oftyy = -oftyy;
		}

		if( outer )
		{
			// When oftyy is negative, the column starts three block heights (240 at size 80)
			// beyond the top edge. When it is positive, it starts the same distance below the
			// bottom edge.
			if( oftyy < 0 )
			{
				y = Global.CanvasRefHeight()/2 + (Global.BlockSizeH * 3);
			}
			else
			{
				y = -Global.CanvasRefHeight()/2 - (Global.BlockSizeH * 3);
			}
		}
		else
		{
			// The initial columns can start anywhere from one block below the bottom edge to one
			// block above the top edge.
			y = Random.Range(-Global.CanvasRefHeight()/2 - Global.BlockSizeH, Global.CanvasRefHeight()/2 + Global.BlockSizeH);
		}

		// A column holds 1–3 blocks of random type 1–6, stacked upward one block height apart. All
		// blocks in a column share the same x and oftyy.
		int num = Random.Range(0, 3) + 1;
		for ( int i = 0; i < num; i++ )
		{
			int type = Random.Range(1, 7);
			GameObject block = MakeDemoBlock(x, y + (Global.BlockSizeH * i), type, oftyy);
			block.transform.SetParent(mDemoBlocks.transform);
		}
	}

	GameObject MakeDemoBlock(float x, float y, int type, float oftyy)
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load ("Objects/block"));
		Block block = obj.GetComponent<Block>();
		block.SetPos ( new Vector2(x, y) );
		block.SetBlockType((Block.Type)type);
		block.OftYY = oftyy;
		block.SetSize(Global.BlockSizeW, Global.BlockSizeH);
		block.SetDemo();
		block.Active(false);

		return obj;
	}

	void OnGUI()
	{
	}
}

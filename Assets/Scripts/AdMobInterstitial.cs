using UnityEngine;
using GoogleMobileAds.Api;

public class AdMobInterstitial : MonoBehaviour {
    public string Android_Interstitial;
    public string ios_Interstitial;

    private InterstitialAd _interstitial;

    public bool _loaded;
    public bool _closed;
    public bool _error;

    void Awake()
    {
        _loaded = false;
        _closed = false;
        _error = false;
    }

    void Start()
    {
        // 起動時にインタースティシャル広告を一度読みこんでおく
        RequestInterstitial();
    }

    //--------------------------------
    // インタースティシャル広告のリクエスト
    //--------------------------------
    public void RequestInterstitial()
    {
        //広告ID  
#if UNITY_ANDROID
        string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
#elif UNITY_IPHONE  
        string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
#else  
        string adUnitId = "unexpected_platform";
#endif  

        // Ad生成  
        _interstitial = new InterstitialAd(adUnitId);
        // AdRequest作成  
        AdRequest request = new AdRequest.Builder().Build();

        //イベントハンドラの登録
        _interstitial.OnAdLoaded += this.HandleOnAdLoaded;
        _interstitial.OnAdClosed += this.HandleOnAdClosed;
        _interstitial.OnAdFailedToLoad += this.HandleOnAdFailedToLoad;

        // ロードしておく
        _interstitial.LoadAd(request);
    }

    void HandleOnAdLoaded(object sender, System.EventArgs e)
    {
        print("HandleOnAdLoaded event received");
        _loaded = true;
        // ロードされた後に表示
        _interstitial.Show();
    }

    void HandleOnAdClosed(object sender, System.EventArgs e)
    {
        print("HandleOnAdClosed event received");
        // 広告を閉じたら破棄する
        _interstitial.Destroy();
        _closed = true;
    }

    void HandleOnAdFailedToLoad(object sender, System.EventArgs e)
    {
        print("HandleOnAdFailedToLoad event received");
        _interstitial.Destroy();
        _error = true;
    }
}

using UnityEngine;
using GoogleMobileAds.Api;
using GoogleMobileAds;

public sealed class MonoPInvokeCallbackAttribute : System.Attribute
{
    public MonoPInvokeCallbackAttribute(System.Type type) { }
}

public class AdMobBanner : SingletonMonoBehaviour< AdMobBanner > {
    public string Android_Banner;
    public string ios_Banner;
    public bool _loaded;
    public bool _error;

    public BannerView bannerView;
    private AdRequest request;

    private void Awake()
    {
        if( this != SingletonMonoBehaviour<AdMobBanner>.Instance )
        {
            Destroy( this );
            return;
        }

        _loaded = false;
        _error = false;

        DontDestroyOnLoad(this.gameObject);

        RequestBanner();
    }

    // Use this for initialization
    void Start()
    {
    }

    void OnDestroy()
    {
        if (bannerView != null)
        {
            bannerView.Destroy();
        }
    }

    // Update is called once per frame  
    void Update()
    {
    }

    private void RequestBanner()
    {
        //広告ID  
#if UNITY_ANDROID
        string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
#elif UNITY_IPHONE  
        string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX";
#else  
        string adUnitId = "unexpected_platform";
#endif  

        //バナー表示の作成   
        bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);
        //リクエストの作成  
        request = new AdRequest.Builder().Build();
        bannerView.OnAdLoaded += HandleOnAdLoaded;
        bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        //リクエストを読み込む
        bannerView.LoadAd(request);
    }
    public void HandleOnAdLoaded(object sender, System.EventArgs args)
    {
        print("HandleAdLoaded event received");
        bannerView.Show();
        _loaded = true;
    }

    public void HandleOnAdFailedToLoad(object sender, System.EventArgs args)
    {
        print("HandleOnAdFailedToLoad event received");
        _error = true;
    }
}

/*
 * Shows the loading icon and waits until the banner ad has loaded, or after a load error until 900
 * Update calls have passed since Awake. It then logs a Firebase "Boot" event and fades to Title.
 * Step 0 is the only handled step, and mNext keeps the load to one.
 */
using UnityEngine;
using Firebase.Analytics;

public class Boot : MonoBehaviour
{
    private int mStep;
    private int mTime;
    private bool mNext;

    void Awake()
    {
        mStep = 0;
        mTime = 0;
        mNext = false;
    }

    void Start()
    {
        FadeManager.Instance.NowLoadingIcon(true);
    }

    void Update()
    {
        switch (mStep)
        {
            case 0:
                {
                    if (AdMobBanner.Instance._loaded == true)
                    {
                        NextScene();

                        mTime = 0;
                        ++mStep;
                    }
                    else if (AdMobBanner.Instance._error == true)
                    {
                        // 30*30 Update calls; mTime counts from Awake, not from when the error
                        // appeared.
                        if (mTime >= 30 * 30)
                        {
                            NextScene();

                            mTime = 0;
                            ++mStep;
                        }
                    }
                    break;
                }
        }
        ++mTime;
    }

    void NextScene()
    {
        // Guard so the event is logged and the scene load is requested only once.
        if (mNext == false)
        {
            FirebaseAnalytics.LogEvent("Boot");
            FadeManager.Instance.LoadLevel("Title", Global.FADE_TIME);
            mNext = true;
        }
    }
}

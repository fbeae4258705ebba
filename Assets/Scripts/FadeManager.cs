using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Fades the screen out, loads the next scene and fades it in again; kept across scenes. Also shows
/// the loading icon.
/// </summary>
public class FadeManager : SingletonMonoBehaviour<FadeManager>
{
    // フェード用の画像
    public Image mFadeImage;
    // ロード中アイコン
    public GameObject mLoadingIcon;

    private bool mIsFading = false;
    private bool mFadeOut = false;
    private float mInterval = 0.0f;
    private float mTime = 0.0f;
    private string mNextLevel = string.Empty;
    private string mPrevLevel = string.Empty;

    void Awake()
    {
        if (this != SingletonMonoBehaviour<FadeManager>.Instance)
        {
            Destroy(this);
            return;
        }
        DontDestroyOnLoad(this.gameObject);

        mFadeImage.enabled = false;
        mLoadingIcon.SetActive(false);
    }

    /// <summary>
    /// A call while a fade is under way is ignored. The scene loaded now becomes the previous one.
    /// </summary>
    public void LoadLevel(string scene, float interval)
    {
        if (mIsFading)
        {
            return;
        }
        mPrevLevel = SceneManager.GetActiveScene().name;
        mNextLevel = scene;
        mInterval = interval;
        mTime = 0.0f;
        mFadeOut = true;
        mIsFading = true;
        mFadeImage.enabled = true;
        mFadeImage.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
    }

    public bool IsFading()
    {
        return mIsFading;
    }

    public string GetPrevLevel()
    {
        return mPrevLevel;
    }

    public void NowLoadingIcon(bool flg)
    {
        mLoadingIcon.SetActive(flg);
    }

    void Update()
    {
        if (!mIsFading)
        {
            return;
        }
        mTime += Time.deltaTime;
        float rate = (mTime >= mInterval) ? 1.0f : mTime / mInterval;
        mFadeImage.color = new Color(0.0f, 0.0f, 0.0f, mFadeOut ? rate : 1.0f - rate);
        if (rate < 1.0f)
        {
            return;
        }
        if (mFadeOut)
        {
            // 暗転しきったら次のシーンへ
            NowLoadingIcon(false);
            SceneManager.LoadScene(mNextLevel);
            mFadeOut = false;
            mTime = 0.0f;
        }
        else
        {
            mFadeImage.enabled = false;
            mIsFading = false;
        }
    }
}

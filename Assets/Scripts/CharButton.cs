/*
 * Wraps one character-select button. Awake finds its child parts: Icon, KeyIcon, the frame Image,
 * Text and TextName. The setters then change sprite, lock key, frame, colors and raycast. Battle
 * calls these setters from its Start, which Unity runs after every Awake in the scene, so the
 * lookups are ready.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharButton : MonoBehaviour
{
    public static int CHARBUTTON_IMAGE_MAX = 5 * 3;
    public static int CHARBUTTON_CHAR_TOP = 0;
    /// <summary>
    /// The sprite index for a locked character is its CharType plus this offset, so indices 7 and
    /// up hold the shadow images.
    /// </summary>
    public static int CHARBUTTON_SHADOW_TOP = 7;
    public static Color COLOR_LOCK = new Color(0.0f, 0.0f, 0.0f, 90 / 255.0f);
    public static Color COLOR_UNLOCK = new Color(0.0f, 200 / 255.0f, 150 / 255.0f, 90 / 255.0f);
    /// <summary>
    /// The red normal color marks the selected character; COLOR_UNLOCK and COLOR_LOCK are for
    /// unselected and locked ones.
    /// </summary>
    public static Color COLOR_UNLOCK_TOP = new Color(1.0f, 0, 0, 90 / 255.0f);

    private int mId;
    private Image mImage;
    private Image mCharImage;
    private Image mFrameImage;
    private GameObject mKeyIcon;
    private Button mButton;
    private Text mText;
    private Text mNameText;

    public int ID
    {
        set
        {
            mId = value;
        }
        get
        {
            return mId;
        }
    }

    void Awake()
    {
        mImage = GetComponent<Image>();
        mCharImage = transform.Find("Icon").gameObject.GetComponent<Image>();
        mKeyIcon = transform.Find("KeyIcon").gameObject;
        mFrameImage = transform.Find("Image").gameObject.GetComponent<Image>();
        mButton = GetComponent<Button>();
        mText = transform.Find("Text").gameObject.GetComponent<Text>();
        mNameText = transform.Find("TextName").gameObject.GetComponent<Text>();

    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetRaycastActive(bool flg)
    {
        // Turns off raycasting on the button's own Image, so a locked button ignores clicks.
        mImage.raycastTarget = flg;
    }

    public void SetImageType(int type)
    {
        mCharImage.sprite = Global.Instance.GetCharButtonSprite(type);
    }

    public void SetNormalColor(Color col)
    {
        // ColorBlock is a struct returned by value, so it is copied, changed and assigned back;
        // editing mButton.colors directly would not change the button.
        ColorBlock cb = mButton.colors;
        cb.normalColor = col;
        mButton.colors = cb;
    }

    public void SetKeyActive(bool flg)
    {
        mKeyIcon.SetActive(flg);
    }

    public void SetFrameActive(bool flg)
    {
        mFrameImage.gameObject.SetActive(flg);
    }
    public void SetText(string str)
    {
        mText.text = str;
    }
    public void SetNameText(string str)
    {
        mNameText.text = str;
    }
}

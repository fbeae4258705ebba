using UnityEngine;
using UnityEngine.UI;

public class Dialog : MonoBehaviour 
{
	private Text mDialogText;
	private Image mCharImage;

	public void SetText(string text)
	{
		mDialogText.text = text;
	}

	// キャラクター画像のオブジェクトを返す
	public GameObject GetCharImageObject()
	{
		return mCharImage.gameObject;
	}

	// Use this for initialization
	void Awake()
	{
		mDialogText = transform.Find("DialogText").GetComponent<Text>();
		// Icon is optional and starts hidden; GetCharImageObject and SetImageType need it to
		// exist.
		if (transform.Find("Icon") != null)
		{
			mCharImage = transform.Find("Icon").gameObject.GetComponent<Image>();
			mCharImage.gameObject.SetActive(false);
		}
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	// タイプをセットする
	public void SetImageType(int type)
	{
		// The icon stays hidden until a type is set.
		mCharImage.gameObject.SetActive(true);
		mCharImage.sprite = Global.Instance.GetCharButtonSprite(type);
	}
}

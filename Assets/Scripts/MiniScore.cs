using UnityEngine;

/// <summary>
/// Floating score number that rises and removes itself after a fixed span of frame-scaled time.
/// </summary>
public class MiniScore : MonoBehaviour {

	private UnityEngine.UI.Text mText;
	private float mTime;

	// Use this for initialization
	void Awake () {
		mText = GetComponent<UnityEngine.UI.Text> ();
		mTime = 0;
	}

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// 上に移動します
		Vector3 pos = this.transform.localPosition;
		// Scaled by FpsRate so the rise speed stays the same at any frame rate; about 0.8 units
		// per base frame.
		pos.y += 0.8f * Global.FpsRate ();
		this.transform.localPosition = pos;

		// ある程度時間が経過したら消します
		if (mTime > 40 ) {
			// The object is destroyed once mTime passes 40, so at 0.8 per step it rises roughly 32
			// units before vanishing.
			Destroy (this.gameObject);
		}
		mTime += Global.FpsRate ();
	}

	public void SetScore(int score){
		// Appending to an empty string turns the int into its decimal text.
		mText.text = string.Empty + score;
	}
}

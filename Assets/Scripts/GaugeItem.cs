/*
 * Awake caches this gauge cell's RectTransform for SetPos, SetType swaps the cell's Image sprite
 * through Global, and the owning Gauge is stored for later lookup.
 */
using UnityEngine;

public class GaugeItem : MonoBehaviour {

	private RectTransform mRectTransform;
	private Gauge mParent;

	public enum Type : int{
		On1,
		Off,
		On2,
		White,
		Max
	};

	// Use this for initialization
	void Awake () {
		mRectTransform = GetComponent<RectTransform> ();
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void SetParent(Gauge gauge){
		mParent = gauge;
	}

	public Gauge GetParent(){
		return mParent;
	}

	public void SetPos(Vector2 pos){
		// Z is forced to 0 so the cell stays in the canvas plane.
		mRectTransform.localPosition = new Vector3 (pos.x, pos.y, 0);
	}
		
	public void SetType(Type type){
		GetComponent<UnityEngine.UI.Image> ().sprite = Global.Instance.GetGaugeSprite (type);
	}
}

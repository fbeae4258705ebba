/*
 * Shows one floor's counter as a row of gauge items, moving the lit count toward the requested
 * value one item at a time. After a flush it blinks all items and then jumps to the target. Init
 * must run before Start and Update, because it creates mItems from the GaugeItem prefab.
 */
using UnityEngine;

public class Gauge : MonoBehaviour
{
	/// <summary>
	/// Items start at -80 and are spaced 23 apart, mirrored on reversed floors: for example, item 2
	/// sits at -34, or +34 when reversed.
	/// </summary>
	private const float ITEM_OFS = -80.0f;
	private const float ITEM_SPACE = 23.0f;
	public const int FLUSH_TIME = 60;
	public const int TGT_TIME = 2;
	
	public Floor		mParent;
	
	GameObject[]	mItems;
	int mNum;
	int mTgtNum;
	float mTime;
	/// <summary>
	/// Remaining blink time after SetFlush; while it is positive, it overrides the normal display.
	/// </summary>
	float mFlushTime = 0;
	int mItemNum = 10;

	public Gauge ()  
	{
		
	}
	
	public Floor GetParent()
	{
		return mParent;
	}

	public void SetFlush() 
	{
		mFlushTime = FLUSH_TIME;
	}
	
	public void Awake ()
	{
	}
	
	public void Init (int num)
	{
		mItemNum = num;
		mItems = new GameObject[mItemNum];
		for (int i = 0; i < mItemNum; i++) {
			if (i == 0) {
				mItems[i] = (GameObject)Instantiate( Resources.Load ("Objects/GaugeItem"));
			} else {
				mItems[i] = Instantiate(mItems[0]);
			}

			mItems[i].transform.SetParent(transform);

			GaugeItem	script = mItems[i].GetComponent<GaugeItem>();
			script.SetParent(GetComponent<Gauge>());
			script.transform.localScale = Vector3.one;

			if (!mParent.IsReverse()) {
				script.SetPos (new Vector2(ITEM_OFS + ITEM_SPACE*i, 0));
			} else {
				script.SetPos (new Vector2(-ITEM_OFS - ITEM_SPACE*i, 0));
			}
		}

		mNum = 0;
		mTgtNum = 0;	
		mTime = 0;
		mFlushTime = 0;	
	}

	void Start ()
	{
		for (int i = 0; i < mItemNum; i++) {
			GaugeItem	script = mItems[i].GetComponent<GaugeItem>();
			script.SetType(GaugeItem.Type.Off);
		}
	}
	
	void Update ()
	{
		if (mFlushTime > 0) {
			for (int i = 0; i < mItemNum; i++) {
				GaugeItem	script = mItems[i].GetComponent<GaugeItem>();
				// While flushing, items are white when the remaining time is even and off
				// otherwise. When the time runs out, the shown count jumps straight to the target.
				if ((mFlushTime % 2) == 0) {
					script.SetType(GaugeItem.Type.White);
				} else {
					script.SetType(GaugeItem.Type.Off);
				}
			}

			mFlushTime-=Global.FpsRate();
			if (mFlushTime <= 0) {
				mNum = mTgtNum;
			}
		} else {
			// Every TGT_TIME units the shown count moves one step toward mTgtNum, so going from 3
			// to 6 takes three steps.
			if (mTime > 0) {
				mTime-=Global.FpsRate();
				if (mTime <= 0) {
					mNum += (mTgtNum > mNum) ? 1 : (mTgtNum < mNum) ? -1 : 0;
					mTime = TGT_TIME;
				}
			}

			int max = mNum;
			int i;
			for (i = 0; i < max; i++) {
				GaugeItem	script = mItems[i].GetComponent<GaugeItem>();
				if (!mParent.IsReverse()) {
					script.SetType(GaugeItem.Type.On1);
				} else {
					script.SetType(GaugeItem.Type.On2);
				}
			}
			
			// 残りはOFF
			for (; i < mItemNum; i++) {
				GaugeItem	script = mItems[i].GetComponent<GaugeItem>();
				script.SetType(GaugeItem.Type.Off);
			}
			mNum = max;
		}
	}

	/// <summary>
	/// Clamps to the item count, so a counter of 12 on a 10-item gauge shows 10. The step timer
	/// restarts only when the target actually changes.
	/// </summary>
	public void SetOn(int num)
	{
		if (num > mItemNum) {
			num = mItemNum;
		}
		if (num != mTgtNum) {
			mTgtNum = num;
			mTime = TGT_TIME;
		}
	}
}

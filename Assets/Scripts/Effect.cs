/*
 * Plays a short fading image for a cleared block. A spawner calls Init with the effect type and
 * the block, and Update then flashes the image, fades it out and finally destroys the object. Init
 * uses mImage, which Awake assigns, so it must run after Awake.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// 消した時のエフェクトクラス
/// </summary>
public class Effect: MonoBehaviour 
{
    /// <summary>
    /// エフェクトタイプ
    /// </summary>
    public enum Type
    {
        Star = 0,
        Stardust,
        Max
    }

    // イメージ
    private Image mImage;
    // タイプ
    private Type mType;
    // 時間
    private float mTime;
    /// <summary>
    /// Counts frames since Init; its parity drives the flashing.
    /// </summary>
    private int mEffTime;

    private Block mBlock;

    /// <summary>
    /// 起きた時
    /// </summary>
    void Awake () 
    {
        mImage = transform.Find ("Image").GetComponent<Image> ();
    }

	/// <summary>
    /// 開始
    /// </summary>
	void Start () 
    {
	}
	
	/// <summary>
    /// 更新
    /// </summary>
	void Update () 
    {
        bool destroy = false;
        if (mType == Type.Star || mType == Type.Stardust) {
            // Fade progress runs from 0 to 1 over 50 time units, and alpha is 1 - rate; for
            // example, mTime 25 gives alpha 0.5.
            float rate = mTime / 50.0f;
            // Alternating 0.1 and 1.0 on each frame makes the image flicker between a strong tint
            // and white.
            float color = (mEffTime % 2 == 0) ? 0.1f : 1.0f;
            mImage.color = new Color (color, color, 1.0f, (1.0f - rate));
            // For Star effects tied to a block, the tint follows the block's type; other block
            // types keep the blue default set just above.
            if (mType == Type.Star && mBlock != null) {
                if (mBlock.GetBlockType () == Block.Type.Blue) {
                    mImage.color = new Color (color, color, 1.0f, (1.0f - rate));
                } else if (mBlock.GetBlockType () == Block.Type.Red) {
                    mImage.color = new Color (1.0f, color, color, (1.0f - rate));
                } else if (mBlock.GetBlockType () == Block.Type.Purple) {
                    mImage.color = new Color (1.0f, color, 1.0f, (1.0f - rate));
                } else if (mBlock.GetBlockType () == Block.Type.Green) {
                    mImage.color = new Color (color, 1.0f, color, (1.0f - rate));
                } else if (mBlock.GetBlockType () == Block.Type.Yellow) {
                    mImage.color = new Color (1.0f, 1.0f, color, (1.0f - rate));
                } else if (mBlock.GetBlockType () == Block.Type.Orange) {
                    mImage.color = new Color (1.0f, 0.5f, color, (1.0f - rate));
                }
            }
            mImage.enabled = true;
            // Once mTime reaches 50, the image is hidden and the object is destroyed on this
            // frame.
            if (mTime >= 50f) {
                destroy = true;
            }
        }

        if (destroy) {
            mImage.enabled = false;
            Destroy(this.gameObject);
        }

        // The counters still advance after Destroy is requested, because Unity removes the object
        // only after the current frame's updates.
        mTime += Global.FpsRate();
        mEffTime++;
    }

    public void Init(Type type, Block block)
    {
        mType = type;
        mBlock = block;
        mTime = 0.0f;
        mEffTime = 0;
        if (mType == Type.Star || mType == Type.Stardust) {
            mImage.sprite = Global.Instance.GetEffectSprite (type);
        }
        mImage.transform.localScale = Vector3.one;
        if (mType == Type.Star) {
            this.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
        } else if (mType == Type.Stardust) {
            this.transform.localScale = new Vector3 (1.5f, 1.5f, 1.5f);
        } 

        // The image stays hidden until the first Update applies the fade color.
        mImage.enabled = false;
    }
}

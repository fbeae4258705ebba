/*
 * A frame marks a column of one, two or three cells, using one of three prepared child objects.
 * SetSize records the height and stacks the chosen object's images one block apart, going up from
 * the origin or down when mReverse is set. Active then shows only the object that matches the
 * recorded height. Start sizes every image to the global block dimensions and moves the frame to
 * the end of its sibling list, so it draws above its siblings.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.AI;

public class BlockRect : MonoBehaviour
{
    public Floor mParent;
    public GameObject mRect64;
    public GameObject mRect128;
    public GameObject mRect192;
    public bool mReverse;
    public int mSize;
    public float mBlockSize;

    public void SetPos(Vector2 pos)
    {
        mRectTransform.localPosition = new Vector3(pos.x, pos.y, 0.0f);
    }

    void Awake()
    {
        //イベントの初期化
        mRectTransform = GetComponent<RectTransform>();
        // The size starts at 1 here, before any caller's SetSize, so Active shows the frame that
        // was laid out.
        mSize = 1;
    }

    // Use this for initialization
    void Start()
    {
        SetBlockSize( Global.BlockSizeW, Global.BlockSizeH  );
        this.transform.SetAsLastSibling();
}

    /// <summary>
    /// Any size other than 1 or 2 shows the three-cell frame.
    /// </summary>
    public void Active( bool active )
    {
        if ( !active )
        {
            mRect64.SetActive( false );
            mRect128.SetActive( false );
            mRect192.SetActive( false );
        }
        else
        {
            if ( mSize == 1 )
            {
                mRect64.SetActive( true );
                mRect128.SetActive( false );
                mRect192.SetActive( false );
            }
            else if ( mSize == 2 )
            {
                mRect64.SetActive( false );
                mRect128.SetActive( true );
                mRect192.SetActive( false );
            }
            else
            {
                mRect64.SetActive( false );
                mRect128.SetActive( false );
                mRect192.SetActive( true );
            }
        }
    }

    /// <summary>
    /// Example with a block height of 64 and size 3: the images sit at 128, 64 and 0, or at 0, -64
    /// and -128 when reversed. Any size other than 1 or 2 takes the three-cell layout.
    /// </summary>
    public void SetSize(int size)
    {
        mSize = size;
        RectTransform trans = mRect64.transform.Find("Image").GetComponent<RectTransform>();
        if (size == 1)
        {
            trans.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
        }
        else if (size == 2)
        {
            trans = mRect128.transform.Find("Image_a").GetComponent<RectTransform>();
            // For two cells, the images sit at 64 and 0 with a block height of 64, or at 0 and -64
            // when reversed.
            trans.localPosition = new Vector3(0.0f, Global.BlockSizeH * (mReverse ? 0 : 1), 0.0f);
            trans = mRect128.transform.Find("Image_b").GetComponent<RectTransform>();
            trans.localPosition = new Vector3(0.0f, Global.BlockSizeH * (mReverse ? -1 : 0), 0.0f);
        }
        else
        {
            trans = mRect192.transform.Find("Image_a").GetComponent<RectTransform>();
            trans.localPosition = new Vector3(0.0f, Global.BlockSizeH * (mReverse ? 0 : 2), 0.0f);
            trans = mRect192.transform.Find("Image_b").GetComponent<RectTransform>();
            trans.localPosition = new Vector3(0.0f, Global.BlockSizeH * (mReverse ? -1 : 1), 0.0f);
            trans = mRect192.transform.Find("Image_c").GetComponent<RectTransform>();
            trans.localPosition = new Vector3(0.0f, Global.BlockSizeH * (mReverse ? -2 : 0), 0.0f);
        }
    }
    /// <summary>
    /// This sets all six images to the same size, whichever frame is currently shown.
    /// </summary>
    public void SetBlockSize(float sizew, float sizeh)
    {
        RectTransform trans = mRect64.transform.Find("Image").GetComponent<RectTransform>();
        trans.sizeDelta = new Vector2(sizew, sizeh);
        trans = mRect128.transform.Find("Image_a").GetComponent<RectTransform>();
        trans.sizeDelta = new Vector2(sizew, sizeh);
        trans = mRect128.transform.Find("Image_b").GetComponent<RectTransform>();
        trans.sizeDelta = new Vector2(sizew, sizeh);
        trans = mRect192.transform.Find("Image_a").GetComponent<RectTransform>();
        trans.sizeDelta = new Vector2(sizew, sizeh);
        trans = mRect192.transform.Find("Image_b").GetComponent<RectTransform>();
        trans.sizeDelta = new Vector2(sizew, sizeh);
        trans = mRect192.transform.Find("Image_c").GetComponent<RectTransform>();
        trans.sizeDelta = new Vector2(sizew, sizeh);
    }

    // Update is called once per frame
    void Update()
    {

    }

    private RectTransform mRectTransform;
    private Texture mTex;
}

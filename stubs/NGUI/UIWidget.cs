// Stand-in for NGUI's widgets (UIWidget, UIBasicSprite, UISprite, UITexture, UILabel) and UIAtlas: they keep the values the game sets and draw nothing.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		Bottom,
		BottomRight,
	}

	protected Color mColor = Color.white;
	protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	protected int mHeight = 100;
	protected int mDepth = 0;

	public Color color { get { return mColor; } set { mColor = value; } }

	public float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	public int width { get { return mWidth; } set { mWidth = value; } }

	public int height { get { return mHeight; } set { mHeight = value; } }

	public int depth { get { return mDepth; } set { mDepth = value; } }

	public virtual void MakePixelPerfect() { }
}

public class UIBasicSprite : UIWidget
{
	public enum Flip
	{
		Nothing,
		Horizontally,
		Vertically,
	}

	protected float mFillAmount = 1.0f;
	protected Flip mFlip = Flip.Nothing;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	public Flip flip { get { return mFlip; } set { mFlip = value; } }
}

public class UISprite : UIBasicSprite
{
	UIAtlas mAtlas;
	[SerializeField] string mSpriteName;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UITexture : UIBasicSprite
{
	Texture mTexture;

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; } }

	// Sizes the widget to its texture, as NGUI does.
	public override void MakePixelPerfect()
	{
		if (mTexture == null) return;
		width = mTexture.width;
		height = mTexture.height;
	}
}

public class UILabel : UIWidget
{
	string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	public int maxLineCount = 0;

	public bool supportEncoding = true;
}

public class UISpriteData
{
	public string name = "Sprite";
}

public class UIAtlas : MonoBehaviour
{
	List<UISpriteData> mSprites;

	// A blank placeholder atlas lists one sprite named after its GameObject, so code that shows an
	// atlas's first sprite finds one.
	public List<UISpriteData> spriteList
	{
		get
		{
			if (mSprites == null)
			{
				mSprites = new List<UISpriteData>();
				UISpriteData data = new UISpriteData();
				data.name = gameObject.name;
				mSprites.Add(data);
			}
			return mSprites;
		}
		set { mSprites = value; }
	}
}

// Stand-in for the NGUI kit's widgets (UIRect, UIWidget, sprites, UILabel, UIPanel), written for this build from its callers: no NGUI here.
using System.Text.RegularExpressions;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public Transform cachedTransform { get { return transform; } }
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }
	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	[SerializeField] protected AspectRatioSource mKeep = AspectRatioSource.Free;
	public float aspectRatio = 1f;
	public Vector4 drawRegion = new Vector4(0f, 0f, 1f, 1f);

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	public AspectRatioSource keepAspectRatio
	{
		get { return mKeep; }
		set
		{
			// Switching to a kept ratio takes the ratio of the current size.
			if (value != AspectRatioSource.Free && mKeep != value && mHeight != 0) aspectRatio = (float)mWidth / mHeight;
			mKeep = value;
		}
	}

	public virtual int width
	{
		get { return mWidth; }
		set
		{
			mWidth = value;
			if (mKeep != AspectRatioSource.Free && aspectRatio != 0f) mHeight = Mathf.RoundToInt(mWidth / aspectRatio);
		}
	}

	public virtual int height
	{
		get { return mHeight; }
		set
		{
			mHeight = value;
			if (mKeep != AspectRatioSource.Free) mWidth = Mathf.RoundToInt(mHeight * aspectRatio);
		}
	}

	public Vector2 localSize
	{
		get
		{
			Vector3 s = transform.localScale;
			return new Vector2(mWidth * s.x, mHeight * s.y);
		}
	}

	// Sets the size without the aspect rule, also for the size a widget takes from its content.
	public void SetDimensions(int w, int h)
	{
		mWidth = w;
		mHeight = h;
		if (mKeep != AspectRatioSource.Free && h != 0) aspectRatio = (float)w / h;
	}

	public virtual void MakePixelPerfect() { }
}

public abstract class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
	public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }

	[SerializeField] protected Type mType = Type.Simple;
	[SerializeField] protected FillDirection mFillDirection = FillDirection.Radial360;
	[SerializeField] protected float mFillAmount = 1f;
	[SerializeField] protected bool mInvert = false;

	public virtual Type type { get { return mType; } set { mType = value; } }
	public FillDirection fillDirection { get { return mFillDirection; } set { mFillDirection = value; } }
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
	public bool invert { get { return mInvert; } set { mInvert = value; } }
}

public class UISprite : UIBasicSprite
{
	[SerializeField] string mSpriteName;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
}

public class UI2DSprite : UIBasicSprite
{
	[SerializeField] Sprite mSprite;
	[SerializeField] Shader mShader;

	public Sprite sprite2D { get { return mSprite; } set { mSprite = value; } }
	public Shader shader { get { return mShader; } set { mShader = value; } }

	// Takes the sprite's own size in pixels, when the sprite knows it.
	public override void MakePixelPerfect()
	{
		if (mSprite == null) return;
		Rect r = mSprite.rect;
		int w = Mathf.RoundToInt(r.width), h = Mathf.RoundToInt(r.height);
		if (w > 0 && h > 0) SetDimensions(w, h);
	}
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8 }
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	static readonly Regex colorTags = new Regex(@"\[([0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|b|/b|i|/i|u|/u|s|/s|sub|/sub|sup|/sup)\]");

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;

	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public bool applyGradient = false;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);

	public string text { get { return mText; } set { mText = value ?? ""; Fit(); } }
	public int fontSize { get { return mFontSize; } set { mFontSize = value; Fit(); } }
	public Overflow overflowMethod { get { return mOverflow; } set { mOverflow = value; Fit(); } }

	// The text without its colour and style tags.
	string printedText { get { return colorTags.Replace(mText, ""); } }

	// No font here: a glyph is taken as half the font size wide and a line as the font size high.
	// ResizeFreely sizes the label to its text; ResizeHeight wraps it at the current width.
	void Fit()
	{
		if (mOverflow != Overflow.ResizeFreely && mOverflow != Overflow.ResizeHeight) return;
		string[] lines = printedText.Split('\n');
		float glyph = mFontSize * 0.5f;
		if (mOverflow == Overflow.ResizeFreely)
		{
			int longest = 0;
			foreach (string l in lines) longest = Mathf.Max(longest, l.Length);
			SetDimensions(Mathf.Max(2, Mathf.CeilToInt(longest * glyph)), Mathf.Max(2, lines.Length * mFontSize));
		}
		else
		{
			int perLine = Mathf.Max(1, Mathf.FloorToInt(mWidth / Mathf.Max(1f, glyph)));
			int count = 0;
			foreach (string l in lines) count += Mathf.Max(1, Mathf.CeilToInt((float)l.Length / perLine));
			SetDimensions(mWidth, Mathf.Max(2, count * mFontSize));
		}
	}

	public override void MakePixelPerfect() { Fit(); }
}

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;

	public Vector2 clipOffset = Vector2.zero;
	public Vector4 baseClipRegion = Vector4.zero;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }

	// A clipped panel sees its clip region; an unclipped one sees the screen.
	public Vector2 GetViewSize()
	{
		if (baseClipRegion.z > 0f && baseClipRegion.w > 0f) return new Vector2(baseClipRegion.z, baseClipRegion.w);
		return new Vector2(Screen.width, Screen.height);
	}
}

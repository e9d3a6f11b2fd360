// Stand-in for the NGUI kit's controls and events (EventDelegate, UIProgressBar, UISlider, UIButton, UIInput, UIGrid), written for this build from its callers: no NGUI here.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;
	MonoBehaviour mTarget;
	string mMethodName;
	public bool oneShot = false;

	public EventDelegate() { }
	public EventDelegate(Callback call) { Set(call); }
	// The form the Inspector makes: a public method on a component, found by name when executed.
	public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

	public MonoBehaviour target { get { return mTarget; } }
	public string methodName { get { return mMethodName; } }

	public void Set(Callback call)
	{
		mCallback = call;
		mTarget = call != null ? call.Target as MonoBehaviour : null;
		mMethodName = call != null ? call.Method.Name : null;
	}

	public void Set(MonoBehaviour target, string methodName)
	{
		mCallback = null;
		mTarget = target;
		mMethodName = methodName;
	}

	public bool isValid
	{
		get
		{
			if (mCallback != null) return !(mCallback.Target is Object o) || o != null;
			return mTarget != null && !string.IsNullOrEmpty(mMethodName);
		}
	}

	public bool Execute()
	{
		if (!isValid) return false;
		if (mCallback != null)
		{
			mCallback();
			return true;
		}
		// Only a method with no parameters is found here, unlike NGUI's EventDelegate, which can
		// also call a method with parameters whose values are set in the Inspector.
		MethodInfo m = mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, System.Type.EmptyTypes, null);
		if (m == null) return false;
		m.Invoke(mTarget, null);
		return true;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
		{
			if (del == null) continue;
			del.Execute();
			if (del.oneShot) list.Remove(del);
		}
	}

	public static EventDelegate Set(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return null;
		list.Clear();
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate d in list)
			if (d != null && d.mCallback == callback) return d;
		EventDelegate del = new EventDelegate(callback);
		del.oneShot = oneShot;
		list.Add(del);
		return del;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		return list.RemoveAll(d => d != null && d.mCallback == callback) > 0;
	}
}

public class UIProgressBar : MonoBehaviour
{
	public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

	public static UIProgressBar current;

	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	public Transform thumb;
	public FillDirection fillDirection = FillDirection.LeftToRight;
	public int numberOfSteps = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected float mValue = 1f;
	protected bool mIsDirty = false;

	public bool isHorizontal { get { return fillDirection == FillDirection.LeftToRight || fillDirection == FillDirection.RightToLeft; } }
	public bool isInverted { get { return fillDirection == FillDirection.RightToLeft || fillDirection == FillDirection.TopToBottom; } }

	// Clamped to 0..1 and snapped to the steps; a change redraws the bar and runs onChange.
	public virtual float value
	{
		get { return mValue; }
		set { Set(value, true); }
	}

	public float alpha
	{
		get
		{
			if (foregroundWidget != null) return foregroundWidget.alpha;
			if (backgroundWidget != null) return backgroundWidget.alpha;
			return 1f;
		}
		set
		{
			if (foregroundWidget != null) foregroundWidget.alpha = value;
			if (backgroundWidget != null) backgroundWidget.alpha = value;
			if (thumb != null)
			{
				UIWidget w = thumb.GetComponent<UIWidget>();
				if (w != null) w.alpha = value;
			}
		}
	}

	protected void Set(float input, bool notify)
	{
		float v = Mathf.Clamp01(input);
		if (numberOfSteps > 1) v = Mathf.Round(v * (numberOfSteps - 1)) / (numberOfSteps - 1);
		if (mValue == v) return;
		mValue = v;
		ForceUpdate();
		if (!notify) return;
		UIProgressBar before = current;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = before; }
	}

	void Awake() { onChange = new List<EventDelegate>(onChange); }

	void Start()
	{
		OnStart();
		ForceUpdate();
	}

	protected virtual void OnStart() { }

	protected virtual void Update()
	{
		if (mIsDirty) ForceUpdate();
	}

	// Shows the value on the foreground: a filled sprite's fill amount, else the widget's draw region.
	public virtual void ForceUpdate()
	{
		// The thumb is never moved in this stub, unlike NGUI's progress bar, which places it at
		// the point on the bar that matches the value.
		mIsDirty = false;
		if (foregroundWidget == null) return;
		UIBasicSprite sprite = foregroundWidget as UIBasicSprite;
		if (sprite != null && sprite.type == UIBasicSprite.Type.Filled)
		{
			sprite.fillDirection = isHorizontal ? UIBasicSprite.FillDirection.Horizontal : UIBasicSprite.FillDirection.Vertical;
			sprite.invert = isInverted;
			sprite.fillAmount = mValue;
		}
		else if (isHorizontal)
			foregroundWidget.drawRegion = isInverted ? new Vector4(1f - mValue, 0f, 1f, 1f) : new Vector4(0f, 0f, mValue, 1f);
		else
			foregroundWidget.drawRegion = isInverted ? new Vector4(0f, 1f - mValue, 1f, 1f) : new Vector4(0f, 0f, 1f, mValue);
	}
}

/// <summary>
/// UISlider adds nothing here, so it takes no press, drag or key input and only code changes its
/// value, unlike NGUI's slider, which sets its value from those inputs.
/// </summary>
public class UISlider : UIProgressBar
{
}

public class UIButton : MonoBehaviour
{
	public static UIButton current;

	public GameObject tweenTarget;
	/// <summary>
	/// The hover colour is never shown in this stub, since no hover event is handled, unlike NGUI's
	/// button, which shows it while the pointer is over the button.
	/// </summary>
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	Color mDefaultColor;
	bool mInitDone;
	bool mPressed;

	UIWidget targetWidget
	{
		get
		{
			GameObject go = tweenTarget != null ? tweenTarget : gameObject;
			return go.GetComponent<UIWidget>();
		}
	}

	void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		UIWidget w = targetWidget;
		mDefaultColor = w != null ? w.color : Color.white;
	}

	public Color defaultColor
	{
		get { Init(); return mDefaultColor; }
		set
		{
			Init();
			mDefaultColor = value;
			if (isEnabled && !mPressed) SetColor(value);
		}
	}

	// Enabled means the button and its collider are on; without a collider it is the component's enabled flag.
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			Init();
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			else enabled = value;
			SetColor(value ? mDefaultColor : disabledColor);
		}
	}

	void SetColor(Color c)
	{
		UIWidget w = targetWidget;
		if (w != null) w.color = c;
	}

	void Awake()
	{
		onClick = new List<EventDelegate>(onClick);
		Init();
	}

	void OnPress(bool isPressed)
	{
		if (!isEnabled) return;
		mPressed = isPressed;
		// The colour changes at once here, unlike NGUI's button, which tweens to the new colour
		// over its duration.
		SetColor(isPressed ? pressed : defaultColor);
	}

	void OnClick()
	{
		if (!isEnabled) return;
		UIButton before = current;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = before; }
	}
}

/// <summary>
/// No typed or on-screen keyboard input reaches this stub, so text changes only through value or
/// Insert, unlike NGUI's input, which takes typed text while it is selected.
/// </summary>
public class UIInput : MonoBehaviour
{
	public delegate char OnValidate(string text, int charIndex, char addedChar);

	public static UIInput current;

	public UILabel label;
	public string defaultText = "";
	public int characterLimit = 0;
	public OnValidate onValidate;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mValue = "";

	public string value
	{
		get { return mValue; }
		set
		{
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (v == mValue) return;
			mValue = v;
			UpdateLabel();
			ExecuteOnChange();
		}
	}

	void Awake()
	{
		onChange = new List<EventDelegate>(onChange);
		if (string.IsNullOrEmpty(defaultText) && label != null) defaultText = label.text;
	}

	// Types text at the end as a user would: each char goes through onValidate, and 0 drops it.
	public void Insert(string text)
	{
		if (string.IsNullOrEmpty(text)) return;
		string v = mValue;
		foreach (char c in text)
		{
			if (characterLimit > 0 && v.Length >= characterLimit) break;
			char added = onValidate != null ? onValidate(v, v.Length, c) : c;
			if (added == 0) continue;
			v += added;
		}
		value = v;
	}

	public void UpdateLabel()
	{
		if (label == null) return;
		label.text = string.IsNullOrEmpty(mValue) ? defaultText : mValue;
	}

	void ExecuteOnChange()
	{
		UIInput before = current;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = before; }
	}
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical }
	public delegate void OnReposition();

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;
	public bool repositionNow = false;
	public OnReposition onReposition;

	// The children laid out: active ones unless hideInactive is off, in sibling order or sorted.
	List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform t = transform.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		if (sorting == Sorting.Alphabetic) list = list.OrderBy(t => t.name, System.StringComparer.Ordinal).ToList();
		else if (sorting == Sorting.Horizontal) list = list.OrderBy(t => t.localPosition.x).ToList();
		else if (sorting == Sorting.Vertical) list = list.OrderByDescending(t => t.localPosition.y).ToList();
		return list;
	}

	// Rows left to right and down (columns top to bottom for Vertical), maxPerLine per line (0: one line).
	public void Reposition()
	{
		repositionNow = false;
		List<Transform> list = GetChildList();
		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			Vector3 pos = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, t.localPosition.z)
				: new Vector3(cellWidth * y, -cellHeight * x, t.localPosition.z);
			t.localPosition = pos;
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
		if (onReposition != null) onReposition();
	}

	void Start() { Reposition(); }

	void Update() { if (repositionNow) Reposition(); }
}

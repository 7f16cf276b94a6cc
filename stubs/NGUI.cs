// Stand-in of the NGUI toolkit (2.x-style API as the scripts call it): widgets (UILabel, UISprite),
// UIButton, UIPanel, UISlider, the tweens (UITweener, TweenPosition/Scale/Alpha/Transform), NGUITools,
// UICamera's click and press dispatch, and Localization read from the game's Localization/*.txt files.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
	/// <summary>The shown text, colour codes such as [ff0000]...[-] kept as given.</summary>
	public string text = "";
}

public class UISprite : UIWidget
{
	public enum Type { Simple, Filled }
	public Type type;
	public string spriteName = "";
	[SerializeField] float mFillAmount = 1f;
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;
}

public class UISlider : MonoBehaviour
{
	[SerializeField] float mValue = 1f;
	public float sliderValue { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

/// <summary>A button: while not isEnabled (or not enabled) UICamera delivers it no clicks or presses.</summary>
public class UIButton : MonoBehaviour
{
	public Color defaultColor = Color.white;
	public Color hover = Color.white;
	public Color pressed = Color.gray;
	[SerializeField] bool mIsEnabled = true;

	public bool isEnabled
	{
		get { return mIsEnabled; }
		set { mIsEnabled = value; UpdateColor(value, false); }
	}

	/// <summary>Colours this object's widget with defaultColor, or grey when shouldBeEnabled is false.</summary>
	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.color = shouldBeEnabled ? defaultColor : Color.gray;
	}
}

/// <summary>NGUI's input: sends a touch's messages to the object under it.</summary>
public static class UICamera
{
	/// <summary>A tap on go: it gets OnClick unless it is inactive or a UIButton on it is disabled. True when sent.</summary>
	public static bool Click(GameObject go) { return Send(go, "OnClick", null); }
	public static bool Press(GameObject go, bool pressed) { return Send(go, "OnPress", pressed); }

	static bool Send(GameObject go, string message, object arg)
	{
		if (go == null || !go.activeInHierarchy) return false;
		UIButton b = go.GetComponent<UIButton>();
		if (b != null && (!b.enabled || !b.isEnabled)) return false;
		go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		return true;
	}
}

/// <summary>Moves a value from its start to its end over duration (unscaled time) while enabled; a Once tween switches itself off at its end and then sends callWhenFinished to
/// eventReceiver.</summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, BounceIn }
	public enum Style { Once }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	[SerializeField] float mFactor;
	[SerializeField] bool mForward = true;

	public void Play() { Play(true); }
	public void Play(bool forward)
	{
		mForward = forward;
		enabled = true;
	}

	/// <summary>Back to the start value.</summary>
	public void Reset()
	{
		mFactor = 0f;
		Sample(0f);
	}

	void Update()
	{
		float delta = Time.unscaledDeltaTime;
		float step = duration > 0f ? delta / duration : 1f;
		mFactor += mForward ? step : -step;
		bool finished = false;
		if (mFactor > 1f || mFactor < 0f)
		{
			mFactor = Mathf.Clamp01(mFactor);
			finished = true;
		}
		Sample(Ease(mFactor));
		if (finished)
		{
			enabled = false;
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
	}

	float Ease(float t)
	{
		switch (method)
		{
			case Method.EaseIn: return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
			case Method.EaseOut: return Mathf.Sin(t * Mathf.PI * 0.5f);
			case Method.BounceIn: return 1f - Bounce(1f - t);
			default: return t;
		}
	}
	static float Bounce(float t) { return 1f - Math.Abs(Mathf.Cos(t * Mathf.PI * 1.5f)) * (1f - t); }

	/// <summary>Sets the tweened value at eased position t (0 = start, 1 = end).</summary>
	protected abstract void Sample(float t);

	/// <summary>Gets (or adds) T on go and starts it from the current value towards the end value.</summary>
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tw = go.GetComponent<T>() ?? go.AddComponent<T>();
		tw.duration = duration;
		tw.mFactor = 0f;
		tw.mForward = true;
		tw.enabled = true;
		return tw;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void Sample(float t) { transform.localPosition = Vector3.LerpUnclamped(from, to, t); }
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tw = Begin<TweenPosition>(go, duration);
		tw.from = go.transform.localPosition; tw.to = pos;
		return tw;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one, to = Vector3.one;
	protected override void Sample(float t) { transform.localScale = Vector3.LerpUnclamped(from, to, t); }
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale tw = Begin<TweenScale>(go, duration);
		tw.from = go.transform.localScale; tw.to = scale;
		return tw;
	}
}

/// <summary>Tweens the alpha of the widget on the same object.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;
	protected override void Sample(float t)
	{
		UIWidget w = GetComponent<UIWidget>();
		if (w != null) w.alpha = from + (to - from) * t;
	}
}

/// <summary>Moves and scales this object from one transform's place to another's.</summary>
public class TweenTransform : UITweener
{
	public Transform from, to;
	protected override void Sample(float t)
	{
		if (to == null) return;
		Transform f = from != null ? from : to;
		transform.position = Vector3.LerpUnclamped(f.position, to.position, t);
		transform.localScale = Vector3.LerpUnclamped(f.localScale, to.localScale, t);
	}
}

public static class NGUITools
{
	/// <summary>A copy of prefab under parent, at the parent's origin with unit scale.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		if (parent != null)
			go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}

	public static void SetActive(GameObject go, bool state) { if (go != null) go.SetActive(state); }
}

/// <summary>Texts by key from every Localization/*.txt beside the program ("key = value" lines;
/// "//" starts a comment line; \n in a value is a line break). A key with no entry is given back.</summary>
public class Localization
{
	static Localization s_Instance;
	readonly Dictionary<string, string> m_Texts = new Dictionary<string, string>();

	public static Localization instance
	{
		get
		{
			if (s_Instance == null) s_Instance = new Localization(Path.Combine(AppContext.BaseDirectory, "Localization"));
			return s_Instance;
		}
	}

	Localization(string dir)
	{
		if (!Directory.Exists(dir)) return;
		string[] files = Directory.GetFiles(dir, "*.txt");
		Array.Sort(files, StringComparer.Ordinal);
		foreach (string file in files)
			foreach (string line in File.ReadAllLines(file))
			{
				int eq = line.IndexOf('=');
				if (eq <= 0 || line.TrimStart().StartsWith("//")) continue;
				m_Texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
			}
	}

	public string Get(string key)
	{
		return key != null && m_Texts.TryGetValue(key, out string v) ? v : key;
	}
}

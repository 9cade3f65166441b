// Stand-in for NGUI's tweens (UITweener, TweenAlpha, TweenPosition, TweenScale, TweenRotation, TweenColor) and UIPlayTween: the factor runs over duration each frame and onFinished fires at the end.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	// The game's tween group numbers for in and out animations.
	public static class INS_TYPE
	{
		public const int NONE = 0;
		public const int IN_ANIME = 1;
		public const int OUT_ANIME = 2;
	}

	public static UITweener current;

	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public int tweenGroup = 0;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted = false;
	float mStartTime = 0f;
	float mDuration = 0f;
	float mAmountPerDelta = 1000f;
	float mFactor = 0f;

	public float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	protected virtual void Start()
	{
		Update();
	}

	void Update()
	{
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? RealTime.time : Time.time;

		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
		}

		if (time < mStartTime) return;

		mFactor += amountPerDelta * delta;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;

			if (current != this)
			{
				UITweener before = current;
				current = this;
				// The list is swapped out while it runs, so callbacks may set new ones; the
				// delegates that are not one-shot are kept.
				List<EventDelegate> temp = onFinished;
				onFinished = new List<EventDelegate>();
				EventDelegate.Execute(temp);
				for (int i = 0; i < temp.Count; ++i)
				{
					EventDelegate ed = temp[i];
					if (ed != null && !ed.oneShot) EventDelegate.Add(onFinished, ed, ed.oneShot);
				}
				current = before;
			}
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	void OnDisable()
	{
		mStarted = false;
	}

	public void SetOnFinished(EventDelegate.Callback del)
	{
		EventDelegate.Set(onFinished, del);
	}

	/// <summary>
	/// The clamped factor goes to OnUpdate unchanged, so every tween here runs linearly. NGUI's
	/// UITweener first shapes the factor with its method and animationCurve.
	/// </summary>
	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	public void Play()
	{
		Play(true);
	}

	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
		Update();
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = amountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	float mAlpha = 1f;

	// The alpha of the widget or panel on this object, else the tween's own.
	public float value
	{
		get
		{
			UIWidget w = NGUITools.FindExisting<UIWidget>(gameObject);
			if (w != null) return w.alpha;
			UIPanel p = NGUITools.FindExisting<UIPanel>(gameObject);
			if (p != null) return p.alpha;
			return mAlpha;
		}
		set
		{
			mAlpha = value;
			UIWidget w = NGUITools.FindExisting<UIWidget>(gameObject);
			if (w != null) w.alpha = value;
			UIPanel p = NGUITools.FindExisting<UIPanel>(gameObject);
			if (p != null) p.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}
}

/// <summary>
/// Positions are always local here. NGUI's TweenPosition can move in world space when worldSpace is
/// set.
/// </summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value
	{
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion value
	{
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Quaternion.Euler(new Vector3(
			Mathf.Lerp(from.x, to.x, factor),
			Mathf.Lerp(from.y, to.y, factor),
			Mathf.Lerp(from.z, to.z, factor)));
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	Color mColor = Color.white;

	// The color of the widget on this object, else the tween's own.
	public Color value
	{
		get
		{
			UIWidget w = NGUITools.FindExisting<UIWidget>(gameObject);
			return w != null ? w.color : mColor;
		}
		set
		{
			mColor = value;
			UIWidget w = NGUITools.FindExisting<UIWidget>(gameObject);
			if (w != null) w.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Color.Lerp(from, to, factor);
	}
}

/// <summary>
/// This runs only when Play is called. NGUI's UIPlayTween also starts itself on the click, hover or
/// other trigger chosen, can enable an inactive target first, and can disable the target when done.
/// </summary>
public class UIPlayTween : MonoBehaviour
{
	public static UIPlayTween current;

	public GameObject tweenTarget;
	public int tweenGroup = 0;
	public bool includeChildren = false;
	public bool resetOnPlay = false;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	int mActive = 0;

	// Plays the target's tweens of this group. A play that finds no such tween (a blank
	// placeholder prefab has none) finishes at once, so what waits on it goes on.
	public void Play(bool forward)
	{
		mActive = 0;
		GameObject go = tweenTarget == null ? gameObject : tweenTarget;
		if (!go.activeInHierarchy) return;

		UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
		List<UITweener> group = new List<UITweener>();
		for (int i = 0; i < tweens.Length; ++i)
		{
			if (tweens[i].tweenGroup == tweenGroup) group.Add(tweens[i]);
		}

		if (group.Count == 0)
		{
			Finish();
			return;
		}

		mActive = group.Count;
		for (int i = 0; i < group.Count; ++i)
		{
			UITweener tw = group[i];
			if (resetOnPlay)
			{
				tw.Play(forward);
				tw.ResetToBeginning();
			}
			EventDelegate.Add(tw.onFinished, OnFinished, true);
			tw.Play(forward);
		}
	}

	void OnFinished()
	{
		if (--mActive == 0) Finish();
	}

	void Finish()
	{
		if (current != null) return;
		current = this;
		EventDelegate.Execute(onFinished);
		current = null;
	}
}

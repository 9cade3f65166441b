// Stand-in for NGUI's UIProgressBar, UISlider and UIScrollBar: they keep a 0-1 value and fire onChange when it changes.
// A press or drag on the bar (its own object) or on its thumb sets the value where the touch falls
// across the bar's widget, left to right, and the thumb sits at the value. A placeholder can't hold
// an object reference, so it names its thumb by its path below the bar (thumbPath).
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public Transform thumb;
	public string thumbPath;

	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue != val)
			{
				mValue = val;
				UpdateThumb();
				EventDelegate.Execute(onChange);
			}
		}
	}

	void Start()
	{
		if (thumb == null && !string.IsNullOrEmpty(thumbPath)) thumb = transform.Find(thumbPath);
		if (thumb != null)
		{
			UIEventListener listener = UIEventListener.Get(thumb.gameObject);
			listener.onPress += OnPressThumb;
			listener.onDrag += OnDragThumb;
		}
		UpdateThumb();
	}

	void OnPress(bool isPressed)
	{
		if (isPressed) value = ScreenToValue(Input.mousePosition);
	}

	void OnDrag(Vector2 delta)
	{
		value = ScreenToValue(Input.mousePosition);
	}

	void OnPressThumb(GameObject go, bool isPressed)
	{
		OnPress(isPressed);
	}

	void OnDragThumb(GameObject go, Vector2 delta)
	{
		OnDrag(delta);
	}

	float Width
	{
		get { UIWidget widget = GetComponent<UIWidget>(); return widget != null ? widget.width : 0f; }
	}

	// The camera of the bar's UI root; the bar's width is in screen pixels there, as under NGUI's
	// pixel-perfect root.
	Camera RootCamera
	{
		get
		{
			Camera cam = Camera.main;
			foreach (Camera c in FindObjectsOfType<Camera>())
			{
				if (c.transform.root == transform.root) cam = c;
			}
			return cam;
		}
	}

	// Where a screen point falls along the bar.
	float ScreenToValue(Vector3 screen)
	{
		Camera cam = RootCamera;
		if (cam == null || Width <= 0f) return value;
		return (screen.x - cam.WorldToScreenPoint(transform.position).x) / Width + 0.5f;
	}

	void UpdateThumb()
	{
		if (thumb == null) return;
		Camera cam = RootCamera;
		if (cam != null) thumb.position = cam.ScreenToWorldPoint(cam.WorldToScreenPoint(transform.position) + new Vector3((mValue - 0.5f) * Width, 0f, 0f));
	}
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UISlider
{
	float mSize = 1f;

	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp01(value); }
	}
}

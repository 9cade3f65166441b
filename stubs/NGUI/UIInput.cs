// Stand-in for NGUI's UIInput: keeps its text, shows it on its label and fires onChange and onSubmit.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum InputType
	{
		Standard,
		Password,
	}

	public enum KeyboardType
	{
		Default,
		ASCIICapable,
		NumberPad,
	}

	public enum OnReturnKey
	{
		Default,
		Submit,
	}

	public InputType inputType = InputType.Standard;
	public KeyboardType keyboardType = KeyboardType.Default;
	public OnReturnKey onReturnKey = OnReturnKey.Default;
	public int characterLimit = 0;
	public Color activeTextColor = Color.white;
	public Color caretColor = new Color(1f, 1f, 1f, 0.8f);
	public Color defaultColor = Color.white;

	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public UILabel label;

	bool mDoInit = true;
	string mDefaultText = "";
	string mValue = "";

	public bool isSelected { get; set; }

	public string value
	{
		get { return mValue; }
		set { Set(value, true); }
	}

	public void Set(string value, bool notify = true)
	{
		if (mDoInit) Init();
		if (value == null) value = "";
		if (characterLimit > 0 && value.Length > characterLimit) value = value.Substring(0, characterLimit);
		if (mValue != value)
		{
			mValue = value;
			UpdateLabel();
			if (notify) EventDelegate.Execute(onChange);
		}
	}

	// What the return key does: fires onSubmit.
	public void Submit()
	{
		EventDelegate.Execute(onSubmit);
	}

	// The label's own text when first used is shown while the value is empty.
	void Init()
	{
		if (label == null) return;
		mDoInit = false;
		mDefaultText = label.text;
	}

	void Start()
	{
		if (mDoInit) Init();
		UpdateLabel();
	}

	void UpdateLabel()
	{
		if (label == null) return;
		if (string.IsNullOrEmpty(mValue))
		{
			label.text = mDefaultText;
		}
		else if (inputType == InputType.Password)
		{
			label.text = new string('*', mValue.Length);
		}
		else
		{
			label.text = mValue;
		}
	}
}

// A plain stand-in for the NGUI-style UI toolkit's UIInput, not the real one: a text field with no
// keyboard behind it. Setting a new value executes the onChange delegates.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public bool isSelected;
	public int characterLimit;

	string mValue = string.Empty;

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null)
			{
				value = string.Empty;
			}
			if (mValue != value)
			{
				mValue = value;
				EventDelegate.Execute(onChange);
			}
		}
	}
}

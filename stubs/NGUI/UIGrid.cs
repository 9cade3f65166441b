// Stand-in for NGUI's UIGrid: lays its children out in cells, in rows or columns of maxPerLine.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	/// <summary>
	/// Only Horizontal exists here. NGUI's UIGrid also offers Vertical and CellSnap.
	/// </summary>
	public enum Arrangement
	{
		Horizontal,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>
	/// ResetPosition ignores this here, so the first cell always sits at the grid's origin. NGUI's
	/// UIGrid shifts the cells to match the pivot.
	/// </summary>
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public bool hideInactive = false;
	public System.Comparison<Transform> onCustomSort;

	bool mReposition = false;

	// Setting it lays the grid out again on its next Update.
	public bool repositionNow
	{
		set
		{
			if (value)
			{
				mReposition = true;
				enabled = true;
			}
		}
	}

	public static int SortByName(Transform a, Transform b)
	{
		return string.Compare(a.name, b.name);
	}

	public List<Transform> GetChildList()
	{
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
		}
		if (onCustomSort != null) list.Sort(onCustomSort);
		return list;
	}

	public void AddChild(Transform trans)
	{
		if (trans == null) return;
		trans.parent = transform;
		ResetPosition(GetChildList());
	}

	public bool RemoveChild(Transform t)
	{
		List<Transform> list = GetChildList();
		if (list.Remove(t))
		{
			ResetPosition(list);
			return true;
		}
		return false;
	}

	void Start()
	{
		Reposition();
		enabled = false;
	}

	void Update()
	{
		if (mReposition) Reposition();
		enabled = false;
	}

	public void Reposition()
	{
		mReposition = false;
		ResetPosition(GetChildList());
	}

	void ResetPosition(List<Transform> list)
	{
		int x = 0;
		int y = 0;
		for (int i = 0; i < list.Count; ++i)
		{
			Transform t = list[i];
			Vector3 pos = t.localPosition;
			float depth = pos.z;
			if (arrangement == Arrangement.Horizontal)
			{
				pos = new Vector3(cellWidth * x, -cellHeight * y, depth);
			}
			else
			{
				pos = new Vector3(cellWidth * y, -cellHeight * x, depth);
			}
			t.localPosition = pos;

			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

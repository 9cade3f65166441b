// Stand-in for NGUI's scrolling parts (UIScrollView, UIDragScrollView, SpringPanel, UICenterOnChild, UIWrapContent): nothing is dragged here, so they keep values and centre on a child at once.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum DragEffect
	{
		None,
		MomentumAndSpring,
	}

	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public bool disableDragIfFits = false;
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }

	// Nothing is dragged or drawn, so the content already rests where it starts.
	public void ResetPosition() { }

	public void DisableSpring()
	{
		SpringPanel sp = NGUITools.FindExisting<SpringPanel>(gameObject);
		if (sp != null) sp.enabled = false;
	}

	// A scroll-wheel step; with no drag to carry on, it only stops a running spring.
	public void Scroll(float delta)
	{
		DisableSpring();
	}
}

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView scrollView;
}

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public OnFinished onFinished;

	// Moves the panel to the target in one step, shifting the clip offset the other way so the
	// content stays put on screen, then stops and reports.
	void Update()
	{
		Transform t = transform;
		Vector3 before = t.localPosition;
		t.localPosition = target;
		Vector3 offset = target - before;
		UIPanel panel = NGUITools.FindExisting<UIPanel>(gameObject);
		if (panel != null)
		{
			Vector2 co = panel.clipOffset;
			co.x -= offset.x;
			co.y -= offset.y;
			panel.clipOffset = co;
		}
		enabled = false;
		if (onFinished != null) onFinished();
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = NGUITools.FindExisting<SpringPanel>(go);
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	public float nextPageThreshold = 0f;
	public SpringPanel.OnFinished onFinished;

	// Springs the scroll view's panel so the target sits in the middle of the clip region.
	public void CenterOn(Transform target)
	{
		UIScrollView sv = GetComponentInParent<UIScrollView>();
		GameObject panelGo = sv != null ? sv.gameObject : gameObject;
		Transform panelTrans = panelGo.transform;
		UIPanel panel = NGUITools.FindExisting<UIPanel>(panelGo);

		Vector3 cp = panelTrans.InverseTransformPoint(target.position);
		Vector3 cc = Vector3.zero;
		if (panel != null)
		{
			Vector4 cr = panel.finalClipRegion;
			cc = new Vector3(cr.x, cr.y, 0f);
		}
		Vector3 localOffset = cp - cc;
		localOffset.z = 0f;

		SpringPanel.Begin(panelGo, panelTrans.localPosition - localOffset, springStrength).onFinished = onFinished;
	}
}

public class UIWrapContent : MonoBehaviour
{
	// The children keep their places: nothing scrolls, so there is nothing to wrap.
	public void SortBasedOnScrollMovement() { }
}

// Stand-in for NGUI's UICamera: there is no raycast, so a click is delivered to a named object through StandInClick.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	// Receives the clicks that hit no object.
	public static GameObject fallThrough;

	static int mPressed = 0;

	// The number of touches now held down.
	public static int CountInputSources()
	{
		return mPressed;
	}

	// Sends a message to the MonoBehaviours on go, as NGUI's UICamera.Notify does.
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go == null || !go.activeInHierarchy) return;
		go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	// A tap on go: OnPress(true), OnPress(false), then OnClick. A tap on nothing, or on an inactive
	// object, goes to fallThrough.
	public static void StandInClick(GameObject go)
	{
		GameObject target = go != null && go.activeInHierarchy ? go : fallThrough;
		if (target == null) return;

		mPressed = 1;
		Notify(target, "OnPress", true);
		mPressed = 0;
		Notify(target, "OnPress", false);
		Notify(target, "OnClick", null);
	}
}

/*
 * Debug component that draws two fixed IMGUI labels, "test" and "Alpha", on every GUI pass, and
 * calls logSave once at start.
 */
using UnityEngine;

public class DebugObtemex : MonoBehaviour {

	/// <summary>
	/// GUI用スタイル
	/// </summary>
	private GUIStyle debugGuiStyle = new GUIStyle();

	/// <summary>
	/// 起動時
	/// </summary>
	void Start () {
		logSave("test");
	}

	/// <summary>
	/// 毎フレーム
	/// </summary>
	void Update () {
	
	}
	public void OnGUI(){
		string temp = "test";
		debugGuiStyle.fontSize = 10;
		GUI.Label (new Rect (10, 100,100,200), temp);
		
		GUI.Label(new Rect(30,190,100,20), "Alpha");

	}

	public void logSave(string txt){

	}
}

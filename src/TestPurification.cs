/*
 * Lets a touch wipe the dirt: a trail-rendering hand towel and a second towel object follow touch
 * 0, and each finished stroke stays drawn. Awake finds the dirt camera and both towels by name.
 * Update reads the touch phase each frame and routes it. TouchEnd clones the towel, so the old one
 * keeps its trail and the clone draws the next stroke.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestPurification : MonoBehaviour
{
	GameObject _handTowel;
	GameObject _handTowelSP;
	TrailRenderer _trailRenderer;
	Camera _camera;

	Vector3 _position;

	brivovio.TBinput.TouchPhase _touchPhase = brivovio.TBinput.TouchPhase.DoNot;

	// Use this for initialization
	void Awake()
	{
		GameObject uiRootObj =GameObject.Find("UI Root");
		UIRoot uiRoot = uiRootObj.GetComponent<UIRoot>();
		_camera = brivovio.TBmonoBehaviour.SearchTrnasform<Camera>(uiRoot.transform, "DirtCamera");
		GameObject dirtPanel = GameObject.Find("DirtPanel");
		_handTowel = brivovio.TBmonoBehaviour.SearchAssignPass(dirtPanel.transform, "HandTowel");
		_trailRenderer = _handTowel.GetComponent<TrailRenderer>();
		// An infinite time keeps every trail point, so a stroke does not fade.
		_trailRenderer.time = float.PositiveInfinity;
		_trailRenderer.material.shader = Shader.Find("00:Caltenex/TBMask");
		_handTowelSP = brivovio.TBmonoBehaviour.SearchAssignPass(dirtPanel.transform, "HandTowelSP");
	}

	IEnumerator Start()
	{
		brivovio.BrivoVioInstance.Instance.Initialize();
		while (!brivovio.BrivoVioInstance.Instance.IsInitialize)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForEndOfFrame();
	}
	
	void Update()
	{
		// No SystemManager runs in this scene, so the library's input is stepped here.
		brivovio.BrivoVioInstance.Instance.Update(Time.deltaTime);
		_touchPhase = brivovio.TBinput.GetTouchPhase(0);

		switch(_touchPhase)
		{
		case brivovio.TBinput.TouchPhase.Began: // 開始
			TouchBegan();
			break;
		case brivovio.TBinput.TouchPhase.Moved: // 移動
		case brivovio.TBinput.TouchPhase.Stationary: // 静止
			TouchMoved();
			break;
		case brivovio.TBinput.TouchPhase.Ended: // 終了
			TouchEnd();
			break;
		// A cancelled touch does not call TouchEnd, so no towel is cloned and the current trail
		// carries on into the next touch.
		case brivovio.TBinput.TouchPhase.Canceled: // 中断
		case brivovio.TBinput.TouchPhase.DoNot: // 入力なし
			break;
		}
	}

	void TouchBegan()
	{
		Vector2 pos = new Vector2();

		if (brivovio.TBinput.GetBeganPosition(0, ref pos))
		{
			// The screen position is mapped into world space through the dirt camera, and z is
			// forced to 0 so both towels stay on one plane.
			_position = _camera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0));
			_position.z = 0.0f;

			_trailRenderer.transform.position = _position;
			// Restores the infinite trail time that TouchEnd set to 0 on the new towel.
			_trailRenderer.time = float.PositiveInfinity;

			_handTowelSP.transform.position = _position;
		}
	}
	void TouchMoved()
	{
		Vector2 pos = new Vector2();
		
		if (brivovio.TBinput.GetMovePosition(0, ref pos))
		{
			_position = _camera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0));
			_position.z = 0.0f;

			_trailRenderer.transform.position = _position;

			_handTowelSP.transform.position = _position;
		}
	}
	void TouchEnd()
	{
		// The old towel is left in place with its trail. The clone, under the same parent and with
		// the same name, becomes the towel for the next touch.
		GameObject newObj = GameObject.Instantiate(_handTowel) as GameObject;
		newObj.transform.parent = _handTowel.transform.parent;
		newObj.name = _handTowel.name;
		_handTowel = newObj;

		_trailRenderer = _handTowel.GetComponent<TrailRenderer>();
		// A time of 0 keeps the new towel from drawing until the next TouchBegan.
		_trailRenderer.time = 0.0f;
		_trailRenderer.material.shader = Shader.Find("00:Caltenex/TBMask");
		_handTowelSP.transform.position = _position;
	}

}

/*
 * Rescales this object every frame so it fills the camera's orthographic height and the width
 * given by the UI root's manual aspect ratio. The screen size is read once, when the type is first
 * used.
 */
using UnityEngine;

using brivovio;

namespace UI
{
	public class AutoScaleQuad : MonoBehaviour {

		private static readonly int screenHeigh = Screen.height;
		private static readonly int screenWidth = Screen.width;

		public Camera _targetCamera;
		void Start () {
	  	_Update();
		}
	
		void Update () {
	  	_Update();
		}

		private void _Update()
		{
    	UpdateScale();
		}

		void UpdateScale()
		{
			if( !_targetCamera ) _targetCamera = Camera.main;
	    UIRoot   _p = TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot();
	    if( null != _p ){
	      float   _h = _targetCamera.orthographicSize * 2.0f;
		    float   _w = _h * _p.manualWidth / (float)_p.manualHeight;
		    // Example: orthographicSize 5 gives _h 10, and 1136x640 gives _w 17.75; at height 1080
		    // _xw is 1917, so on a 1920-wide screen it becomes 1916 and _w about 17.74.
		    int     _xw = (int)( screenHeigh / _h * _w );
		    if( screenWidth != _xw ){
		      _xw = (_xw/2)*2;    //	偶数に丸める
		      _w = _h * _xw / (float)screenHeigh;
		    }
	      
		    transform.localScale = new Vector3(_w,_h,0.0f);
	    }
		}
	}
}

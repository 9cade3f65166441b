/*
 * Each Brush spawns a companion GameObject carrying another Brush; the static _creating flag stops
 * that inner Brush from spawning again.
 */
using UnityEngine;
using brivovio;

public class Brush : TBmonoBehaviour {

	private GameObject _obj;

	private static bool _creating;

	public Brush() {

	}

	void Awake () {
		if( _creating ) return;
		_creating = true;
		try
		{
			_obj = new GameObject( name );
			_obj.AddComponent<Brush>();
		}
		finally
		{
			_creating = false;
		}
	}

	public void Destroy() {
		if( null != _obj )
		{
			Destroy ( _obj );
		}
		_obj = null;
	}
}

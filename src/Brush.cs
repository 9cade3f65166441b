using UnityEngine;
using brivovio;

public class Brush : TBmonoBehaviour {

	private GameObject _obj;

	public Brush() {

	}

	void Awake () {
		_obj = new GameObject( name );
		_obj.AddComponent<Brush>();
	}

	public void Destroy() {
		if( null != _obj )
		{
			Destroy ( _obj );
		}
		// Cleared so that a second call does nothing.
		_obj = null;
	}
}

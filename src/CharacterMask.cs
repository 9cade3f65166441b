/*
 * Wraps a copy of a mask prefab, named Mask, inside a new empty panel GameObject named with this
 * object's type name through Object.ToString. It shows, hides or reparents that panel as a whole,
 * and only stores the character id for lookup. Create must run before the other methods, and
 * Destory removes the copy before the panel.
 */
using UnityEngine;

public class CharacterMask
{
	private int _characterId;
	private GameObject _goPanel;
	private GameObject _go;

	public CharacterMask( int characterId )
	{
		_characterId = characterId;
	}

	public int chracterId{ get{ return _characterId; } }

	public void Create( GameObject go, Transform parent )
	{
		_goPanel = new GameObject( ToString() );
		_goPanel.transform.SetParent( parent, false );

		_go = GameObject.Instantiate( go ) as GameObject;
		_go.name = "Mask";
		_go.transform.SetParent( _goPanel.transform, false );
	}

	public void Destory()
	{
		if( null != _go ) GameObject.Destroy(_go);
		_go = null;

		if( null != _goPanel ) GameObject.Destroy(_goPanel);
		_goPanel = null;
	}

	public bool IsShow()
	{
		return _goPanel.activeSelf;
	}
	
	public void Show( bool hide = false )
	{
		_goPanel.SetActive( !hide );
	}

	public void SetParent( Transform parent )
	{
		_goPanel.transform.SetParent( parent, false );
	}
}

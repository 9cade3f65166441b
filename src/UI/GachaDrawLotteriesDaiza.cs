/*
 * Keeps the created panel root in a public field so another panel can reparent it, and hides the
 * panel on Start.
 */
using UnityEngine ;

namespace UI
{
	public class GachaDrawLotteriesDaiza : PanelBase
	{
		public GameObject _gameObject;

		public GachaDrawLotteriesDaiza()
		{
		}

		public override void Create(GameObject go)
		{
			base.Create(go);
			_gameObject = _panel;
		}

		public void Start()
		{
			this.Show(false);
		}
	}
}

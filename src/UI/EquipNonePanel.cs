/*
 * A PanelBase with nothing added but an empty constructor.
 */
using UnityEngine;

namespace UI
{
	public class EquipNonePanel : PanelBase
	{
		public EquipNonePanel ()
		{
			;
		}
	}
}

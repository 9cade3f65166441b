/*
 * Adds nothing to PanelBase; all of its behaviour comes from that base.
 */
using UnityEngine;

namespace UI
{
	public class ogComChrSele : PanelBase
	{

	}
}

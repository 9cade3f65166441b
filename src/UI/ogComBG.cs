/*
 * A PanelBase subclass that adds no members of its own.
 */
using brivovio;
using UnityEngine;

namespace UI
{
	public class ogComBG : PanelBase
	{
	}

}

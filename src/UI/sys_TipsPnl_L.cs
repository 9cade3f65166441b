/*
 * Adds nothing to sys_TipsPnlBase; all of its behaviour comes from that base.
 */
using UnityEngine;

namespace UI
{
	public class sys_TipsPnl_L : sys_TipsPnlBase
	{

	}
}

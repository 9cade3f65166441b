/*
 * Raises plain events when Unity enables or disables the GameObject this component sits on.
 */
using UnityEngine;
using UI;

namespace UI
{
	public class MonoBehaviourEventListener : MonoBehaviour
	{
		public event VoidDelegateCallback on_enable_event;	// このGameObjectのOnEnableイベント
		public event VoidDelegateCallback on_disable_event;	// このGameObjectのOnDisableイベント

		/// <summary>
		/// Reuses an existing listener and adds one only if none is present, so every subscriber on
		/// the same GameObject shares one component.
		/// </summary>
		public static MonoBehaviourEventListener Get ( GameObject go )
		{
			MonoBehaviourEventListener listener = go.GetComponent<MonoBehaviourEventListener>();
			if ( listener == null )
			{
				listener = go.AddComponent<MonoBehaviourEventListener>();
			}
			return listener;
		}
		
		private void OnEnable()
		{
			if ( on_enable_event != null )
			{
				on_enable_event();
			}
		}

		private void OnDisable()
		{
			if ( on_disable_event != null )
			{
				on_disable_event();
			}
		}
	}
}

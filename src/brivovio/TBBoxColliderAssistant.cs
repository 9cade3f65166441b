/*
 * Keeps the BoxCollider on this object disabled while the flow manager reports a transition,
 * applying the flag in LateUpdate.
 */
namespace brivovio
{
	using UnityEngine;

	public class TBBoxColliderAssistant : MonoBehaviour
	{
		private bool _isEnabled;

		void Awake()
		{
			_isEnabled = false;
		}

		void Update()
		{
			_isEnabled = !TBsingleton<TBflowManager>.Instance.transitionFlow;
		}

		void LateUpdate()
		{
			this.GetComponent<BoxCollider>().enabled = _isEnabled;
		}
	}
}

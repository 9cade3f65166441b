/*
 * Disables this object's UIButton while the flow manager reports a transition; the flag read in
 * Update is applied in LateUpdate.
 */
namespace brivovio
{
	using UnityEngine;

	public class TBUIButtonAssistant : MonoBehaviour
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
			base.GetComponent<UIButton>().isEnabled = _isEnabled;
		}
	}
}

/*
 * Abstract base for one flow that the flow manager stacks and drives: subclasses supply Init,
 * per-frame Update, Free and ExecFinalize. The call, return and exit helpers only post a request
 * to the TBflowManager singleton, which acts on it in its next Excute.
 */
using Flow;

namespace brivovio
{
	public abstract class TBflow
	{
		private string _name;
		public TBflow()
		{
			Clear();
		}

		/// <summary>
		/// Runs on the garbage collector's finalizer thread at an unpredictable time, separately
		/// from Free.
		/// </summary>
		~TBflow()
		{
			ExecFinalize();
		}

		public void Clear()
		{
			_name = string.Empty;
		}

		/// <summary>
		/// Flowのリタンの時のコールバック.
		/// </summary>
		public virtual void OnComeBack(FlowIDs.FlowID test)
		{
			
		}

		public void CallFlowFast(FlowIDs.FlowID flowID)
		{
			TBflowManager.Instance.CallFlowFast(flowID);
		}

		public void CallFlow(FlowIDs.FlowID flowID)
		{
			TBflowManager.Instance.CallFlow(flowID);
		}

		public void CallFlow(TBflow flow)
		{
			TBflowManager.Instance.CallFlow(flow);
		}

		public void CallFlowFast(TBflow flow)
		{
			TBflowManager.Instance.CallFlowFast(flow);
		}

		public void ReturnFlow()
		{
			TBflowManager.Instance.ReturnFlow();
		}

		public void ReturnFlow(FlowIDs.FlowID flowID)
		{
			TBflowManager.Instance.ReturnFlow(flowID);
		}

		public void ExitFlow()
		{
			TBflowManager.Instance.ExitFlow();
		}

		public void SetName(string name)
		{
			_name = name;
		}

		public string GetName()
		{
			return _name;
		}

		public abstract bool Init();
		public abstract void Update(float deltaTime);
		public abstract void Free();
		public abstract void ExecFinalize();
	};
}

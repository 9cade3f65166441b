/*
 * Abstract factory the flow manager uses to build a flow for each ID.
 */
using Flow;

namespace brivovio
{
	public abstract class TBflowFactory
	{
		protected TBflowFactory()
		{
		}
		public abstract TBflow CreateFlow(FlowIDs.FlowID nScene);
	}
}

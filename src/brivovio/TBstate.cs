// brivovio.TBstate<T>: one state of a TBstateMachine<T>.
namespace brivovio
{
	/// <summary>
	/// A state of TBstateMachine: Enter when it becomes current, Execute every update, Exit when
	/// it is left. GetStateType tells the owner which state is running.
	/// </summary>
	public abstract class TBstate<T>
	{
		public virtual void Enter(T entity) { }

		public virtual void Execute(T entity, float delta_frame) { }

		public virtual void Exit(T entity) { }

		public virtual int GetStateType()
		{
			return 0;
		}
	}
}

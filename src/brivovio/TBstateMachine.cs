// brivovio.TBstateMachine<T>: runs the current TBstate<T> of its owner.
namespace brivovio
{
	/// <summary>
	/// Holds the owner and its current state. ChangeState always exits the old state and enters
	/// the new one, even when both are the same instance.
	/// </summary>
	public class TBstateMachine<T>
	{
		private T _owner;
		private TBstate<T> _currentState;

		public TBstateMachine(T owner)
		{
			_owner = owner;
			_currentState = null;
		}

		public TBstate<T> CurrentState
		{
			get { return _currentState; }
		}

		public void ChangeState(TBstate<T> state)
		{
			if (_currentState != null)
			{
				_currentState.Exit(_owner);
			}
			_currentState = state;
			if (_currentState != null)
			{
				_currentState.Enter(_owner);
			}
		}

		public void Update(float delta_frame)
		{
			if (_currentState != null)
			{
				_currentState.Execute(_owner, delta_frame);
			}
		}
	}
}

/*
 * Runs a per-frame state machine. Start moves to the idle Update state, which waits for
 * ChangeState. ClearSaveData clears and then recreates save data over two frames before idling
 * again. UniqueLoading leads to End, which calls JumpFlow on each Update for as long as it stays
 * in End.
 */
namespace AppDebug
{
	public class DebugSelectStartFlow : brivovio.TBflow
	{

		public enum State
		{
			Start,
			Update,
			UniqueLoading,
			ClearSaveData,
			OkSaveData,
			End
		}

		private State _state = State.Start;

		public DebugSelectStartFlow() : base()
		{
		}

		public override void ExecFinalize()
		{
		}

		public override bool Init()
		{
			return true;
		}

		public override void Free()
		{
		}

		public override void Update(float deltaTime)
		{
			switch (_state)
			{
				case State.Start:
					{
						_state = State.Update;
						break;
					}
				case State.Update:
					{
						break;
					}
				case State.UniqueLoading:
					{
						_state = State.End;
						break;
					}
				case State.ClearSaveData:
					{
						SaveData.Clear();
						_state = State.OkSaveData;
						break;
					}
				case State.OkSaveData:
					{
						SaveData.Create();
						_state = State.Update;
						break;
					}
				case State.End:
					{
						brivovio.TBsingleton<brivovio.TBflowManager>.Instance.JumpFlow();
						break;
					}
			}
		}

		/// <summary>
		/// The new state takes effect on the next Update call, and any state can be set this way,
		/// including Start.
		/// </summary>
		public void ChangeState(State chengeState)
		{
			_state = chengeState;
		}
	}
}

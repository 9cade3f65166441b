// Stands in for the missing character status requests (nickname, favourite, voice list) that OutGameManager runs; bare for now.
namespace OutGame
{
	/// <summary>
	/// The requests the status window makes; isFinished is true when none is running.
	/// </summary>
	public class Status
	{
		public bool isFinished { get; private set; }

		public Status()
		{
			isFinished = true;
		}

		public void Execute(float deltaTime)
		{
		}

		public void StartChangeNickname(ulong unitId, string name)
		{
		}

		public void StartUserChangeFavorite(ulong unitId)
		{
		}

		public void StartGetVoiceList(int charId)
		{
		}
	}
}

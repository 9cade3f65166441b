// Stands in for the missing profile (user name) step that OutGameManager runs beside the flows; bare for now.
namespace OutGame
{
	/// <summary>
	/// The profile panel opened from the header or the options, and its rename request.
	/// </summary>
	public class OptionUser
	{
		public bool isFinished { get; private set; }

		public OptionUser()
		{
			isFinished = true;
		}

		public void Show()
		{
		}

		public void Execute(float deltaTime)
		{
		}
	}
}

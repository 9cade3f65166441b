// Stands in for the missing options flow (FlowID.Option) and its account-transfer steps; bare for now.
using brivovio;

namespace OutGame
{
	/// <summary>
	/// The options screen: sound, text speed, profile, belongings, help, account transfer.
	/// </summary>
	public class OptionFlow : TBflow
	{
		/// <summary>
		/// The account-transfer steps and the passwords and code they share.
		/// </summary>
		public class StateHanding
		{
			public enum IState
			{
				DialogRoot,
				DialogCheck,
				DialogPass,
				DialogHowUse,
				DialogCopy,
				Mail,
				McngCode,
				McngSet,
				McngChange,
				DialogError1,
				DialogError2,
				Exit,
			}

			private string _pass1 = string.Empty;
			private string _pass2 = string.Empty;
			private string _code = string.Empty;

			public string getMchangeCode()
			{
				return _code;
			}

			public void setPass(string pass1, string pass2)
			{
				_pass1 = pass1;
				_pass2 = pass2;
			}
		}

		public StateHanding _stateHanding = new StateHanding();

		public OptionFlow()
		{
		}

		public override bool Init()
		{
			return true;
		}

		public override void Update(float deltaTime)
		{
		}

		public override void Free()
		{
		}

		public override void ExecFinalize()
		{
		}

		/// <summary>
		/// The main panel's buttons; each is false while the flow is busy.
		/// </summary>
		public bool userOpen()
		{
			return false;
		}

		public bool handingOpen()
		{
			return false;
		}

		public bool itemListOpen()
		{
			return false;
		}

		public bool supportOpen()
		{
			return false;
		}

		public bool helpOpen()
		{
			return false;
		}

		public bool twitterOpen()
		{
			return false;
		}

		/// <summary>
		/// Moves the account transfer to the given step.
		/// </summary>
		public void setHandingState(StateHanding.IState state)
		{
		}

		/// <summary>
		/// A password is 8 to 16 ASCII letters or digits.
		/// </summary>
		public bool checkPass(string pass)
		{
			if (pass == null || pass.Length < 8 || 16 < pass.Length)
			{
				return false;
			}
			foreach (char c in pass)
			{
				if (!char.IsAsciiLetterOrDigit(c))
				{
					return false;
				}
			}
			return true;
		}
	}
}

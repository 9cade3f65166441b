/*
 * Parameterless callback contracts: one-action and open/close interfaces, plus two same-signature
 * void delegates.
 */
namespace UI
{
	public interface ISimpleCallback
	{
		void Excute();
	}

	public interface ISimpleDialogCallback
	{
		void Open();
		void Close();
	}

	public delegate void VoidDelegeteCallback();
	public delegate void VoidDelegateCallback();
}

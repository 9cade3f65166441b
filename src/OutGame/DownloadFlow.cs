/*
 * Shows the loading animation in download mode and sends a KPI event. It then starts a Downloader
 * that fetches GlobalData.res_url into SystemManager.DownloadDataPath. Each Update polls that
 * downloader: its progress drives the fill, and an error opens an OK dialog whose button calls
 * Request again. When the download finishes, the animation hides, and once it is fully hidden
 * ReturnFlow hands control back. Free destroys the downloader.
 */
using brivovio;
using Caltenex.WebNetwork;
using UI;
using UnityEngine;

namespace OutGame
{
	/// <summary>
	/// Downloads the resource bundles from res_url with the download panel's progress, offers a
	/// retry on an error, then returns to the caller.
	/// </summary>
	public class DownloadFlow : TBflow
	{
		/// <summary>
		/// Error and Wait have no case in Update, so the flow idles in them. Error leaves only
		/// through the dialog's Request callback.
		/// </summary>
		enum State
		{
			Download,
			Error,
			Hide,
			Wait,
		}

		State _state;
		Downloader _downloader;

		public DownloadFlow()
		{
		}

		public override bool Init()
		{
			LoadingAnime.Instance.ChangeType(sys_downloadPnl.Type.Download);
			LoadingAnime.Instance.SetFillAmoun(0f);
			LoadingAnime.Instance.Show(true);
			Kpi.KpiManager.sendKPI(Kpi.KpiManager.EVENT.Download);
			Request();
			return true;
		}

		void Request()
		{
			_state = State.Download;
			// Each call makes a new downloader, so a retry starts the download over with progress
			// from 0.
			_downloader = Downloader.MakeInstance(SystemManager.DownloadDataPath);
			_downloader.RequestDownloadProc(GlobalData.res_url);
		}

		public override void Update(float deltaTime)
		{
			switch (_state) {
			case State.Download:
				LoadingAnime.Instance.SetFillAmoun(_downloader.progress);
				// The error is checked before IsFinished, so a failed download never goes on to
				// hide and return.
				if (_downloader.errorCode != Downloader.ErrorCode.NONE) {
					_state = State.Error;
					UIDialogManager.Instance.CreateDialogOk(MessageManager.Instance.GetMessage(4715),
						ApiCore.GetNetworkErrorMessage(4716, _downloader.errorCode.ToString()),
						MessageManager.Instance.GetMessage(87), Request);
				} else if (_downloader.IsFinished) {
					LoadingAnime.Instance.Show(false);
					// Moving to Hide before ReturnFlow waits for the hide animation; the Wait
					// state then keeps ReturnFlow from running twice.
					_state = State.Hide;
				}
				break;
			case State.Hide:
				if (LoadingAnime.Instance.IsHide()) {
					_state = State.Wait;
					ReturnFlow();
				}
				break;
			}
		}

		public override void Free()
		{
			// Releases the downloader made by the last Request.
			_downloader.Destroy();
			_downloader = null;
		}

		public override void ExecFinalize()
		{
		}
	}
}

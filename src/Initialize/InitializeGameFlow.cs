using brivovio;
using Flow;
using UnityEngine;

namespace Initialize
{
	/// <summary>
	/// Loads the download manifest, the master data, the title voice list, the message groups and
	/// the background, creates the out-game managers, then goes to the prologue or the main menu.
	/// </summary>
	public class InitializeGameFlow : TBflow
	{
		enum State
		{
			UnloadManifest,
			LoadManifest,
			Database,
			Resources,
			Managers,
			Wait,
		}

		State _state;
		TitleCallVoice _titleCallVoice;

		public InitializeGameFlow()
		{
		}

		public override bool Init()
		{
			_state = State.UnloadManifest;
			AssetBundleFileManager.Instance.UnloadManifestFile();
			return true;
		}

		public override void Update(float deltaTime)
		{
			switch (_state) {
			case State.UnloadManifest:
				if (AssetBundleFileManager.Instance.IsUnloadManifestFile()) {
					AssetBundleFileManager.Instance.LoadManifestFile(AssetBundleFileConfig._downloadManifestName);
					_state = State.LoadManifest;
				}
				break;
			case State.LoadManifest:
				if (AssetBundleFileManager.Instance.IsLoadedManifestFile() == 1) {
					TBDBManager.Instance.Initialize();
					_state = State.Database;
				}
				break;
			case State.Database:
				if (TBDBManager.Instance.Initialized()) {
					AssetBundleFileManager.Instance.assetBundleFileAccessor = TBDBManager.Instance._assetBundleFileAccessor;
					_titleCallVoice = TitleCallVoice.CreateInstance(TitleCallVoice.Mode.MakeList);
					for (int group = 1; group < TBDBManager.Instance._messageGroupAccessor.GetSize(); group++) {
						if (HasGroup(group)) {
							MessageManager.Instance.LoadGroup(group);
						}
					}
					BGPanel.Instance.LoadAssetBundle();
					_state = State.Resources;
				}
				break;
			case State.Resources:
				for (int group = 1; group < TBDBManager.Instance._messageGroupAccessor.GetSize(); group++) {
					if (HasGroup(group) && !MessageManager.Instance.IsReadyGroup(group)) {
						return;
					}
				}
				if (_titleCallVoice.initialized && BGPanel.Instance.IsLoaded()) {
					BGPanel.Instance.Create();
					OutGameManager.CreateInstance();
					// CommonPanel has no teardown, so after a return to the title it is kept.
					if (!CommonPanel.Instance.initialized) {
						CommonPanel.CreateInstance();
					}
					_state = State.Managers;
				}
				break;
			case State.Managers:
				if (OutGameManager.Instance.initialized && CommonPanel.Instance.initialized) {
					TBflowManager.Instance.nextFlowID = TutorialManager.IsTutorial(TutorialManager.Flow.Prologue) ? FlowIDs.FlowID.Prologue : FlowIDs.FlowID.MainMenu;
					TBflowManager.Instance.JumpFlow();
					_state = State.Wait;
				}
				break;
			}
		}

		/// <summary>
		/// Group numbers may skip: a row with no bundle is no group.
		/// </summary>
		static bool HasGroup(int group)
		{
			return 0 != TBDBManager.Instance._messageGroupAccessor.get_assetBundleFileLable(group, 0);
		}

		public override void Free()
		{
		}

		public override void ExecFinalize()
		{
		}
	}
}

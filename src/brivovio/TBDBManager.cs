// The master data manager: loads the table asset and builds the DBaccessor accessors.
// Callers name it both as brivovio.TBDBManager and, in files without `using brivovio;`, as plain
// TBDBManager; this alias makes both spellings the one class (and one TBsingleton instance).
global using TBDBManager = brivovio.TBDBManager;

using System.Collections.Generic;
using System.Text;
using DBaccessor;
using UnityEngine;

namespace brivovio
{
	/// <summary>
	/// Every accessor stays null until Initialized() has returned true.
	/// </summary>
	public class TBDBManager : TBsingleton<TBDBManager>
	{
		/// <summary>
		/// Built after every other accessor, so a non-null value here means that all of them are
		/// ready.
		/// </summary>
		public AssetBundleFile_accessor _assetBundleFileAccessor;
		public SoundLabel_accessor _soundLabelAccessor;
		public MessageGroup_accessor _messageGroupAccessor;
		/// <summary>
		/// Unlike the other accessors, this one comes from TBdb rather than DBaccessor.
		/// </summary>
		public TBdb._CommonKeyValueTableAccesser _commonKeyValueTableAccessor;
		public UserExpTable_accessor _userExpTableAccessor;
		public CharacterParam_accessor _characterParamAccessor;
		public CharacterCostume_accessor _characterCostumeAccessor;
		public CharacterDirtParam_accessor _characterDirtParamAccessor;
		public CharacterExpTable_accessor _characterExpTableAccessor;
		public CharacterSkinshipParam_accessor _characterSkinshipParamAccessor;
		public CharacterUnlock_accessor _characterUnlockAccessor;
		public CharacterVoice_accessor _characterVoiceAccessor;
		public ItemParam_accessor _itemParamAccessor;
		public ItemCategoryParam_accessor _itemCategoryParamAccessor;
		public CardParam_accessor _cardParamAccessor;
		public CardEffectFunc_accessor _cardEffectFuncAccessor;
		public CardEffectFuncParam_accessor _cardEffectFuncParamAccessor;
		public CardEffect_accessor _cardEffectAccessor;
		public Scnario_accessor _scnarioAccessor;
		public ScenarioParam_accessor _scenarioParamAccessor;
		public SongList_accessor _songListAccessor;
		public VoiceList_accessor _voiceListAccessor;
		public DifficultyTable_accessor _difficultyTableAccessor;
		public DictionaryParam_accessor _dictionaryParamAccessor;
		public WordParam_accessor _wordParamAccessor;
		public MissionWordParam_accessor _missionWordParamAccessor;
		public DirtParam_accessor _dirtParamAccessor;
		public DirtPatternsTable_accessor _dirtPatternsTableAccessor;
		public NursingReward_accessor _nursingRewardAccessor;
		public RewardTreeInfoTable_accessor _RewardTreeInfoTableAccessor;
		public RewardSquareIdTable_accessor _RewardSquareIdTableAccessor;
		public KnowParam_accessor _knowParamAccessor;
		public BeginnerMissionParam_accessor _beginnerMissionParamAccessor;
		public LoginBonusTable_accessor _loginBonusTableAccessor;
		public LoginBonusDistribution_accessor _loginBonusDistributionAccessor;

		/// <summary>
		/// Non-null only from Initialize until loading ends, whether the load succeeds or fails.
		/// </summary>
		private AssetBundleFileHandle _handle;

		/// <summary>
		/// Starts loading the table asset; Initialized() finishes the work once it has loaded.
		/// </summary>
		public void Initialize()
		{
			// This only starts the load; nothing is parsed until Initialized finds the handle
			// loaded.
			_handle = AssetBundleFileManager.Instance.Load(AssetBundleFileConfig._tbdbTableAsset);
		}

		/// <summary>
		/// Called every frame until true: when the table asset has loaded, parses it, builds every
		/// accessor and releases the asset.
		/// </summary>
		public bool Initialized()
		{
			// With no handle, this returns false before Initialize or after a failed load, and
			// true after a successful build.
			if (_handle == null) {
				return _assetBundleFileAccessor != null;
			}
			// A failed load is logged and released, and the handle is cleared. Later calls then
			// take the check above and keep returning false until Initialize runs again.
			if (_handle.isLoadFailed()) {
				Debug.LogError("TBDBManager: failed to load " + AssetBundleFileConfig._tbdbTableAsset);
				AssetBundleFileManager.Instance.Unload(_handle);
				_handle = null;
				return false;
			}
			// Still loading, so the caller keeps polling.
			if (!_handle.isLoaded()) {
				return false;
			}

			// The asset's bytes are read as UTF-8 text, and ParseAll maps each table name to its
			// DBTable.
			Dictionary<string, DBTable> t = DBTable.ParseAll(Encoding.UTF8.GetString(_handle.binary));
			// Released before the accessors are built, because they are given the parsed tables
			// rather than the bytes.
			AssetBundleFileManager.Instance.Unload(_handle);
			// With the handle cleared, a later call goes to the first check, which returns true
			// once the last accessor below has been set.
			_handle = null;

			// Each lookup uses the Dictionary indexer, so a table name missing from the asset
			// throws KeyNotFoundException. The handle is already cleared at that point and
			// _assetBundleFileAccessor stays null, so later calls return false.
			_soundLabelAccessor = new SoundLabel_accessor(t["SoundLabel"]);
			_messageGroupAccessor = new MessageGroup_accessor(t["MessageGroup"]);
			_commonKeyValueTableAccessor = new TBdb._CommonKeyValueTableAccesser(t["CommonKeyValueTable"]);
			_userExpTableAccessor = new UserExpTable_accessor(t["UserExpTable"]);
			_characterParamAccessor = new CharacterParam_accessor(t["CharacterParam"]);
			_characterCostumeAccessor = new CharacterCostume_accessor(t["CharacterCostume"]);
			_characterDirtParamAccessor = new CharacterDirtParam_accessor(t["CharacterDirtParam"]);
			_characterExpTableAccessor = new CharacterExpTable_accessor(t["CharacterExpTable"]);
			_characterSkinshipParamAccessor = new CharacterSkinshipParam_accessor(t["CharacterSkinshipParam"]);
			_characterUnlockAccessor = new CharacterUnlock_accessor(t["CharacterUnlock"]);
			_characterVoiceAccessor = new CharacterVoice_accessor(t["CharacterVoice"]);
			_itemParamAccessor = new ItemParam_accessor(t["ItemParam"]);
			_itemCategoryParamAccessor = new ItemCategoryParam_accessor(t["ItemCategoryParam"]);
			_cardParamAccessor = new CardParam_accessor(t["CardParam"]);
			_cardEffectFuncAccessor = new CardEffectFunc_accessor(t["CardEffectFunc"]);
			_cardEffectFuncParamAccessor = new CardEffectFuncParam_accessor(t["CardEffectFuncParam"]);
			_cardEffectAccessor = new CardEffect_accessor(t["CardEffect"]);
			// The key must match the parsed table name exactly, since Dictionary compares keys
			// ordinally.
			_scnarioAccessor = new Scnario_accessor(t["Scnario"]);
			_scenarioParamAccessor = new ScenarioParam_accessor(t["ScenarioParam"]);
			_songListAccessor = new SongList_accessor(t["SongList"]);
			_voiceListAccessor = new VoiceList_accessor(t["VoiceList"]);
			_difficultyTableAccessor = new DifficultyTable_accessor(t["DifficultyTable"]);
			_dictionaryParamAccessor = new DictionaryParam_accessor(t["DictionaryParam"]);
			_wordParamAccessor = new WordParam_accessor(t["WordParam"]);
			_missionWordParamAccessor = new MissionWordParam_accessor(t["MissionWordParam"]);
			_dirtParamAccessor = new DirtParam_accessor(t["DirtParam"]);
			_dirtPatternsTableAccessor = new DirtPatternsTable_accessor(t["DirtPatternsTable"]);
			_nursingRewardAccessor = new NursingReward_accessor(t["NursingReward"]);
			_RewardTreeInfoTableAccessor = new RewardTreeInfoTable_accessor(t["RewardTreeInfoTable"]);
			_RewardSquareIdTableAccessor = new RewardSquareIdTable_accessor(t["RewardSquareIdTable"]);
			_knowParamAccessor = new KnowParam_accessor(t["KnowParam"]);
			_beginnerMissionParamAccessor = new BeginnerMissionParam_accessor(t["BeginnerMissionParam"]);
			_loginBonusTableAccessor = new LoginBonusTable_accessor(t["LoginBonusTable"]);
			_loginBonusDistributionAccessor = new LoginBonusDistribution_accessor(t["LoginBonusDistribution"]);
			// Built last: Initialized() with no handle reports done by this one.
			_assetBundleFileAccessor = new AssetBundleFile_accessor(t["AssetBundleFile"]);
			// True only on the call that builds the tables; later calls return true through the
			// handle check.
			return true;
		}
	}
}

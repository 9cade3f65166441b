// The scenario player that owns a ScenarioTask and the panels it draws on.
using System.Collections.Generic;
using brivovio;

/// <summary>
/// Plays one scenario script on the story panels. Update is false once the script is over.
/// </summary>
public class Scenario
{
	/// <summary>
	/// What to play and on which panels, built through Builder.
	/// </summary>
	public class Config
	{
		public class Builder
		{
			internal int _scnarioId;
			internal int _scenarioData;
			internal int _scenarioMessage;
			internal UI.sys_fadePnl _sysFadePnl;
			internal UI.story_scenarioPnl _storyScenarioPnl;
			internal UI.scenario_startPnl _scenarioStartPnl;
			internal UI.scenario_endPnl _scenarioEndPnl;

			/// <summary>
			/// scnarioId is the scenario table's row. The script bundle label defaults to 310 + row and
			/// the message group to the label - 297, the numbering of the scenario checker's list.
			/// </summary>
			public Builder(int scnarioId)
			{
				this._scnarioId = scnarioId;
				this._scenarioData = 310 + scnarioId;
				this._scenarioMessage = this._scenarioData - 297;
			}

			public Builder scenarioData(int scenarioData)
			{
				this._scenarioData = scenarioData;
				return this;
			}

			public Builder scenarioMessage(int scenarioMessage)
			{
				this._scenarioMessage = scenarioMessage;
				return this;
			}

			public Builder sysFadePnl(UI.sys_fadePnl pnl)
			{
				this._sysFadePnl = pnl;
				return this;
			}

			public Builder storyScenarioPnl(UI.story_scenarioPnl pnl)
			{
				this._storyScenarioPnl = pnl;
				return this;
			}

			public Builder scenarioStartPnl(UI.scenario_startPnl pnl)
			{
				this._scenarioStartPnl = pnl;
				return this;
			}

			public Builder scenarioEndPnl(UI.scenario_endPnl pnl)
			{
				this._scenarioEndPnl = pnl;
				return this;
			}

			public Config build()
			{
				return new Config(this);
			}
		}

		private Config(Builder builder)
		{
			scnarioId = builder._scnarioId;
			scenarioData = builder._scenarioData;
			scenarioMessage = builder._scenarioMessage;
			sysFadePnl = builder._sysFadePnl;
			storyScenarioPnl = builder._storyScenarioPnl;
			scenarioStartPnl = builder._scenarioStartPnl;
			scenarioEndPnl = builder._scenarioEndPnl;
		}

		public int scnarioId { get; private set; }
		public int scenarioData { get; private set; }
		public int scenarioMessage { get; private set; }
		public UI.sys_fadePnl sysFadePnl { get; private set; }
		public UI.story_scenarioPnl storyScenarioPnl { get; private set; }
		public UI.scenario_startPnl scenarioStartPnl { get; private set; }
		public UI.scenario_endPnl scenarioEndPnl { get; private set; }
	}

	internal ScenarioData _scenarioData;
	internal UI.sys_fadePnl _fadePnl;
	internal UI.story_scenarioPnl _panel;
	internal UI.scenario_startPnl _startPnl;
	internal UI.scenario_endPnl _endPnl;

	/// <summary>
	/// The stand bundle of each character on stage, by character id.
	/// </summary>
	internal Dictionary<int, AssetBundleFileHandle> _charResources = new Dictionary<int, AssetBundleFileHandle>();

	/// <summary>
	/// Emotion bundles, scenario params 55 to 67 (the panel gives each stand these thirteen).
	/// </summary>
	List<AssetBundleFileHandle> _emotionResources = new List<AssetBundleFileHandle>();
	AssetBundleFileHandle _scriptHandle;
	int _messageGroup;
	ScenarioTask _task;

	public Scenario()
	{
	}

	/// <summary>
	/// Starts loading the message group and the script; Update loads the rest and then plays.
	/// </summary>
	public void Initialize(Config config)
	{
		_scenarioData = new ScenarioData();
		_scenarioData.scnarioId = config.scnarioId;
		_fadePnl = config.sysFadePnl;
		_panel = config.storyScenarioPnl;
		_startPnl = config.scenarioStartPnl;
		_endPnl = config.scenarioEndPnl;

		_messageGroup = config.scenarioMessage;
		TBsingleton<MessageManager>.Instance.LoadGroup(_messageGroup);
		_scriptHandle = AssetBundleFileManager.Instance.Load(config.scenarioData);
		_task = null;
	}

	/// <summary>
	/// False once the scenario is over.
	/// </summary>
	public bool Update(float deltaTime)
	{
		if (_task == null)
		{
			if (IsLoaded())
			{
				foreach (int charId in _charResources.Keys)
				{
					_panel.AddCharacter(charId);
				}
				_task = ScenarioTask.MakeInstance(this);
			}
			return true;
		}
		return _task.Execute(deltaTime);
	}

	/// <summary>
	/// Once the script is in, requests the stands of every character it names and the emotions;
	/// true when all of them and the message group are loaded.
	/// </summary>
	bool IsLoaded()
	{
		if (_scenarioData._scenarioDataAccessor == null)
		{
			if (!_scriptHandle.isLoaded())
			{
				return false;
			}
			_scenarioData.Load(_scriptHandle.binary);
			var db = TBsingleton<TBDBManager>.Instance;
			var script = _scenarioData._scenarioDataAccessor;
			int[] slots = { db._scenarioParamAccessor.get_value((int)ParamIndex.LEFT), db._scenarioParamAccessor.get_value((int)ParamIndex.RIGHT) };
			for (int rec = 0; rec < script.GetSize(); rec++)
			{
				foreach (int slot in slots)
				{
					int charId = script.get_characters(rec, slot);
					if (0 < charId && !_charResources.ContainsKey(charId))
					{
						_charResources.Add(charId, AssetBundleFileManager.Instance.Load(db._characterParamAccessor.get_StandBase01Set(charId)));
					}
				}
			}
			for (int paramId = 55; paramId <= 67; paramId++)
			{
				_emotionResources.Add(AssetBundleFileManager.Instance.Load(db._scenarioParamAccessor.get_assetBundleFile(paramId)));
			}
		}
		if (!TBsingleton<MessageManager>.Instance.IsReadyGroup(_messageGroup))
		{
			return false;
		}
		foreach (AssetBundleFileHandle handle in _charResources.Values)
		{
			if (!handle.isLoaded())
			{
				return false;
			}
		}
		foreach (AssetBundleFileHandle handle in _emotionResources)
		{
			if (!handle.isLoaded())
			{
				return false;
			}
		}
		return true;
	}

	public void Final()
	{
		if (_task != null)
		{
			_task.Final();
		}
		_task = null;
		foreach (AssetBundleFileHandle handle in _charResources.Values)
		{
			AssetBundleFileManager.Instance.Unload(handle);
		}
		_charResources.Clear();
		foreach (AssetBundleFileHandle handle in _emotionResources)
		{
			AssetBundleFileManager.Instance.Unload(handle);
		}
		_emotionResources.Clear();
		AssetBundleFileManager.Instance.Unload(_scriptHandle);
		_scriptHandle = null;
		TBsingleton<MessageManager>.Instance.UnloadGroup(_messageGroup);
	}
}

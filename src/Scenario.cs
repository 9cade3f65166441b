// Stands in for the missing scenario player that owns a ScenarioTask and the panels it draws on.
using System.Collections.Generic;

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

			public Builder(int scnarioId)
			{
				this._scnarioId = scnarioId;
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

	public Scenario()
	{
	}

	public void Initialize(Config config)
	{
		_scenarioData = new ScenarioData();
		_scenarioData.scnarioId = config.scnarioId;
		_fadePnl = config.sysFadePnl;
		_panel = config.storyScenarioPnl;
		_startPnl = config.scenarioStartPnl;
		_endPnl = config.scenarioEndPnl;
	}

	/// <summary>
	/// False once the scenario is over.
	/// </summary>
	public bool Update(float deltaTime)
	{
		return false;
	}

	public void Final()
	{
	}
}

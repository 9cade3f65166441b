// Stands in for the project's missing OutGame.Gacha.GachaFlow: the gacha screen's flow.
using System.Collections.Generic;
using brivovio;
using Caltenex.WebNetwork;
using UI;

namespace OutGame.Gacha
{
	/// <summary>
	/// Flow of the gacha screen (FlowID.Gacha). Bare for now: it holds the data and the panels the
	/// gacha panels read.
	/// </summary>
	public class GachaFlow : TBflow
	{
		/// <summary>
		/// Click handler of one draw button: hands the button's data to the handler given.
		/// </summary>
		public class GachaButtonCallback
		{
			public delegate void OnExcute(NwoGachaButtonData button_data);

			private NwoGachaButtonData _button_data;
			private OnExcute _on_excute;

			public GachaButtonCallback(NwoGachaButtonData button_data, OnExcute on_excute)
			{
				_button_data = button_data;
				_on_excute = on_excute;
			}

			public void Excute()
			{
				if (_on_excute != null)
				{
					_on_excute(_button_data);
				}
			}
		}

		/// <summary>Draw button of the tutorial's gacha guide.</summary>
		public class TutorialGachaButtonCallback : ISimpleCallback
		{
			private GachaFlow _flow;

			public TutorialGachaButtonCallback(GachaFlow flow)
			{
				_flow = flow;
			}

			public void Excute()
			{
				_flow.TutorialGachaPlay();
			}
		}

		/// <summary>Home button of the tutorial's gacha guide.</summary>
		public class TutorialHomeButtonCallback : ISimpleCallback
		{
			private GachaFlow _flow;

			public TutorialHomeButtonCallback(GachaFlow flow)
			{
				_flow = flow;
			}

			public void Excute()
			{
				_flow.ReturnHome();
			}
		}

		public GachaResultPanel _gachaResultPanel;
		public GachaDrawLotteriesPanel _gachaDrawLotteriesPanel;
		public GachaLuckyPanel _gachaLuckyPanel;
		public GachaOpenRare3Panel _gachaOpenRare3Panel;
		public GachaOpenRare4Panel _gachaOpenRare4Panel;

		/// <summary>The cards of the last draw.</summary>
		public List<NwoGachaResultData> gachaResult;

		/// <summary>Card back per drawn card: 0 green, 1 gold, 2 rainbow.</summary>
		public int[] cardUraId;

		/// <summary>Glow per drawn card: 0 none, 1 white, 2 and up yellow.</summary>
		public int[] cardGlowColors;

		public bool isJizou;

		private List<NwoGachaData> _gacha_datas = new List<NwoGachaData>();

		public GachaFlow()
		{
		}

		public override bool Init()
		{
			_gachaResultPanel = null;
			_gachaDrawLotteriesPanel = null;
			_gachaLuckyPanel = null;
			_gachaOpenRare3Panel = null;
			_gachaOpenRare4Panel = null;
			gachaResult = null;
			cardUraId = null;
			cardGlowColors = null;
			isJizou = false;
			_gacha_datas.Clear();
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

		/// <summary>The gacha list; always the same list object.</summary>
		public List<NwoGachaData> GetGachaDatas()
		{
			return _gacha_datas;
		}

		/// <summary>Whether the result screen may offer another ten-draw.</summary>
		public bool CanTryMore()
		{
			return false;
		}

		private void TutorialGachaPlay()
		{
		}

		private void ReturnHome()
		{
		}
	}
}

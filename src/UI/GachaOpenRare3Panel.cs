/*
 * Opens a card panel built on GachaOpenRareBase. Start records the time and sets text-up effect
 * 102, and Update adds open effect 100 once, a quarter second later. InitAnime sets up tween
 * groups 1 to 3, each starting at factor 0 and reporting to SetAnimeDone.
 */
using UnityEngine ;
using brivovio;
using UI.Equip;

namespace UI
{
	public class GachaOpenRare3Panel : GachaOpenRareBase
	{
		private const float _cardOpenFxDelayTime = 0.25f;

		private float _startTime;
		private bool _isSetOpenEffect;

		private GameObject _cardOpenEffect;
		private GameObject _mojiUpEffect;

		/// <summary>
		/// 作成
		/// </summary>
		public GachaOpenRare3Panel()
		{
		}

		public override void Create(GameObject go)
		{
			base.Create(go);
		}

		public override void Start(int cardID)
		{
			base.Start(cardID);
			this.SetMojiUpEffect(102);
			this._isSetOpenEffect = true;
			this._startTime = Time.time;
		}

		public override void InitAnime()
		{
			this._animeGroups = new GachaAnimeSet.Groups[]
			{
				new GachaAnimeSet.Groups(1, 0.0f, new EventDelegate.Callback (SetAnimeDone))
				, new GachaAnimeSet.Groups(2, 0.0f, new EventDelegate.Callback (SetAnimeDone))
				, new GachaAnimeSet.Groups(3, 0.0f, new EventDelegate.Callback (SetAnimeDone))
			};
			this._anime.Init(this._panel, this._animeGroups);
		}


		/// <summary>
		/// 更新
		/// </summary>
		public override void Update()
		{	
			base.Update();

			// The flag makes this fire once per Start: a Start at time 10.0 gets the open effect
			// on the first frame after 10.25.
			if(this._isSetOpenEffect && (Time.time - this._startTime) > _cardOpenFxDelayTime)
			{
				this._isSetOpenEffect = false;
				this.SetOpenEffect(100);
			}
		}

		public override void Destroy()
		{
			base.Destroy();
		}

		public override void PanelExit()
		{
			base.PanelExit();
		}
	}
}

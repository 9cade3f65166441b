/*
 * Opens a card panel built on GachaOpenRareBase. Start also loads the card's image into the sprite
 * of the card child, then sets text-up effect 102 and records the time. Update adds open effect
 * 101 once, 3.3 seconds later. InitAnime sets up tween groups 1 to 3, all reporting to
 * SetAnimeDone.
 */
using UnityEngine ;
using brivovio;
using UI.Equip;

namespace UI
{
	public class GachaOpenRare4Panel : GachaOpenRareBase
	{
		private const float _cardOpenFxDelayTime = 3.3f;

		private float _startTime;
		private bool _isSetOpenEffect;

		/// <summary>
		/// 作成
		/// </summary>
		public GachaOpenRare4Panel()
		{
		}

		public override void Create(GameObject go)
		{
			base.Create(go);
		}

		public override void Start(int cardID)
		{
			base.Start(cardID);

			// If no card child is found, the image step is skipped and the effects still start.
			// The assigner gets the Detail type and the card_L_empty sprite name, then the cardID.
			Transform trans = TBmonoBehaviour.SearchTrnasform(this._panel.transform, "card");
			if (trans != null) {
				GameObject go = trans.gameObject;
				if (go != null) {
					this.cardImageAssigner = new CardImageAssigner ();
					UISprite sprite = go.GetComponent<UISprite>();
					this.cardImageAssigner.Create (sprite, CardImageAssigner.Type.Detail, null,"card_L_empty");
					this.cardImageAssigner.Set (cardID, null);
				}
			}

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

			// Fires once per Start: a Start at time 10.0 sets open effect 101 on the first frame
			// after 13.3.
			if(this._isSetOpenEffect && (Time.time - this._startTime) > _cardOpenFxDelayTime)
			{
				this._isSetOpenEffect = false;
				this.SetOpenEffect(101);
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

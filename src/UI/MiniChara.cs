/*
 * Spawns a tappable mini character from a prefab asset inside the parent's MiniCharField. It comes
 * with a spawn effect, a sound and a white fade played on its group 3 tweeners. A CharCollision
 * component forwards taps to OnClick. OnClick swaps to the second face, notifies callbacks,
 * records the bomb in the game data and plays the tap effect, the score animation and a sound.
 * When CharCollision raises isPlay, the chara destroys itself unless the tap effect is still
 * playing, and Destroy lowers CharacterManager's MiniCharaNum.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using brivovio;

namespace UI
{
	public class MiniChara
	{
		private GameObject _go;

		private UISprite _sprite;
		private CharCollision _collision;

		private Effect.MiniCharInEffect _miniCharInEffect;

		// ボンバー後の処理.
		private Effect.MiniCharTapEffect _miniCharTapEffect;
		private UIPlayTween _scoreInAnime;
		private List<UITweener> _witeAnime;


		/// <summary>
		/// Starts as an empty lambda so callbacks can be added with += and invoking it never meets
		/// null until Destroy clears it.
		/// </summary>
		private Action<int> OnCharacter = (n) => {};

		private int _charId = -1;

		// _02になる文字列.
		private string _face_02 = string.Empty;


		public MiniChara(Transform parentPanel, Vector2 position, int characterId)
		{
			_go = (GameObject)UnityEngine.Object.Instantiate(TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(162, false));

			// 獲得ミニキャラ分の得点加算メッセージをセットする.
			UILabel scoreLabel = TBmonoBehaviour.SearchAssignPass<UILabel>(_go.transform, "score");
			int score = TBsingleton<TBDBManager>.Instance._commonKeyValueTableAccessor.get_value(3);
			// The label shows a table value with thousands separators, e.g. 1500 becomes "1,500".
			scoreLabel.text = score.ToString("#,0");


			_sprite = TBmonoBehaviour.SearchAssignPass<UISprite>(_go.transform, "mini_face");
			_charId = characterId;
			// 　ミニキャラ.
			int atlasId = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_miniAtlas(_charId);
			UIAtlas atlas = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>(atlasId, false).GetComponent<UIAtlas>();
			_sprite.atlas = atlas;
			_sprite.spriteName = SpriteNameUtility.GetMiniCharaFace01SpName(_charId);
			// The second face name is kept for OnClick, which swaps the sprite to it.
			_face_02 = SpriteNameUtility.GetMiniCharaFace02SpName(_charId);

			Transform miniCharField = TBmonoBehaviour.SearchTrnasform(parentPanel, "MiniCharField");
			_go.transform.SetParent(miniCharField, false);
			// Assigning a Vector2 to localPosition sets z to 0.
			_go.transform.localPosition = position;

			// Box Collider設定
			_collision = _go.AddComponent<CharCollision>();
			// Box Colliderのタップイベント.
			_collision.onClick += new System.Action(OnClick);
			// Box Colliderの判定が有るか無いか(再生中は無い).
			_collision.isPlay += new System.Action(IsPlay);

			// 生成時のエフェクト.
			_miniCharInEffect = new Effect.MiniCharInEffect(_go.transform);
			_miniCharInEffect.PlayEffect();

			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(75);

			// タップ後エフェクト.
			_miniCharTapEffect = new Effect.MiniCharTapEffect(_go.transform);
			// 最初は非表示.
			_miniCharTapEffect.SetActiveFalse();

			// 得点加算アニメ初期化,Tween情報初期化.
			InitAnime();

			// 白フェードアニメ再生.
			PlayWiteAnime();
		}

		public GameObject gameObject
		{
			get { return _go; }
		}

		// 得点加算アニメ取得.
		void InitAnime()
		{
			_scoreInAnime = _go.AddComponent<UIPlayTween>();
			_scoreInAnime.tweenTarget = _go;
			_scoreInAnime.includeChildren = true;
			_scoreInAnime.resetOnPlay = true;
			// Group 4 drives the score animation and group 3 tweeners are collected as the white
			// fade, so the prefab's tweeners must use these group numbers.
			_scoreInAnime.tweenGroup = 4;

			// Tweenアニメ情報
			_witeAnime = new List<UITweener>();
			foreach (UITweener twin in _go.GetComponentsInChildren<UITweener>())
			{
				if (twin.tweenGroup == 3)
					_witeAnime.Add(twin);
			}
		}

		// ミニキャラタップ後のコールバック設定
		public void SetCallback(Action<int> callback)
		{
			// Uses +=, so every callback set here runs on a tap, in the order added.
			OnCharacter += callback;
		}

		public void Destroy()
		{
			// エフェクトのDestroy.
			_miniCharInEffect.Destroy();
			_miniCharInEffect = null;

			_scoreInAnime = null;
			OnCharacter = null;

			UnityEngine.Object.Destroy(_go);
			_go = null;
			_collision = null;

			// 画面上のミニキャラクター数を減算し確認.
			int count = TBsingleton<InGame.CharacterManager>.Instance.MiniCharaNum - 1;
			// The count is clamped at 0, e.g. 0 becomes -1 and then 0.
			TBsingleton<InGame.CharacterManager>.Instance.MiniCharaNum = Mathf.Max(count, 0);
		}

		// タップ時.
		void OnClick()
		{
			// The fade tweeners are only disabled, so they stay at their current values.
			StopWiteAnime();
			_sprite.spriteName = _face_02;

			// コールバックOnCharacterを呼ぶ.
			if (OnCharacter != null)
			{
				OnCharacter(_charId);
			}

			TBsingletonMonoBehaviour<InGame.InGameManager>.Instance.GameData.SetMiniCharBomb(_charId);

			// エフェクト生成.
			_miniCharTapEffect.PlayEffect();
			// 得点加算アニメ、音楽再生開始.
			_scoreInAnime.Play(true);
			TBsingletonMonoBehaviour<SoundManager>.Instance.PlaySE(76);
		}

		void IsPlay()
		{
			// MiniCharがonClick中でなければ.
			if(_miniCharTapEffect.isPlay() == false){
				// When the tap effect reports it is not playing, the isPlay event destroys this
				// chara and lowers the mini chara count.
				Destroy();
			}
		}


		// 白フェードアニメを再生する.
		void PlayWiteAnime()
		{
			// 白フェードアニメ呼び出し.
			for (int i = 0; i < _witeAnime.Count; i++)
			{
				(_witeAnime[i]).enabled = true;
				// ResetToBeginning before PlayForward restarts each fade tweener from its first
				// value.
				_witeAnime[i].ResetToBeginning();
				_witeAnime[i].PlayForward();
			}
		}

		// 白フェードアニメを停止する
		void StopWiteAnime()
		{
			// 白フェードアニメ停止、終了アニメ用にアクティブの座標へ移動.
			for (int i = 0; i < _witeAnime.Count; i++)
			{
				(_witeAnime[i]).enabled = false;
			}
		}

	}
}

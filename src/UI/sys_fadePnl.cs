/*
 * A fade panel built on PanelBase. Its FadeTexture child is filled with a solid colour, and its in
 * or out tweens get the current duration each time Show runs. Create must run before the other
 * members, since it caches the texture, the texture's size and a click trigger. Destroy removes
 * that trigger before calling base.Destroy, and taps on the texture reach onClick.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using brivovio;
using UI;

namespace  UI
{
	public class sys_fadePnl : PanelBase
	{
		private UITexture	_texture;					//テクスチャ
		private int			_width;						//サイズ	width
		private int			_height;					//サイズ	height

		private EventDelegate _edClick;					//クリックデリゲイト

		//クリック
		public event Action onClick = () => {};

		//fade持続時間
		public float duration
		{
			// Create sets this to 1. Show copies it into the in tweens when showing and into the
			// out tweens when hiding, so a change takes effect on the next Show.
			get; set;
		}

		//panel生成
		public override void Create(GameObject go)
		{
			//base
			base.Create(go);

			//fade持続時間
			duration = 1;

			//texture取得し登録
			GameObject fade_go = TBmonoBehaviour.SearchAssignPass(_panel.transform, "FadeTexture");
			_texture           = fade_go.GetComponent<UITexture>();
			_width             = _texture.width;
			// Kept because SetColor's MakePixelPerfect resizes the widget to the 8x8 texture; the
			// values are written back afterwards.
			_height            = _texture.height;

			//フェードをタッチすると入力をキャンセルする為にイベントリスナーを付ける
			UIEventTrigger source = fade_go.AddComponent<UIEventTrigger>();
			// The returned delegate is kept so that Destroy can remove exactly this handler.
			_edClick = EventDelegate.Set(source.onClick, OnClick);

			//黒にする
			SetColor(Color.black);
		}

		//削除
		public override void Destroy()
		{
			//イベントリスナーを削除
			GameObject fade_go        = TBmonoBehaviour.SearchAssignPass(_panel.transform, "FadeTexture");
			UIEventTrigger source     = fade_go.GetComponent<UIEventTrigger>();
			EventDelegate.Remove(source.onClick, _edClick);
			_edClick                  = null;
			fade_go.RemoveComponent<UIEventTrigger>();

			//base
			base.Destroy();
		}
		
		//表示
		public override void Show(bool hide = false, int option = 0)
		{
			//fadeのduration
			if (false == hide)
			{
				for (int i = 0; i < _uiTwIns.Count; i++)
				{
					UITweener ut = _uiTwIns[i];
					ut.duration = duration;
				}
			}
			else
			{
				for (int i = 0; i < _uiTwOuts.Count; i++)
				{
					UITweener ut = _uiTwOuts[i];
					ut.duration = duration;
				}
			}

			//base
			base.Show(hide, option);
		}

		//layerをセット
		public void SetLayer(int layer)
		{
			_panel.SetLayer(layer, true);
		}

		//fadeの色をセット
		public void SetColor(Color color)
		{
			//描写サイズ
			int width  = 8;
			int height = 8;

			//TextureのInstance化	//Textureのサイズ
			Texture2D texture2D = new Texture2D(width, height, TextureFormat.ARGB32, false);

			//Colorを代入
			for (int y = 0; y < width; y++)
			{   
				for (int x = 0; x < height; x++)
				{   
					texture2D.SetPixel(x, y, color);
				}   
			}
			texture2D.Apply();

			_texture.mainTexture = texture2D;
			_texture.MakePixelPerfect();
			_texture.color = color;
			_texture.width = _width;
			_texture.height = _height;
		}

		//クリック
		private void OnClick()
		{
			// onClick starts with an empty handler, and outside code can only add or remove its
			// own handlers, so it is invoked here without a null check.
			onClick();
		}
	}
}

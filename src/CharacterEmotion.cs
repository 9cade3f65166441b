/*
 * Instantiates an emotion effect prefab under a parent, mirrors its children for left or right
 * display, and plays the children's NGUI tweens each time it is shown. ChangeFlip rebuilds the
 * list of tweens to drive. PlayAnime restarts those tweens and counts the ones with Once style.
 * OnAnimeFinished counts them down, then hides the object and invokes the user callback when the
 * last one ends. Create must be called first, because every other member uses the instance it
 * builds.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterEmotion
{
	/// <summary>
	/// Its single value 0 is compared with a tween's style to pick the tweens that finish on their
	/// own.
	/// </summary>
	protected enum AnimeType
	{
		Once,
	}

	public enum FlipType
	{
		None		= 0,
		/// <summary>
		/// Bit flags: 2 mirrors sprites, 4 mirrors positions and rotations, and 6 does both.
		/// Callers pass them as int through Show.
		/// </summary>
		Sprite		= 1<<1,
		Position	= 1<<2,
	}

	protected GameObject _go;
	/// <summary>
	/// Tweens of the children that PlayAnime drives. ChangeFlip rebuilds the list on each flip
	/// change.
	/// </summary>
	protected List<UITweener> _uiTwAnime;
	protected EventDelegate.Callback _userCallback;

	/// <summary>
	/// Holds -1 until Create's first ChangeFlip, so that call never matches the current value and
	/// the tween list is always built.
	/// </summary>
	private int _flipType;
	/// <summary>
	/// Number of Once-style tweens still running in the current play.
	/// </summary>
	protected int _animeCount;

	public bool active { get{ return _go.activeSelf; } }

	public CharacterEmotion()
	{
	}

	public virtual void Create( GameObject go, Transform parent )
	{
		_go = GameObject.Instantiate( go ) as GameObject;
		_go.name = go.name;
		_go.transform.SetParent( parent, false );
		_go.SetActive( false );

		_uiTwAnime = null;
		_userCallback = null;
		// With -1, ChangeFlip(0) applies no mirroring and only sets up and collects the tweens.
		_flipType = -1;
		ChangeFlip( 0 );
	}

	// 左右反転を変更する
	private void ChangeFlip( int flipType )
	{
		if ( _flipType == flipType ) return;
		// An applied mirroring is undone before a new one goes on. Negating x and turning z into
		// 180 - z are their own inverses. Example: with 4 applied, a call for 6 first runs
		// ChangeFlip(0), which re-applies 4 to restore the originals, then applies 6.
		if ( _flipType > 0 && flipType != (int)FlipType.None ) ChangeFlip( (int)FlipType.None );
		if( _uiTwAnime != null ) _uiTwAnime.Clear();
		_uiTwAnime = null;

		GameObject[] childrens = _go.GetChildren(false);
		if( childrens != null)
		{
			_uiTwAnime = new List<UITweener>();
			for (	int idx=0; idx<childrens.Length; ++idx )
			{
				GameObject child = childrens[idx];
				// When the target is None, f takes the currently applied flags, so the same
				// mirroring runs again and reverses it.
				int f = ( _flipType == -1 ) ? (int)FlipType.None : _flipType;
				if( flipType != (int)FlipType.None ) f = flipType;
				if( f != (int)FlipType.None )
				{
					// 座標
					bool isParentPositionFlip = false;
					if( ( f & (int)FlipType.Position ) != 0 )
					{
						// 自身のフリップ
						Vector3 pos = child.transform.localPosition;
						pos.x = pos.x *-1;
						child.transform.localPosition = pos;

						// TweenPosition
						TweenPosition[] twPoss = child.GetComponents<TweenPosition>();
						for( int i=0; i<twPoss.Length; ++i )
						{
							TweenPosition twPos = twPoss[i];
							Vector3 from = twPos.from;
							from.x = from.x *-1;
							twPos.from = from;

							Vector3 to = twPos.to;
							to.x = to.x *-1;
							twPos.to = to;

							twPoss[i] = twPos;
						}

						// TweenRotation
						TweenRotation[] twRots = child.GetComponents<TweenRotation>();
						for( int i=0; i<twRots.Length; ++i )
						{
							TweenRotation twRot = twRots[i];
							Vector3 from = twRot.from;
							Vector3 to = twRot.to;

							from.z = 180.0f - from.z;
							twRot.from = from;

							to.z = 180.0f - to.z;
							twRot.to = to;

							twRots[i] = twRot;

							// A child whose rotation tweens were mirrored gets its sprites flipped
							// vertically rather than horizontally.
							isParentPositionFlip = true;
						}
					}

					// スプライト
                    if ((f & (int)FlipType.Sprite) != 0)
                    {
                        UISprite[] sprites = child.GetComponents<UISprite>();
                        for (int i = 0; i < sprites.Length; ++i)
                        {
                            UISprite sprite = sprites[i];
                            if (flipType == (int)FlipType.None)
                            {
                                sprite.flip = UIBasicSprite.Flip.Nothing;
                            }
                            else if (isParentPositionFlip)
                            {
                                sprite.flip = UIBasicSprite.Flip.Vertically;
                            }
                            else
                            {
                                sprite.flip = UIBasicSprite.Flip.Horizontally;
                            }
                        }
                    }
				}

				UITweener[] uiTweeners = child.GetComponents<UITweener>();
				if( uiTweeners != null )
				{
					for( int i=0; i<uiTweeners.Length; ++i )
					{
						UITweener uiTw = uiTweeners[i];
						uiTw.enabled = false;
						uiTw.ignoreTimeScale = false;
						if( uiTw.tweenGroup != 0 ) continue;	// マスク動作専用とする

						// Parks each driven tween at its end value until PlayAnime restarts it.
						uiTw.tweenFactor = 1.0f;
						// Only these tweens call OnAnimeFinished, which matches the count
						// PlayAnime keeps.
						if( (int)uiTw.style == (int)(AnimeType.Once) )
						{
							uiTw.SetOnFinished( OnAnimeFinished );
						}

						_uiTwAnime.Add(uiTw);
					}
				}
			}
		}
		
		_flipType = flipType;
	}

	public virtual void Destroy()
	{
		if( _uiTwAnime != null ) _uiTwAnime.Clear();
		_uiTwAnime = null;

		if( null != _go ) GameObject.Destroy(_go);
		_go = null;
	}

	public virtual void SetParent( Transform parent )
	{
		_go.transform.SetParent( parent, false );
	}

	public virtual void SetPosition( Vector3 pos )
	{
		_go.transform.position = pos;
	}

    public virtual void Show( int flipType, bool hide = false )
    {
		// Hiding keeps the current flip; only showing applies the requested one.
		if( !(hide) ) ChangeFlip( flipType );
		PlayAnime( hide );
	}

	public bool IsShow()
	{
		return _go.activeSelf;
	}

	protected void PlayAnime( bool hide )
	{
		if( !(hide) )
		{
			_go.SetActive( true );
			// Recounted on every play. For example, three Once tweens give 3, and the third
			// OnAnimeFinished call hides the object.
			_animeCount = 0;
			if( null != _uiTwAnime )
			{
				for( int i=0; i<_uiTwAnime.Count; ++i )
				{
					UITweener uiTw = _uiTwAnime[i];
					if( (int)uiTw.style == (int)(AnimeType.Once) ) ++_animeCount;
					uiTw.enabled = true;
					uiTw.ResetToBeginning();
					uiTw.PlayForward();
				}
			}
		}
		else
		{
			if( null != _uiTwAnime )
			{
				for( int i=0; i<_uiTwAnime.Count; ++i )
				{
					UITweener uiTw = _uiTwAnime[i];
					uiTw.enabled = false;
					uiTw.tweenFactor = 1.0f;		// いったん消したあと再表示になったあとにアニメ再生中に次が来ても最終形を表示させておくため
				}
			}

			_go.SetActive(false);
		}
	}
	
	public void SetUserCallback( EventDelegate.Callback userCallback )
	{
		_userCallback = userCallback;
	}
	
	/// <summary>
	/// Called by each Once tween when it ends. The &lt;= 0 test means extra calls still leave the
	/// object hidden.
	/// </summary>
	protected void OnAnimeFinished()
	{
		// 終わったもの数
		if ( 0 >= --_animeCount )
		{
			// 終わったら非表示
			_go.SetActive(false);

			if( _userCallback != null ) _userCallback();
		}
	}

	
	
}

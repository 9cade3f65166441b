/*
 * Builds a conversation screen from a prefab under the UI root: a title, a speech balloon with
 * speaker name, message and next icon, and a menu with log, auto and skip buttons. Characters are
 * registered once by id with AddCharacter, which builds a CharacterStand with its stand image and
 * thirteen emotion prefabs. Later calls show a character in one of two slots, change its face or
 * play an emotion. The auto-feed and skip flags are set by buttons and read by whoever drives the
 * dialogue; Destroy removes the whole UI object.
 */
using System.Collections.Generic;
using UnityEngine;
using brivovio;

namespace UI
{
	public class ConversationPanel
	{
		private enum CharacterDepth
		{
			SpeakerDepth	= 4,
		}

		public ConversationPanel()
		{
			// If the prefab cannot be obtained, construction stops here. _go and every lookup
			// field then stay null.
			var prefab = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>("2DAssets/Debug/ConversationPanel/ConversationPanel.prefab", false, true);
			if( null == prefab )
			{
				return;
			}

			_go = GameObject.Instantiate(prefab);
			_go.name = prefab.name;
			prefab = null;

			// With worldPositionStays false, the panel keeps the prefab's local layout under the
			// UI root.
			_go.transform.SetParent(TBsingletonMonoBehaviour<UIRootPanelManager>.Instance.GetUIRoot().transform, false);

			var scenarioParam = TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			// Two slots are allocated, for characterPos 0 and 1.
			_goCharacter = new GameObject[2];

			_title = TBmonoBehaviour.SearchAssignPass( _go.transform, "Title" );
			_title.SetActive( false );
			_titleName = TBmonoBehaviour.SearchTrnasform<UILabel>( _title.transform, "TitleName" );

			// The Menu button shows or hides the log, auto and skip buttons together. The three
			// start hidden.
			_menu = TBmonoBehaviour.SearchAssignPass( _go.transform, "Menu" );
			var eventTrigger = _menu.GetComponent<UIEventTrigger>();
			EventDelegate.Set( eventTrigger.onClick, OnClickMenu );

			_showLogButton = TBmonoBehaviour.SearchAssignPass( _go.transform, "Log" );
			eventTrigger = _showLogButton.GetComponent<UIEventTrigger>();
			EventDelegate.Set( eventTrigger.onClick, OnShowLog );
			_showLogButton.SetActive( false );

			_autoFeedButton = TBmonoBehaviour.SearchAssignPass( _go.transform, "Auto" );
			eventTrigger = _autoFeedButton.GetComponent<UIEventTrigger>();
			EventDelegate.Set( eventTrigger.onClick, OnAutoFeed );
			_autoFeedButton.SetActive( false );
			_autoFeed = false;

			_skipButton = TBmonoBehaviour.SearchAssignPass( _go.transform, "Skip" );
			eventTrigger = _skipButton.GetComponent<UIEventTrigger>();
			EventDelegate.Set( eventTrigger.onClick, OnSkipMessage );
			_skipButton.SetActive( false );
			_skipMessage = false;

			// The speaker tag and the balloon start hidden. ShowSpeakerName reveals both, and the
			// message starts empty.
			GameObject balloonparent = TBmonoBehaviour.SearchAssignPass( _go.transform, "BalloonBase" );

			_balloon = TBmonoBehaviour.SearchAssignPass( balloonparent.transform, "Balloon" );
			_balloon.SetActive( false );

			_speaker = TBmonoBehaviour.SearchAssignPass( _balloon.transform, "Speaker" );
			_speaker.SetActive( false );
			_speakerName = TBmonoBehaviour.SearchTrnasform<UILabel>( _speaker.transform, "SpeakerName" );

			_balloonMessage = TBmonoBehaviour.SearchTrnasform<UILabel>( _balloon.transform, "Message" );
			_balloonMessage.text = string.Empty;

			_nextIcon = TBmonoBehaviour.SearchAssignPass( _balloon.transform, "Next" );
			_nextIcon.SetActive( false );
		}

		public Transform GetTransform
		{
			get
			{
				return _go.transform;
			}
		}

		/// <summary>
		/// Drops the held references and destroys the UI object. Because of the null check, this
		/// also works after a failed construction or a second call.
		/// </summary>
		public void Destroy()
		{
			_goCharacter = null;

			_title = null;
			_titleName = null;

			_balloonMessage = null;

			if( null != _go )
			{
				GameObject.Destroy( _go );
			}
			_go = null;
		}

		/// <summary>
		/// Repeated ids are ignored, so each character is built once. The stand prefab and emotion
		/// prefabs come from AssetBundleFileManager.Get, so their bundles are expected to be
		/// available already.
		/// </summary>
		public void AddCharacter( int characterId )
		{
			if( !_characters.ContainsKey( characterId ) )
			{
				int charStandSpriteDepth = 13;
				CharacterStand character = new CharacterStand( characterId, charStandSpriteDepth );
				int standBase = TBsingleton<TBDBManager>.Instance._characterParamAccessor.get_StandBase01Set( characterId );
				GameObject prefab = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>( standBase, false );
				character.Create( prefab, _go.transform, false );

				var scenarioParam = TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;
				int emotionBundle = 0;
				int emotionId = 0;

				// Scenario rows 55 to 67 give 13 emotion prefabs, stored as emotion ids 0 to 12 in
				// order. For example, row 55 becomes emotion 0 and row 67 becomes emotion 12.
				for( int charEmotionId = 55; charEmotionId <= 67; charEmotionId++ )
				{
					emotionBundle = scenarioParam.get_assetBundleFile( charEmotionId );
					prefab = TBsingleton<AssetBundleFileManager>.Instance.Get<GameObject>( emotionBundle, false );
					character.SetEmotion( emotionId, prefab );
					emotionId++;
				}

				_characters.Add( characterId, character );
			}
		}

		public void ShowTitle( string title )
		{
			_titleName.text = title;
			_title.SetActive( true );
		}

		public void ShowSpeakerName( string speaker )
		{
			_speakerName.text = speaker;
			_speaker.SetActive( true );
			_balloon.SetActive( true );
		}

		public void TalkSpeaker( string talk )
		{
			_balloonMessage.text = talk;
		}

		public void ShowNextIcon( bool show = true )
		{
			_nextIcon.SetActive( show );
		}

		/// <summary>
		/// Reparents a registered character under slot characterPos, moves it to the slot's origin
		/// and shows it. Positions above 1 are ignored, and so are ids that were never added.
		/// </summary>
		public void ShowCharacter( int characterPos, int characterId, int order = -1 )
		{
			var scenarioParam = TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			if( 1 < characterPos )
			{
				// 三人以上はいないと予想
				return;
			}

			if( _characters.ContainsKey( characterId ) == true )
			{
				CharacterStand character = _characters[characterId];
				GameObject charaInfo = _goCharacter[characterPos];
				charaInfo.SetActive( true );
				character.SetParent( charaInfo.transform );
				character.SetPosition( TBUnityUtility.Vector3Zero );
				character.Show( false );
			}
		}

		/// <summary>
		/// Only the position check uses characterPos. The face change goes to the character found
		/// by id, and unknown ids are ignored.
		/// </summary>
		public void ChangeCharacterFace( int characterPos, int characterId, int faceId )
		{
			var scenarioParam = TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			if( 2 < characterPos )
			{
				// 三人以上はいないと予想
				return;
			}

			if( _characters.ContainsKey( characterId ) == true )
			{
				CharacterStand character = _characters[characterId];
				character.Face( faceId );
			}
		}

		/// <summary>
		/// Hands the emotion id and the flip and stop flags to the character's CharacterStand.
		/// Unknown ids are ignored.
		/// </summary>
		public void PlayCharacterEmotion( int characterPos, int characterId, int emotionId, bool flip, bool stop )
		{
			var scenarioParam = TBsingleton<TBDBManager>.Instance._scenarioParamAccessor;

			if( 2 < characterPos )
			{
				// 三人以上はいないと予想
				return;
			}

			if( _characters.ContainsKey( characterId ) == true )
			{
				CharacterStand character = _characters[characterId];
				character.PlayEmotion( emotionId, flip, stop );
			}
		}

		/// <summary>
		/// The log button's current state decides the new state for all three buttons, so they
		/// always appear and hide together.
		/// </summary>
		public void OnClickMenu()
		{
			bool active = _showLogButton.activeSelf;
			_showLogButton.SetActive( !active );
			_autoFeedButton.SetActive( !active );
			_skipButton.SetActive( !active );
		}

		private void OnShowLog()
		{
		}

		/// <summary>
		/// Flipped by the Auto button. The dialogue driver reads it to decide whether to advance
		/// without input.
		/// </summary>
		public bool autoFeed
		{
			get
			{
				return _autoFeed;
			}
		}

		private void OnAutoFeed()
		{
			_autoFeed = !_autoFeed;
		}

		/// <summary>
		/// The Skip button only ever sets this to true. The setter lets the dialogue driver clear
		/// it after acting on it.
		/// </summary>
		public bool skipMessage
		{
			get
			{
				return _skipMessage;
			}

			set
			{
				_skipMessage = value;
			}
		}

		private void OnSkipMessage()
		{
			_skipMessage = true;
		}

		private GameObject _go;
		private GameObject[] _goCharacter;
		/// <summary>
		/// Characters added by AddCharacter, keyed by character id. Every show, face and emotion
		/// call looks them up here.
		/// </summary>
		private Dictionary<int, CharacterStand> _characters = new Dictionary<int, CharacterStand>();

		private GameObject _title;
		private UILabel _titleName;

		private GameObject _speaker;
		private UILabel _speakerName;

		private GameObject _balloon;
		private UILabel _balloonMessage;

		private GameObject _nextIcon;

		private GameObject _menu;
		private GameObject _showLogButton;
		private GameObject _autoFeedButton;
		private GameObject _skipButton;
		private bool _autoFeed;
		private bool _skipMessage;
	}
}

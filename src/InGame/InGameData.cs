/*
 * Collects per-game records that InGameManager turns into JSON. Each jsonComboList entry holds a
 * serialized DictionaryList of every dictionary hit stored under one record id, kept alongside
 * mini character bomb ids and skill counters. SetDictionaryData fills the reused _dicData and
 * wraps it in a list. It then either appends a new JSON string or rewrites the one at the current
 * record, and AddRecodeId moves later hits to the next entry.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

namespace InGame {
	/// <summary>
	/// 辞書のデータ
	/// </summary>
	[System.Serializable]
	public class DictionaryData {
		public int dictionary_id = 0;
		public List<Word> wordList;

		public DictionaryData() {
			dictionary_id = 0;
			wordList = new List<Word>();
		}

		/// <summary>
		/// データセット
		/// </summary>
		/// <param name="id">id</param>
		/// <param name="list">リストデータ</param>
		public void SetData(int id, Word[] list) {
			dictionary_id = id;
			// Appends rather than replaces, so a reused instance has to be cleared between uses,
			// as InGameData does.
			wordList.AddRange(list);
		}

		/// <summary>
		/// データ削除
		/// </summary>
		public void Clear() {

			dictionary_id = 0;
			wordList.Clear();
		}
	}

	/// <summary>
	/// 辞書リスト
	/// </summary>
	[System.Serializable]
	public class DictionaryList {

		public List<DictionaryData> dictionary_list;

		public DictionaryList() {
			dictionary_list = new List<DictionaryData>();
		}

		/// <summary>
		/// 辞書データをリストにセット
		/// </summary>
		/// <param name="data">データ</param>
		public void SetDictionaryData(DictionaryData data) {
			dictionary_list.Add(data);
		}

		/// <summary>
		/// データ削除
		/// </summary>
		public void Clear() {
			dictionary_list.Clear();
		}
	}

	/// <summary>
	/// フォトデータ作成用クラス
	/// </summary>
	[System.Serializable]
	public class InGameData {

		public List<string> jsonComboList;
		public List<int> miniCharBombList;
		public int skillCount;
		public int threeSkillCount;
		/// <summary>
		/// JsonUtility skips private fields without SerializeField, so the record index and scratch
		/// lists stay out of the serialized data.
		/// </summary>
		private int _recodeId;
		private DictionaryList _dicList;
		private DictionaryData _dicData;

		public InGameData() {
			jsonComboList = new List<string>();
			miniCharBombList = new List<int>();
			skillCount = 0;
			threeSkillCount = 0;
			_recodeId = 0;
			_dicList = new DictionaryList();
			_dicData = new DictionaryData();
		}

		/// <summary>
		/// フォトデータ作成用レコードIDの加算
		/// </summary>
		public void AddRecodeId() {
			_recodeId++;
		}

		/// <summary>
		/// 辞書データJson形式でセット
		/// </summary>
		/// <param name="id">id</param>
		/// <param name="list">リストデータ</param>
		public void SetDictionaryData(int id, Word[] list) {

			_dicData.SetData(id, list);
			_dicList.Clear();
			string data = string.Empty;
			// A record index equal to the count opens a new entry. A smaller index reopens the
			// existing JSON, adds the hit and writes it back. Example: after two hits on record 0
			// and one AddRecodeId, the next hit creates entry 1. The index must not exceed the
			// count.
			if (jsonComboList.Count == _recodeId) {
				_dicList.SetDictionaryData(_dicData);
				data = JsonUtility.ToJson(_dicList);
				jsonComboList.Add(data);
			}
			else {
				data = jsonComboList[_recodeId];
				_dicList = JsonUtility.FromJson<DictionaryList>(data);
				_dicList.SetDictionaryData(_dicData);
				data = JsonUtility.ToJson(_dicList);
				jsonComboList[_recodeId] = data;
			}

			// The JSON string already holds the words, so clearing the reused instance only
			// prepares it for the next call.
			_dicData.Clear();
		}

		/// <summary>
		/// ミニゲーム爆弾情報をセット
		/// </summary>
		/// <param name="charId">キャラクターID</param>
		public void SetMiniCharBomb(int charId) {
			miniCharBombList.Add(charId);
		}
		
		/// <summary>
		/// スキル発動回数をカウントする
		/// </summary>
		public void AddSkillCount() {
			skillCount++;
		}

		/// <summary>
		/// 三キャラコンボスキル発動回数をカウントする
		/// </summary>
		public void AddThreeSkillCount() {
			threeSkillCount++;
		}
	}
}

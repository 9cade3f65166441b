/*
 * Keeps string-keyed settings in an in-memory dictionary behind one lock, and moves them to or
 * from a single JSON file only when Create, Save or Clear is called. The typed getters and setters
 * all convert through text: ints use ToString and int.Parse, floats use the invariant culture, and
 * lists are stored as wrapped JSON. Before Create runs, the dictionary is empty, so every getter
 * returns its default. Setters change only memory until Save writes the whole dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The player's saved settings and state: a key/value store kept in one plain JSON file under
/// persistentDataPath. Values are held as text; lists are stored as their JSON.
/// </summary>
public static class SaveData
{
	/// <summary>
	/// JsonUtility does not serialize a Dictionary, so the pairs are stored as two parallel lists
	/// in which keys[i] goes with values[i].
	/// </summary>
	[Serializable]
	private class Store
	{
		public List<string> keys = new List<string>();
		public List<string> values = new List<string>();
	}

	/// <summary>
	/// JsonUtility cannot serialize a bare List as the root object, so each list is wrapped in this
	/// holder before it is turned into text.
	/// </summary>
	[Serializable]
	private class ListHolder<T>
	{
		public List<T> list;
	}

	private static readonly object _lock = new object();
	private static Dictionary<string, string> _values = new Dictionary<string, string>();

	private static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "savedata.json"); }
	}

	/// <summary>
	/// Loads the saved file; without one the store starts empty.
	/// </summary>
	public static void Create()
	{
		lock (_lock) {
			// Create replaces the dictionary rather than merging into it, so values set before
			// Create and never saved are lost.
			_values = new Dictionary<string, string>();
			if (File.Exists(FilePath)) {
				Store store = JsonUtility.FromJson<Store>(File.ReadAllText(FilePath));
				for (int i = 0; i < store.keys.Count; i++) {
					// If a key appears more than once in the file, its last occurrence wins.
					_values[store.keys[i]] = store.values[i];
				}
			}
		}
	}

	/// <summary>
	/// Wipes every value and the saved file.
	/// </summary>
	public static void Clear()
	{
		lock (_lock) {
			_values.Clear();
			if (File.Exists(FilePath)) {
				File.Delete(FilePath);
			}
		}
	}

	public static void Save()
	{
		lock (_lock) {
			Store store = new Store();
			foreach (var pair in _values) {
				store.keys.Add(pair.Key);
				store.values.Add(pair.Value);
			}
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			// Writes the whole store at once and replaces any previous file.
			File.WriteAllText(FilePath, JsonUtility.ToJson(store));
		}
	}

	private static bool TryGet(string key, out string value)
	{
		lock (_lock) {
			return _values.TryGetValue(key, out value);
		}
	}

	private static void Set(string key, string value)
	{
		lock (_lock) {
			_values[key] = value;
		}
	}

	public static string GetString(string key, string defaultValue)
	{
		string value;
		return TryGet(key, out value) ? value : defaultValue;
	}

	public static void SetString(string key, string value)
	{
		Set(key, value);
	}

	public static int GetInt(string key, int defaultValue)
	{
		string value;
		// int.Parse throws FormatException when the key holds text that was not written by SetInt.
		return TryGet(key, out value) ? int.Parse(value) : defaultValue;
	}

	public static void SetInt(string key, int value)
	{
		Set(key, value.ToString());
	}

	public static float GetFloat(string key, float defaultValue)
	{
		string value;
		// Parsing uses the invariant culture, and SetFloat writes with "R", so 0.1f is stored as
		// "0.1" and reads back as the same float in any locale.
		return TryGet(key, out value) ? float.Parse(value, System.Globalization.CultureInfo.InvariantCulture) : defaultValue;
	}

	public static void SetFloat(string key, float value)
	{
		Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture));
	}

	public static List<T> GetList<T>(string key, List<T> defaultValue)
	{
		string value;
		return TryGet(key, out value) ? JsonUtility.FromJson<ListHolder<T>>(value).list : defaultValue;
	}

	public static void SetList<T>(string key, List<T> value)
	{
		ListHolder<T> holder = new ListHolder<T>();
		holder.list = value;
		Set(key, JsonUtility.ToJson(holder));
	}
}

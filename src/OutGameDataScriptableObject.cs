using UnityEngine;

/// <summary>
/// The out-game data asset (GameData/OutGameDataScriptableObject.asset).
/// </summary>
public class OutGameDataScriptableObject : ScriptableObject
{
}

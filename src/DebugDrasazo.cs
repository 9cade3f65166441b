/*
 * Debug resource loader singleton that keeps no state: load requests and frees do nothing,
 * IsLoading reports false, and Get returns a new empty GameObject on each call.
 */
using UnityEngine;
using brivovio;

/// <summary>デバッグ用リソース読み込み</summary>
public class DebugDrasazo : TBsingleton<DebugDrasazo>
{
    /// <summary>読み込み要求</summary>
    public void LoadingRequest(int resource_id)
    {
    }

    /// <summary>読み込み中かどうか</summary>
    public bool IsLoading(int resouce_id)
    {
        return false;
    }

    /// <summary>取得</summary>
    public GameObject Get(int resource_id)
    {
        return new GameObject();
    }

    /// <summary>解放</summary>
    public void Free(int resource_id)
    {
    }
}

/*
 * Shared read-only instances of a WaitForEndOfFrame yield object and common vectors, reused
 * instead of creating new ones.
 */
using UnityEngine;

public static class TBUnityUtility
{
    public static readonly WaitForEndOfFrame WaitForEndOfFrame = new WaitForEndOfFrame();

    public static readonly Vector3 Vector3Zero = Vector3.zero;
    public static readonly Vector2 Vector2Zero = Vector2.zero;
    public static readonly Vector3 Vector3One  = Vector3.one;
}

using UnityEngine;

/// <summary>
/// isInactive is true while a popup owns the Back key.
/// </summary>
public class MyAndroidBackKey : MonoBehaviour
{
	public static bool isInactive;
}

using UnityEngine;

/// <summary>
/// Game-wide helpers.
/// </summary>
public static class GlobalDefine
{
	/// <summary>
	/// Puts the game state back for the next scene: time runs again at normal speed.
	/// </summary>
	public static void GameInit()
	{
		Time.timeScale = 1f;
	}
}

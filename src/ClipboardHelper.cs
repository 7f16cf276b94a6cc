using UnityEngine;

/// <summary>
/// The system clipboard.
/// </summary>
public static class ClipboardHelper
{
	public static string clipBoard
	{
		get { return GUIUtility.systemCopyBuffer; }
		set { GUIUtility.systemCopyBuffer = value; }
	}
}

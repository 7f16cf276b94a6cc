using UnityEngine;

/// <summary>
/// One entry of a popup table: the code the game asks for, and the popup it opens.
/// </summary>
[System.Serializable]
public class MyErrorPopupInfo : MyPopupInfo
{
	public string ErrorCode;
}

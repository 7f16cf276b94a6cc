using System.Collections.Generic;

/// <summary>
/// One entry of a popup table: the code the game asks for, and the popup it opens.
/// </summary>
[System.Serializable]
public class MyErrorPopupInfo : MyPopupInfo
{
	public string ErrorCode;

	// A popup table: each code takes its title and text from the keys CODE_TITLE and CODE_TEXT.
	public static List<MyErrorPopupInfo> Table(params string[] _codes)
	{
		return new List<string>(_codes).ConvertAll(code => new MyErrorPopupInfo { ErrorCode = code, TitleKey = code + "_TITLE", TextKey = code + "_TEXT" });
	}
}

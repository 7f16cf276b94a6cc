using System.Text;

/// <summary>
/// Wire conversions. Text goes both ways as UTF-8, the encoding every request builder writes;
/// decoded text keeps its NUL padding, which callers trim where they need to.
/// </summary>
public static class MyUtils
{
	public static ushort ChangeSHORT(int _value)
	{
		return (ushort)_value;
	}

	public static uint ChangeINT(long _value)
	{
		return (uint)_value;
	}

	public static string ConvertEncoding(byte[] _data)
	{
		return Encoding.UTF8.GetString(_data);
	}

	public static byte[] EncodingToBytes(string _text)
	{
		return Encoding.UTF8.GetBytes(_text);
	}
}

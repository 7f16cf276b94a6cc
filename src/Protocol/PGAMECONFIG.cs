namespace Protocol
{
	/// <summary>
	/// VERSION is the last client version that asks for the option data with PRO_OPTIONDATA_GET;
	/// later versions use PRO_OPTIONDATA_GET1.
	/// </summary>
	public enum PGAMECONFIG : ushort
	{
		VERSION = 100,
	}
}

/// <summary>
/// Store and reward item codes, sent to the server as the pay type. Codes from 2000 up are the
/// packages bought through the gift box purchase.
/// </summary>
public enum eItemCode
{
	Ruby = 1,
	Wing = 2,
	Gold = 3,
	InApp_Ruby_01 = 1001,
	InApp_Ruby_02 = 1002,
	InApp_Ruby_03 = 1003,
	InApp_Ruby_04 = 1004,
	InApp_Ruby_05 = 1005,
	InApp_Ruby_06 = 1006,
	InApp_Heart_01 = 1101,
	Package_01 = 2001,
	Package_02 = 2002,
	Package_03 = 2003,
	Package_04 = 2004,
	Package_05 = 2005,
	Package_06 = 2006,
	Package_07 = 2007,
}

/// <summary>
/// A store product: the item it gives, the store SKUs, and the price keys shown when the store has no price.
/// </summary>
[System.Serializable]
public class InAppInfo
{
	public eItemCode _ItemCode;
	public int _ItemValue;
	public int _InAppValue;
	public string _Name;
	public string _FBSKU;
	public string _FBINDOSKU;
	public string _Price_1;
	public string _Price_2;
}

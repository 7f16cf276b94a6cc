/// <summary>
/// One play item: its type, the count owned (value and _value are the same number), price and limit.
/// </summary>
[System.Serializable]
public class EffectItem
{
	public eItemType _type;
	public int _value;
	public bool _isUsed;
	public int _price;
	public int _MaxValue;

	public int value { get { return _value; } set { _value = value; } }
}

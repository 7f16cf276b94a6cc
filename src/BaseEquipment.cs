/// <summary>
/// One equipment part: its ID (characters 5-6 are the part number), name key, item code and special flag.
/// </summary>
[System.Serializable]
public class BaseEquipment
{
	public string _ID;
	public string _Name;
	public int _ITEMCODE;
	public int _SpecialFlag;

	/// <summary>
	/// The inventory string of the part: its item code.
	/// </summary>
	public string GetItemCode()
	{
		return _ITEMCODE.ToString();
	}

	public BaseEquipment Clone()
	{
		return (BaseEquipment)MemberwiseClone();
	}
}

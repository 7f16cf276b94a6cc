using System.Collections.Generic;

/// <summary>
/// The equipment of one category (body, wing, option, special, ...).
/// </summary>
[System.Serializable]
public class BaseEquipCategory
{
	public List<BaseEquipment> Equipments = new List<BaseEquipment>();

	public void AddInventory(BaseEquipment _equip)
	{
		Equipments.Add(_equip);
	}
}

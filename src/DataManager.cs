using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The equipment data: every equipment by category, the player's inventory by category, and the
/// hangar (cargo) slots.
/// </summary>
public class DataManager : MonoBehaviour
{
	private static DataManager instance;
	public static DataManager Instance { get { return instance; } }

	public List<BaseEquipCategory> AllEquipments = new List<BaseEquipCategory>();
	public List<BaseEquipCategory> MyEquipInventory = new List<BaseEquipCategory>();
	public ushort[] m_Hangar;

	// The player's ability values by BaseAbility.eBaseAbilityType; SpecialPower multiplies the
	// power of the player's shots.
	public float[] m_Abilities = { 1f };

	// Told the result of a hangar purchase made with cash, then cleared.
	public System.Action<bool> HangarCashCallback;

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public float getAbility(BaseAbility.eBaseAbilityType _type)
	{
		return m_Abilities[(int)_type];
	}

	public void GetHangar(ushort[] _cargo)
	{
		m_Hangar = _cargo;
	}

	public void OnPurchaseHangarCashResult(bool _bSuccess)
	{
		System.Action<bool> _callback = HangarCashCallback;
		HangarCashCallback = null;
		if (_callback != null)
			_callback(_bSuccess);
	}
}

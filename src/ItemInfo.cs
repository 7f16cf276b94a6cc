using UnityEngine;

/// <summary>
/// Marks a dropped item object; isShmup is set for items dropped in the shooting mode.
/// </summary>
public class ItemInfo : MonoBehaviour
{
	public bool isShmup;
}

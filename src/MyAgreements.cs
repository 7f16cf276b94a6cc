using UnityEngine;

/// <summary>
/// Whether the player accepted the first and the second agreement.
/// </summary>
public class MyAgreements : MonoBehaviour
{
	public static bool _isFirst;
	public static bool _isSecond;
}

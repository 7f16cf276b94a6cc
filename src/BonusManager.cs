/*
 * Keeps the bonus count in a static property, so it outlives any scene or instance; AddBonus adds
 * to it.
 */
using UnityEngine;

/// <summary>
/// The player's bonus (dice) count.
/// </summary>
public class BonusManager : MonoBehaviour
{
	private static BonusManager instance;
	public static BonusManager Instance { get { return instance; } }

	public static int BonusCount { get; set; }

	void Awake()
	{
		// The most recently awakened component replaces any earlier one as Instance.
		instance = this;
	}

	public void AddBonus(int _nCount, bool _bUpdate)
	{
		BonusCount += _nCount;
	}
}

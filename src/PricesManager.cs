/*
 * Holds the two theme prices and the mission reward as public fields on a singleton.
 */
using UnityEngine;

public class PricesManager : Singleton<PricesManager>
{
	public int StandartThemePrice;
	public int SpecialThemePrice;
	public int MissionReward;
}

/*
 * Builds the mission list from the children of a container at Awake and chooses level settings for
 * a mission id or for arcade, where the arcade variant follows the player's A/B test state and an
 * adaptive stage.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelManager : Singleton<LevelManager>
{
	[SerializeField]
	private Transform MissionsContainer;

	[SerializeField]
	private LevelSettings arcadeEasy;

	[SerializeField]
	private LevelSettings arcadeHard;

	[SerializeField]
	private List<LevelSettings> arcadesAdaptive;

	[SerializeField]
	public LevelSettings Hell;

	private List<LevelSettings> missions;

	public LevelSettings Arcade => GetArcadeSettings();

	public List<LevelSettings> Missions => missions;

	private void Awake()
	{
		FillMissions();
	}

	public LevelSettings GetLevelSettings(string missionId)
	{
		LevelSettings missionById = GetMissionById(missionId);
		if (missionById == null)
		{
			// GetMissionById already falls back to arcadeEasy for an unknown id, so this branch is
			// reached only for a null id.
			return arcadeEasy;
		}
		return missionById;
	}

	private LevelSettings GetMissionById(string missionId)
	{
		if (missionId == null)
		{
			return null;
		}
		LevelSettings mission = missions.FirstOrDefault((LevelSettings m) => m.MissionId == missionId);
		if (mission != null)
		{
			return mission;
		}
		return arcadeEasy;
	}

	private void FillMissions()
	{
		missions = new List<LevelSettings>();
		// Missions follow child order in the hierarchy, which LevelSettings.GetNumber uses for
		// numbering.
		foreach (Transform child in MissionsContainer)
		{
			missions.Add(child.GetComponent<LevelSettings>());
		}
	}

	private LevelSettings GetArcadeSettings()
	{
		if (PlayerData.ABArcadeTestState == ABArcadeTestState.Easy)
		{
			return arcadeEasy;
		}
		if (PlayerData.ABArcadeTestState == ABArcadeTestState.Hard)
		{
			return arcadeHard;
		}
		// Adaptive mode indexes the list by the stored stage.
		return arcadesAdaptive[PlayerData.ABArcadeTestAdaptiveStage];
	}

	public void IncreaseAdaptiveStage()
	{
		// The stage stops at the last entry, e.g. with 3 adaptive settings it never exceeds 2.
		if (PlayerData.ABArcadeTestAdaptiveStage < arcadesAdaptive.Count - 1)
		{
			PlayerData.ABArcadeTestAdaptiveStage++;
		}
	}
}

/*
 * Holds the per-level configuration set up on a component: rings, holes, coins, enemies, speed,
 * theme and goal rules. Derived properties account for FixedRings, which forces the inside
 * direction and disables the coin and remote-key goals when off. Lookups pick per-ring hole and
 * coin settings from ordered lists, and ResetSettings resets the nested interval and settings
 * objects.
 */
using SmartLocalization;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LevelSettings : MonoBehaviour
{
	public GameMode ArcadeMode;

	public LevelInfoPanel InfoPanel;

	public bool LimitedTime;

	public float LevelTime;

	public LevelThemeMode ThemeMode;

	public GameTheme SpecialTheme;

	public int MixOneThemeRings;

	public List<GameTheme> MixThemesList;

	public LevelPlayerMode PlayerMode;

	public AbstractPlayer SpecialPlayer;

	public GameTheme RewardTheme;

	public AbstractPlayer RewardPlayer;

	public AbstractPlayer RecommendedPlayer;

	public string DescriptionKey;

	public MinMaxInterval RingsCount;

	public int StartRing;

	public LevelDirectionMode LevDir;

	public bool FixedRings = true;

	public List<HolesSettings> HolesSettingsList;

	public HoleAutoChangeStateMode HolesAutoChangeState;

	public HoleAutoChangeStateInitialState HolesAutoChangeStateInitialState;

	public MinMaxInterval HolesAutoChangeStateStartDelay;

	public float HolesAutoChangeStateOpenedTime;

	public float HolesAutoChangeStateClosedTime;

	public float HolesAutoChangeStateChangeTime;

	public HoleManualOpenMode HolesManualOpen;

	public float HolesManualOpenDelay;

	public float HolesManualOpeningTime;

	public HoleManualCloseMode HolesManualClose;

	public float HolesManualClosingTime;

	public HoleAutoChangeStateInitialState FinalHoleAutoChangeStateInitialState;

	public MinMaxInterval FinalHoleAutoChangeStateStartDelay;

	public float FinalHoleAutoChangeStateOpenedTime;

	public float FinalHoleAutoChangeStateClosedTime;

	public float FinalHoleAutoChangeStateChangeTime;

	public float FinalHoleManualOpenDelay;

	public float FinalHoleManualOpeningTime;

	public PlayerCollideEnemyMode PlayerCollideEnemyMode;

	/// <summary>
	/// Default player speed is constant, with a fixed start interval of 80.
	/// </summary>
	public SpeedSettings PlayerSpeedSettings = new SpeedSettings
	{
		SpeedType = MoveableSpeedType.Constant,
		StartSpeed = new MinMaxInterval
		{
			Static = true,
			Min = 80,
			Max = 80
		}
	};

	public bool CoinsEnabled;

	public List<CoinsSettings> CoinsSettingsList;

	public EnemySettings OneSidedSawStaticSettings;

	public EnemySettings OneSidedSawPendulumSettings;

	public EnemySettings TwoSidedSawPendulumSettings;

	public EnemySettings BallNormalSettings;

	public bool EnemySchemesEnabled;

	public List<EnemiesRingScheme> EnemySchemes;

	public LevelSpecialGoal SpecialGoal;

	public bool CheckCoinsOnEachRing;

	public FinalHoleRule FinalHoleRule;

	public int RemoteKeyRingIndex;

	public bool DisableIncidentsDetecting;

	public bool showCommon;

	public bool showRings;

	public bool showHoles;

	public bool showCommonHoles;

	public bool showFinalHole;

	public bool showPlayer;

	public bool showCoins;

	public bool showEnemies;

	public bool showSchemes;

	public bool showSpecial;

	[NonSerialized]
	public GUIStyle boldFoldout;

	[NonSerialized]
	public GUIStyle boldLabel;

	/// <summary>
	/// The four types match the four EnemySettings fields returned by GetSettingsForEnemyType.
	/// </summary>
	public static List<EnemyType> AllEnemyTypes = new List<EnemyType>
	{
		EnemyType.OneSidedSawStatic,
		EnemyType.OneSidedSawPendulum,
		EnemyType.TwoSidedSawPendulum,
		EnemyType.BallNormal
	};

	/// <summary>
	/// A mission is identified by its game object name, which GetMissionById matches.
	/// </summary>
	public string MissionId => base.gameObject.name;

	public bool IsMission => ArcadeMode == GameMode.Mission;

	public bool IsArcade => ArcadeMode == GameMode.Arcade;

	public bool IsHell => ArcadeMode == GameMode.Hell;

	/// <summary>
	/// Levels without fixed rings always run inside, whatever LevDir holds.
	/// </summary>
	public LevelDirectionMode LevelDirection => (!FixedRings) ? LevelDirectionMode.InsideRings : LevDir;

	/// <summary>
	/// Follows LevelDirection. Example: 10 rings inside gives index 9; outside gives 0.
	/// </summary>
	public int FinalRingIndex
	{
		get
		{
			if (LevelDirection == LevelDirectionMode.InsideRings)
			{
				return RingsCount.Value - 1;
			}
			return 0;
		}
	}

	/// <summary>
	/// Both goals apply only with fixed rings.
	/// </summary>
	public bool IsCollectAllCoins => FixedRings && SpecialGoal == LevelSpecialGoal.CollectAllCoins;

	public bool IsRemoteKey => FixedRings && FinalHoleRule == FinalHoleRule.RemoteKey;

	public void ResetSettings()
	{
		RingsCount.ResetValue();
		HolesAutoChangeStateStartDelay.ResetValue();
		FinalHoleAutoChangeStateStartDelay.ResetValue();
		HolesSettingsList?.ForEach(delegate(HolesSettings s)
		{
			s.ResetSettings();
		});
		PlayerSpeedSettings.ResetSettings();
		CoinsSettingsList?.ForEach(delegate(CoinsSettings s)
		{
			s.ResetSettings();
		});
		OneSidedSawStaticSettings.ResetSettings();
		OneSidedSawPendulumSettings.ResetSettings();
		TwoSidedSawPendulumSettings.ResetSettings();
		BallNormalSettings.ResetSettings();
	}

	public HolesSettings GetHolesSettingsForRing(int ringIndex)
	{
		if (HolesSettingsList == null)
		{
			return null;
		}
		// Later entries win when ranges overlap: with ranges 0-9 and 5-6, ring 5 gets the second
		// entry. Returns null when no range matches.
		return HolesSettingsList.LastOrDefault((HolesSettings hs) => hs.RingsInterval.InRange(ringIndex));
	}

	public CoinsSettings GetCoinSettingsForRing(int ringIndex)
	{
		if (CoinsSettingsList == null)
		{
			return null;
		}
		return CoinsSettingsList.LastOrDefault((CoinsSettings cs) => cs.RingsInterval.InRange(ringIndex));
	}

	public EnemySettings GetSettingsForEnemyType(EnemyType type)
	{
		switch (type)
		{
		default:
			// Unknown types get a new default EnemySettings that is not stored on the level.
			return new EnemySettings();
		case EnemyType.BallNormal:
			return BallNormalSettings;
		case EnemyType.OneSidedSawStatic:
			return OneSidedSawStaticSettings;
		case EnemyType.OneSidedSawPendulum:
			return OneSidedSawPendulumSettings;
		case EnemyType.TwoSidedSawPendulum:
			return TwoSidedSawPendulumSettings;
		}
	}

	public int GetNumber()
	{
		// One-based position in the mission list; levels not in it, such as arcade, get 0.
		return Singleton<LevelManager>.Instance.Missions.IndexOf(this) + 1;
	}

	public string GetDescription()
	{
		// Unlike AbstractPlayer.GetDescription, there is no key check here.
		return LanguageManager.Instance.GetTextValue(DescriptionKey);
	}
}

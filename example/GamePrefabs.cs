// Stands in for the game's prefabs (rings, holes, enemies, items, players) that the Unity scene
// references from the GameManager and the players list.
using System;
using System.Collections.Generic;
using UnityEngine;
using static SceneTools;

/// <summary>
/// Builds the ring, hole, enemy, item and player prefabs in code. Each prefab is handed to its
/// owner through SceneTools.Set under a member name given as a string, so a renamed member only
/// breaks at run time.
/// </summary>
public static class GamePrefabs
{
	public static void SetupGameManager(GameManager gm)
	{
		Set(gm, "RingPrefab", CreateRing());
		Set(gm, "HolePrefab", CreateRingObject<Hole>("Hole", 10f));
		// Makes one prefab per EnemyType value and stores it under the enum name plus "Prefab".
		// For example, OneSidedSawStatic is stored under "OneSidedSawStaticPrefab".
		foreach (EnemyType type in Enum.GetValues(typeof(EnemyType)))
		{
			Set(gm, type + "Prefab", CreateEnemy(type));
		}
		Set(gm, "CoinPrefab", CreateRingObject<Coin>("Coin", GameSettings.CoinAngleSize));
		Set(gm, "RemoteKeyPrefab", CreateRingObject<RemoteKey>("RemoteKey", GameSettings.HoleKeyAngleSize));
		Set(gm, "FakePlayerPrefab", CreateRingObject<FakePlayer>("FakePlayer", GameSettings.PlayerStandartAngleSize));
	}

	public static void SetupTutorial(TutorialManager tm)
	{
		var masks = new List<GameObject>();
		// Creates children Mask1 to Mask3 in that order, so the Masks list index is the number
		// minus one.
		for (int i = 1; i <= 3; i++)
		{
			masks.Add(Child("Mask" + i, tm.transform, false));
		}
		Set(tm, "Masks", masks);
	}

	public static AbstractPlayer CreatePlayer(string id, bool withShield)
	{
		// Both player kinds get the standard player angle size; withShield only picks the
		// component type.
		AbstractPlayer player = withShield ? CreateRingObject<CommonPlayerWithShield>(id, GameSettings.PlayerStandartAngleSize) : CreateRingObject<CommonPlayer>(id, GameSettings.PlayerStandartAngleSize);
		Set(player, "DeathTime", 0.5f);
		Set(player, "DeathSpriteColor", Color.white);
		Set(player, "PlayerTrailHolderTemplate", CreateTrailHolder(id + "Trail"));
		Fill(player.gameObject);
		return player;
	}

	/// <summary>
	/// The root carries the T component, and a VisualBlock child holds the MainSprite renderer on
	/// the game ring sorting layer. Only a Hole also gets a CenterMarker child transform.
	/// </summary>
	private static T CreateRingObject<T>(string name, float angleSize) where T : RingObject
	{
		GameObject root = UnityHost.CreatePrefab(name);
		T obj = root.AddComponent<T>();
		GameObject visual = Child("VisualBlock", root.transform);
		SpriteRenderer sprite = Add<SpriteRenderer>("MainSprite", visual.transform);
		sprite.sprite = BlankSprite;
		sprite.sortingLayerName = ApplicationManager.GameRingsSortingLayer;
		Set(obj, "VisualBlock", visual);
		Set(obj, "MainSprite", sprite);
		Set(obj, "AngleSize", angleSize);
		if (obj is Hole)
		{
			Set(obj, "CenterMarker", Child("CenterMarker", root.transform).transform);
		}
		return obj;
	}

	private static BaseEnemy CreateEnemy(EnemyType type)
	{
		// Only BallNormal uses the circle enemy size; every other EnemyType uses the saw size.
		BaseEnemy enemy = CreateRingObject<BaseEnemy>(type.ToString(), type == EnemyType.BallNormal ? GameSettings.CircleEnemyStandartAngleSize : GameSettings.SawEnemyStandartAngleSize);
		Set(enemy, "Type", type);
		if (type == EnemyType.OneSidedSawPendulum || type == EnemyType.TwoSidedSawPendulum)
		{
			// The saw's looped swing animation, whose radius parameter AnimatorFix sets.
			Set(enemy.gameObject.AddComponent<AnimatorFix>(), "Objct", enemy);
			Fill(enemy.gameObject);
		}
		return enemy;
	}

	private static Ring CreateRing()
	{
		GameObject root = UnityHost.CreatePrefab("Ring");
		Ring ring = root.AddComponent<Ring>();
		// The ring gets a Band segment and a separate WallSegment, passed with false and stored as
		// WallSegmentTemplate.
		RingSegment band = Add<RingSegment>("Band", root.transform);
		RingSegment wall = Add<RingSegment>("WallSegment", root.transform, false);
		Fill(band.gameObject);
		Fill(wall.gameObject);
		Set(ring, "Band", band);
		Set(ring, "WallSegmentTemplate", wall);
		return ring;
	}

	private static PlayerTrailHolder CreateTrailHolder(string name)
	{
		GameObject root = UnityHost.CreatePrefab(name);
		PlayerTrailHolder holder = root.AddComponent<PlayerTrailHolder>();
		// The trail holder is a separate prefab root, not a child of the player, and is stored on
		// the player as a template.
		holder.PlayerTrail = Add<ParticleSystem>("PlayerTrail", root.transform);
		return holder;
	}
}

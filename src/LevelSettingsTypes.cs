/*
 * Serializable level generation settings built from MinMaxInterval ranges. Each interval rolls its
 * value lazily on first read and keeps it until ResetValue is called. Each settings class's
 * ResetSettings re-rolls all of its own intervals at once, so a new level gets fresh values.
 */
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

/// <summary>
/// A static interval always gives Min; otherwise ResetValue rolls a value from Min to Max inclusive.
/// </summary>
[Serializable]
public class MinMaxInterval
{
	public bool Static;
	public int Min;
	public int Max;

	/// <summary>
	/// Being left out of serialization, the flag starts false on a loaded interval, so the first
	/// read rolls again.
	/// </summary>
	[NonSerialized] private bool rolled;
	private int value;

	public int Value
	{
		get
		{
			// Reading Value never re-rolls after the first time; only ResetValue gives a new
			// number.
			if (!rolled)
				ResetValue();
			return value;
		}
	}

	public void ResetValue()
	{
		// Random.Range with ints excludes its upper bound, hence Max + 1; Min 2 and Max 4 give 2,
		// 3 or 4. Static ignores Max.
		value = Static ? Min : Random.Range(Min, Max + 1);
		rolled = true;
	}

	/// <summary>
	/// Both ends are inclusive, and the check ignores Static.
	/// </summary>
	public bool InRange(int number)
	{
		return number >= Min && number <= Max;
	}
}

[Serializable]
public class SpeedSettings
{
	public MoveableSpeedType SpeedType;
	public MinMaxInterval StartSpeed = new MinMaxInterval();
	public float MaxSpeed;
	/// <summary>
	/// Added to speed on each ring step when SpeedType is IncreaseByRing, capped at MaxSpeed.
	/// </summary>
	public float IncreasePerRing;

	public void ResetSettings()
	{
		StartSpeed.ResetValue();
	}
}

[Serializable]
public class HolesSettings
{
	public MinMaxInterval RingsInterval = new MinMaxInterval();
	public MinMaxInterval Count = new MinMaxInterval();
	/// <summary>
	/// Degrees.
	/// </summary>
	public MinMaxInterval Size = new MinMaxInterval();

	public void ResetSettings()
	{
		RingsInterval.ResetValue();
		Count.ResetValue();
		Size.ResetValue();
	}
}

[Serializable]
public class CoinsSettings
{
	public MinMaxInterval RingsInterval = new MinMaxInterval();
	public MinMaxInterval Count = new MinMaxInterval();

	public void ResetSettings()
	{
		RingsInterval.ResetValue();
		Count.ResetValue();
	}
}

[Serializable]
public class EnemySettings
{
	public MinMaxInterval RingsInterval = new MinMaxInterval();
	/// <summary>
	/// Enemies per ring.
	/// </summary>
	public MinMaxInterval Count = new MinMaxInterval();
	public MinMaxInterval Speed = new MinMaxInterval();
	public MinMaxInterval PendulumAngle = new MinMaxInterval();

	public void ResetSettings()
	{
		RingsInterval.ResetValue();
		Count.ResetValue();
		Speed.ResetValue();
		PendulumAngle.ResetValue();
	}
}

[Serializable]
public class EnemiesRingScheme
{
	public MinMaxInterval RingsInterval = new MinMaxInterval();
	public List<EnemyType> Enemies = new List<EnemyType>();
}

/*
 * Moves a ring object around its ring each frame by speed times frame time, signed by its
 * direction and multiplied for the outer wall. Normal objects keep circling, pendulums keep an
 * offset from their start angle and turn back at half the swing, and static ones stay put.
 * InitMoveable must run before updates; it sets the start and max speeds through the overridable
 * InitSpeedValues and starts at the start speed.
 */
using UnityEngine;

/// <summary>
/// A ring object that runs along its wall (or swings as a pendulum) at degrees per second; the
/// external wall doubles the speed.
/// </summary>
public abstract class MoveableRingObject : RingObject
{
	private float pendulumOffset;

	protected SpeedSettings SpeedSettings { get; private set; }

	protected float StartSpeed { get; set; }

	protected float MaxSpeed { get; set; }

	public float Speed { get; protected set; }

	public RingMovingDirection RingMovingDirection { get; protected set; }

	public RingMovingType RingMovingType { get; private set; }

	/// <summary>
	/// Full swing of a pendulum in degrees, centred on the angle it starts at.
	/// </summary>
	protected float PendulumAngle { get; private set; }

	public void InitMoveable(float angleSize, SpeedSettings speedSettings, RingMovingDirection direction, RingMovingType movingType, float pendulumAngle)
	{
		AngleSize = angleSize;
		SpeedSettings = speedSettings;
		RingMovingDirection = direction;
		RingMovingType = movingType;
		PendulumAngle = pendulumAngle;
		pendulumOffset = 0f;
		InitSpeedValues();
		Speed = StartSpeed;
	}

	protected virtual void InitSpeedValues()
	{
		StartSpeed = SpeedSettings.StartSpeed.Value;
		MaxSpeed = SpeedSettings.MaxSpeed;
	}

	public void SwitchDirection()
	{
		// The directions are 1 and -1, so negating the number flips the direction.
		RingMovingDirection = (RingMovingDirection)(-(int)RingMovingDirection);
	}

	public void IncreaseSpeedByRing()
	{
		if (SpeedSettings.SpeedType == MoveableSpeedType.IncreaseByRing)
		{
			// With speed 40, increase 15 and max 50, one step gives 50, not 55.
			Speed = Mathf.Min(Speed + SpeedSettings.IncreasePerRing, MaxSpeed);
		}
	}

	public void ResetSpeed()
	{
		Speed = StartSpeed;
	}

	public override void UpdateRAObject()
	{
		// A running tween owns the position, so both the movement and the position update are
		// skipped.
		if (IsAnimating)
		{
			return;
		}
		Move(Time.deltaTime);
		base.UpdateRAObject();
	}

	private void Move(float deltaTime)
	{
		if (RingMovingType == RingMovingType.Static)
		{
			return;
		}
		float mult = RingRadiusType == RingRadiusType.External ? GameSettings.ExternalRadiusRotationMult : 1f;
		float delta = Speed * mult * deltaTime * (float)RingMovingDirection;
		if (RingMovingType == RingMovingType.Pendulum)
		{
			float limit = PendulumAngle / 2f;
			// With PendulumAngle 60 the limit is 30; offset 28 plus delta 5 clamps to 30, the
			// direction flips, and only 2 degrees are applied.
			float offset = Mathf.Clamp(pendulumOffset + delta, -limit, limit);
			if (Mathf.Abs(offset) >= limit)
			{
				SwitchDirection();
			}
			delta = offset - pendulumOffset;
			pendulumOffset = offset;
		}
		AnglePosition += delta;
	}
}

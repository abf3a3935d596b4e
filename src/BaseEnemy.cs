using UnityEngine;

/// <summary>
/// An enemy kind chosen by its prefab: static and pendulum saws on one wall, two-sided pendulum saws
/// across the band, balls rolling along a wall (they hit both sides).
/// </summary>
public class BaseEnemy : MoveableRingObject
{
	[SerializeField]
	private EnemyType Type;

	public override bool IsTwoSided => Type == EnemyType.TwoSidedSawPendulum || Type == EnemyType.BallNormal;

	public void InitEnemy(EnemySettings settings)
	{
		RingMovingType movingType = RingMovingType.Pendulum;
		if (Type == EnemyType.OneSidedSawStatic)
		{
			movingType = RingMovingType.Static;
		}
		else if (Type == EnemyType.BallNormal)
		{
			movingType = RingMovingType.Normal;
		}
		float angleSize = Type == EnemyType.BallNormal ? GameSettings.CircleEnemyStandartAngleSize : GameSettings.SawEnemyStandartAngleSize;
		RingMovingDirection direction = Random.value < 0.5f ? RingMovingDirection.ClockWise : RingMovingDirection.CounterClockWise;
		InitMoveable(angleSize, new SpeedSettings { StartSpeed = settings.Speed }, direction, movingType, settings.PendulumAngle.Value);
	}
}

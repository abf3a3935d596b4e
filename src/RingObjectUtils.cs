/// <summary>
/// Angle helpers. GetOppositeRadius swaps Internal and External and maps Base to itself.
/// NormalizeAngle brings any angle into 0 to 360 by remainder, adding 360 to negatives.
/// AngleDistance folds the normalized difference to the shorter way round, so 350 and 10 give 340,
/// folded to 20.
/// </summary>
public static class RingObjectUtils
{
	public static RingRadiusType GetOppositeRadius(RingRadiusType radius)
	{
		switch (radius)
		{
			case RingRadiusType.Internal:
				return RingRadiusType.External;
			case RingRadiusType.External:
				return RingRadiusType.Internal;
			default:
				return RingRadiusType.Base;
		}
	}

	/// <summary>
	/// Shortest distance between two angles in degrees, 0..180.
	/// </summary>
	public static float AngleDistance(float first, float second)
	{
		float distance = NormalizeAngle(first - second);
		return distance > 180f ? 360f - distance : distance;
	}

	public static float NormalizeAngle(float angle)
	{
		angle %= 360f;
		return angle < 0f ? angle + 360f : angle;
	}
}

/// <summary>
/// Radii of a ring drawn at some index from the player's ring; Scale is relative to the player's ring.
/// </summary>
public struct RingParameters
{
	public float ExternalRadius;
	public float InternalRadius;
	public float Scale;

	public RingParameters(float externalRadius, float internalRadius, float scale)
	{
		ExternalRadius = externalRadius;
		InternalRadius = internalRadius;
		Scale = scale;
	}
}

/// <summary>
/// Outer radius and scale of a ring drawn at some index from the player's ring; Scale is relative to
/// the player's ring.
/// </summary>
public struct RingParameters
{
	public float ExternalRadius;
	public float Scale;

	public RingParameters(float externalRadius, float scale)
	{
		ExternalRadius = externalRadius;
		Scale = scale;
	}
}

using UnityEngine;

/// <summary>
/// Holds a ring's copy of the player's trail and keeps it under the player's sprite.
/// </summary>
public class PlayerTrailHolder : MonoBehaviour
{
	public ParticleSystem PlayerTrail;

	public void UpdatePosition(Transform player, Vector3 spriteLocalPosition, Vector3 offset)
	{
		transform.localPosition = player.localPosition;
		transform.localRotation = player.localRotation;
		transform.localScale = player.localScale;
		PlayerTrail.transform.localPosition = spriteLocalPosition + offset;
	}
}

using UnityEngine;

/// <summary>
/// Anything that belongs to a ring; attaching it to a new ring calls OnAttachedNewRing.
/// </summary>
public abstract class RingAttachedObject : MonoBehaviour
{
	private Ring parentRing;

	public virtual Ring ParentRing
	{
		get { return parentRing; }
		set
		{
			parentRing = value;
			OnAttachedNewRing();
		}
	}

	protected LevelSettings LevelSettings => GameManager.LevelSettings;

	protected virtual void OnAttachedNewRing()
	{
	}
}

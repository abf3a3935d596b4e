using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Something the player picks up by touching it (it leaves the ring); a missed pickup is not retried until the two have
/// stopped touching.
/// </summary>
public abstract class RingItem : RingObject
{
	private readonly List<RingObject> forbiddenTillCollide = new List<RingObject>();

	public bool Activate(float cancelChance, SoundType sound)
	{
		if (Random.value < cancelChance)
		{
			return false;
		}
		Singleton<AudioManager>.Instance.PlaySound(sound);
		ParentRing.DetachFromRing(this);
		Destroy(gameObject);
		OnActivated();
		return true;
	}

	protected abstract void OnActivated();

	public void AddForbiddenTillCollideObject(RingObject obj)
	{
		forbiddenTillCollide.Add(obj);
	}

	protected override bool CanCollideWith(RingObject other)
	{
		return !forbiddenTillCollide.Contains(other);
	}

	public override void UpdateRAObject()
	{
		base.UpdateRAObject();
		forbiddenTillCollide.RemoveAll(obj => obj == null || !obj.Overlaps(this));
	}
}

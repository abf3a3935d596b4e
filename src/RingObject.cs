using UnityEngine;

/// <summary>
/// An object placed on a ring wall (or across the band) at an angle: 0 degrees is the top, angles
/// grow clockwise. The root sits on the wall and is turned so that local Y points outward; the main
/// sprite is shifted into the band.
/// </summary>
public abstract class RingObject : ScaleAnimationSupported
{
	[SerializeField]
	protected float AngleSize = 10f;

	[SerializeField]
	protected SpriteRenderer MainSprite;

	public GameObject VisualBlock;

	private float anglePosition;

	public float AnglePosition
	{
		get { return anglePosition; }
		protected set { anglePosition = RingObjectUtils.NormalizeAngle(value); }
	}

	public virtual float ActualAngleSize => AngleSize;

	public RingRadiusType RingRadiusType { get; protected set; }

	/// <summary>
	/// Two-sided objects span the band: they meet objects on both walls and in flight.
	/// </summary>
	public virtual bool IsTwoSided => false;

	/// <summary>
	/// While true a tween drives the position, so ring updates leave it alone.
	/// </summary>
	protected virtual bool IsAnimating { get; set; }

	public void Place(Ring ring, RingRadiusType radius, float angle)
	{
		RingRadiusType = radius;
		AnglePosition = angle;
		ring.AttachToRing(this);
	}

	public void SetRingRadius(RingRadiusType radius)
	{
		RingRadiusType = radius;
	}

	public void SetPosition(float angle)
	{
		AnglePosition = angle;
		UpdatePosition();
	}

	public bool IsCollide(RingObject other)
	{
		return Overlaps(other) && CanCollideWith(other) && other.CanCollideWith(this);
	}

	/// <summary>
	/// Same ring, angular overlap and a shared side. A hole's wall is chosen by the caller (the
	/// player checks the wall it jumps to), so holes meet any side.
	/// </summary>
	public bool Overlaps(RingObject other)
	{
		if (other.ParentRing != ParentRing || RingObjectUtils.AngleDistance(AnglePosition, other.AnglePosition) >= (ActualAngleSize + other.ActualAngleSize) / 2f)
		{
			return false;
		}
		if (IsTwoSided || other.IsTwoSided || this is Hole || other is Hole)
		{
			return true;
		}
		return RingRadiusType != RingRadiusType.Base && RingRadiusType == other.RingRadiusType;
	}

	protected virtual bool CanCollideWith(RingObject other)
	{
		return true;
	}

	public void HandleCollision(RingObject other)
	{
		if (other is Hole hole)
		{
			OnCollision(hole);
		}
		else if (other is BaseEnemy enemy)
		{
			OnCollision(enemy);
		}
		else if (other is RingItem item)
		{
			OnCollision(item);
		}
	}

	protected virtual void OnCollision(Hole hole)
	{
	}

	protected virtual void OnCollision(BaseEnemy enemy)
	{
	}

	protected virtual void OnCollision(RingItem item)
	{
	}

	public virtual void UpdateRAObject()
	{
		UpdatePosition();
	}

	public void UpdatePosition()
	{
		transform.localPosition = CalculateMainTransformPosition(RingRadiusType, AnglePosition, false);
		transform.localRotation = Quaternion.Euler(0f, 0f, -AnglePosition);
		MainSprite.transform.localPosition = new Vector3(0f, CalculateSpriteOffset(RingRadiusType), MainSprite.transform.localPosition.z);
	}

	/// <summary>
	/// The wall point at the angle; target uses the ring's radii after its running scale animation.
	/// </summary>
	public Vector3 CalculateMainTransformPosition(RingRadiusType radius, float angle, bool target)
	{
		float distance = ParentRing.GetRadius(radius, target);
		float radians = angle * Mathf.Deg2Rad;
		return new Vector3(Mathf.Sin(radians) * distance, Mathf.Cos(radians) * distance, transform.localPosition.z);
	}

	/// <summary>
	/// Local shift that puts the sprite inside the band, touching the wall.
	/// </summary>
	public float CalculateSpriteOffset(RingRadiusType radius)
	{
		float halfSize = Ring.BaseRadius * AngleSize * Mathf.Deg2Rad / 2f;
		switch (radius)
		{
			case RingRadiusType.External:
				return -halfSize;
			case RingRadiusType.Internal:
				return halfSize;
			default:
				return 0f;
		}
	}

	/// <summary>
	/// Takes the ring's scale (and its position unless a tween drives it).
	/// </summary>
	public void FollowRing()
	{
		SetScale(ParentRing.ActualScale, false);
		if (!IsAnimating)
		{
			UpdatePosition();
		}
	}

	public virtual void SetSortingOrder(int newOrder)
	{
		MainSprite.sortingOrder = newOrder;
	}

	protected override void OnAttachedNewRing()
	{
		SetScale(ParentRing.ActualScale, false);
		SetSortingOrder(ParentRing.SortingOrder + 1);
	}

	protected override void ApplyNewAnimationParameters()
	{
		transform.localScale = new Vector3(ActualScale, ActualScale, 1f);
	}
}

/*
 * Manages one ring: it keeps its attached objects, draws its band and rebuilds the wall arcs on
 * both sides around open holes. Init sets the theme, sorting order and starting scale without
 * animation. UpdateRing then runs each object's update and redraws the walls every frame. When the
 * inherited scale animation changes the ring, ApplyNewAnimationParameters resizes the band and
 * walls and makes each object follow. Rings link to their neighbours through NextRing and
 * PreviousRing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A band between an outer (External) and an inner (Internal) wall. Its scale is its radius relative
/// to the player's ring; the band and the wall arcs between holes are RingSegments.
/// </summary>
public class Ring : ScaleColorAnimationSupported
{
	public const float BaseRadius = 2.4f;
	private const float InternalRadiusRatio = 0.72f;
	private const float WallWidth = 0.04f;

	[SerializeField]
	private RingSegment Band;

	[SerializeField]
	private RingSegment WallSegmentTemplate;

	private readonly List<RingObject> objects = new List<RingObject>();
	private readonly List<RingSegment> externalWall = new List<RingSegment>();
	private readonly List<RingSegment> internalWall = new List<RingSegment>();

	public Ring NextRing { get; set; }

	public Ring PreviousRing { get; set; }

	public int IndexFromStart { get; private set; }

	public int AbsoluteIndex { get; private set; }

	/// <summary>
	/// Spaced by 10 so objects on the ring can sort just above it; RingObject uses this order plus
	/// 1.
	/// </summary>
	public int SortingOrder => AbsoluteIndex * 10;

	public GameTheme Theme { get; private set; }

	public PlayerTrailHolder PlayerTrailHolder { get; private set; }

	public float ExternalRadius => BaseRadius * ActualScale;

	public float InternalRadius => ExternalRadius * InternalRadiusRatio;

	public static RingParameters GetRingParameters(int relativeIndex)
	{
		// Each step inward multiplies by 0.72; index 2 gives scale 0.5184 and radius about 1.244,
		// and negative indices give larger outer rings.
		float scale = Mathf.Pow(InternalRadiusRatio, relativeIndex);
		return new RingParameters(BaseRadius * scale, scale);
	}

	public void Init(int indexFromStart, int absoluteIndex, GameTheme theme, PlayerTrailHolder trailTemplate, float scale)
	{
		IndexFromStart = indexFromStart;
		AbsoluteIndex = absoluteIndex;
		Theme = theme;
		if (trailTemplate != null)
		{
			PlayerTrailHolder = Instantiate(trailTemplate, transform);
		}
		Band.SortingLayer = ApplicationManager.GameRingsSortingLayer;
		Band.SortingOrder = SortingOrder;
		Band.SetFullEllipse(0f, theme.RingColor);
		SetScaleColor(scale, theme.RingColor, false);
	}

	public void AttachToRing(RingObject obj, bool withUpdatePosition = true)
	{
		// The object leaves its old ring's list first, so it is listed on one ring only.
		if (obj.ParentRing != null)
		{
			obj.ParentRing.DetachFromRing(obj);
		}
		objects.Add(obj);
		obj.transform.SetParent(transform, false);
		// Setting ParentRing runs OnAttachedNewRing, which takes this ring's scale and sorting
		// order; UpdatePosition then needs the ring to be set.
		obj.ParentRing = this;
		if (withUpdatePosition)
		{
			obj.UpdatePosition();
		}
	}

	public void DetachFromRing(RingObject obj)
	{
		objects.Remove(obj);
	}

	public IEnumerable<T> GetRingObjects<T>() where T : RingObject
	{
		return objects.OfType<T>();
	}

	public IEnumerable<Hole> GetInternalHoles()
	{
		return GetRingObjects<Hole>().Where(h => h.RingRadiusType == RingRadiusType.Internal);
	}

	public IEnumerable<Hole> GetExternalHoles()
	{
		return GetRingObjects<Hole>().Where(h => h.RingRadiusType == RingRadiusType.External);
	}

	public float GetRadius(RingRadiusType radius, bool target)
	{
		// With target true the radius comes from targetScale instead of the current ActualScale.
		float external = target ? BaseRadius * targetScale : ExternalRadius;
		switch (radius)
		{
			case RingRadiusType.External:
				return external;
			case RingRadiusType.Internal:
				return external * InternalRadiusRatio;
			default:
				// Base is the middle of the band; an outer radius of 2.4 gives 2.4 × 1.72 / 2 =
				// 2.064.
				return external * (1f + InternalRadiusRatio) / 2f;
		}
	}

	public void UpdateRing()
	{
		// Iterates over a copy because updates can remove objects, as a picked-up RingItem
		// detaches itself.
		foreach (RingObject obj in objects.ToList())
		{
			obj.UpdateRAObject();
		}
		UpdateWalls();
	}

	public void PlayShieldAnimation()
	{
		// Fades the band from the wall colour back to the ring colour over 0.3 seconds.
		LeanTween.value(gameObject, (float value) =>
		{
			ActualColor = Color.Lerp(Theme.WallColor, Theme.RingColor, value);
			Band.SetSegmentWidthColor(ExternalRadius - InternalRadius, ActualColor);
		}, 0f, 1f, 0.3f);
	}

	protected override void ApplyNewAnimationParameters()
	{
		Band.transform.localScale = Vector3.one * GetRadius(RingRadiusType.Base, false);
		Band.SetSegmentWidthColor(ExternalRadius - InternalRadius, ActualColor);
		UpdateWalls();
		foreach (RingObject obj in objects)
		{
			obj.FollowRing();
		}
	}

	private void UpdateWalls()
	{
		UpdateWall(externalWall, RingRadiusType.External);
		UpdateWall(internalWall, RingRadiusType.Internal);
	}

	/// <summary>
	/// One arc from each open hole's right edge to the next hole's left edge; a full circle without holes.
	/// </summary>
	private void UpdateWall(List<RingSegment> segments, RingRadiusType side)
	{
		// Only open holes count, sorted by angle so each arc runs from one hole to the next one
		// clockwise.
		List<Hole> holes = GetRingObjects<Hole>().Where(h => h.RingRadiusType == side && h.ActualAngleSize > 0f).OrderBy(h => h.AnglePosition).ToList();
		List<RingSegmentInfo> arcs = new List<RingSegmentInfo>();
		if (holes.Count == 0)
		{
			arcs.Add(new RingSegmentInfo(0f, 360f));
		}
		for (int i = 0; i < holes.Count; i++)
		{
			// Holes at 90 and 270, each 20 wide, give arcs 100 to 260 and 280 to 80, the last one
			// wrapping past 0; a single hole gives one arc from its right edge round to its own
			// left edge.
			arcs.Add(new RingSegmentInfo(holes[i].AngleRightPoint, holes[(i + 1) % holes.Count].AngleLeftPoint));
		}
		// Segments are pooled: new ones are made only when more arcs are needed, and extras are
		// hidden rather than destroyed.
		while (segments.Count < arcs.Count)
		{
			RingSegment segment = Instantiate(WallSegmentTemplate, transform);
			segment.SortingLayer = ApplicationManager.GameWallsSortingLayer;
			segment.SortingOrder = SortingOrder;
			segment.SetSegmentWidthColor(WallWidth, Theme.WallColor);
			segments.Add(segment);
		}
		for (int i = 0; i < segments.Count; i++)
		{
			segments[i].gameObject.SetActive(i < arcs.Count);
			if (i < arcs.Count)
			{
				segments[i].SetSegmentAngles(arcs[i]);
				segments[i].transform.localScale = Vector3.one * GetRadius(side, false);
			}
		}
	}
}

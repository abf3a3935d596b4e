/*
 * Describes arcs of a unit ring in degrees and draws them with a LineRenderer, one point per
 * degree. RingSegmentInfo holds an angle pair normalized so the finish comes after the start.
 * RingSegment rebuilds its points only when the angles change. Each point is (sin, cos) of its
 * angle, so 0 degrees is at the top and angles grow clockwise.
 */
using UnityEngine;

public class RingSegmentInfo
{
	public float StartAngle { get; private set; }
	public float FinishAngle { get; private set; }

	public RingSegmentInfo(float startAngle, float finishAngle)
	{
		StartAngle = startAngle;
		FinishAngle = finishAngle;
		Normalize();
	}

	public void UpdateAngles(float startAngle, float finishAngle)
	{
		StartAngle = startAngle;
		FinishAngle = finishAngle;
		Normalize();
	}

	private void Normalize()
	{
		// A finish at or before the start wraps by one turn: 350 and 10 become 350 and 370, and
		// equal angles give a full 360 span.
		if (FinishAngle <= StartAngle)
			FinishAngle += 360.0f;
	}

	public RingSegmentInfo MakeCopy()
	{
		return new RingSegmentInfo(StartAngle, FinishAngle);
	}
}


public class RingSegment : MonoBehaviour
{
	public float StartAngle { get; private set; }
	public float FinishAngle { get; private set; }
	public Color Color 
	{ 
		get { return LineRenderer.startColor; } 
		private set { LineRenderer.startColor = value;
			LineRenderer.endColor = value; }
	}
	public float Width 
	{ 
		get { return LineRenderer.widthMultiplier; } 
		private set { LineRenderer.widthMultiplier = value; }
	}
	public int SortingOrder
	{
		get { return LineRenderer.sortingOrder; }
		set { LineRenderer.sortingOrder = value; }
	}
	public string SortingLayer
	{
		get { return LineRenderer.sortingLayerName; }
		set { LineRenderer.sortingLayerName = value; }
	}

	[SerializeField] private LineRenderer LineRenderer;

	/// <summary>
	/// Angles are used as given, without normalizing; the RingSegmentInfo overload passes
	/// normalized ones. Both angles start at 0, so a first call with 0 and 0 rebuilds nothing.
	/// </summary>
	public void SetSegmentAngles(float startAngle, float finishAngle)
	{
		if (startAngle != StartAngle || finishAngle != FinishAngle)
		{
			StartAngle = startAngle;
			FinishAngle = finishAngle;
			RebuildPoints();
		}
	}

	public void SetSegmentAngles(RingSegmentInfo segmentInfo)
	{
		SetSegmentAngles(segmentInfo.StartAngle, segmentInfo.FinishAngle);
	}

	public void SetSegmentWidthColor(float width, Color color)
	{
		Width = width;
		Color = color;
	}

	public void SetFullEllipse(float width, Color color, bool points360 = false)
	{
		// Finish 361 builds 362 points, one past a full turn; with points360 it stops at 360,
		// giving 361 points.
		SetSegmentAngles(0.0f, points360 ? 360 : 361);
		SetSegmentWidthColor(width, color);
	}

	private void RebuildPoints()
	{
		// One point per whole degree plus the end point: 0 to 361 gives 362 positions.
		LineRenderer.positionCount = (int)(FinishAngle - StartAngle) + 1;
		int i = 0;
		for (float angle = StartAngle; angle <= FinishAngle; ++angle)
		{
			// Grows the count if float stepping yields more points than were computed.
			if (i == LineRenderer.positionCount)
				LineRenderer.positionCount++;

			float sin = Mathf.Sin(Mathf.Deg2Rad * angle);
			float cos = Mathf.Cos(Mathf.Deg2Rad * angle);
			LineRenderer.SetPosition(i, new Vector3(sin, cos, 0.0f));
			++i;
		}
	}
}

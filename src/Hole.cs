/*
 * Animates a gap in a ring wall whose opening fraction, from 0 closed to 1 open, scales its
 * angular width. InitHole reads the level settings and picks one of three behaviours: cycling open
 * and shut on timers, staying closed until the player has spent long enough on this ring, or
 * staying open. Each UpdateRAObject first moves the fraction toward its target at the rate set by
 * ChangeTo, and only once it arrives runs the timer or manual-open logic. Close cancels both
 * behaviours and shuts the gap.
 */
using UnityEngine;

/// <summary>
/// A gap in a ring wall; its width follows its open state (closed = 0). Internal holes lead to the
/// next ring, external ones to the previous ring.
/// </summary>
public class Hole : RingObject
{
	[SerializeField]
	private Transform CenterMarker;

	private float openness;
	private float targetOpenness;
	private float changeSpeed;
	private bool autoChange;
	private bool manualOpen;
	private float timer;
	private float playerOnRingTime;

	public bool IsFinal { get; private set; }

	/// <summary>
	/// A locked hole (final hole waiting for the remote key or the coins) stays closed.
	/// </summary>
	public bool Locked { get; set; }

	/// <summary>
	/// Locked wins over openness, so a locked hole has zero width whatever its animation state.
	/// </summary>
	public override float ActualAngleSize => Locked ? 0f : AngleSize * openness;

	public float AngleLeftPoint => RingObjectUtils.NormalizeAngle(AnglePosition - ActualAngleSize / 2f);

	public float AngleRightPoint => RingObjectUtils.NormalizeAngle(AnglePosition + ActualAngleSize / 2f);

	public Transform GetCenterMarker()
	{
		return CenterMarker;
	}

	public void InitHole(float size, bool isFinal)
	{
		LevelSettings level = LevelSettings;
		AngleSize = size;
		IsFinal = isFinal;
		// The mode matches either All or the value for this hole's kind, final or common.
		autoChange = level.HolesAutoChangeState == HoleAutoChangeStateMode.All
			|| level.HolesAutoChangeState == (isFinal ? HoleAutoChangeStateMode.FinalHole : HoleAutoChangeStateMode.CommonHoles);
		// Manual opening is considered only when auto change is off, so a hole never has both
		// behaviours.
		manualOpen = !autoChange && (level.HolesManualOpen == HoleManualOpenMode.All
			|| level.HolesManualOpen == (isFinal ? HoleManualOpenMode.FinalHole : HoleManualOpenMode.CommonHoles));
		if (autoChange)
		{
			HoleAutoChangeStateInitialState initial = isFinal ? level.FinalHoleAutoChangeStateInitialState : level.HolesAutoChangeStateInitialState;
			openness = initial == HoleAutoChangeStateInitialState.Opened ? 1f : 0f;
			// The first toggle waits for the start delay, read once per init from its rolled
			// interval.
			timer = (isFinal ? level.FinalHoleAutoChangeStateStartDelay : level.HolesAutoChangeStateStartDelay).Value;
		}
		else
		{
			// Manually opened holes start closed; holes with neither behaviour start fully open.
			openness = manualOpen ? 0f : 1f;
		}
		targetOpenness = openness;
	}

	public void Close()
	{
		autoChange = false;
		manualOpen = false;
		ChangeTo(0f, LevelSettings.HolesManualClosingTime);
	}

	public override void UpdateRAObject()
	{
		base.UpdateRAObject();
		// While openness is moving, the timers and manual-open checks are paused, so the next
		// state's time only counts once the change is complete.
		if (openness != targetOpenness)
		{
			openness = Mathf.MoveTowards(openness, targetOpenness, changeSpeed * Time.deltaTime);
			return;
		}
		if (autoChange)
		{
			UpdateAutoChange();
		}
		else if (manualOpen)
		{
			UpdateManualOpen();
		}
	}

	private void UpdateAutoChange()
	{
		timer -= Time.deltaTime;
		if (timer > 0f)
		{
			return;
		}
		LevelSettings level = LevelSettings;
		// MoveTowards lands exactly on the target, so after a finished close the openness is
		// exactly 0 and the hole opens next.
		bool opening = openness == 0f;
		ChangeTo(opening ? 1f : 0f, IsFinal ? level.FinalHoleAutoChangeStateChangeTime : level.HolesAutoChangeStateChangeTime);
		if (opening)
		{
			timer = IsFinal ? level.FinalHoleAutoChangeStateOpenedTime : level.HolesAutoChangeStateOpenedTime;
		}
		else
		{
			timer = IsFinal ? level.FinalHoleAutoChangeStateClosedTime : level.HolesAutoChangeStateClosedTime;
		}
	}

	private void UpdateManualOpen()
	{
		if (Singleton<GameManager>.Instance.PlayerRing != ParentRing)
		{
			return;
		}
		playerOnRingTime += Time.deltaTime;
		// The time adds up only on frames where the player is on this ring; once it reaches the
		// delay, manualOpen is cleared so the hole opens a single time.
		if (playerOnRingTime >= (IsFinal ? LevelSettings.FinalHoleManualOpenDelay : LevelSettings.HolesManualOpenDelay))
		{
			manualOpen = false;
			ChangeTo(1f, IsFinal ? LevelSettings.FinalHoleManualOpeningTime : LevelSettings.HolesManualOpeningTime);
		}
	}

	private void ChangeTo(float target, float time)
	{
		targetOpenness = target;
		// The speed is the fraction per second, so a time of 0.5 gives 2 and a full open takes
		// half a second; zero or negative time makes the change instant.
		changeSpeed = time > 0f ? 1f / time : float.MaxValue;
	}

	protected override bool CanCollideWith(RingObject other)
	{
		// A hole with zero width, closed or locked, meets nothing.
		return ActualAngleSize > 0f;
	}
}

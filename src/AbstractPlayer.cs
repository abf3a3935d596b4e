/*
 * Drives a player object that runs around a ring and jumps between its inner and outer sides, or
 * through a hole onto the neighbouring ring. Jump picks between a plain jump and a two-phase hole
 * jump, and subclasses supply the animations, calling back when each animation ends. The
 * IsAnimating setter replays one queued jump after an animation finishes. Attaching to a new ring
 * feeds progress scoring, speed increase and GameManager notifications. A god-mode timer is ticked
 * from UpdateRAObject and makes enemy hits ignored.
 */
using SmartLocalization;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractPlayer : MoveableRingObject
{
	[Header("Player Item Parameters")]
	public Sprite Icon;

	public string DescriptionKey;

	public bool IsSpecial;

	public bool DisabledForPurchase;

	public bool PurchaseForMoney;

	public InAppManager.InAppItem PurchaseType;

	public bool PurchaseForSubscription;

	[SerializeField]
	public PlayerSpecialAbility SpecialAbility;

	/// <summary>
	/// Chance passed to a coin's Activate, used only when the ability is CoinsMiss.
	/// </summary>
	[SerializeField]
	protected float CoinMissChance;

	public int Price = 1;

	[Header("Player Specific Parameters")]
	[SerializeField]
	protected float PersonalSpeedCoef = 1f;

	[Header("Player Custom Sounds")]
	[SerializeField]
	protected SoundType JumpSound = SoundType.CommonJump;

	[SerializeField]
	protected SoundType HoleSound = SoundType.CommonHole;

	[SerializeField]
	protected SoundType LoseSound = SoundType.CommonLose;

	[SerializeField]
	protected SoundType RecallSound = SoundType.CommonRecall;

	[SerializeField]
	protected SoundType CoinSound = SoundType.CommonCoin;

	/// <summary>
	/// Zero means no god mode, a positive value is seconds left, and a negative value (the
	/// SetGodMode default) means god mode that never counts down.
	/// </summary>
	private float godModeTimer;

	/// <summary>
	/// Set when Jump is called mid-animation; several calls during one animation still queue only
	/// one jump.
	/// </summary>
	private bool lazyJump;

	public string PlayerId => base.gameObject.name;

	protected Ring PreviousRing { get; private set; }

	public override Ring ParentRing
	{
		set
		{
			// Records the ring being left so OnAttachedNewRing can tell whether the move went
			// forward.
			PreviousRing = ParentRing;
			base.ParentRing = value;
		}
	}

	public int MaxRingIndex { get; protected set; }

	public bool IsGodMode => godModeTimer != 0f;

	public Hole LastUsedHole { get; protected set; }

	public virtual PlayerTrailHolder PlayerTrailHolder => null;

	protected override bool IsAnimating
	{
		get
		{
			return base.IsAnimating;
		}
		set
		{
			base.IsAnimating = value;
			// Replays a jump requested during the animation as soon as the animation ends.
			if (!value && lazyJump)
			{
				lazyJump = false;
				Jump();
			}
		}
	}

	public bool IsMorfer => PlayerId == "Morfer";

	public bool IsPlayerWithShield
	{
		get
		{
			if (SpecialAbility != PlayerSpecialAbility.ShieldX1 && SpecialAbility != PlayerSpecialAbility.ShieldX2)
			{
				return SpecialAbility == PlayerSpecialAbility.ShieldX3;
			}
			return true;
		}
	}

	public abstract void StartMoveAnimation();

	public abstract void StopMoveAnimation();

	protected abstract void StartGodModeAnimation();

	protected abstract void StopGodModeAnimation();

	public abstract void AnimateDeath(Action callback);

	public abstract void AnimateRecall(Action callback);

	protected abstract void AnimateJump(Vector3 finishPositionTransform, Vector3 finishPositionSprite, Action callback);

	public virtual void InitPlayer()
	{
		InitMoveable(GameSettings.PlayerStandartAngleSize, LevelSettings.PlayerSpeedSettings, RingMovingDirection.ClockWise, RingMovingType.Normal, 0f);
		// -1 marks that no ring has been reached yet; CheckForNewRing records the first ring
		// without scoring.
		MaxRingIndex = -1;
		LastUsedHole = null;
		godModeTimer = 0f;
		lazyJump = false;
	}

	protected override void InitSpeedValues()
	{
		// Scales both limits by the personal coefficient, e.g. start speed 80 with coefficient
		// 1.25 gives 100.
		StartSpeed = SpeedSettings.StartSpeed.Value * PersonalSpeedCoef;
		MaxSpeed = SpeedSettings.MaxSpeed * PersonalSpeedCoef;
	}

	public void Jump()
	{
		if (Singleton<GameManager>.Instance.GameState != GameState.Playing)
		{
			return;
		}
		if (ParentRing.NextRing == null)
		{
			return;
		}
		if (IsAnimating)
		{
			lazyJump = true;
			return;
		}
		RingRadiusType oppositeRadius = RingObjectUtils.GetOppositeRadius(base.RingRadiusType);
		// The landing angle is a fixed step ahead, scaled by the numeric value of the moving
		// direction.
		float nextAnglePosition = AnglePosition + GameSettings.JumpFixedAngle * (float)RingMovingDirection;
		if (IsJumpToHole(oppositeRadius, nextAnglePosition))
		{
			JumpThroughHoleStart(oppositeRadius, nextAnglePosition);
		}
		else
		{
			SimpleJump(oppositeRadius, nextAnglePosition);
		}
	}

	protected bool IsJumpToHole(RingRadiusType nextRadius, float nextAnglePosition)
	{
		IEnumerable<Hole> holes = ((nextRadius == RingRadiusType.External) ? ParentRing.GetExternalHoles() : ParentRing.GetInternalHoles());
		foreach (Hole hole in holes)
		{
			// A hole counts only if it collides with the player now and the landing angle is at
			// least half the player's size times the coefficient away from both hole edges; with
			// size 10 and coefficient 1 it must be 5 or more from each edge.
			if (IsCollide(hole) && Math.Min(RingObjectUtils.AngleDistance(hole.AngleLeftPoint, nextAnglePosition), RingObjectUtils.AngleDistance(hole.AngleRightPoint, nextAnglePosition)) >= ActualAngleSize / 2f * GameSettings.JumpThroughHoleMinimalAngleCoef)
			{
				return true;
			}
		}
		return false;
	}

	protected void SimpleJump(RingRadiusType nextRadius, float nextAnglePosition)
	{
		Vector3 finishPositionTransform = CalculateMainTransformPosition(nextRadius, nextAnglePosition, true);
		Vector3 finishPositionSprite = new Vector3(0f, CalculateSpriteOffset(nextRadius), MainSprite.transform.localPosition.z);
		IsAnimating = true;
		// The radius is held at Base during flight; the real target radius is applied only in the
		// completion callback.
		base.RingRadiusType = RingRadiusType.Base;
		Singleton<AudioManager>.Instance.PlaySound(JumpSound);
		AnimateJump(finishPositionTransform, finishPositionSprite, delegate
		{
			base.RingRadiusType = nextRadius;
			AnglePosition = nextAnglePosition;
			IsAnimating = false;
			UpdatePosition();
		});
	}

	protected void JumpThroughHoleStart(RingRadiusType nextRadius, float nextAnglePosition)
	{
		Vector3 finishPositionTransform = CalculateMainTransformPosition(nextRadius, nextAnglePosition, true);
		// The sprite offset is zero here so the first phase ends in the hole, between the two
		// sides.
		Vector3 finishPositionSprite = new Vector3(0f, 0f, MainSprite.transform.localPosition.z);
		IsAnimating = true;
		base.RingRadiusType = RingRadiusType.Base;
		Singleton<AudioManager>.Instance.PlaySound(JumpSound);
		AnimateJump(finishPositionTransform, finishPositionSprite, delegate
		{
			JumpThroughHoleFinish(nextRadius, nextAnglePosition);
		});
	}

	protected void JumpThroughHoleFinish(RingRadiusType nextRadius, float nextAnglePosition)
	{
		AnglePosition = nextAnglePosition;
		if (nextRadius == RingRadiusType.External)
		{
			// Going outward through a hole moves to the previous ring, going inward to the next
			// one; position is not updated yet because the second phase animates it.
			ParentRing.PreviousRing.AttachToRing(this, withUpdatePosition: false);
		}
		else
		{
			ParentRing.NextRing.AttachToRing(this, withUpdatePosition: false);
		}
		// The second phase lands one more fixed step ahead on the new ring, and the direction is
		// reversed once it lands.
		nextAnglePosition = AnglePosition + GameSettings.JumpFixedAngle * (float)RingMovingDirection;
		Vector3 finishPositionTransform = CalculateMainTransformPosition(nextRadius, nextAnglePosition, true);
		Vector3 finishPositionSprite = new Vector3(0f, CalculateSpriteOffset(nextRadius), MainSprite.transform.localPosition.z);
		AnimateJump(finishPositionTransform, finishPositionSprite, delegate
		{
			base.RingRadiusType = nextRadius;
			AnglePosition = nextAnglePosition;
			SwitchDirection();
			IsAnimating = false;
			UpdatePosition();
		});
	}

	public void SetGodMode(float time = -1f)
	{
		godModeTimer = time;
		StartGodModeAnimation();
	}

	protected void UpdateGodModeTimer()
	{
		// Only positive timers count down; once the timer drops below zero it is set to zero and
		// the blink animation stops.
		if (godModeTimer > 0f)
		{
			godModeTimer -= Time.deltaTime;
			if (godModeTimer < 0f)
			{
				godModeTimer = 0f;
				StopGodModeAnimation();
			}
		}
	}

	/// <summary>
	/// Empty override, so sorting order requests have no effect on players.
	/// </summary>
	public override void SetSortingOrder(int newOrder)
	{
	}

	public override void UpdateRAObject()
	{
		base.UpdateRAObject();
		UpdateGodModeTimer();
	}

	protected override void OnAttachedNewRing()
	{
		base.OnAttachedNewRing();
		CheckForNewRing();
		// Counts as forward when there was no previous ring or the new ring's absolute index is
		// higher.
		bool forward = PreviousRing == null || PreviousRing.AbsoluteIndex < ParentRing.AbsoluteIndex;
		Singleton<GameManager>.Instance.HandlePlayerRingChanged(forward);
	}

	protected void CheckForNewRing()
	{
		if (MaxRingIndex == -1)
		{
			MaxRingIndex = ParentRing.IndexFromStart;
		}
		else if ((MaxRingIndex < ParentRing.IndexFromStart && LevelSettings.LevelDirection == LevelDirectionMode.InsideRings) || (MaxRingIndex > ParentRing.IndexFromStart && LevelSettings.LevelDirection == LevelDirectionMode.OutsideRings))
		{
			MaxRingIndex = ParentRing.IndexFromStart;
			IncreaseSpeedByRing();
			Singleton<GameManager>.Instance.IncreasePlayerScore();
		}
		else
		{
			Singleton<AudioManager>.Instance.PlaySound(HoleSound);
		}
	}

	protected override void OnCollision(Hole hole)
	{
		base.OnCollision(hole);
		LastUsedHole = hole;
	}

	protected override void OnCollision(BaseEnemy enemy)
	{
		// Enemy hits outside the Playing state are ignored entirely, including the base handling.
		if (Singleton<GameManager>.Instance.GameState == GameState.Playing)
		{
			base.OnCollision(enemy);
			if (!IsGodMode)
			{
				// In Slowing mode a hit resets speed instead of ending the game.
				if (LevelSettings.PlayerCollideEnemyMode == PlayerCollideEnemyMode.Slowing)
				{
					ResetSpeed();
				}
				else
				{
					Singleton<GameManager>.Instance.LoseGame(LoseCause.EnemyCollide, true);
				}
			}
		}
	}

	protected override void OnCollision(RingItem item)
	{
		float cancelChance = ((item is Coin && SpecialAbility == PlayerSpecialAbility.CoinsMiss) ? CoinMissChance : 0f);
		// A failed activation marks the item as forbidden for this player until the collision
		// ends.
		if (!item.Activate(cancelChance, CoinSound))
		{
			item.AddForbiddenTillCollideObject(this);
		}
	}

	public SoundType GetHoleSound()
	{
		return HoleSound;
	}

	public SoundType GetCoinSound()
	{
		return CoinSound;
	}

	public int GetNumber()
	{
		// One-based position in the players list; a player not in the list gets 0.
		return Singleton<ThemesPlayersManager>.Instance.Players.IndexOf(this) + 1;
	}

	public string GetDescription()
	{
		// Returns an empty string when the localization key is missing.
		return LanguageManager.Instance.HasKey(DescriptionKey) ? LanguageManager.Instance.GetTextValue(DescriptionKey) : string.Empty;
	}

	public void FillIcon(Image iconImage)
	{
		// With no icon the image object is hidden rather than left showing a previous sprite.
		if (Icon == null)
		{
			iconImage.gameObject.SetActive(value: false);
			return;
		}
		iconImage.gameObject.SetActive(value: true);
		iconImage.sprite = Icon;
	}
}

/*
 * Implements the sprite-based player visuals: movement animator, orientation flips, a blinking
 * transparency effect for god mode, and death and recall animations built on LeanTween. InitPlayer
 * must run first, because SaveColors captures the normal color, scale and rotation that later
 * restores rely on. Jumps tween the whole object and the sprite separately, and on each new ring
 * the player switches to that ring's trail holder, which is shown or hidden every frame according
 * to the game state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CommonPlayer : AbstractPlayer
{
	[Header("Player Visual Parameters")]
	[SerializeField]
	protected bool Oriented;

	[SerializeField]
	protected Sprite NormalSprite;

	[SerializeField]
	protected Animator MoveAnimator;

	[SerializeField]
	protected Sprite DeathSprite;

	[SerializeField]
	protected Color DeathSpriteColor;

	[SerializeField]
	protected ParticleSystem DeathEffect;

	[SerializeField]
	protected float DeathTime;

	[SerializeField]
	protected bool NoRotateDeathSprite;

	[SerializeField]
	protected PlayerTrailHolder PlayerTrailHolderTemplate;

	[SerializeField]
	protected Vector3 PlayerTrailHolderOffset;

	/// <summary>
	/// The trail holder of the current ring, as opposed to the serialized template returned by
	/// PlayerTrailHolder.
	/// </summary>
	protected PlayerTrailHolder PlayerTrailHolderAttached;

	protected Color mainSpriteNormalColor;

	protected Color mainSpriteGodModeColor;

	/// <summary>
	/// Holds the latest pending blink call so it can be cancelled.
	/// </summary>
	protected LTDescr godModeAnimation;

	protected Vector3 mainSpriteNormalScale;

	protected Quaternion mainSpriteNormalRotation;

	public override PlayerTrailHolder PlayerTrailHolder => PlayerTrailHolderTemplate;

	public override void InitPlayer()
	{
		base.InitPlayer();
		SaveColors();
	}

	protected void SaveColors()
	{
		if (MainSprite != null)
		{
			mainSpriteNormalColor = MainSprite.color;
			// God-mode color keeps the RGB and multiplies alpha by 0.4, e.g. alpha 1 becomes 0.4.
			mainSpriteGodModeColor = new Color(mainSpriteNormalColor.r, mainSpriteNormalColor.g, mainSpriteNormalColor.b, mainSpriteNormalColor.a * 0.4f);
			mainSpriteNormalScale = MainSprite.transform.localScale;
			mainSpriteNormalRotation = MainSprite.transform.localRotation;
		}
	}

	public override void StartMoveAnimation()
	{
		MainSprite.sprite = NormalSprite;
		MainSprite.color = mainSpriteNormalColor;
		UpdateOrientation();
		if (MoveAnimator != null)
		{
			MoveAnimator.enabled = true;
		}
	}

	public override void StopMoveAnimation()
	{
		if (MoveAnimator != null)
		{
			MoveAnimator.enabled = false;
		}
		MainSprite.sprite = NormalSprite;
	}

	protected override void StartGodModeAnimation()
	{
		// The null check keeps a second SetGodMode call from starting a second blink chain.
		if (godModeAnimation == null)
		{
			SetGodModeColor(recursive: true);
		}
	}

	protected override void StopGodModeAnimation()
	{
		if (godModeAnimation != null)
		{
			LeanTween.cancel(godModeAnimation.uniqueId);
		}
		godModeAnimation = null;
		SetNormalColor();
	}

	protected void SetNormalColor(bool recursive = false)
	{
		if (MainSprite != null)
		{
			MainSprite.color = mainSpriteNormalColor;
		}
		if (recursive)
		{
			// SetNormalColor and SetGodModeColor schedule each other, alternating every blink
			// interval until StopGodModeAnimation cancels the stored call.
			godModeAnimation = LeanTween.delayedCall(GameSettings.GodModeBlinkTime, delegate
			{
				SetGodModeColor(recursive);
			});
		}
	}

	protected void SetGodModeColor(bool recursive = false)
	{
		if (MainSprite != null)
		{
			MainSprite.color = mainSpriteGodModeColor;
		}
		if (recursive)
		{
			godModeAnimation = LeanTween.delayedCall(GameSettings.GodModeBlinkTime, delegate
			{
				SetNormalColor(recursive);
			});
		}
	}

	public override void AnimateDeath(Action callback)
	{
		StopMoveAnimation();
		if (DeathSprite == null)
		{
			MainSprite.enabled = false;
		}
		else
		{
			MainSprite.sprite = DeathSprite;
			MainSprite.color = DeathSpriteColor;
			// The death sprite starts at zero scale and grows back to the saved normal scale over
			// 0.2 seconds.
			MainSprite.transform.localScale = Vector3.zero;
			if (NoRotateDeathSprite)
			{
				// Counter-rotates the sprite by the object's z rotation so the death sprite keeps
				// a fixed orientation.
				MainSprite.transform.localRotation = Quaternion.Euler(0f, 0f, 0f - base.transform.localRotation.eulerAngles.z);
			}
			LeanTween.scale(MainSprite.gameObject, mainSpriteNormalScale, 0.2f);
		}
		if (DeathEffect != null)
		{
			DeathEffect.gameObject.SetActive(value: true);
			DeathEffect.Play();
		}
		Singleton<AudioManager>.Instance.PlaySound(LoseSound);
		LeanTween.delayedCall(DeathTime, delegate
		{
			if (DeathEffect != null)
			{
				DeathEffect.Pause();
			}
			if (callback != null)
			{
				callback();
			}
		});
	}

	public override void AnimateRecall(Action callback)
	{
		if (DeathEffect != null)
		{
			DeathEffect.Play();
		}
		if (DeathSprite != null)
		{
			// Shrinks 0.1 seconds faster than DeathTime so the scale-down ends before the restore
			// below runs.
			LeanTween.scale(MainSprite.gameObject, Vector3.zero, DeathTime - 0.1f);
		}
		Singleton<AudioManager>.Instance.PlaySound(RecallSound);
		LeanTween.delayedCall(DeathTime, delegate
		{
			if (DeathEffect != null)
			{
				DeathEffect.Stop();
				DeathEffect.gameObject.SetActive(value: false);
			}
			MainSprite.enabled = true;
			// Restores the scale and rotation captured in SaveColors, undoing changes made by
			// AnimateDeath.
			MainSprite.transform.localScale = mainSpriteNormalScale;
			MainSprite.transform.localRotation = mainSpriteNormalRotation;
			StartMoveAnimation();
			// After a recall the player gets god mode for the duration given by the server config.
			SetGodMode(Singleton<ServerConfig>.Instance.Config.Game.GodModeAfterCollideTime);
			if (callback != null)
			{
				callback();
			}
		});
	}

	protected override void AnimateJump(Vector3 finishPositionTransform, Vector3 finishPositionSprite, Action callback)
	{
		// The object and its sprite are tweened over the same time; only the object tween calls
		// back, then orientation is refreshed for the new radius and direction.
		LeanTween.moveLocal(base.gameObject, finishPositionTransform, GameSettings.JumpAnimationTime).setOnComplete(delegate
		{
			if (callback != null)
			{
				callback();
			}
			UpdateOrientation();
		});
		LeanTween.moveLocal(MainSprite.gameObject, finishPositionSprite, GameSettings.JumpAnimationTime);
	}

	protected override void OnAttachedNewRing()
	{
		base.OnAttachedNewRing();
		UpdateOrientation();
		ChangeTrail();
	}

	protected void UpdateOrientation()
	{
		if (Oriented)
		{
			// On the external side the sprite is flipped vertically, and moving counter-clockwise
			// flips it horizontally.
			MainSprite.flipY = base.RingRadiusType == RingRadiusType.External;
			MainSprite.flipX = RingMovingDirection == RingMovingDirection.CounterClockWise;
		}
	}

	public override void UpdateRAObject()
	{
		base.UpdateRAObject();
		if (PlayerTrailHolderAttached != null)
		{
			bool playing = Singleton<GameManager>.Instance.GameState == GameState.Playing;
			// A hidden trail is shown and restarted when play begins; otherwise its active state
			// just follows whether the game is Playing.
			if (!PlayerTrailHolderAttached.PlayerTrail.gameObject.activeSelf && playing)
			{
				PlayerTrailHolderAttached.PlayerTrail.gameObject.SetActive(value: true);
				PlayerTrailHolderAttached.PlayerTrail.Play();
			}
			else
			{
				PlayerTrailHolderAttached.PlayerTrail.gameObject.SetActive(playing);
			}
			// The trail follows the player every frame, with the offset mirrored by ring side.
			PlayerTrailHolderAttached.UpdatePosition(base.transform, MainSprite.transform.localPosition, PlayerTrailHolderOffset * GetPlayerTrailHolderOffsetSign());
		}
	}

	protected override void ApplyNewAnimationParameters()
	{
		base.transform.localScale = new Vector3(ActualScale, ActualScale, 1f);
	}

	private void ChangeTrail()
	{
		if (PlayerTrailHolderAttached != null)
		{
			// The old trail is stopped but left active.
			PlayerTrailHolderAttached.PlayerTrail.Stop();
			PlayerTrailHolderAttached.PlayerTrail.gameObject.SetActive(value: true);
		}
		PlayerTrailHolderAttached = ParentRing.PlayerTrailHolder;
		if (PlayerTrailHolderAttached != null)
		{
			PlayerTrailHolderAttached.UpdatePosition(base.transform, MainSprite.transform.localPosition, PlayerTrailHolderOffset * GetPlayerTrailHolderOffsetSign());
			PlayerTrailHolderAttached.PlayerTrail.Play();
		}
	}

	private int GetPlayerTrailHolderOffsetSign()
	{
		// +1 on the external side and -1 on any other side.
		return (base.RingRadiusType == RingRadiusType.External) ? 1 : (-1);
	}
}

/*
 * Adds a limited number of shields to the common player: the ShieldX1/X2/X3 abilities give 1, 2 or
 * 3 shields, and each absorbed enemy hit consumes one, plays a shield effect and grants god mode
 * instead of the usual collision result.
 */
using System;
using UnityEngine;

public class CommonPlayerWithShield : CommonPlayer
{
	[SerializeField]
	protected ParticleSystem ShieldEffect;

	protected int shieldCount;

	public override void InitPlayer()
	{
		base.InitPlayer();
		if (SpecialAbility == PlayerSpecialAbility.ShieldX1)
		{
			shieldCount = 1;
		}
		else if (SpecialAbility == PlayerSpecialAbility.ShieldX2)
		{
			shieldCount = 2;
		}
		else if (SpecialAbility == PlayerSpecialAbility.ShieldX3)
		{
			shieldCount = 3;
		}
		else
		{
			shieldCount = 0;
		}
	}

	protected override void OnCollision(BaseEnemy enemy)
	{
		if (Singleton<GameManager>.Instance.GameState != GameState.Playing)
		{
			return;
		}
		// With ShieldX2, the first two hits outside god mode are absorbed; the third goes to the
		// base handling. During god mode no shield is spent.
		if (!IsGodMode && shieldCount > 0)
		{
			UseShield();
			return;
		}
		base.OnCollision(enemy);
	}

	protected virtual void UseShield()
	{
		shieldCount--;
		AnimateShieldActivation(null);
	}

	protected void AnimateShieldActivation(Action callback)
	{
		Singleton<AudioManager>.Instance.PlaySound(LoseSound);
		if (ShieldEffect != null)
		{
			ShieldEffect.Play();
		}
		ParentRing.PlayShieldAnimation();
		// God mode after a shield hit prevents the same enemy from consuming further shields right
		// away.
		SetGodMode(Singleton<ServerConfig>.Instance.Config.Game.GodModeAfterCollideTime);
		if (callback != null)
		{
			callback();
		}
	}
}

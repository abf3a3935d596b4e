/*
 * Runs a four-step tutorial as a chain of delayed calls over CurrentStepIndex. StartTutorial
 * schedules step 1. Each ShowStep pauses the game, shows the overlay, places highlight masks and
 * sets the localized text for its step. OnOverlayClicked resumes play and makes the player jump.
 * At index 1 or 2 it also schedules the next step, and at index 4 it finishes the tutorial. Step 3
 * advances only through OnPlayerRingChanged. Masks must hold at least three entries whenever the
 * next ring has three enemies.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public enum TutorialType
{
	Static,
	Dynamic
};

public class TutorialManager : MonoBehaviour
{
	public static TutorialType TutorialType = TutorialType.Static;

	/// <summary>
	/// Mask scale at multiplier 1. Each highlight multiplies it: 0.05 × 1.5 = 0.075 for the player
	/// pair, and 0.05 × 0.7 = 0.035 for an enemy.
	/// </summary>
	private const float BaseMaskScale = 0.05f;

	#region Fields
	[SerializeField]
	GameObject TutorialOverlay;

	[SerializeField]
	List<GameObject> Masks;

	[SerializeField]
	GameObject TutorialOverlayUI;
	[SerializeField]
	Text TutorialText;
	[SerializeField]
	Button TutorialButton;
	#endregion

	#region Properties
	public int CurrentStepIndex { get; private set; }
	#endregion

	#region TutorialStages
	public void StartTutorial()
	{
		LeanTween.delayedCall(GameSettings.TutorialFirstStepDelay, ShowStep1);
		// Index 0 matches no branch in OnOverlayClicked or OnPlayerRingChanged, so nothing
		// advances before ShowStep1 sets it to 1.
		CurrentStepIndex = 0;
	}

	public void OnOverlayClicked()
	{
		// The fake player is hidden and moved to the external radius at its current angle, so step
		// 2 shows it again in that new spot.
		if (CurrentStepIndex == 1)
		{
			Singleton<GameManager>.Instance.FakePlayer.SetVisible(false);
			Singleton<GameManager>.Instance.FakePlayer.SetRingRadius(RingRadiusType.External);
			Singleton<GameManager>.Instance.FakePlayer.SetPosition(Singleton<GameManager>.Instance.FakePlayer.AnglePosition);

			LeanTween.delayedCall(GameSettings.TutorialSecondStepDelay, ShowStep2);
		}
		else if (CurrentStepIndex == 2)
		{
			Singleton<GameManager>.Instance.DestroyFakePlayer();
			LeanTween.delayedCall(GameSettings.TutorialThirdStepDelay, ShowStep3);
		}
		else if (CurrentStepIndex == 4)
		{
			Singleton<GameManager>.Instance.FinishTutorial();
		}

		// Runs on every click and reports the index of the step being dismissed. The overlays are
		// hidden and play resumes only after this.
		Singleton<AnalyticsManager>.Instance.RegisterTutorialStepCompleted(CurrentStepIndex);

		TutorialOverlay.SetActive(false);
		TutorialOverlayUI.SetActive(false);
		Singleton<GameManager>.Instance.ResumeGameState();
		// At index 3 no branch matches, so the click only resumes play and jumps. Step 4 is
		// scheduled by OnPlayerRingChanged instead.
		Singleton<GameManager>.Instance.PlayerJump(true);
	}

	public void OnPlayerRingChanged()
	{
		// This runs on every ring change but only acts during step 3, so ring changes in the other
		// steps never schedule step 4. The index goes back to 0 until step 4 starts, as before step
		// 1, so later ring changes schedule it no more.
		if (CurrentStepIndex == 3)
		{
			CurrentStepIndex = 0;
			LeanTween.delayedCall(GameSettings.TutorialFouthStepDelay, ShowStep4);
		}
	}

	private void ShowStep1()
	{
		CurrentStepIndex = 1;

		Singleton<GameManager>.Instance.PauseGameState();
		TutorialOverlay.SetActive(true);
		TutorialOverlayUI.SetActive(true);

		Singleton<GameManager>.Instance.FakePlayer.SetVisible(true);

		DisableAllMasks();
		HighlightPlayers(Singleton<GameManager>.Instance.Player, Singleton<GameManager>.Instance.FakePlayer, Masks[0], 1.5f);

		TutorialText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("game_Tutorial_Text" + CurrentStepIndex);
		PrepareUIButton();
	}

	private void ShowStep2()
	{
		CurrentStepIndex = 2;

		Singleton<GameManager>.Instance.PauseGameState();
		TutorialOverlay.SetActive(true);
		TutorialOverlayUI.SetActive(true);

		Singleton<GameManager>.Instance.FakePlayer.SetVisible(true);

		DisableAllMasks();
		HighlightPlayers(Singleton<GameManager>.Instance.Player, Singleton<GameManager>.Instance.FakePlayer, Masks[0], 1.5f);

		TutorialText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("game_Tutorial_Text" + CurrentStepIndex);
		PrepareUIButton();
	}

	private void ShowStep3()
	{
		CurrentStepIndex = 3;

		Singleton<GameManager>.Instance.PauseGameState();
		TutorialOverlay.SetActive(true);
		TutorialOverlayUI.SetActive(true);

		DisableAllMasks();

		Ring ring = Singleton<GameManager>.Instance.PlayerRing;
		Hole hole = null;
		// Checks the player's ring and the next one and takes the first internal hole of each. The
		// scale 1/(i+1) gives 1 for the current ring and 0.5 for the next. A ring without such a
		// hole leaves its mask off.
		for (int i = 0; i < 2; i++)
		{
			hole = ring.GetInternalHoles().FirstOrDefault();
			if (hole != null)
				HighlightHole(hole, Masks[i], 1f / (i + 1));
			ring = ring.NextRing;
		}

		TutorialText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("game_Tutorial_Text" + CurrentStepIndex);
		PrepareUIButton();
	}

	private void ShowStep4()
	{
		CurrentStepIndex = 4;

		Singleton<GameManager>.Instance.PauseGameState();
		TutorialOverlay.SetActive(true);
		TutorialOverlayUI.SetActive(true);

		DisableAllMasks();

		Ring ring = Singleton<GameManager>.Instance.PlayerRing.NextRing;
		int maskIndex = 0;
		// Highlights at most three enemies of the next ring, using Masks[0], Masks[1] and Masks[2]
		// in order. Any further enemies get no mask.
		foreach (var enemy in ring.GetRingObjects<BaseEnemy>())
		{
			HighlightEnemy(enemy, Masks[maskIndex], 0.7f);
			maskIndex++;

			if (maskIndex >= 3)
				break;
		}

		TutorialText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("game_Tutorial_Text" + CurrentStepIndex);
		PrepareUIButton();
	}
	#endregion

	#region Masks
	private void DisableAllMasks()
	{
		foreach (var mask in Masks)
			mask.SetActive(false);
	}

	private void HighlightPlayers(AbstractPlayer player, FakePlayer fakePlayer, GameObject mask, float maskScale)
	{
		// Centres the mask halfway between the real and fake player so one circle covers both.
		mask.transform.position = Vector3.Lerp(player.VisualBlock.transform.position, fakePlayer.VisualBlock.transform.position, 0.5f);
		mask.transform.localScale = new Vector3(BaseMaskScale * maskScale, BaseMaskScale * maskScale, 1f);
		mask.SetActive(true);
	}

	private void HighlightHole(Hole hole, GameObject mask, float maskScale)
	{
		mask.transform.position = hole.GetCenterMarker().transform.position;
		mask.transform.localScale = new Vector3(BaseMaskScale * maskScale, BaseMaskScale * maskScale, 1f);
		mask.SetActive(true);
	}

	private void HighlightEnemy(BaseEnemy enemy, GameObject mask, float maskScale)
	{
		mask.transform.position = enemy.VisualBlock.transform.position;
		mask.transform.localScale = new Vector3(BaseMaskScale * maskScale, BaseMaskScale * maskScale, 1f);
		mask.SetActive(true);
	}
	#endregion

	private void PrepareUIButton()
	{
		// The button stays disabled for TutorialUIButtonActivationDelay seconds after each step
		// appears, so a tap in that window cannot dismiss the step.
		TutorialButton.interactable = false;
		LeanTween.delayedCall(GameSettings.TutorialUIButtonActivationDelay, () =>
		{
			TutorialButton.interactable = true;
		});
	}
}

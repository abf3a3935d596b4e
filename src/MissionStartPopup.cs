/*
 * Shows a mission's title, description and optional recommended player, then starts the mission
 * after the play button shrinks away. Show stores the mission that the later click handlers read,
 * so it must run before any of them. Tapping the recommended player makes that player the default
 * if it is already bought, then opens the player purchase popup in its recommend mode.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class MissionStartPopup : StandartPopup
{
	[SerializeField] private Text TitleText;
	[SerializeField] private Text DescriptionText;
	[SerializeField] private RectTransform PlayButton;
	
	[SerializeField] private GameObject RecommendedPlayerBlock;
	[SerializeField] private Image RecommendedPlayerIcon;
	[SerializeField] private Text RecommendedPlayerDescription;
	
	private LevelSettings mission;

	public void Show(LevelSettings mission)
	{
		this.mission = mission;

		TitleText.text = string.Format(LanguageManager.Instance.GetTextValue("missions_Mission_Title"), mission.GetNumber());
		DescriptionText.text = mission.GetDescription();

		// Full scale is restored here because OnPlayClicked shrinks the button to zero, and a
		// reopened popup would otherwise show it hidden.
		PlayButton.localScale = Vector3.one;
		
		// The block appears only when the mission names a recommended player that is not already
		// the default one.
		if (mission.RecommendedPlayer != null && PlayerData.DefaultPlayerId != mission.RecommendedPlayer.PlayerId)
		{
			FillRecommendedPlayer();
		}
		else
		{
			RecommendedPlayerBlock.SetActive(false);
		}

		Singleton<ViewManager>.Instance.ShowPopup(this);
	}
	
	private void FillRecommendedPlayer()
	{
		RecommendedPlayerBlock.SetActive(true);

		mission.RecommendedPlayer.FillIcon(RecommendedPlayerIcon);
		RecommendedPlayerDescription.text = mission.RecommendedPlayer.GetDescription();
	}

	public void OnPlayClicked()
	{
		Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);
		// The game screen opens and this popup closes only when the shrink tween completes.
		LeanTween.scale(PlayButton, Vector3.zero, GameSettings.PlayDownscaleTime).setOnComplete(() =>
		{
			ViewManager.GetScreen<GameScreen>().Show(mission);
			Singleton<ViewManager>.Instance.HidePopup(this, true);
		});
	}

	public void OnRecommendedPlayerClicked()
	{
		Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);
		
		// The player becomes the default only if it is owned and not already default; the purchase
		// popup opens in either case.
		if (PlayerData.DefaultPlayerId != mission.RecommendedPlayer.PlayerId && PlayerData.IsPlayerPurchased(mission.RecommendedPlayer.PlayerId))
		{
			PlayerData.DefaultPlayerId = mission.RecommendedPlayer.PlayerId;
		}
		
		var popup = ViewManager.GetPopup<PlayerPurchasePopup>();
		popup.Show(mission.RecommendedPlayer, true);
	}

	public override void OnBackClicked()
	{
		Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);
		Singleton<ViewManager>.Instance.HidePopup(this);
	}
}

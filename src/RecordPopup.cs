/*
 * Shows the hell or arcade record score with the matching horns or crown image, plays the record
 * sound and enables the background button 0.8 seconds later.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecordPopup : StandartPopup
{
	[SerializeField] private Text RecordScoreText;
	[SerializeField] private GameObject CrownImage;
	[SerializeField] private GameObject HornsImage;

	public void Show(bool isHell)
	{
		// Each branch sets both images, so a reused popup never shows the crown and the horns
		// together.
		if (isHell)
		{
			CrownImage.SetActive(false);
			HornsImage.SetActive(true);
			RecordScoreText.text = PlayerData.HellRecordScore.ToString();
		}
		else
		{
			CrownImage.SetActive(true);
			HornsImage.SetActive(false);
			RecordScoreText.text = PlayerData.ArcadeRecordScore.ToString();
		}
		
		Singleton<ViewManager>.Instance.ShowPopup(this);
		Singleton<AudioManager>.Instance.PlaySound(SoundType.RecordPopup);
		LeanTween.delayedCall(0.8f, () =>
		{
			Background.gameObject.GetComponent<Button>().enabled = true;
		});
	}
	
	public override void OnBackClicked()
	{
		Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);
		Singleton<ViewManager>.Instance.HidePopup(this);
	}
}

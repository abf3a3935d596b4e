/*
 * Decides when to ask for a rating using PlayerData.RateGameTime: MinValue means never asked,
 * MaxValue means never ask again, and any other value is the time of the last dismissal.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class RateGamePopup : StandartPopup
{
	private LTDescr timerAnimation;

	public bool IsTimeToShow()
	{
		//Falso if config doesnt indicate on
		if (!BuildConfigurator.Instance.Common.ShowRatePopup)
		{
			return false;
		}
		
		//Alredy clicks on rate
		var time = PlayerData.RateGameTime;
		if (time.Date.Equals(System.DateTime.MaxValue.Date))
		{
			return false;
		}
		
		//First
		if (time.Date.Equals(System.DateTime.MinValue.Date))
		{
			// On the first check the popup waits until the total play count reaches the server's
			// configured threshold.
			return PlayerData.TotalPlaysCount >= Singleton<ServerConfig>.Instance.Config.Game.RateGamePlaysCount;
		}

		// After a dismissal the popup is due on any day with a different day-of-year; for example,
		// if it is dismissed on day 40, it returns from day 41.
		return System.DateTime.Now.DayOfYear != time.DayOfYear;
	}
	
	public void Show()
	{
		Singleton<ViewManager>.Instance.ShowPopup(this);
		LeanTween.delayedCall(0.8f, () =>
		{
			// The background button is switched on only 0.8 seconds after the popup is shown.
			Background.gameObject.GetComponent<Button>().enabled = true;
		});
		
		Singleton<AnalyticsManager>.Instance.RegisterRatePopupOpened();
	}

	private void SetNextTime()
	{
		PlayerData.RateGameTime = System.DateTime.Now;
	}

	private void SetNotShowMore()
	{
		PlayerData.RateGameTime = System.DateTime.MaxValue;
	}
	
	
	public void OnRateClicked()
	{
		SetNotShowMore();

		LeanTween.delayedCall(0.1f, () =>
		{
			Application.OpenURL(BuildConfigurator.Instance.Common.RateUri);
			OnBackClicked();
		});
		
		Singleton<AnalyticsManager>.Instance.RegisterRateClicked();
	}
	
	public override void OnCloseClicked()
	{
		PlayerData.RateGameCount++;
		// Each dismissal raises the count; with a configured maximum of 3, the third dismissal
		// stops the popup for good.
		if (PlayerData.RateGameCount >= Singleton<ServerConfig>.Instance.Config.Game.RateGameShowMaxCount)
		{
			SetNotShowMore();
		}
		else
		{
			SetNextTime();	
		}
		
		OnBackClicked();
	}
	
	public override void OnBackClicked()
	{
		Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);
		Singleton<ViewManager>.Instance.HidePopup(this);
	}
}

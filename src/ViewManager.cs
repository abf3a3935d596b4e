/*
 * Switches between screens, keeping one current screen. Open popups are kept in a list ordered by
 * when each was last shown, with the last entry on top. ShowPopup and HidePopup keep that list in
 * step with each popup's own show and hide calls. Each frame, Escape goes to the top popup's
 * OnBackClicked, or to the current screen's when no popup is open, unless ScreenLock is active.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Knows every screen and popup, switches screens, keeps the open popups in order and sends the back
/// key to the top one.
/// </summary>
public class ViewManager : Singleton<ViewManager>
{
	[SerializeField] private List<BaseScreen> Screens = new List<BaseScreen>();
	[SerializeField] private List<BasePopup> Popups = new List<BasePopup>();

	private readonly List<BasePopup> openPopups = new List<BasePopup>();

	public BaseScreen CurrentScreen { get; private set; }

	public bool IsAllPopupsClosed => openPopups.Count == 0;

	public float ScreenRatio => (float)Screen.width / Screen.height;

	public static T GetScreen<T>() where T : BaseScreen
	{
		return Instance.Screens.OfType<T>().FirstOrDefault();
	}

	public static T GetPopup<T>() where T : BasePopup
	{
		return Instance.Popups.OfType<T>().FirstOrDefault();
	}

	public void SwitchScreen(BaseScreen screen)
	{
		if (CurrentScreen != null && CurrentScreen != screen)
			CurrentScreen.HideScreen();

		CurrentScreen = screen;
		screen.ShowScreen();
	}

	public void ShowPopup(BasePopup popup, bool immediate = false)
	{
		// Removing the popup first moves one that is already open to the top instead of listing it
		// twice.
		openPopups.Remove(popup);
		openPopups.Add(popup);
		popup.ShowPopup(immediate);
	}

	public void HidePopup(BasePopup popup, bool immediate = false)
	{
		openPopups.Remove(popup);
		popup.HidePopup(immediate);
	}

	public void CloseAllPopups()
	{
		// Iterates over a copy because HidePopup removes entries from openPopups.
		foreach (var popup in openPopups.ToList())
			HidePopup(popup, true);
	}

	public void ShowMessagePopup(string title, string text)
	{
		GetPopup<MessagePopup>().Show(title, text);
	}

	private void Update()
	{
		if (!Input.GetKeyDown(KeyCode.Escape) || Singleton<ScreenLock>.Instance.IsActive)
			return;

		if (openPopups.Count > 0)
			openPopups[openPopups.Count - 1].OnBackClicked();
		else if (CurrentScreen != null)
			CurrentScreen.OnBackClicked();
	}
}

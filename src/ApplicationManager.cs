/*
 * Runs the app's start-up sequence once: it picks the device language when supported, initialises
 * analytics and ads, marks one theme and one player as purchased, registers notifications and
 * shows the main screen.
 */
using UnityEngine;
using SmartLocalization;
using BraviNor.PlatformUtils;

public class ApplicationManager : MonoBehaviour
{
    public const string GameRingsSortingLayer = "GameRings";
    public const string GameWallsSortingLayer = "GameWalls";

    public static bool IsInternetAvailable { get { return Application.internetReachability != NetworkReachability.NotReachable; } }

	void Start ()
	{
	    // Returns null when the device culture has no translation, and then the current language
	    // is kept.
	    SmartCultureInfo deviceCulture = LanguageManager.Instance.GetDeviceCultureIfSupported();

        if (deviceCulture != null)
        {
            LanguageManager.Instance.ChangeLanguage(deviceCulture);
        }
       
		SetABTest();

		Singleton<AnalyticsManager>.Instance.Init ();
        Singleton<AdsController>.Instance.Init();

	    PlayerData.SetThemePurchased("YellowSimple");
        PlayerData.SetPlayerPurchased("PurpleBall");
        Notifications.RegisterForNotifications();
	    PlayerData.RegisteredForNotifications = true;

		ViewManager.GetScreen<MainScreen>().Show(MainScreenShowMode.Initial);
		
	}

	private void SetABTest()
    {
        
    }
}

/*
 * A fullscreen grid of all missions, shown with the player's coin count. Each Show opens the
 * popup, tunes grid spacing to the screen ratio, builds or refreshes the mission cells, updates
 * the coins and logs an analytics event. While the popup is enabled, the coin label follows
 * changes to the coin count.
 */
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class MissionsPopup : FullscreenPopup
{
    [SerializeField] private RectTransform CoinsBlock = null;

    [SerializeField] private Text CoinsText = null;
    [SerializeField] private GridLayoutGroup Grid = null;
    [SerializeField] private GameObject MissionItemPrefab = null;

    private List<MissionItem> missionItems = new List<MissionItem>();

    public void Show(string selectedMissionId = null, bool immediate = false)
    {
        Singleton<ViewManager>.Instance.ShowPopup(this, immediate);

        // Screen ratios of 0.54 or less get 30 horizontal spacing instead of 45.
        if (Singleton<ViewManager>.Instance.ScreenRatio <= 0.54f)
            Grid.spacing = new Vector2(30, 45);
        else
            Grid.spacing = new Vector2(45, 45);

        SetPopupContent();

        UpdateCoins();

        Singleton<AnalyticsManager>.Instance.RegisterMissionsOpened();
    }

    public void OnEnable()
    {
        PlayerData.OnCoinsCountChanged += UpdateCoins;
    }

    public void OnDisable()
    {
        if (PlayerData.OnCoinsCountChanged != null)
            PlayerData.OnCoinsCountChanged -= UpdateCoins;
    }

    private void UpdateCoins()
    {
        CoinsText.text = PlayerData.CoinsCount.ToString();
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(CoinsBlock);
    }

    private void SetPopupContent()
    {
        // Cells are created only on the first Show. Later calls only recolour them by completion
        // state, so the list of cells is never rebuilt.
        if (missionItems.Count > 0)
        {
            foreach (var item in missionItems)
            {
                item.RefreshState();
            }

            return;
        }

        foreach (var mission in Singleton<LevelManager>.Instance.Missions)
        {
            var newItem = Instantiate(MissionItemPrefab);
            newItem.transform.SetParent(Grid.transform, false);
            newItem.GetComponent<MissionItem>().Init(mission);
            missionItems.Add(newItem.GetComponent<MissionItem>());
        }
    }

    public override void OnBackClicked()
    {
        Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);

        Singleton<ViewManager>.Instance.HidePopup(this);
    }
}

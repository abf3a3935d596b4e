/*
 * Announces a completed mission with its reward player or theme, otherwise with the fixed mission
 * coin reward.
 */
using UnityEngine;

public class MissionCompletedPopup : BaseRewardPopup
{
    public void Show(LevelSettings completedMission)
    {
        Show();
        FillReward(completedMission.RewardPlayer, completedMission.RewardTheme, null, Singleton<PricesManager>.Instance.MissionReward);
    }
}

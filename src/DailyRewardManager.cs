/*
 * Picks a weighted-random daily prize and tracks whether today's prize was given. At Start, prizes
 * the player already owns are turned into coins.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class DailyRewardManager : Singleton<DailyRewardManager>
{
    [SerializeField] 
    public List<DailyRewardPrize> Prizes = new List<DailyRewardPrize>();

    public bool IsRewardGivenForCurrentDay
    {
        get { return DateTime.Now.DayOfYear == PlayerData.DailyRewardDay; }
        // Any assignment, even false, stores today's day of year.
        set { PlayerData.DailyRewardDay = DateTime.Now.DayOfYear; }
    }

    void Start()
	{
        CheckForAlreadyPurchasedPrizes();
    }

    public DailyRewardPrize GetCurrentDayPrize()
    {
        var sum = Prizes.Sum((p) => p.Chance);

        // The loop subtracts each chance in turn. With chances 1 and 3, a draw of 2.5 passes the
        // first (2.5 > 1), leaves 1.5 and picks the second.
        float draw = UnityEngine.Random.value * sum;
        foreach (var prize in Prizes)
        {
            if (draw <= prize.Chance)
            {
                return prize;
            }
            draw -= prize.Chance;
        }

        // Reached when rounding leaves draw above the remaining chances; an empty Prizes list
        // makes this index throw.
        return Prizes[UnityEngine.Random.Range(0, Prizes.Count)];
    }

    private void CheckForAlreadyPurchasedPrizes()
    {
        foreach (var prize in Prizes)
        {
            if (prize.PlayerPrize != null)
            {
                if (PlayerData.IsPlayerPurchased(prize.PlayerPrize.PlayerId))
                {
                    // Owned player or theme prizes become 100 coins, so the fill methods fall
                    // through to their later branches.
                    prize.PlayerPrize = null;
                    prize.CoinsCount = 100;
                }
            }
            else if (prize.ThemePrize != null)
            {
                if (PlayerData.IsThemePurchased(prize.ThemePrize.ThemeId))
                {
                    prize.ThemePrize = null;
                    prize.CoinsCount = 100;
                }
            }
        }
    }

}

[Serializable]
public class DailyRewardPrize : CommonPrize
{
    public float Chance;
}

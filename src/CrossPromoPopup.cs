/*
 * Advertises another game with a banner and a coin reward. IsReadyToShow picks and caches a block
 * that has a loaded banner and whose game has not been clicked. Show must follow a true result,
 * because it reads the cached block. Opening the link records the click, credits RewardCoins and
 * closes the popup. Closing restores the banner ad and clears the cache, so the next check picks
 * again.
 */
using System.Linq;
using SmartLocalization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CrossPromoPopup : StandartPopup
{
    [SerializeField] private Image BannerImage = null;
    [SerializeField] private Text Description = null;

    private ServerConfig.CrossPromoBlockDO selectedBlock;

    public bool IsReadyToShow()
    {
        // A block kept from an earlier check is reused until OnBackClicked clears it.
        if (selectedBlock != null)
            return true;

        var blocks = new List<ServerConfig.CrossPromoBlockDO>();

        foreach (var block in Singleton<ServerConfig>.Instance.Config.CrossPromo.Blocks)
        {
            if (Singleton<ServerConfig>.Instance.CrossPromoBanners.ContainsKey(block.BlockId) &&
                Singleton<ServerConfig>.Instance.CrossPromoBanners[block.BlockId] != null &&
                !PlayerData.IsCrossPromoGameClicked(block.GameId))
            {
                blocks.Add(block);
            }
        }

        if (blocks.Count == 0)
            return false;

        if (blocks.Count == 1)
        {
            selectedBlock = blocks[0];
            return true;
        }

        // This is a weighted pick. With chances 2, 3 and 5, a value of 4.2 passes the first block
        // (4.2 > 2, leaving 2.2) and lands on the second (2.2 <= 3).
        float selectedValue = Random.Range(0, blocks.Sum((ServerConfig.CrossPromoBlockDO b) => b.Chance));

        foreach (var block in blocks)
        {
            if (selectedValue <= block.Chance)
            {
                this.selectedBlock = block;
                return true;
            }

            selectedValue -= block.Chance;
        }

        // This line is reached only if the subtraction walk never matched, in which case the last
        // eligible block is used.
        selectedBlock = blocks.Last();

        return true;
    }


    public void Show(string mode)
    {
        BannerImage.sprite = Singleton<ServerConfig>.Instance.CrossPromoBanners[selectedBlock.BlockId];
        Description.text = string.Format(LanguageManager.Instance.GetTextValue("popup_CrossPromo_Description"), Singleton<ServerConfig>.Instance.Config.CrossPromo.RewardCoins);
        Singleton<ViewManager>.Instance.ShowPopup(this);
        Singleton<AnalyticsManager>.Instance.RegisterCrossPromoPopupOpened(selectedBlock.BlockId, mode);
        Singleton<AdsController>.Instance.StopBannerAd();
    }

    public override void OnBackClicked()
    {
        Singleton<ViewManager>.Instance.HidePopup(this);
        Singleton<AdsController>.Instance.ShowBannerAd();
        selectedBlock = null;
    }

    public void OnOpenClicked()
    {
        Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);

        // The work runs after a 0.1 s delay. The null check covers the popup having been closed in
        // the meantime, since closing clears selectedBlock.
        LeanTween.delayedCall(0.1f, () =>
        {
            if (selectedBlock != null)
            {
                Application.OpenURL(selectedBlock.Link);

                PlayerData.SetCrossPromoGameClicked(selectedBlock.GameId);
                PlayerData.CoinsCount += Singleton<ServerConfig>.Instance.Config.CrossPromo.RewardCoins;

                Singleton<AnalyticsManager>.Instance.RegisterCrossPromoPopupClicked(selectedBlock.BlockId);
            }

            OnBackClicked();
        });
    }

}

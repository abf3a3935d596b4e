/*
 * Fills a fake main-menu block's optional title and description from a level, and exposes the
 * circle and canvas group that GameScreen animates.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameScreenFakeMainBlock : MonoBehaviour
{
    [SerializeField] public GameScreenFakeCircle Circle;
    [SerializeField] public CanvasGroup CanvasGroup;
    [SerializeField] Text TitleText;
    [SerializeField] Text DescriptionText;

    public void Init(LevelSettings mission)
    {
        // Each text is optional, so a block without it is left untouched; the title formats the
        // localized string with the mission number.
        if (TitleText != null)
            TitleText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("missions_Mission_Title"), mission.GetNumber());

        if (DescriptionText != null)
            DescriptionText.text = mission.GetDescription();
    }
}

/*
 * One cell in the missions grid. Init stores the mission and shows its number, RefreshState
 * colours the background by completion state in PlayerData, and a click opens the mission start
 * popup for that mission.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionItem : MonoBehaviour
{
    [SerializeField] private Image BackImage = null;

    [SerializeField] private Text NumberText = null;

    [SerializeField] private Color NotCompletedColor;

    [SerializeField] private Color CompletedColor;

    private LevelSettings mission;


    public void Init(LevelSettings mission)
    {
        this.mission = mission;

        NumberText.text = mission.GetNumber().ToString();

        RefreshState();
    }

    public void RefreshState()
    {
        BackImage.color = PlayerData.IsMissionCompleted(mission.MissionId) ? CompletedColor : NotCompletedColor;
    }

    public void OnClick()
    {
        Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);

        ViewManager.GetPopup<MissionStartPopup>().Show(mission);
    }
}

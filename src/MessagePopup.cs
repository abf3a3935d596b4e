/*
 * A simple popup that displays a caller-supplied title and message, and closes with a click sound
 * when back is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessagePopup : StandartPopup
{
    [SerializeField] private Text TitleText = null;
    [SerializeField] private Text MessageText = null;

    public void Show(string title, string message)
    {
        TitleText.text = title;
        MessageText.text = message;

        Singleton<ViewManager>.Instance.ShowPopup(this);
    }

    public override void OnBackClicked()
    {
        Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);

        Singleton<ViewManager>.Instance.HidePopup(this);
    }
}

/*
 * Shows a locked-content message with the caller's description and hides on back with a click
 * sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockedPopup : StandartPopup
{
    [SerializeField] private Text LockDescriptionText = null;

    public void Show(string description)
    {
        LockDescriptionText.text = description;

        Singleton<ViewManager>.Instance.ShowPopup(this);
    }

    public override void OnBackClicked()
    {
        Singleton<AudioManager>.Instance.PlaySound(SoundType.ButtonClick);

        Singleton<ViewManager>.Instance.HidePopup(this);
    }
}

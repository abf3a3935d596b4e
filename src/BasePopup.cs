/*
 * Base for popups that appear and disappear with or without animation and fire a one-shot close
 * listener when hidden. Animated transitions keep ScreenLock active until the subclass invokes the
 * completion callback, so that callback must run for the lock to be released.
 */
using UnityEngine;

public abstract class BasePopup : MonoBehaviour
{
	protected System.Action closeHandler;

	public abstract void OnBackClicked();

	protected abstract void AppearWithAnimation(System.Action afterAnimation);
	protected abstract void AppearNoAnimation();
	protected abstract void DisappearWithAnimation(System.Action afterAnimation);
	protected abstract void DisappearNoAnimation();

	public virtual void ShowPopup(bool immediate = false)
	{
		if (immediate)
			AppearImmediate();
		else
			Appear();
	}

	public virtual void HidePopup(bool immediate = false)
	{
		if (immediate)
			DisappearImmediate();
		else
			Disappear();
	}
		
	public virtual void OnCloseClicked()
	{
		OnBackClicked();
	}

	public void SetCloseListener(System.Action onClose)
	{
		closeHandler = onClose;
	}

	protected void Appear()
	{
		// Showing an already active popup does nothing, so the lock is not taken a second time.
		if (gameObject.activeSelf)
			return;

		ScreenLock.Instance.Activate();

		gameObject.SetActive(true);
		AppearWithAnimation(() => {
			ScreenLock.Instance.Deactivate();
		});
	}

	protected void AppearImmediate()
	{
		if (gameObject.activeSelf)
			return;

		gameObject.SetActive(true);
		AppearNoAnimation();
	}

	protected void Disappear()
	{
		ScreenLock.Instance.Activate();

		// The callback releases the lock, deactivates the object and only then runs the listener.
		DisappearWithAnimation(() => {
			ScreenLock.Instance.Deactivate();
			gameObject.SetActive(false);
			if (closeHandler != null)
				closeHandler();
			// Cleared after the call, so a listener fires for one hide only and must be set again
			// for the next showing.
			closeHandler = null;
		});
	}

	protected void DisappearImmediate()
	{
		DisappearNoAnimation();
		gameObject.SetActive(false);
		if (closeHandler != null)
			closeHandler();
		closeHandler = null;
	}
}

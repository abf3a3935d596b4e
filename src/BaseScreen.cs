/*
 * Base for screens that switch their own GameObject and an optional separate UI object together;
 * hiding runs the listener given to SetCloseListener once and then clears it.
 */
using UnityEngine;

public abstract class BaseScreen : MonoBehaviour
{
	[SerializeField] protected GameObject UIScreen;

	protected System.Action closeHandler;

	public abstract void OnBackClicked();
	
	public virtual void ShowScreen()
	{
		gameObject.SetActive(true);
		if (UIScreen != null)
			UIScreen.SetActive(true);
	}

	public virtual void HideScreen()
	{
		gameObject.SetActive(false);
		if (UIScreen != null)
			UIScreen.SetActive(false);

		if (closeHandler != null)
			closeHandler();
		closeHandler = null;
	}
		
	public virtual void OnCloseClicked()
	{
		OnBackClicked();
	}

	public void SetCloseListener(System.Action onClose)
	{
		closeHandler = onClose;
	}
}

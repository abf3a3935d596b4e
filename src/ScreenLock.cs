using UnityEngine;

/// <summary>
/// Blocks input while any caller holds the lock; the wait panel also holds it.
/// </summary>
public class ScreenLock : Singleton<ScreenLock>
{
	[SerializeField] private GameObject Blocker;
	[SerializeField] private GameObject WaitPanel;

	private int count;

	public bool IsActive => count > 0;

	private void Awake()
	{
		Blocker.SetActive(IsActive);
		WaitPanel.SetActive(false);
	}

	public void Activate()
	{
		count++;
		Blocker.SetActive(true);
	}

	public void Deactivate()
	{
		if (count > 0)
			count--;
		Blocker.SetActive(IsActive);
	}

	public void ShowWaitPanel()
	{
		Activate();
		WaitPanel.SetActive(true);
	}

	public void HideWaitPanel()
	{
		WaitPanel.SetActive(false);
		Deactivate();
	}
}

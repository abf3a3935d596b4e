using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A goal counted in runs of one game mode; its state and progress are kept in PlayerData under the
/// object name. Reaching Target completes it; the reward is a player, else a theme, else coins.
/// </summary>
public abstract class AbstractTask : MonoBehaviour
{
	public GameMode GameMode;
	public int Target;
	public string DescriptionKey;
	public int RewardCoins;
	public AbstractPlayer RewardPlayer;
	public GameTheme RewardTheme;
	public bool MissionsUnlocker;

	public string TaskId => gameObject.name;

	public TaskState State
	{
		get { return PlayerData.GetTaskState(TaskId); }
		private set { PlayerData.SetTaskState(TaskId, value); }
	}

	/// <summary>
	/// Stored data is -1 before the task starts.
	/// </summary>
	public int Progress
	{
		get { return Mathf.Max(0, PlayerData.GetTaskData(TaskId)); }
		protected set
		{
			PlayerData.SetTaskData(TaskId, Mathf.Min(value, Target));
			if (value >= Target)
				State = TaskState.Completed;
		}
	}

	public void Activate()
	{
		State = TaskState.Active;
		PlayerData.SetTaskData(TaskId, 0);
		ResetRun();
	}

	public virtual void ResetRun()
	{
	}

	public virtual void OnScoreChanged()
	{
	}

	public virtual void OnCoinsAdded(int coins)
	{
	}

	public void GiveReward()
	{
		PlayerData.ActivatePrize(new CommonPrize { PlayerPrize = RewardPlayer, ThemePrize = RewardTheme, CoinsCount = RewardCoins });
	}

	public string GetDescriptionShort()
	{
		return string.Format(LanguageManager.Instance.GetTextValue(DescriptionKey), Target);
	}

	public string GetDescriptionLong()
	{
		return GetDescriptionShort() + " (" + Progress + "/" + Target + ")";
	}

	public void FillRewardIcon(Image iconImage)
	{
		if (RewardPlayer != null)
		{
			RewardPlayer.FillIcon(iconImage);
		}
		else if (RewardTheme != null)
		{
			RewardTheme.FillIcon(iconImage);
		}
		else
		{
			iconImage.gameObject.SetActive(true);
			iconImage.sprite = Singleton<TasksManager>.Instance.CoinsIcon;
		}
	}
}

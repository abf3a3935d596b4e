/*
 * Runs player tasks in order, taken from the container's children, and tracks the current one by a
 * saved index. The task list is built on first access. Score and coin events from the game manager
 * reach the active task only while that task is active and its mode matches the level's.
 * MoveNextTaskIfRequired rewards a completed task, reports it and activates the next one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tasks are the children of TasksContainer, done one after another; PlayerData.ActiveTaskNum points
/// at the current one (-1 before the first, past the end after the last).
/// </summary>
public class TasksManager : Singleton<TasksManager>
{
	[SerializeField] private Transform TasksContainer;
	[SerializeField] private Sprite CoinsRewardIcon;

	private List<AbstractTask> tasks;

	private List<AbstractTask> Tasks
	{
		get
		{
			if (tasks == null)
			{
				tasks = new List<AbstractTask>();
				foreach (Transform child in TasksContainer)
					tasks.Add(child.GetComponent<AbstractTask>());
			}
			return tasks;
		}
	}

	public Sprite CoinsIcon => CoinsRewardIcon;

	/// <summary>
	/// False both at -1, before the first task, and at Count, after the last.
	/// </summary>
	public bool HasActiveTask => PlayerData.ActiveTaskNum >= 0 && PlayerData.ActiveTaskNum < Tasks.Count;

	private AbstractTask ActiveTask => HasActiveTask ? Tasks[PlayerData.ActiveTaskNum] : null;

	/// <summary>
	/// Progress 3 with target 10 gives 0.3; the cast avoids integer division.
	/// </summary>
	public float ActiveTaskProgress => (float)ActiveTask.Progress / ActiveTask.Target;

	public string ActiveTaskDescriptionShort => ActiveTask.GetDescriptionShort();

	public string ActiveTaskDescriptionLong => ActiveTask.GetDescriptionLong();

	public void FillActiveTaskRewardIcon(Image iconImage)
	{
		ActiveTask.FillRewardIcon(iconImage);
	}

	public void InitFirstTask()
	{
		// Runs only before any task has started, so calling it again does not restart the
		// sequence.
		if (PlayerData.ActiveTaskNum == -1 && Tasks.Count > 0)
		{
			PlayerData.ActiveTaskNum = 0;
			Tasks[0].Activate();
		}
	}

	public bool ActiveTaskCorrectWorkingMode()
	{
		return GameManager.LevelSettings.ArcadeMode == ActiveTask.GameMode;
	}

	public void ResetActiveTask()
	{
		if (HasActiveTask)
			ActiveTask.ResetRun();
	}

	/// <summary>
	/// Rewards a completed active task and starts the next one; returns the completed task, else null.
	/// </summary>
	public AbstractTask MoveNextTaskIfRequired()
	{
		var task = ActiveTask;
		if (task == null || task.State != TaskState.Completed)
			return null;

		task.GiveReward();
		Singleton<AnalyticsManager>.Instance.RegisterTaskCompleted(task.TaskId);

		// After the last task the index equals Count, HasActiveTask turns false and nothing more
		// is activated.
		PlayerData.ActiveTaskNum++;
		if (HasActiveTask)
			ActiveTask.Activate();

		return task;
	}

	public void SubscribeGameManagerEvents()
	{
		// Each subscribe must be matched by an unsubscribe; subscribing twice would call each
		// handler twice per event.
		Singleton<GameManager>.Instance.PlayerScoreChanged += OnPlayerScoreChanged;
		Singleton<GameManager>.Instance.PlayerCoinsChanged += OnPlayerCoinsChanged;
	}

	public void UnsubscribeGameManagerEvents()
	{
		Singleton<GameManager>.Instance.PlayerScoreChanged -= OnPlayerScoreChanged;
		Singleton<GameManager>.Instance.PlayerCoinsChanged -= OnPlayerCoinsChanged;
	}

	/// <summary>
	/// A task in any state other than Active, or set for the other game mode, ignores events.
	/// </summary>
	private bool IsCounting => HasActiveTask && ActiveTask.State == TaskState.Active && ActiveTaskCorrectWorkingMode();

	private void OnPlayerScoreChanged(bool newRecord)
	{
		if (IsCounting)
			ActiveTask.OnScoreChanged();
	}

	private void OnPlayerCoinsChanged(int addedCoins)
	{
		if (IsCounting)
			ActiveTask.OnCoinsAdded(addedCoins);
	}
}

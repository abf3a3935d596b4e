/*
 * Turns the start of a single touch into a player jump request to GameManager while the game is
 * Playing.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
	private void Start()
	{
		// With multi-touch off only one touch is tracked, so the first touch is the only one read.
		Input.multiTouchEnabled = false;
	}

	private void PerformMainAction()
	{
		if (Singleton<GameManager>.Instance.GameState == GameState.Playing)
		{
			Singleton<GameManager>.Instance.PlayerJump(lastJump: false);
		}
	}

	private void Update()
	{
		if (Input.touchCount == 0)
		{
			return;
		}
		HandleSimpleControls(Input.touches[0]);
	}

	private void HandleSimpleControls(Touch currentTouch)
	{
		if (currentTouch.phase == TouchPhase.Began)
		{
			// Only the Began phase triggers, so holding a finger does not repeat jumps.
			PerformMainAction();
		}
	}

	private void HandleEditorInput()
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			PerformMainAction();
		}
	}
}

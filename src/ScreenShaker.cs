using UnityEngine;

/// <summary>
/// Shakes its RectTransform from side to side with a fading amplitude, then puts it back.
/// </summary>
public class ScreenShaker : MonoBehaviour
{
	private const int Swings = 4;

	private LTDescr shakeAnimation;
	private Vector3 startPosition;

	public void Shake()
	{
		var rectTransform = GetComponent<RectTransform>();

		if (shakeAnimation != null)
			LeanTween.cancel(shakeAnimation.uniqueId);
		else
			startPosition = rectTransform.localPosition;

		shakeAnimation = LeanTween.value(gameObject, (float value) =>
		{
			float offset = GameSettings.LoseShakeAmplitude * (1f - GameSettings.LoseShakeFunction(value)) * Mathf.Sin(value * Swings * 2f * Mathf.PI);
			rectTransform.localPosition = startPosition + new Vector3(offset, 0f, 0f);
		}, 0f, 1f, GameSettings.LoseShakeTime).setOnComplete(() =>
		{
			rectTransform.localPosition = startPosition;
			shakeAnimation = null;
		});
	}
}

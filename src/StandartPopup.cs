/*
 * Shows and hides a popup through one visibility value from 0 to 1, tweened with quadratic easing
 * or set at once. SetVisibility multiplies the background alpha from PopupBackAlpha by that value
 * and uses it as the content's scale. At 0.5 with a back alpha of 0.8, the background has 0.4
 * alpha and the content is at half size.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Popup that fades its background in and scales its content up from zero.
/// </summary>
public abstract class StandartPopup : BasePopup
{
	[SerializeField] protected Image Background;
	[SerializeField] protected RectTransform Content;

	protected override void AppearWithAnimation(System.Action afterAnimation)
	{
		// Starting from hidden makes the appear tween begin at 0 even if the popup was visible.
		SetVisibility(0f);
		LeanTween.value(gameObject, SetVisibility, 0f, 1f, GameSettings.PopupAppearTime).setEaseOutQuad().setOnComplete(() =>
		{
			if (afterAnimation != null)
				afterAnimation();
		});
	}

	protected override void AppearNoAnimation()
	{
		SetVisibility(1f);
	}

	protected override void DisappearWithAnimation(System.Action afterAnimation)
	{
		LeanTween.value(gameObject, SetVisibility, 1f, 0f, GameSettings.PopupDisappearTime).setEaseInQuad().setOnComplete(() =>
		{
			if (afterAnimation != null)
				afterAnimation();
		});
	}

	protected override void DisappearNoAnimation()
	{
		SetVisibility(0f);
	}

	private void SetVisibility(float value)
	{
		var color = Background.color;
		color.a = GameSettings.PopupBackAlpha * value;
		Background.color = color;
		Content.localScale = new Vector3(value, value, 1f);
	}
}

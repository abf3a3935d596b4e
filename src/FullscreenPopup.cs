/*
 * Reveals and hides the popup content through a square mask that LeanTween grows from zero to 2.5
 * times the screen height, or shrinks back. ShowPopup captures the screen rect before either
 * animation runs, and both directions read it.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class FullscreenPopup : BasePopup
{
	[SerializeField] protected RectTransform Mask;
	[SerializeField] protected Mask MaskScript;
	[SerializeField] protected Image MaskImage;
	[SerializeField] protected RectTransform Content;

	private Rect screenRect;

	public override void ShowPopup(bool immediate = false)
	{
		screenRect = GetComponent<RectTransform>().rect;
		// Content takes the full screen size and is placed at the negated Mask position.
		Content.sizeDelta = screenRect.size;
		Content.localPosition = new Vector3(-Mask.localPosition.x, -Mask.localPosition.y, 0.0f);

		base.ShowPopup(immediate);
	}

	protected override void AppearWithAnimation(System.Action afterAnimation)
	{
		SetMaskEnable(true);
		LeanTween.value(gameObject, (value) =>
		{
			// Example: a screen 1080 high gives a final mask side of 2700.
			Mask.sizeDelta = new Vector2(value, value);
		}, 0.0f, screenRect.height * 2.5f, GameSettings.ScreenMaskAppearTime).setOnComplete(() =>
		{
			// Masking is switched off after the reveal, so the content is drawn unclipped.
			SetMaskEnable(false);
			if (afterAnimation != null)
				afterAnimation();
		});
	}

	protected override void DisappearWithAnimation(System.Action afterAnimation)
	{
		SetMaskEnable(true);
		LeanTween.value(gameObject, (value) =>
		{
			Mask.sizeDelta = new Vector2(value, value);
		}, screenRect.height * 2.5f, 0.0f, GameSettings.ScreenMaskDisappearTime).setOnComplete(() =>
		{
			SetMaskEnable(false);
			if (afterAnimation != null)
				afterAnimation();
		});
	}

	protected override void AppearNoAnimation()
	{
		
	}

	protected override void DisappearNoAnimation()
	{
		
	}

	private void SetMaskEnable(bool enable)
	{
		MaskScript.enabled = enable;
		MaskImage.enabled = enable;
	}
}

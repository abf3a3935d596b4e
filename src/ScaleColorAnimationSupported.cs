/*
 * Adds a colour to the inherited scale animation. SetScaleColor records the start and target
 * colours and starts the scale change. Each UpdateScaleColorAnimation call lerps the colour by the
 * same stage and then passes that stage to the scale update.
 */
using UnityEngine;

/// <summary>
/// Scale animation plus a colour lerped over the same stage.
/// </summary>
public abstract class ScaleColorAnimationSupported : ScaleAnimationSupported
{
	protected Color initialColor;
	protected Color targetColor;

	public Color ActualColor { get; protected set; }

	public virtual void SetScaleColor(float newScale, Color newColor, bool animation = true)
	{
		// Without animation the start equals the target, so later stages keep the new colour.
		initialColor = animation ? ActualColor : newColor;
		targetColor = newColor;
		if (!animation)
		{
			ActualColor = newColor;
		}
		SetScale(newScale, animation);
	}

	public virtual void UpdateScaleColorAnimation(float animationStage)
	{
		ActualColor = Color.Lerp(initialColor, targetColor, animationStage);
		if (animationStage >= 1f)
		{
			// Once the stage reaches 1, the target becomes the next animation's start colour.
			initialColor = targetColor;
		}
		UpdateScaleAnimation(animationStage);
	}
}

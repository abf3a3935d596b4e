/*
 * Lets a ring-attached object animate its scale. SetScale records a start and a target, then a
 * driver calls UpdateScaleAnimation with a stage from 0 to 1, and after each step the subclass
 * applies ActualScale.
 */
using UnityEngine;

public abstract class ScaleAnimationSupported : RingAttachedObject
{
    protected float initialScale;
    protected float targetScale;
    protected float actualScale;

    public float ActualScale
    {
        get { return actualScale; }
        protected set { actualScale = value;
        }
    }

    public virtual void SetScale(float newScale, bool animation = true)
    {
        if (animation)
        {
            initialScale = ActualScale;
            targetScale = newScale;
        }
        else
        {
            initialScale = newScale;
            targetScale = newScale;
            ActualScale = newScale;
            ApplyNewAnimationParameters();
        }
    }

    public virtual void UpdateScaleAnimation(float animationStage)
    {
        // Mathf.Lerp clamps the stage, so going from 1 to 2 a stage of 0.5 gives 1.5; at stage 1
        // the start becomes the target.
        ActualScale = Mathf.Lerp(initialScale, targetScale, animationStage);
        ApplyNewAnimationParameters();

        if (animationStage >= 1.0f)
        {
            initialScale = targetScale;
        }
    }

    protected abstract void ApplyNewAnimationParameters();
}

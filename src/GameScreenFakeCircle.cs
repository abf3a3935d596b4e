/*
 * Builds the circle used in the game intro from an image whose scale and color the base animation
 * class drives. Awake records the starting scale and color, and ApplyNewAnimationParameters writes
 * the current values back.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameScreenFakeCircle : ScaleColorAnimationSupported
{
    [SerializeField] Image image;

    public float FinalScale
    {
        get
        {
            RingParameters ringParameters = Ring.GetRingParameters(-GameManager.VisibleRingsBefore);
            Vector3[] corners = new Vector3[4];
            ((RectTransform)transform).GetWorldCorners(corners);
            float height = corners[2].y - corners[0].y;
            // Scale makes the circle's world height match the ring's diameter with a 10% margin,
            // e.g. radius 2 and height 1 give 4 × 1.1 = 4.4.
            float finalScale = (ringParameters.ExternalRadius * 2f) / height;

            return finalScale * 1.1f;
        }
    }

    void Awake()
    {
        ActualScale = transform.localScale.x;
        ActualColor = image.color;
    }

    protected override void ApplyNewAnimationParameters()
    {
        transform.localScale = new Vector3(ActualScale, ActualScale, 1f);
        image.color = ActualColor;
    }
}

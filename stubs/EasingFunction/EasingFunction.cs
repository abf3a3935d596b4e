// Stand-in for the EasingFunction helper: the few easing curves the game uses, on an input clamped to
// [0,1] so that 0 maps to 0 and 1 to 1 exactly.
using System;

public static class EasingFunction
{
    public delegate float Function(float t);

    public static class Quadratic
    {
        public static float In(float t)
        {
            t = Clamp(t);
            return t * t;
        }

        public static float InOut(float t)
        {
            t = Clamp(t);
            return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
        }
    }

    public static class Exponential
    {
        public static float InOut(float t)
        {
            t = Clamp(t);
            if (t <= 0f || t >= 1f)
            {
                return t;
            }
            return t < 0.5f
                ? (float)Math.Pow(2, 20 * t - 10) / 2f
                : (2f - (float)Math.Pow(2, 10 - 20 * t)) / 2f;
        }
    }

    private static float Clamp(float t)
    {
        return t < 0f ? 0f : t > 1f ? 1f : t;
    }
}

namespace BrireTec.Tweens
{
    /// <summary>
    /// Maps t = elapsed / time in [0, 1] to eased progress, 0 at the start and 1 at the end.
    /// </summary>
    public delegate float Easer(float t);

    /// <summary>
    /// The ease curves the game uses, plus the linear one that a tween without an ease gets.
    /// </summary>
    public static class Ease
    {
        public static readonly Easer Linear = t => t;

        // Fast start, slow end: 1 - (1 - t)^2.
        public static readonly Easer QuadOut = t => 1.0f - (1.0f - t) * (1.0f - t);

        // Slow at both ends: half a cosine wave from 0 to 1.
        public static readonly Easer SineInOut = t => (1.0f - System.MathF.Cos(System.MathF.PI * t)) / 2.0f;
    }
}

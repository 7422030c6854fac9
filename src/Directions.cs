namespace QuaviRio
{
    /// <summary>
    /// Which way the top of an image points on the insole. Up is the default the image settings
    /// fall back to; Fwd (forward) has no vector of its own and so maps to Up's.
    /// </summary>
    public enum Directions
    {
        Up,
        Down,
        Left,
        Right,
        Fwd
    }
}

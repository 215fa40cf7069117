internal static class UILayers
{
    /// <summary>
    /// Only buttons of this layer respond to presses.
    /// </summary>
    public static UILayer Current;
}

/*
 * Builds per-platform screen settings whose logical bounds form a rectangle centered on the
 * origin. On iOS and Android, the constructor reads the live screen aspect ratio and can narrow
 * the bounds width. The Platform class constructs all three presets, and Current chooses one.
 */
using UnityEngine;

class ScreenSettings
{
    public readonly GamePlatform Platform;
    public readonly bool Fullscreen;
    
    public readonly Resolution PhysicalResolution;
    public readonly Resolution LogicalResolution;
    public readonly Rect LogicalBounds;

    public ScreenSettings(GamePlatform platform, bool fullscreen, int physicalWidth, int physicalHeight, int logicalWidth, int logicalHeight, float boundsWidth, float boundsHeight)
    {
        // Narrow iOS screens below a 0.6 width-to-height ratio, such as 1125×2436 (about 0.46),
        // get 7.2 by 12.8 bounds.
        if (platform == GamePlatform.iOS) {
            var screenRatio = (float)Screen.width / Screen.height;
            if (screenRatio < 0.6f) {
                boundsWidth = 7.2f;
                boundsHeight = 12.8f;
            }
        }

        // On Android, a 1080×1920 screen (0.5625) gets 8.2 width and 1080×2340 (about 0.46) gets
        // 6.2. A ratio of exactly 0.5, or 0.7 and above, keeps the width passed in.
        if (platform == GamePlatform.Android) {
            var screenRatio = (float)Screen.width / Screen.height;
            if (screenRatio > 0.5 && screenRatio < 0.7f) {
                boundsWidth = 8.2f;
                boundsHeight = 12.8f;
            }
            else if (screenRatio < 0.5f) {
                boundsWidth = 6.2f;
                boundsHeight = 12.8f;
            }
        }

        Platform = platform;
        Fullscreen = fullscreen;

        PhysicalResolution = new Resolution { width = physicalWidth, height = physicalHeight };
        LogicalResolution = new Resolution { width = logicalWidth, height = logicalHeight };
        // Centering on the origin means a width of 9.6 gives xMin -4.8 and xMax 4.8.
        LogicalBounds = new Rect(-boundsWidth / 2f, -boundsHeight / 2f, boundsWidth, boundsHeight);
    }
}

static class Platform
{
    /// <summary>
    /// Screen dimensions are read when the Platform class is first used, because that is when each
    /// of these field initializers runs.
    /// </summary>
    public static readonly ScreenSettings Desktop = new ScreenSettings(GamePlatform.Android, false, 1680, 2960, 1680, 2960, 9.6f, 12.8f);
    public static readonly ScreenSettings iOS = new ScreenSettings(GamePlatform.iOS, true, 1536, 2048, 1536, 2048, 9.6f, 12.8f);
    public static readonly ScreenSettings Android = new ScreenSettings(GamePlatform.Android, true, 1680, 2960, 1680, 2960, 9.6f, 12.8f);

    // Change this to target a new platform
    public static readonly ScreenSettings Current = Android;    

    public const float CameraOffsetFromPlayfield = 11.3f;
}

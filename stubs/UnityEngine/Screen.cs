// Stand-in for UnityEngine.Screen, SystemInfo and Caching: device facts and settings held in memory.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        Landscape = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        static int _width = 1280;
        static int _height = 720;

        public static int width
        {
            get { return _width; }
        }

        public static int height
        {
            get { return _height; }
        }

        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static Resolution nativeResolution { get; set; } = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

        public static Resolution currentResolution
        {
            get { return new Resolution { width = _width, height = _height, refreshRate = nativeResolution.refreshRate }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            SetResolution(width, height, fullscreen, 0);
        }

        /// <summary>
        /// Only width and height are kept, and fullscreen and preferredRefreshRate are ignored,
        /// whereas Unity also applies the fullscreen mode and refresh rate.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            if (width <= 0 || height <= 0)
            {
                return;
            }
            _width = width;
            _height = height;
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "PC";
    }

    public static class Caching
    {
        /// <summary>
        /// Always reports success and deletes nothing, whereas Unity removes cached asset bundles
        /// and returns false while any are in use.
        /// </summary>
        public static bool CleanCache()
        {
            return true;
        }
    }
}

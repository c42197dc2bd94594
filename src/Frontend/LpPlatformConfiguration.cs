/*
 * Reports the device and this build to the backend through IPlatformConfiguration. Most answers
 * are fixed: the network checks always report connected, several Android identifiers are empty,
 * and the screen is taken as 360×640 dp scaled by the display density. The device id is made once
 * as a GUID and kept in the application's preferences, so later reads return the same value. Every
 * image size is derived from the screen width in pixels through Size.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Android.App;
using Android.Content;
using Android.OS;
using BackendLibrary.PlatformConfiguration;
using Frontend.Helpers;
using TorriDor.Configuration;

namespace Frontend
{
    /// <summary>
    /// The device and this build as the backend sees them.
    /// </summary>
    public class LpPlatformConfiguration : IPlatformConfiguration
    {
        /// <summary>android:versionName and android:versionCode of the manifest.</summary>
        private const string VersionName = "3.1.9";
        private const int VersionCode = 1;
        /// <summary>
        /// Key under which DeviceId keeps its generated value in the preferences file named after
        /// the package.
        /// </summary>
        private const string DeviceIdKey = "device_id";
        /// <summary>The screen in dp (a "normal" screen); pixels follow the display density.</summary>
        private const int ScreenWidthDp = 360;
        private const int ScreenHeightDp = 640;
        /// <summary>
        /// Returned unchanged by GetScreenDepthPx; it is a bit depth, not a pixel count.
        /// </summary>
        private const int ScreenDepthBits = 32;

        private readonly Context _context;

        public LpPlatformConfiguration(Context context)
        {
            _context = context;
            // Starts empty; the backend or other code may replace it through the setter.
            ImeiList = new List<string>();
        }

        public static string ApplicationName => Application.Context.GetString(Resource.String.app_name);

        /// <summary>
        /// Made on the first request and kept in the application's preferences.
        /// </summary>
        public string DeviceId
        {
            get
            {
                // Each read opens the private preferences again, so the id is not cached in this
                // object.
                var preferences = _context.GetSharedPreferences(_context.PackageName, FileCreationMode.Private);
                var deviceId = preferences.GetString(DeviceIdKey, null);
                if (deviceId == null)
                {
                    // Format "N" gives 32 hex digits with no hyphens; Commit writes at once, so
                    // the next read finds the same id.
                    deviceId = Guid.NewGuid().ToString("N");
                    preferences.Edit().PutString(DeviceIdKey, deviceId).Commit();
                }
                return deviceId;
            }
        }

        public string DeviceIdAndroid => DeviceId;
        public string DeviceIdIphoneForVendor => null;
        public bool IphoneAdTrackingEnabled => false;
        public List<string> ImeiList { get; set; }

        public bool IsConnectedViaProxy()
        {
            // A proxy counts as in use when the default proxy would not bypass the server URL,
            // which itself depends on the build mode.
            return !HttpClient.DefaultProxy.IsBypassed(new Uri(Configuration.ServerUrl));
        }

        public string AndroidFingerprint => "";
        public string AndroidManufacturer => "";
        public string AndroidOperator => "";
        public bool IsAndroidDeviceRooted => RootHelper.IsDeviceRooted();
        /// <summary>What Android 6 and later report to applications instead of the real address.</summary>
        public string AndroidMacAddress => "02:00:00:00:00:00";
        public string AndroidSimId => "";
        public bool IsAndroidInstalledOnSdCard => false;
        public string OSName => "Android";
        /// <summary>
        /// The SDK level as a number, so a device on API 23 reports "23".
        /// </summary>
        public string OSVersion => ((int)Build.VERSION.SdkInt).ToString();
        public int PlatformNumber => 4;
        /// <summary>
        /// Dots are removed, so "3.1.9" is reported as "319".
        /// </summary>
        public string ApplicationVersion => VersionName.Replace(".", "");
        public int BuildVersion => VersionCode;
        public int PartnerId => Configuration.PartnerId;
        public bool IsDebugConfiguration => Configuration.Mode == BuildMode.Test;
        public int DefaultLanguageId => 0;

        public bool IsCellularDataEnabled()
        {
            return true;
        }

        public bool IsWiFiEnabled()
        {
            return true;
        }

        public bool IsConnectedViaWiFi()
        {
            return true;
        }

        /// <summary>
        /// This device reports no connectivity changes: it stays connected.
        /// </summary>
        public void SetNetworkChangesHandler()
        {
        }

        public int GetScreenWidthPx()
        {
            // The cast truncates: at density 1.5 this is 540, at 3.0 it is 1080.
            return (int)(ScreenWidthDp * _context.Resources.DisplayMetrics.Density);
        }

        public int GetScreenHeightPx()
        {
            return (int)(ScreenHeightDp * _context.Resources.DisplayMetrics.Density);
        }

        public int GetScreenDepthPx()
        {
            return ScreenDepthBits;
        }

        /// <summary>
        /// At a width of 1080 px, the preview icon is 270×270 and the card image 1080×720.
        /// </summary>
        public ImageSize GetPreviewIconSize() => Size(0.25, 0.25);
        public ImageSize GetSpecialCardImageSize() => Size(1, 1.0 / 3);
        public ImageSize GetCardImageSize() => Size(1, 2.0 / 3);
        public ImageSize GetParentSectionHeaderImageSize() => Size(1, 1.0 / 3);
        public ImageSize GetChildSectionHeaderImageSize() => Size(1, 0.25);
        public ImageSize GetMenuCategoryImageSize() => Size(1, 1.0 / 3);
        public ImageSize GetMenuItemPreviewImageSize() => Size(0.25, 0.25);
        /// <summary>As the item screen shows it: the screen's width, two thirds of it high.</summary>
        public ImageSize GetMenuItemBigImageSize() => Size(1, 2.0 / 3);

        /// <summary>
        /// A size in parts of the screen's width.
        /// </summary>
        private ImageSize Size(double widthPart, double heightPart)
        {
            int screenWidth = GetScreenWidthPx();
            // Both parts multiply the width, never the screen height, and the casts truncate, so
            // at 1080 px a height part of 1/3 gives 360.
            return new ImageSize((int)(screenWidth * widthPart), (int)(screenWidth * heightPart));
        }
    }
}

/*
 * Builds the register request from three sources. The platform configuration held by LpBackend
 * supplies device, OS and application details. The engine's persisted fields supply the partner id
 * and the language and city chosen earlier. The engine's model supplies the device token.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.PlatformConfiguration;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Регистрация клиента партнера: устройство, приложение и выбранные ранее язык и город.
    /// </summary>
    public class RegisterRequest : Request
    {
        public RegisterRequest()
            : base("register")
        {
        }

        public override void Generate()
        {
            // Read once into a local, so every platform attribute below comes from the same
            // configuration object.
            IPlatformConfiguration platform = LpBackend.Instance.PlatformConfiguration;
            StartRequest();
            // The partner id comes from the persisted fields, the same source SmartPingRequest
            // uses.
            Writer.WriteAttribute("partner-id", Engine.Instance.PersistenceFields.PartnerId);
            Writer.WriteAttribute("platform", platform.PlatformNumber);
            Writer.WriteAttribute("os-name", platform.OSName);
            Writer.WriteAttribute("os-version", platform.OSVersion);
            Writer.WriteAttribute("application-version", platform.ApplicationVersion);
            Writer.WriteAttribute("build-version", platform.BuildVersion);
            // WriteAttribute writes booleans as lowercase true or false. Null values, such as a
            // string attribute the platform cannot supply, are omitted rather than written empty.
            Writer.WriteAttribute("debug-configuration", platform.IsDebugConfiguration);
            Writer.WriteAttribute("device-id", platform.DeviceId);
            Writer.WriteAttribute("device-id-android", platform.DeviceIdAndroid);
            Writer.WriteAttribute("android-fingerprint", platform.AndroidFingerprint);
            Writer.WriteAttribute("android-manufacturer", platform.AndroidManufacturer);
            Writer.WriteAttribute("android-operator", platform.AndroidOperator);
            Writer.WriteAttribute("android-mac-address", platform.AndroidMacAddress);
            Writer.WriteAttribute("android-sim-id", platform.AndroidSimId);
            Writer.WriteAttribute("android-device-rooted", platform.IsAndroidDeviceRooted);
            Writer.WriteAttribute("android-installed-on-sd-card", platform.IsAndroidInstalledOnSdCard);
            Writer.WriteAttribute("default-language-id", platform.DefaultLanguageId);
            // Selected language and city are read from the persisted fields. ChangeLanguageRequest
            // and ChangeCityRequest read them from the model instead.
            Writer.WriteAttribute("selected-language-id", Engine.Instance.PersistenceFields.SelectedLanguageId);
            Writer.WriteAttribute("selected-city-id", Engine.Instance.PersistenceFields.SelectedCityId);
            // A null device token omits the attribute, since WriteAttribute skips nulls.
            Writer.WriteAttribute("device-token", Engine.Instance.Model.DeviceToken);
            // Each IMEI becomes its own CDATA imei element inside imei-list. An empty list gives
            // an empty imei-list element, and null entries write nothing.
            Writer.WriteItems("imei-list", platform.ImeiList, imei => Writer.WriteText("imei", imei));
            EndRequest();
        }
    }
}

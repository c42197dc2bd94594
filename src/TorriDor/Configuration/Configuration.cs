using BackendLibrary.Backend.ModelFolder;

namespace TorriDor.Configuration
{
    /// <summary>
    /// Настройки сборки: партнер и сервер по умолчанию.
    /// </summary>
    public static class Configuration
    {
#if DEBUG
        public const BuildMode Mode = BuildMode.Test;
#else
        public const BuildMode Mode = BuildMode.Release;
#endif

        public const int PartnerId = 1000;

        public static string ServerUrl => Mode == BuildMode.Release ? Server.RELEASE_SERVER.UrlGet : Server.TEST_SERVER.UrlGet;
    }
}

/*
 * Immutable description of an available update: its type, version text, build number and download
 * URL, all set once by the constructor.
 */
namespace BackendLibrary.Backend.ModelFolder
{
    public class UpdateInfo
    {
        public readonly UpdateType UpdateType;
        public readonly string UpdateVersion;
        public readonly int UpdateBuild;
        public readonly string UpdateUrl;

        public UpdateInfo(UpdateType updateType, string updateVersion, int updateBuild, string updateUrl)
        {
            UpdateType = updateType;
            UpdateVersion = updateVersion;
            UpdateBuild = updateBuild;
            UpdateUrl = updateUrl;
        }
    }
}

namespace BackendLibrary.Backend.TasksFolder
{
    using Backend.EngineFolder;
    using CacheFolder;
    using Exceptions;
    using LogFolder;
    using TextsFolder;
    using BackendLibrary.Utils.i18n;

    /// <summary>
    /// Загружает тексты из локального кэша, если нет необходимости их загружать с сервера.
    /// </summary>
    public class LoadI18NTask : Task
    {
        /// <summary>
        /// Загружает тексты из локального кэша, если нет необходимости их загружать с сервера.
        /// </summary>
        public LoadI18NTask()
            : base(nameof(LoadI18NTask), true)
        {
        }
        #region Properties
        #endregion

        #region Public methods

        public override void ExecuteTask()
        {
            long textsVersion = Engine.Instance.Model.TextsVersion;
            // A version of 0 means texts were never fetched; this necessary task fails instead of
            // loading.
            if (textsVersion == 0)
            {
                throw new LpNecessaryTaskFailedException("Model hasn't texts version");
            }

            ServerTexts serverTexts = TextsCache.LoadTexts(textsVersion);
            // On a cache miss, the current text source and the old texts are left as they are, and
            // no error is raised.
            if (serverTexts != null)
            {
                I18N.SetTextSource(serverTexts);
                // Older versions are deleted only after the current texts are active.
                TextsCache.DeleteOldTexts(textsVersion);
            }
        }
        #endregion

        #region Private methods
        #endregion
    }
}

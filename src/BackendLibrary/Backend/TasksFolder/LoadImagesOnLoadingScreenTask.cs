/*
 * Loads the images the UI needs first: the bonus card preview, the start present card preview and
 * the partner info screen image. It runs as a necessary task and holds Model.Lock while reading
 * the model. Each image is skipped if already loaded, taken from the cache if present, and
 * otherwise downloaded and kept in memory.
 */
namespace BackendLibrary.Backend.TasksFolder
{
    using Backend.EngineFolder;
    using UtilsFolder;
    using CacheFolder;
    using Exceptions;
    using ModelFolder;
    using System.Threading;

    /// <summary>
    /// Подгружает картинки, необходимые для отображения на UI.
    /// </summary>
    public class LoadImagesOnLoadingScreenTask : AbstractLoadImageTask
    {
        /// <summary>
        /// Подгружает картинки, необходимые для отображения на UI.
        /// </summary>
        public LoadImagesOnLoadingScreenTask()
            : base("LoadImagesOnLoadingScreenTask", true)
        {
        }

        public override void ExecuteTask()
        {
            lock (Model.Lock)
            {
                if (Engine.Instance.Model.BonusCard != null)
                {
                    LoadImage(Engine.Instance.Model.BonusCard.PreviewImage);
                }

                var startPresentCard = Engine.Instance.Model.GetCard(Engine.Instance.Model.StartPresentId);
                if (startPresentCard != null)
                {
                    LoadImage(startPresentCard.PreviewImage);
                }

                // The info screen image is loaded only when the partner info has a non-blank image
                // URL.
                if (!string.IsNullOrWhiteSpace(Engine.Instance.Model.PartnerInfo.ImageUrl))
                {
                    LoadImage(Engine.Instance.Model.PartnerInfo.InfoScreenImage);
                }
            }
        }

        private void LoadImage(LPImage image)
        {
            if (image.IsLoaded())
            {
                return;
            }

            if (ImagesCache.ImageExists(image))
            {
                LoadImageFromCache(image);
            }
            else
            {
                // true is the keep-in-RAM flag, so the downloaded image stays in memory for the
                // UI.
                DownloadImageFromInet(image, true);
            }
        }
    }
}

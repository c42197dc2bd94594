/*
 * Downloads one image from the internet as a non-necessary task, then runs a follow-up action. If
 * the caller gives no follow-up, ContinuationAction is used, which passes the image to
 * ActionAfterImageLoaded only when it actually loaded.
 */
namespace BackendLibrary.Backend.TasksFolder
{
    using Backend;
    using Backend.EngineFolder;
    using System;
    using UtilsFolder;

    /// <summary>
    /// Скачивает картинку из интернета.
    /// </summary>
    public class DownloadImageFromInetTask : AbstractLoadImageTask
    {
        private readonly LPImage _image;
        private readonly bool _keepInRam;
        private readonly Action _successContinuationAction;

        /// <summary>
        /// Скачивает картинку из интернета.
        /// </summary>
        public DownloadImageFromInetTask(LPImage image, bool keepInRAM = false, Action successContinuationAction = null)
            : base("DownloadImageFromInetTask for image " + image, false)
        {
            _image = image;
            _keepInRam = keepInRAM;
            _successContinuationAction = successContinuationAction;
            // A caller-supplied action replaces the default completely, so ActionAfterImageLoaded
            // is then not called by this task.
            if (successContinuationAction == null)
            {
                _successContinuationAction = ContinuationAction;
            }
        }

        public override void ExecuteTask()
        {
            DownloadImageFromInet(_image, _keepInRam);
            // Runs once the download call returns; the default action checks IsLoaded itself.
            _successContinuationAction();
        }

        public void ContinuationAction()
        {
            if (_image.IsLoaded())
            {
                ActionAfterImageLoaded(_image);
            }
        }
    }
}

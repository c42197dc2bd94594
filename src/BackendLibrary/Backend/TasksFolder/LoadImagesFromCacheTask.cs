namespace BackendLibrary.Backend.TasksFolder
{
    using Backend.EngineFolder;
    using UtilsFolder;
    using CacheFolder;
    using Exceptions;
    using System.Collections.Generic;

    /// <summary>
    /// Загружает картинку из кэша.
    /// </summary>
    public class LoadImagesFromCacheTask : AbstractLoadImageTask
    {
        /// <summary>
        /// Картинки, которые будут загружены из кэша.
        /// </summary>
        private readonly List<LPImage> _images;

        /// <summary>
        /// Загружает картинку из кэша.
        /// </summary>
        public LoadImagesFromCacheTask(List<LPImage> images)
            : base(nameof(LoadImagesFromCacheTask), false)
        {
            _images = images;
        }

        /// <summary>
        /// Загружает картинку из кэша.
        /// </summary>
        public LoadImagesFromCacheTask(LPImage image) : this(new List<LPImage>
        {
            image
        })
        {
        }

        /// <summary>
        /// Every image is read from cache first. Handlers run in a second pass, after the whole
        /// list has been read.
        /// </summary>
        public override void ExecuteTask()
        {
            foreach (var image in _images)
            {
                LoadImageFromCache(image);
            }

            foreach (var image in _images)
            {
                // Images that did not load are skipped.
                if (image.IsLoaded())
                {
                    ActionAfterImageLoaded(image);
                }
            }
        }
    }
}

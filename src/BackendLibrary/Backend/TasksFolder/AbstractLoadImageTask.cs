/*
 * A base for tasks that bring an LPImage into memory or the disk cache and then notify the
 * frontend. LoadImageFromCache fills an unloaded image from ImagesCache when a cached copy exists.
 * DownloadImageFromInet skips images that are loaded or cached. Otherwise it tries the image
 * servers in turn, saves the bytes to the cache and can keep them on the image.
 * ActionAfterImageLoaded finds the object the image belongs to by ObjectId and picks the frontend
 * update for its type. All three are protected, so only subclasses call them.
 */
using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using BackendLibrary.UtilsFolder;
using System.Linq;

namespace BackendLibrary.Backend.TasksFolder
{
    public abstract class AbstractLoadImageTask : Task
    {
        protected AbstractLoadImageTask(string taskName, bool isNecessaryTask = false)
            : base(taskName, isNecessaryTask)
        {
        }

        /// <summary>
        /// Does nothing when the image is already loaded or has no cached copy, so it never makes a
        /// network request. A missing image stays unloaded.
        /// </summary>
        protected void LoadImageFromCache(LPImage image)
        {
            if (image.IsLoaded())
            {
                return;
            }

            if (!ImagesCache.ImageExists(image))
            {
                return;
            }

            ImagesCache.LoadImage(image);
        }

        /// <summary>
        /// The bytes always go to the disk cache, and into image.Image only when keepImageInRAM is
        /// true. A cached image is not downloaded again. With keepImageInRAM set, it is read from
        /// the cache instead.
        /// </summary>
        protected void DownloadImageFromInet(LPImage image, bool keepImageInRAM = false)
        {
            if (image.IsLoaded())
            {
                return;
            }

            if (ImagesCache.ImageExists(image))
            {
                if (keepImageInRAM)
                {
                    LoadImageFromCache(image);
                }

                return;
            }

            // A blank ImageUrl ends the call with only a warning, and no request is sent.
            if (string.IsNullOrWhiteSpace(image.ImageUrl))
            {
                LpLogger.LOG_W("Can not download image" +
                                 " with parent_id: " + image.ObjectId +
                                 " and" + " type: " + image.ImageType +
                                 " because of empty md5");
                return;
            }

            DownloadImageRequest imageServerRequest = new DownloadImageRequest(image);
            // The request string is built once and reused for every server attempt.
            string requestString = imageServerRequest.GenerateRequestAndCatchExceptions();

            byte[] responseDownloadImage = null;

            // Makes one attempt per configured image server. With an empty ImageServers list, no
            // request is made. Each attempt uses whatever Engine.CurrentImageServer is at that
            // moment, and this loop changes it only by calling SwitchImageServer.
            int count = Engine.Instance.Model.ImageServers.Count;
            for (int i = 0; i < count; i++)
            {
                try
                {
                    string url = Engine.CurrentImageServer.Url;
                    // .Result blocks this task's thread until the request finishes. A failure
                    // comes back as an exception, which the catch below logs before the next
                    // attempt.
                    responseDownloadImage = ServerRequester.SendGetRequest(requestString, ToString(), url, 30000).Result;
                    if (responseDownloadImage == null)
                    {
                        // A null response means the request failed. The status code kept by
                        // ServerRequester decides whether to stop, switch servers or retry.
                        int responseErrorStatusCode = ServerRequester.CurrentStatusCode;

                        // A 4xx status ends every remaining attempt, and the image is left
                        // undownloaded.
                        if (responseErrorStatusCode >= 400 && responseErrorStatusCode < 500)
                        {
                            i = count - 1;
                            break;
                        }

                        // A 5xx status calls SwitchImageServer before the next attempt. Any other
                        // failing status retries with the current server. Example: 503 and then
                        // success takes two attempts, the second after the switch.
                        if (responseErrorStatusCode >= 500 && responseErrorStatusCode < 600)
                        {
                            Engine.SwitchImageServer();
                        }
                    }
                    else
                    {
                        // Bytes that fail ImageBytesCorrect are thrown as
                        // LpWrongBytesForImageException and caught below. They count as a failed
                        // attempt with no server switch, and nothing is written to the cache.
                        if (!AbstractSimpleServerRequester.ImageBytesCorrect(responseDownloadImage))
                        {
                            throw new LpWrongBytesForImageException(requestString);
                        }

                        // Saving to the cache before leaving the loop means later calls for this
                        // image take the cached path above.
                        ImagesCache.SaveImage(image, responseDownloadImage);
                        if (keepImageInRAM)
                        {                            
                            image.Image = responseDownloadImage;                            
                        }

                        i = count - 1;
                        break;
                    }
                }
                catch (Exception)
                {
                    // Every exception, including one wrapped by .Result, is swallowed here. The
                    // caller gets no error and can only see that nothing was stored.
                    LpLogger.LOG_W("Can't download image " + image + ", attempt = " + i);
                }
            }
        }

        /// <summary>
        /// Notifies the frontend that the image for ObjectId is ready, choosing the update by image
        /// type. Types with no case do nothing. The menu cases read Engine.Instance.Model.Menu
        /// directly, so they expect a menu to be present.
        /// </summary>
        protected void ActionAfterImageLoaded(LPImage image)
        {
            LPImageType imageType = image.ImageType;
            switch (imageType)
            {
                case LPImageType.CardPreview:
                    Backend.ModelFolder.Cards.Card card = Engine.Instance.Model.GetCard(image.ObjectId);
                    LpBackend.Instance.Frontend.UpdatePreviewImage(card);
                    break;

                case LPImageType.CardImage:
                    Backend.ModelFolder.Cards.Card coupon = Engine.Instance.Model.GetCard(image.ObjectId);
                    LpBackend.Instance.Frontend.OnCouponImageLoaded(coupon);
                    break;

                // A parent section image refreshes the whole main screen rather than a single
                // item.
                case LPImageType.ParentSection:
                    LpBackend.Instance.Frontend.UpdateMainScreen();
                    break;

                case LPImageType.ChildSection:
                    ChildSection childSection = Section.GetSectionById(image.ObjectId) as ChildSection;
                    LpBackend.Instance.Frontend.UpdateChildSectionImage(childSection);                    
                    break;

                case LPImageType.MenuCategoryImage:                    
                    MenuCategory menuCategory = MenuCategory.FindCategoryById(image.ObjectId);
                    LpBackend.Instance.Frontend.UpdateCategoryPreviewImage(menuCategory);
                    break;

                case LPImageType.MenuItemImagePreview:
                    MenuCard menuItemPreview = Engine.Instance.Model.Menu.FindMenuItemById(image.ObjectId);
                    LpBackend.Instance.Frontend.UpdateMenuItemPreviewImage(menuItemPreview);
                    break;

                case LPImageType.MenuItemImageBig:
                    MenuCard menuItem = Engine.Instance.Model.Menu.FindMenuItemById(image.ObjectId);
                    LpBackend.Instance.Frontend.UpdateMenuItemBigImage(menuItem);
                    break;

                case LPImageType.MenuCardPreview:
                    MenuCard menuCard = Engine.Instance.Model.Menu.FindMenuItemById(image.ObjectId);
                    LpBackend.Instance.Frontend.UpdateMenuItemPreviewImage(menuCard);
                    break;

                case LPImageType.MenuCardBig:
                    MenuCard menuCardBig = Engine.Instance.Model.Menu.FindMenuItemById(image.ObjectId);
                    LpBackend.Instance.Frontend.UpdateMenuItemBigImage(menuCardBig);
                    break;
                case LPImageType.GiftCertificateImage:
                    // Gift certificate images are matched by Id in GiftCertificateImages. The
                    // frontend is updated only when a match exists.
                    var giftCertificateImage = Engine.Instance.Model.GiftCertificateImages.FirstOrDefault(certificateImage => certificateImage.Id == image.ObjectId);
                    if (giftCertificateImage != null)
                    {
                        LpBackend.Instance.Frontend.UpdateGiftCertificateImage(giftCertificateImage);
                    }
                    break;
            }
        }
    }
}

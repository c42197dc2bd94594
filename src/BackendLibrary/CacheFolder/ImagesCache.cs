using System.IO;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.CacheFolder
{
    /// <summary>
    /// Картинки: файл на тип, объект и идентификатор (md5) картинки.
    /// </summary>
    public class ImagesCache : Cache
    {
        private const string Prefix = "image_";

        public static bool ImageExists(LPImage image)
        {
            return FileExists(GetFileName(image));
        }

        public static void LoadImage(LPImage image)
        {
            image.Image = LoadBytesFromFile(GetFileName(image));
        }

        public static void SaveImage(LPImage image, byte[] bytes)
        {
            SaveBytesToFile(GetFileName(image), bytes, FileMode.Create);
        }

        public static void DeleteImage(LPImage image)
        {
            // Null is ignored only in this method; the other methods dereference image directly.
            if (image != null)
            {
                DeleteFile(GetFileName(image));
            }
        }

        public static void DeleteOldGiftCertificatesImages()
        {
            // Must match the name format built by GetFileName. The trailing underscore keeps out
            // types whose names merely start with GiftCertificateImage.
            DeleteAllFilesWithFilter(fileName => fileName.StartsWith(Prefix + LPImageType.GiftCertificateImage + "_"));
        }

        /// <summary>
        /// Удаляет все картинки: при первом запуске (и после очистки кэша) ни одна из них не принадлежит модели.
        /// </summary>
        public static void DeleteGarbage()
        {
            DeleteAllFilesWithFilter(fileName => fileName.StartsWith(Prefix));
        }

        private static string GetFileName(LPImage image)
        {
            // Example: type GiftCertificateImage, object 7 and url part "abc" give
            // "image_GiftCertificateImage_7_abc". Type comes first so the prefix filters above can
            // select by type.
            return Prefix + image.ImageType + "_" + image.ObjectId + "_" + image.ImageUrl;
        }
    }
}

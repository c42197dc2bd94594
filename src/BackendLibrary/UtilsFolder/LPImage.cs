/*
 * Describes one image of a model object by object id, image type, server identifier and display
 * size, and holds the bytes only in memory. The bytes field has [NonSerialized] and no
 * [DataMember], which keeps it out of both serialized forms. The factory methods pick the type and
 * take the size from the platform configuration through LpBackend.Instance, so they need
 * LpBackend.Initialize to have run.
 */
using System;
using System.Runtime.Serialization;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards;
using BackendLibrary.Backend.ModelFolder.GiftCertificates;
using BackendLibrary.PlatformConfiguration;

namespace BackendLibrary.UtilsFolder
{
    /// <summary>
    /// Картинка объекта (карты, секции, меню): ImageUrl - ее идентификатор (md5) на сервере картинок, Size - размер,
    /// в котором ее показывает платформа, Image - байты, пока картинка загружена в память.
    /// </summary>
    [Serializable]
    [DataContract]
    public class LPImage
    {
        [DataMember]
        public readonly int ObjectId;

        [DataMember]
        public readonly LPImageType ImageType;

        [DataMember]
        public readonly string ImageUrl;

        [DataMember]
        public readonly ImageSize Size;

        [NonSerialized]
        public byte[] Image;

        public LPImage(int objectId, LPImageType imageType, string imageUrl, ImageSize size)
        {
            ObjectId = objectId;
            ImageType = imageType;
            ImageUrl = imageUrl;
            Size = size;
        }

        private static IPlatformConfiguration Platform
        {
            get { return LpBackend.Instance.PlatformConfiguration; }
        }

        public bool IsLoaded()
        {
            return Image != null;
        }

        public static LPImage CreatePreviewImage(AbstractCard card, string imageUrl)
        {
            if (card is MenuCard)
            {
                return new LPImage(card.Id, LPImageType.MenuCardPreview, imageUrl, Platform.GetMenuItemPreviewImageSize());
            }
            // Every card that is not a menu card gets the preview icon size. Gift certificate
            // images keep their own type, which ImagesCache puts into the file name and uses to
            // delete them as a group; all other cards are card previews.
            var imageType = card is GiftCertificateImage ? LPImageType.GiftCertificateImage : LPImageType.CardPreview;
            return new LPImage(card.Id, imageType, imageUrl, Platform.GetPreviewIconSize());
        }

        public static LPImage CreateCardImage(AbstractCard card, string imageUrl)
        {
            return card is MenuCard
                ? new LPImage(card.Id, LPImageType.MenuCardBig, imageUrl, Platform.GetMenuItemBigImageSize())
                : new LPImage(card.Id, LPImageType.CardImage, imageUrl, Platform.GetCardImageSize());
        }

        public static LPImage CreateSpecialCardPreviewImage(LoyaltyCard card, string imageUrl)
        {
            // Loyalty cards share the CardPreview type with other previews but use the special
            // card size.
            return new LPImage(card.Id, LPImageType.CardPreview, imageUrl, Platform.GetSpecialCardImageSize());
        }

        /// <param name="version">Версия информации о партнере: картинка другой версии - другая картинка.</param>
        public static LPImage CreateInfoScreenImage(string imageUrl, long version)
        {
            // The version is used as the object id, so each partner info version gets its own
            // cache file name even when the image identifier is the same.
            return new LPImage((int)version, LPImageType.InfoScreenImage, imageUrl, Platform.GetCardImageSize());
        }

        public override string ToString()
        {
            return "LPImage {type=" + ImageType + ", objectId=" + ObjectId + ", url=" + ImageUrl + "}";
        }
    }
}

/*
 * Names the kinds of image the library tells apart, covering cards, gift certificates, sections,
 * menu items and the info screen.
 */
namespace BackendLibrary.UtilsFolder
{
    public enum LPImageType
    {
        CardImage,
        CardPreview,
        GiftCertificateImage,
        ParentSection,
        ChildSection,
        MenuCategoryImage,
        MenuItemImagePreview,
        MenuItemImageBig,
        MenuCardPreview,
        MenuCardBig,
        InfoScreenImage
    }
}

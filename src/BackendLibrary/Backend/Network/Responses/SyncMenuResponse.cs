/*
 * Turns a sync-menu XML response into one Menu object and six change lists: items to add, remove
 * and update, and categories to add, remove and update. Parse reads the root's menu element into
 * the Menu. It then passes each change container to the Items helper, which applies the private
 * MenuItem or Category converter to every child element. Parse must run before any property is
 * read; until then all seven properties are null. Category reads the global LpBackend instance for
 * the image size, so that instance must exist when parsing.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.Network.ResponseParser;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// &lt;response type="sync-menu"&gt;&lt;menu …/&gt; и изменения относительно пунктов и категорий из запроса:
    /// menu-items-to-add/-to-remove/-to-update (&lt;menu-item&gt;), categories-to-add/-to-remove/-to-update (&lt;category&gt;).
    /// </summary>
    public class SyncMenuResponse : Response
    {
        public Menu Menu { get; private set; }
        public List<MenuCard> MenuItemsToAdd { get; private set; }
        public List<MenuCard> MenuItemsToRemove { get; private set; }
        public List<MenuCard> MenuItemsToUpdate { get; private set; }
        public List<MenuCategory> CategoriesToAdd { get; private set; }
        public List<MenuCategory> CategoriesToRemove { get; private set; }
        public List<MenuCategory> CategoriesToUpdate { get; private set; }

        public SyncMenuResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            // All menu-wide settings come from this one element, while the change lists below are
            // read from the root itself.
            XElement e = RootElement.Element("menu");
            // The seven constructor arguments are read first, and the delivery settings are set by
            // the object initializer afterwards, so constructor logic sees them unset. Each
            // working-hours child becomes a DeliveryDay from its day, time-from and time-to
            // attributes, and each zip-codes child adds its text value.
            Menu = new Menu(e.Long("version"), e.GetCData("header"), e.GetCData("menu-screen-text"), e.GetCData("delivery-form-text"),
                e.GetCData("pick-up-form-text"), e.Items("delivery-questions", ModelParser.Question),
                e.Items("pick-up-form-questions", ModelParser.Question))
            {
                MinimalDeliveryOrderAmount = e.Int("minimal-delivery-order-amount"),
                DeliveryWorkingHoursText = e.GetCData("delivery-working-hours-text"),
                DeliveryWorkingHours = e.Items("delivery-working-hours", day => new DeliveryDay(day.GetAttributeValue("day"),
                    day.GetAttributeValue("time-from"), day.GetAttributeValue("time-to"))),
                ZipCodes = e.Items("zip-codes", zipCode => zipCode.Value),
                DeliveryPriceAmount = e.Int("delivery-price-amount"),
                DeliveryPriceFreeAfterAmount = e.Int("delivery-price-free-after-amount"),
                DeliveryEula = e.GetCData("delivery-eula")
            };
            // The same MenuItem converter serves all three item lists, so an item being removed is
            // parsed as fully as one being added.
            MenuItemsToAdd = RootElement.Items("menu-items-to-add", MenuItem);
            MenuItemsToRemove = RootElement.Items("menu-items-to-remove", MenuItem);
            MenuItemsToUpdate = RootElement.Items("menu-items-to-update", MenuItem);
            CategoriesToAdd = RootElement.Items("categories-to-add", Category);
            CategoriesToRemove = RootElement.Items("categories-to-remove", Category);
            CategoriesToUpdate = RootElement.Items("categories-to-update", Category);
        }

        /// <summary>
        /// &lt;menu-item id version category-id priority image-url price price-visible menu-card-type="Coupon"&gt;
        /// &lt;preview-text/&gt;&lt;description/&gt;&lt;card …/&gt; (купон пункта, если есть)&lt;/menu-item&gt;
        /// </summary>
        private static MenuCard MenuItem(XElement e)
        {
            // The coupon card is optional; with no card child the MenuCard gets null instead of a
            // parsed card.
            XElement coupon = e.Element("card");
            return new MenuCard(e.Int("id"), e.Long("version"), e.GetCData("preview-text"), e.GetCData("description"), e.Int("category-id"),
                e.Long("priority"), e.GetAttributeValue("image-url"), e.Int("price"), e.Bool("price-visible"), e.Enum<MenuCardType>("menu-card-type"),
                coupon == null ? null : ModelParser.Card(coupon));
        }

        private static MenuCategory Category(XElement e)
        {
            // The category image goes through ModelParser.Image, using the size the platform
            // configuration gives for menu categories.
            return new MenuCategory(e.Int("id"), e.Int("priority"), e.GetCData("header-text"), e.GetCData("description"), e.Long("version"),
                ModelParser.Image(e, LPImageType.MenuCategoryImage, LpBackend.Instance.PlatformConfiguration.GetMenuCategoryImageSize()));
        }
    }
}

/*
 * Builds the add-delivery-order request from the menu currently held by LpBackend. It writes the
 * menu's Type as delivery-type, then an item element for each menu card with a positive
 * OrderCount, then the answered delivery questions.
 */
using System.Linq;
using BackendLibrary.Backend.ModelFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Заказ из корзины: delivery-type (DeliveryOk или PickUp), &lt;items&gt;&lt;item menu-item-id order-count/&gt; и ответы на вопросы формы заказа.
    /// </summary>
    public class AddDeliveryOrderRequest : Request
    {
        public AddDeliveryOrderRequest()
            : base("add-delivery-order")
        {
        }

        public override void Generate()
        {
            Menu menu = LpBackend.Instance.Menu;
            StartRequest();
            Writer.WriteAttribute("delivery-type", menu.Type);
            // Cards with a zero or negative count are filtered out. If nothing is ordered, an
            // empty items element is still written, because WriteItems always emits the list
            // element.
            Writer.WriteItems("items", menu.MenuItems.Where(item => item.OrderCount > 0), item =>
            {
                Writer.WriteStartElement("item");
                Writer.WriteAttribute("menu-item-id", item.Id);
                Writer.WriteAttribute("order-count", item.OrderCount);
                Writer.WriteEndElement();
            });
            Writer.WriteAnswers(LpBackend.Instance.DeliveryQuestions);
            EndRequest();
        }
    }
}

using System.Xml.Linq;

namespace BackendLibrary.Backend.Network.ResponseParser
{
    /// <summary>
    /// Чтение ответов сервера; отсутствующий элемент или атрибут читается как null.
    /// </summary>
    public static class XElementExtensions
    {
        /// <returns>Есть ли у элемента дочерний элемент или атрибут name.</returns>
        public static bool Contains(this XElement element, string name)
        {
            return element.Element(name) != null || element.Attribute(name) != null;
        }

        /// <returns>Текст (CDATA) дочернего элемента name.</returns>
        public static string GetCData(this XElement element, string name)
        {
            return element.Element(name)?.Value;
        }

        /// <returns>Атрибут name элемента.</returns>
        public static string GetAttributeValue(this XElement element, string name)
        {
            return element.Attribute(name)?.Value;
        }

        /// <returns>Атрибут value дочернего элемента name: &lt;name value="…"/&gt;.</returns>
        public static string GetAttributeValueTag(this XElement element, string name)
        {
            return element.Element(name)?.Attribute("value")?.Value;
        }
    }
}

/*
 * Provides the helpers every request's Generate writes through. WriteAttribute and WriteText skip
 * null values instead of writing empty ones. WriteItems always emits the list element, even when
 * it is empty. WriteAnswers is built from WriteItems, WriteAttribute and WriteText.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using BackendLibrary.Backend.ModelFolder.Questions;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Запись запросов: скаляры - атрибуты (числа инвариантно, bool - true/false, enum - имя значения; null не пишется),
    /// тексты - дочерние элементы с CDATA, списки - элемент с именем списка и элементами-значениями внутри.
    /// </summary>
    public static class XmlWriterExtensions
    {
        /// <summary>
        /// Takes object, so ints, longs, enums, booleans and strings from the requests all pass
        /// through one path.
        /// </summary>
        public static void WriteAttribute(this XmlWriter writer, string name, object value)
        {
            if (value == null)
            {
                return;
            }
            // Booleans are special-cased because Convert.ToString would give True with a capital
            // letter. Other values use the invariant culture, so a double 1.5 is written as 1.5
            // even where the device culture uses a comma.
            writer.WriteAttributeString(name, value is bool ? ((bool) value ? "true" : "false")
                : Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Text is written as a child element, not an attribute, so callers can mix it with
        /// attributes only if all attributes of the parent come first.
        /// </summary>
        public static void WriteText(this XmlWriter writer, string name, string text)
        {
            if (text == null)
            {
                return;
            }
            writer.WriteStartElement(name);
            // CDATA carries the text without entity escaping.
            writer.WriteCData(text);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The sequence is enumerated once, during writing, so a LINQ filter passed in runs here. A
        /// null sequence throws.
        /// </summary>
        public static void WriteItems<T>(this XmlWriter writer, string name, IEnumerable<T> items, Action<T> writeItem)
        {
            // The list element is opened before the loop, so writeItem callbacks write into it,
            // and an empty sequence still yields an empty element.
            writer.WriteStartElement(name);
            foreach (T item in items)
            {
                writeItem(item);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// &lt;answers&gt;&lt;answer question-id="…" type="EditPhone"&gt;&lt;value&gt;…&lt;/value&gt;&lt;/answer&gt;&lt;/answers&gt; - ответы на вопросы, у которых они есть.
        /// </summary>
        public static void WriteAnswers(this XmlWriter writer, IEnumerable<Question> questions)
        {
            // Null questions and unanswered ones are filtered out. If none remain, an empty
            // answers element is still written.
            writer.WriteItems("answers", questions.Where(question => question != null && question.HasAnswer()), question =>
            {
                writer.WriteStartElement("answer");
                writer.WriteAttribute("question-id", question.Id);
                writer.WriteAttribute("type", question.Type);
                // The answer value is a CDATA child, so a null Value leaves the answer without a
                // value element.
                writer.WriteText("value", question.EnteredAnswer.Value);
                writer.WriteEndElement();
            });
        }
    }
}

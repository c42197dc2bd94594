/*
 * Validates user answers with one regular expression per kind. Each method checks that the whole
 * string matches, except IsTextCorrect, which needs just one non-space character anywhere.
 */
using System.Text.RegularExpressions;

namespace BackendLibrary.Utils.i18n
{
    /// <summary>
    /// Проверки введенных пользователем ответов. Дата - дд.ММ.гггг, время - ЧЧ:мм.
    /// </summary>
    public static class RegularExpressions
    {
        public static bool IsEmailCorrect(string text)
        {
            return Regex.IsMatch(text, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }

        public static bool IsPhoneCorrect(string text)
        {
            // Allows an optional plus, then 5 to 20 digits, spaces, brackets or hyphens that start
            // and end with a digit. "12345" passes; "1234" is too short.
            return Regex.IsMatch(text, @"^\+?\d[\d\s()-]{3,18}\d$");
        }

        public static bool IsNumberCorrect(string text)
        {
            return Regex.IsMatch(text, @"^\d+$");
        }

        public static bool IsTextCorrect(string text)
        {
            return Regex.IsMatch(text, @"\S");
        }

        public static bool IsDateCorrect(string text)
        {
            return Regex.IsMatch(text, @"^(0[1-9]|[12]\d|3[01])\.(0[1-9]|1[0-2])\.\d{4}$");
        }

        public static bool IsTimeCorrect(string text)
        {
            // Hours may be one digit: "7:05" and "23:59" pass, but "24:00" fails.
            return Regex.IsMatch(text, @"^([01]?\d|2[0-3]):[0-5]\d$");
        }
    }
}

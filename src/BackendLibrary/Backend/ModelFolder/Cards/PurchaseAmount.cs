/*
 * Holds a purchase sum as an integer scaled by a multiplier and converts between that integer and
 * the decimal text a user types or sees. ParseSum turns text such as "12.5" into 1250 for
 * multiplier 100, and IncreaseCurrencyRanc turns 1250 back into "12.5" for display.
 */
using System;
using System.Globalization;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.ModelFolder.Cards
{
    [Serializable]
    public class PurchaseAmount
    {
        public readonly int Amount;
        public readonly int Multiplier;

        public PurchaseAmount(string sumString, int multiplier)
        {
            Amount = ParseSum(sumString, multiplier);
            Multiplier = multiplier;
        }

        public PurchaseAmount(int amount, int multiplier)
        {
            Amount = amount;
            Multiplier = multiplier;
        }

        public override string ToString()
        {
            return IncreaseCurrencyRanc(Amount, Multiplier);
        }

        /// <summary>
        /// Splits the number into a whole part and a remainder: for multiplier 100, 12345 gives
        /// "123.45", 12305 gives "123.05" and 12300 gives "123". A multiplier of zero or less
        /// returns the number unchanged.
        /// </summary>
        public static string IncreaseCurrencyRanc(int number, int multiplier)
        {
            if (multiplier <= 0)
            {
                return number.ToString();
            }

            int ranc = number % multiplier;
            int rub = number / multiplier;
            if (ranc == 0)
            {
                return rub.ToString();
            }
            if (ranc < 10)
            {
                return rub + ".0" + ranc;
            }

            // A trailing zero is dropped only from two-digit remainders, so 12350 prints as
            // "123.5".
            if (ranc % 10 == 0)
            {
                ranc /= 10;
            }
            return rub + "." + ranc;
        }

        /// <summary>
        /// Same formatting for decimal values, with the whole part truncated toward zero before it
        /// is printed.
        /// </summary>
        public static string IncreaseCurrencyRanc(decimal number, int multiplier)
        {
            if (multiplier <= 0)
            {
                return number.ToString(new CultureInfo("en-US"));
            }

            decimal ranc = number % multiplier;
            decimal rub = decimal.Truncate(number / multiplier);
            if (ranc == 0)
            {
                return rub.ToString(new CultureInfo("en-US"));
            }
            if (ranc < 10)
            {
                return rub + ".0" + ranc;
            }

            if (ranc % 10 == 0)
            {
                ranc /= 10;
            }
            return rub + "." + ranc;
        }

        public static int ParseSum(string sum, int multiplier)
        {
            try
            {
                // With multiplier 1 the int cast discards the fraction, so "12,7" becomes 12.
                if (multiplier == 1)
                {
                    //если мы считаем копейки, то и дробную часть парсим в целый int, игнорируя множитель
                    sum = sum.Replace(',', '.');
                    return (int) double.Parse(sum, CultureInfo.InvariantCulture);
                }

                sum = sum.Replace(',', '.');
                int pointIndex = sum.IndexOf('.');
                if (pointIndex == -1)
                {
                    // With no separator, "15" and multiplier 100 give 1500.
                    return int.Parse(sum)*multiplier;
                }

                // A leading separator counts as zero whole units, so ".5" gives 50 with multiplier
                // 100. A trailing separator counts as a zero fraction, so "12." gives 1200.
                int rub = int.Parse(pointIndex == 0 ? "0" : sum.Substring(0, pointIndex));
                string ranc = (pointIndex == sum.Length - 1) ? "0" : sum.Substring(pointIndex + 1);
                if (ranc.Length > 2) //это надо не для округления скорее всего, а чтобы не получить из "123.1234567890" в полях с множителем "5" результат "5615959" (после "12")
                {
                    ranc = ranc.Substring(0, 2);
                }
                int rancInt = int.Parse(ranc);
                // A single fraction digit is read as tenths: "12.5" gives 1250, while "12.05"
                // gives 1205.
                if (rancInt < 10 && ranc.Length == 1)
                {
                    rancInt *= 10;
                }

                // The two-digit fraction is added without being scaled by the multiplier.
                return rub*multiplier + rancInt;
            }
            catch (Exception e)
            {
                // Any parse error, including null input, overflow or non-numeric text, surfaces as
                // an ArgumentException that carries the text and the inner error.
                throw new ArgumentException("Invalid sum format: (" + sum + ") :" + e);
            }
        }
    }
}

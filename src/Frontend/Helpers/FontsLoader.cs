/*
 * Loads typefaces from the app's asset folder by file name and caches each successful load in a
 * static dictionary. Every later request for the same file then returns the same Typeface object
 * for the life of the process. IconFontSymbols holds one-character string constants, which show as
 * symbols only when the text uses a font with glyphs at those codes.
 */
namespace Frontend.Helpers
{
    using Android.Content;
    using Android.Graphics;
    using BackendLibrary.LogFolder;
    using System.Collections.Generic;

    internal class FontsLoader
    {
        /// <summary>
        /// Several constants share a code: QrOrder repeats QrCode's character and Coin repeats
        /// StarInBox's, so they differ only in name, and the glyph shown depends on the font used
        /// to draw them.
        /// </summary>
        public class IconFontSymbols
        {
            public const string StarInBox = "\x41";
            public const string StarEmpty = "\x42";
            public const string StarFull = "\x43";
            public const string Home = "\x44";
            public const string TechSupport = "\x45";
            public const string Settings = "\x46";
            public const string Share = "\x47";
            public const string Info = "\x48";
            public const string Clock = "\x49";
            public const string Call = "\x4A";
            public const string Point = "\x4B";
            public const string FoundPosition = "\x4C";
            public const string EmptyPosition = "\x4D";
            public const string Metro = "\x4E";
            public const string Calendar = "\x4F";
            public const string Cart = "\x50";
            public const string More = "\x51";
            public const string Globe = "\x52";
            public const string Back = "\x53";
            public const string Vk = "\x54";
            public const string Facebook = "\x55";
            public const string Instagram = "\x56";
            public const string Internet = "\x57";
            public const string Twitter = "\x58";
            public const string Sms = "\x59";
            public const string QrCode = "\x5A";
            public const string Odnoklassniki = "\x61";
            public const string SettingsLight = "\x62";
            public const string PointLight = "\x63";
            public const string Alphabet = "\x64";
            public const string Pen = "\x65";
            public const string Headphones = "\x66";
            public const string HintHandFigures = "\x67";
            public const string HintHandQr = "\x68";
            public const string HintTalk = "\x69";
            public const string HintGift = "\x6A";
            public const string HintGiftCoin = "\x6B";
            public const string Cross = "\x6C";
            public const string Foursquare = "\x6D";
            public const string Tripadvisor = "\x6E";
            public const string EmptyCart = "\x6F";
            public const string Debug = "\x70";
            public const string SplitOrder = "\x71";
            public const string LetterI = "\x72";
            public const string ShowMenu = "\x73";
            public const string Search = "\x74";
            public const string AutoOrder = "\x75";
            public const string SuccessSign = "\x76";
            public const string Timer = "\x77";
            public const string SubIndicator = "\x78";
            public const string QrOrder = "\x5a";
            public const string Coin = "\x41";
        }

        public const string IconFontFilename = "icon_fonts.ttf";
        public const string CoinFontFilename = "coin_font.ttf";
        /// <summary>
        /// Keyed by the exact file name passed in; failed loads are never stored, so a missing
        /// asset is retried on each call.
        /// </summary>
        private static Dictionary<string, Typeface> loadedFonts = new Dictionary<string, Typeface>();

        public static Typeface LoadTypeface(Context context, string typefaceFilename)
        {
            // A hit returns the cached instance without using the context, so the context matters
            // only on the first load of each file.
            if (loadedFonts.ContainsKey(typefaceFilename))
            {
                return loadedFonts[typefaceFilename];
            }
            try
            {
                // Typeface.CreateFromAsset reports a missing or unreadable asset through a Java
                // runtime exception, which is caught below.
                Typeface typeface = Typeface.CreateFromAsset(context.Assets, typefaceFilename);
                loadedFonts.Add(typefaceFilename, typeface);
                return typeface;
            }
            #pragma warning disable 168
            catch (Java.Lang.RuntimeException exception)
            #pragma warning restore 168
            {
                // The failure is logged and Typeface.Default is returned, so text still renders,
                // just without the requested font.
                LpLogger.LOG_E("For some reason can't make typeface " + exception);
                return Typeface.Default;
            }
        }
    }
}

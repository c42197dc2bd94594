/*
 * Maps a markup font name to a Roboto-family asset and builds the .ttf file name for a requested
 * bold and italic combination. Each factory case fixes a base name plus flags for which styles
 * exist as separate files. Families with hasStandAlone false keep a prefix such as "Roboto-" and
 * need a suffix for every style, including Regular for plain text. Unknown names fall back to the
 * standard Roboto family.
 */
namespace Frontend.Helpers
{
    internal class FontType
    {
        private string assetsRepresentation;
        private string markupRepresentation;
        private bool hasItalic;
        private bool hasBold;
        private bool hasBoldItalic;
        private bool hasStandAlone;

        /// <summary>
        /// Private, so instances come only from GetByMarkupRepresentation, which builds a new
        /// object on each call.
        /// </summary>
        private FontType(string assetsRepresentation, string markupRepresentation, bool hasItalic, bool hasBold, bool hasBoldItalic, bool hasStandAlone)
        {
            this.assetsRepresentation = assetsRepresentation;
            this.markupRepresentation = markupRepresentation;
            this.hasItalic = hasItalic;
            this.hasBold = hasBold;
            this.hasBoldItalic = hasBoldItalic;
            this.hasStandAlone = hasStandAlone;
        }

        public static FontType GetByMarkupRepresentation(string markupRepresentation)
        {
            switch (markupRepresentation)
            {
                case "buttons":
                    return new FontType("button_font", "buttons", false, false, false, true);

                case "delimiters":
                    return new FontType("delimiter_font", "delimiters", false, false, false, true);

                case "black":
                    return new FontType("Roboto-Black", "black", true, false, false, true);

                case "standard":
                    return new FontType("Roboto-", "standard", true, true, true, false);

                case "light":
                    return new FontType("Roboto-Light", "light", true, false, false, true);

                case "medium":
                    return new FontType("Roboto-Medium", "medium", true, false, false, true);

                case "regular":
                    return new FontType("Roboto-Regular", "regular", false, false, false, true);

                case "thin":
                    return new FontType("Roboto-Thin", "thin", true, false, false, true);

                case "condensed":
                    return new FontType("RobotoCondensed-", "condensed", true, true, true, false);

                case "condensed-light":
                    return new FontType("RobotoCondensed-Light", "condensed-light", true, false, false, true);

                case "condensed-regular":
                    return new FontType("RobotoCondensed-Regular", "condensed-regular", false, false, false, true);

                default:
                    return new FontType("Roboto-", "standard", true, true, true, false);
            }
        }

        /**
         *  Font name is formed by the following way:
         *
         *  Roboto-Bold + Italic
         *
         *  Roboto-Bold
         *  Roboto-BoldItalic
         *  Roboto-Light
         *  Roboto-LightItalic
         *  Roboto-Medium
         *  Roboto-MediumItalic
         *  Roboto-Regular
         *  Roboto-Thin
         *  Roboto-ThinItalic
         *  RobotoCondensed-Bold
         *  RobotoCondensed-BoldItalic
         *  RobotoCondensed-Italic
         *  RobotoCondensed-Light
         *  RobotoCondensed-LightItalic
         *  RobotoCondensed-Regular
         *  Roboto-Italic
         *
         *  Note: Also engine works with thin and light versions of fonts weight.
         */
        public string GetAssetsFileName(bool isBold, bool isItalic)
        {
            // Suffixes are added in Bold-then-Italic order and only where the family has that
            // file, so an unsupported request is ignored. For example, "light" with bold and
            // italic gives Roboto-LightItalic.ttf, and "regular" with italic gives
            // Roboto-Regular.ttf.
            string fontFilename = assetsRepresentation;
            if (isBold && hasBold)
            {
                fontFilename += "Bold";
            }
            if (isItalic && hasItalic)
            {
                fontFilename += "Italic";
            }
            // Families whose base name ends in a dash need an explicit Regular for plain text:
            // "standard" with neither style gives Roboto-Regular.ttf and "condensed" gives
            // RobotoCondensed-Regular.ttf, while families with hasStandAlone true already name a
            // complete file.
            if (!isItalic && !isBold && !hasStandAlone)
            {
                fontFilename += "Regular";
            }

            fontFilename += ".ttf";
            return fontFilename;
        }
    }
}

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Globalization;

namespace editor
{
    /// <summary>
    /// Class used to store font face information.
    /// </summary>
    internal class FontFamilyListItem : TextBlock, IComparable
    {
        /// <summary>
        /// A symbol font would draw its own name as glyphs. Its display text is set in the system
        /// message font instead, while FontFamily still holds the real family.
        /// </summary>
        public FontFamilyListItem(FontFamily fontFamily)
        {
            _displayName = GetDisplayName(fontFamily);
            FontFamily = fontFamily;
            Text = _displayName;
            ToolTip = _displayName;
            if (IsSymbolFont(fontFamily))
            {
                TextRange range = new TextRange(ContentStart, ContentEnd);
                range.ApplyPropertyValue(FontFamilyProperty, SystemFonts.MessageFontFamily);
            }
        }

        /// <summary>
        /// CompareTo compares against obj.ToString(), so items sort by display name,
        /// case-insensitively in the current culture.
        /// </summary>
        public override string ToString()
        {
            return _displayName;
        }
        // We sort on Typefaces so need a comparer
        int IComparable.CompareTo(object obj)
        {
            return String.Compare(_displayName, obj.ToString(), true, CultureInfo.CurrentCulture);
        }
        /// <summary>
        /// Only the first typeface that yields a GlyphTypeface decides. A family with none counts
        /// as not symbol.
        /// </summary>
        internal static bool IsSymbolFont(FontFamily fontFamily)
        {
            foreach (var typeface in fontFamily.GetTypefaces())
            {
                GlyphTypeface glyphTypeface;
                if (typeface.TryGetGlyphTypeface(out glyphTypeface))
                {
                    return glyphTypeface.Symbol;
                }
            }
            return false;
        }
        internal static string GetDisplayName(FontFamily family)
        {
            return NameDictionaryHelper.GetDisplayName(family.FamilyNames);
        }
        #region Members Used For Storage
        // Used to Store the display name of the FontFamily
        private string _displayName;
        #endregion
    }

}

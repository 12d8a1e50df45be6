using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Globalization;
using System.Windows.Markup;

namespace editor
{
    /// <summary>
    /// The font dialog that Font opens for a shape's text: the system's font families and a
    /// preview of PreviewSampleText in the selected one.
    /// </summary>
    public partial class FontChoos : Window
    {
        public FontChoos()
        {
            InitializeComponent();
            List<FontFamilyListItem> items = new List<FontFamilyListItem>();
            foreach (FontFamily family in Fonts.SystemFontFamilies)
            {
                items.Add(new FontFamilyListItem(family));
            }
            items.Sort();
            fontFamilyList.ItemsSource = items;
        }

        public string PreviewSampleText
        {
            get { return previewTextBlock.Text; }
            set { previewTextBlock.Text = value; }
        }

        /// <summary>
        /// Shows the object's font: its family selected in the list, size, style and weight on
        /// the preview.
        /// </summary>
        public void SetPropertiesFromObject(DependencyObject obj)
        {
            previewTextBlock.FontSize = (double)obj.GetValue(TextElement.FontSizeProperty);
            previewTextBlock.FontStyle = (FontStyle)obj.GetValue(TextElement.FontStyleProperty);
            previewTextBlock.FontWeight = (FontWeight)obj.GetValue(TextElement.FontWeightProperty);
            string familyName = FontFamilyListItem.GetDisplayName((FontFamily)obj.GetValue(TextElement.FontFamilyProperty));
            foreach (FontFamilyListItem item in fontFamilyList.Items)
            {
                if (item.ToString() == familyName)
                {
                    fontFamilyList.SelectedItem = item;
                    fontFamilyList.ScrollIntoView(item);
                }
            }
        }

        void fontFamilyList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FontFamilyListItem item = fontFamilyList.SelectedItem as FontFamilyListItem;
            if (item != null)
            {
                previewTextBlock.FontFamily = item.FontFamily;
            }
        }

        void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }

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

    /// <summary>
    /// Picks a name from a font family's names: the current UI culture's language, else en-us,
    /// else the first one there is.
    /// </summary>
    internal static class NameDictionaryHelper
    {
        public static string GetDisplayName(LanguageSpecificStringDictionary nameDictionary)
        {
            string name;
            if (nameDictionary.TryGetValue(XmlLanguage.GetLanguage(CultureInfo.CurrentUICulture.IetfLanguageTag), out name) ||
                nameDictionary.TryGetValue(XmlLanguage.GetLanguage("en-us"), out name))
            {
                return name;
            }
            foreach (KeyValuePair<XmlLanguage, string> pair in nameDictionary)
            {
                return pair.Value;
            }
            return string.Empty;
        }
    }
}

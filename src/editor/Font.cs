/*
 * Opens the font dialog for one shape's text: the click handler builds a FontChoos window owned by
 * the main window and fills its preview from BufTextBlockRect, which must be set before the click.
 */
using System.Windows;
using System.Windows.Controls;

namespace editor
{
    class Font
    {
        public ContextMenu buttonContextMenu;
        public TextBlockRect BufTextBlockRect;

        public Font()
        {


  
                buttonContextMenu = new ContextMenu();

         
        }
        public void OnFontButtonClick(object sender, RoutedEventArgs e)
        {
            ShowFontDialog();
        }


        // Shows the Actual Font Dialog
        private void ShowFontDialog()
        {
            FontChoos fontDialog = new FontChoos();

            // The owner is the MainWindow, found by its type since its title changes after Open.
            for (int i = 0; i < App.Current.Windows.Count; i++)
            {
                
                if (App.Current.Windows[i] is MainWindow) fontDialog.Owner = App.Current.Windows[i];                

            }





            // The dialog reads its font values from this new TextBox, which is in no visual tree
            // and so holds defaults; only the text comes from the shape.
            BufTextBlockRect.BufTextBox = new TextBox();
            BufTextBlockRect.BufTextBox.Text = BufTextBlockRect.TextMy;
          

            fontDialog.SetPropertiesFromObject(BufTextBlockRect.BufTextBox);
            fontDialog.PreviewSampleText = BufTextBlockRect.BufTextBox.Text;
            fontDialog.ShowDialog();
        }

    }


}

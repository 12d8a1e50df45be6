/*
 * Runs an editor for diagrams on canvas1. Each shape is a ContentControl wrapping a TextBlockRect.
 * Each arrow is an ArrowGeometry whose line and head geometries sit in the connectors or
 * connectorsDash groups and which is tied to its two shapes through LinkTo. The preview mouse
 * handlers carry out the checked tool, and isLinkStarted, arrowMyGeometry and linkedTextBlockRect
 * hold one arrow from press through moves to release. Diagrams are written as XML under a library
 * root, to a file (optionally through Encrypt) or to the clipboard. They are rebuilt by placing
 * every shape first and then matching arrow ends to shape edges with getTextBlock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.IO;
using Microsoft.Win32;
using System.Windows.Annotations.Storage;

namespace editor
{
    public partial class MainWindow : Window
    {
        #region
        /// <summary>
        /// Static, so each command is a single instance shared across the application; the
        /// CanExecute handlers at the end of the class set CanExecute to true for every one of
        /// them.
        /// </summary>
        public static RoutedCommand New = new RoutedCommand();
        public static RoutedCommand Open=new RoutedCommand();
        public static RoutedCommand Save = new RoutedCommand();
        public static RoutedCommand Export = new RoutedCommand();
        public static RoutedCommand Cut = new RoutedCommand();
        public static RoutedCommand Copy = new RoutedCommand();
        public static RoutedCommand Paste = new RoutedCommand();
        public static RoutedCommand Help = new RoutedCommand();
        #endregion
        /// <summary>
        /// Canvas position of the press that last selected a shape while cu was checked.
        /// </summary>
        Point dragStart;
        /// <summary>
        /// Shape whose label is open in the editor TextBox; InText_KeyDown writes the committed
        /// text into it, so it must be set by textBlock_MouseDoubleClick before an editor can
        /// receive Return.
        /// </summary>
        TextBlockRect redactor;
        /// <summary>
        /// Start shape of the arrow being drawn, captured on press and compared with the shape
        /// under the release point to refuse self links and repeated links.
        /// </summary>
        TextBlockRect linkedTextBlockRect;
        /// <summary>
        /// Arrow being drawn between press and release; it is null when none is in progress, which
        /// is one of the two conditions the press handler checks before starting a new one.
        /// </summary>
        ArrowGeometry arrowMyGeometry;

        /// <summary>
        /// True from the press that starts an arrow until the matching release; the move and
        /// release handlers only act on the arrow while it is set.
        /// </summary>
        bool isLinkStarted = false;

        public MainWindow()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Restores the encryptMenu check state that MenuItem_Checked saved to the config file.
            LoadProperty();
        }
        /// <summary>
        /// Builds a fixed sample of four 90 by 70 shapes joined by three solid arrows, placing
        /// everything by absolute coordinates instead of by mouse input.
        /// </summary>
        void TestLoad()
        {
            TextBlockRect textBlockRect;
            // Five slots, but the loop fills indexes 1 to 4, so index 0 stays null and each
            // shape's number matches its index.
            ContentControl[] arrayControls=new ContentControl[5];
            for (int count = 1; count < 5; count++)
            {

                ContentControl item = new ContentControl();
                item.Padding = new Thickness(1d);
                item.Style = System.Windows.Application.Current.Resources["DesignerItemStyle"] as Style;
                item.Width = 90;
                item.Height = 70;
                // Each shape is handed textBlock_MouseDoubleClick, which casts its sender to
                // TextBlockRect to open the label editor.
                textBlockRect = new TextBlockRect("BasicShapeTextblock", textBlock_MouseDoubleClick);
                textBlockRect.ParentMy = item;
                // With the label out of hit testing, mouse input lands on the surrounding
                // ContentControl, which is the exact type the preview handlers look for in
                // e.Source.
                textBlockRect.IsHitTestVisible = false;
                item.Content = textBlockRect;
               
                // Shapes 1 to 4 go to (10,10), (300,100), (300,300) and (410,10).
                if (count == 1)
                {

                    Canvas.SetLeft(item, 10);
                    Canvas.SetTop(item, 10);
                }
                if (count == 2)
                {
                    Canvas.SetLeft(item, 300);
                    Canvas.SetTop(item, 100);
                }
                if (count == 3)
                {
                    Canvas.SetLeft(item, 300);
                    Canvas.SetTop(item, 300);
                }
                if (count == 4)
                {
                    Canvas.SetLeft(item, 410);
                    Canvas.SetTop(item, 10);

                }
                canvas1.Children.Add(item);

                arrayControls[count]=item;
            }
            canvas1.InvalidateVisual();
            // Arrow from shape 4 to shape 1, from (420,40) to (20,40). Each point is 10 right and
            // 30 down from its shape's top-left corner. The points use the attached Left and Top
            // values set above, which can be read before any layout pass.
            ArrowGeometry arrow = new ArrowGeometry(new Point(Canvas.GetLeft(arrayControls[4]) + 10, Canvas.GetTop(arrayControls[4]) + 30),
                                        new Point(Canvas.GetLeft(arrayControls[1]) + 10, Canvas.GetTop(arrayControls[1]) + 30), FillRule.Nonzero);
            arrow.typeArrow = "Arrow";
            // Line and head go into connectors before linking, the same order the load path uses.
            connectors.Children.Add(arrow.lineGeometry);
            connectors.Children.Add(arrow.streamGeometry);
            ((TextBlockRect)(arrayControls[4]).Content).LinkTo((((TextBlockRect)(arrayControls[1]).Content)), arrow);
          

            // Arrow from shape 2 to shape 4: the start is (310,130), and the end is (490,70), 10
            // in from shape 4's right and bottom edges (410+90-10, 10+70-10).
            arrow = new ArrowGeometry(new Point(Canvas.GetLeft(arrayControls[2]) + 10, Canvas.GetTop(arrayControls[2]) + 30),
                                        new Point(Canvas.GetLeft(arrayControls[4]) + arrayControls[4].Width - 10, Canvas.GetTop(arrayControls[4]) + arrayControls[4].Height - 10), FillRule.Nonzero);
            arrow.typeArrow = "Arrow";
            connectors.Children.Add(arrow.lineGeometry);
            connectors.Children.Add(arrow.streamGeometry);
            ((TextBlockRect)(arrayControls[2]).Content).LinkTo((((TextBlockRect)(arrayControls[4]).Content)), arrow);

            // Arrow from shape 3 to shape 4: the start is (330,310), and the end is (470,70), 30
            // in from shape 4's right edge and 10 up from its bottom.
            arrow = new ArrowGeometry(new Point(Canvas.GetLeft(arrayControls[3]) + 30, Canvas.GetTop(arrayControls[3]) + 10),
                                        new Point(Canvas.GetLeft(arrayControls[4]) + arrayControls[4].Width - 30, Canvas.GetTop(arrayControls[4]) + arrayControls[4].Height - 10), FillRule.Nonzero);
            arrow.typeArrow = "Arrow";
            connectors.Children.Add(arrow.lineGeometry);
            connectors.Children.Add(arrow.streamGeometry);
            ((TextBlockRect)(arrayControls[3]).Content).LinkTo((((TextBlockRect)(arrayControls[4]).Content)), arrow);
        }
        /// <summary>
        /// Clears the Selector.IsSelected attached property on every ContentControl child; the copy
        /// and cut handlers read this same property to find the chosen shape.
        /// </summary>
        public void DeselectAll()
        {
            foreach (object item in canvas1.Children)
            {
                // Other children, such as the arrow Paths or an open editor TextBox, fail the cast
                // and are skipped.
                ContentControl contentPresenter = item as ContentControl;
                if (contentPresenter != null)
                {
                   
                    contentPresenter.SetValue(Selector.IsSelectedProperty, false);
                }

            }
        }
        /// <summary>
        /// Places a new shape centred on the click when one of the shape tools is checked. With cu
        /// or Arrow checked nothing happens here, because arrows are drawn by the preview handlers.
        /// </summary>
        private void canvas1_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            if (BasicShapeTextblock.IsChecked == true || BasicShapeElipse.IsChecked == true ||
                BasicShapeRomb.IsChecked == true || Comentary.IsChecked == true)
            {


                ContentControl control = new ContentControl();

                control.Padding = new Thickness(1d);
                // A missing DesignerItemStyle resource gives null through the as-cast, and the
                // shape then gets default styling.
                control.Style = System.Windows.Application.Current.Resources["DesignerItemStyle"] as Style;
                control.Width = 92;
                control.Height = 72;
                // The checks are independent. If several tools were checked, the last one tested
                // wins, in the order BasicShapeTextblock, BasicShapeElipse, BasicShapeRomb,
                // Comentary.
                string element = "";
                if (BasicShapeTextblock.IsChecked == true) element = "BasicShapeTextblock";
                if (BasicShapeElipse.IsChecked == true) element = "BasicShapeElipse";
                if (BasicShapeRomb.IsChecked == true) element = "BasicShapeRomb";
                if (Comentary.IsChecked == true) element = "Comentary";

                // The same first argument is filled from the saved ParentTypeObject when loading,
                // so this string carries the shape kind through save and load; Comentary is
                // compared against it elsewhere.
                TextBlockRect textBlockRect = new TextBlockRect(element, textBlock_MouseDoubleClick);
                textBlockRect.ParentMy = control;
                textBlockRect.IsHitTestVisible = false;
                control.Content = textBlockRect;
                // Centres the shape on the click: with the 92 by 72 size, a click at (200,150)
                // puts the top-left corner at (154,114).
                Canvas.SetLeft(control, e.GetPosition(canvas1).X - control.Width / 2);
                Canvas.SetTop(control, e.GetPosition(canvas1).Y - control.Height / 2);
                canvas1.Children.Add(control);
            }

            if (cu.IsChecked == true)
            {

            }

            if (Arrow.IsChecked == true)
            {

            }
        }

        /// <summary>
        /// Closes every open label editor without keeping its text: each TextBox is taken off
        /// canvas1 and the shape's BufTextBox is cleared. Only Return in InText_KeyDown copies text
        /// back, so any other way of leaving an editor discards the edit.
        /// </summary>
        void DeleteTextBoxes()
        {
            int count1 = canvas1.Children.Count;
            // Starts at 1, past the first arrow Path; count1 is refreshed after each removal so
            // the loop bound follows the shrinking collection.
            for (int count = 1; count < count1; count++)
            {
                ContentControl control = canvas1.Children[count] as ContentControl;
                if (control != null)
                {
                    TextBlockRect textBlockRect1 = control.Content as TextBlockRect;
                    if (textBlockRect1 != null)
                    {
                        if (textBlockRect1.BufTextBox != null)
                        {
                            canvas1.Children.Remove(textBlockRect1.BufTextBox);
                            textBlockRect1.BufTextBox = null;
                            count1 = canvas1.Children.Count;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Opens an editor TextBox over the double-clicked shape after clearing selection and
        /// closing other editors, so the new editor is the one left open.
        /// </summary>
        void textBlock_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
           
            DeselectAll();
            DeleteTextBoxes();
            TextBlockRect textBlockRect = (TextBlockRect)sender;
            // Remembered so InText_KeyDown knows which shape receives the text.
            redactor = textBlockRect;
            textBlockRect.BufTextBox = new System.Windows.Controls.TextBox();
            textBlockRect.BufTextBox.KeyDown += new KeyEventHandler(InText_KeyDown);
            textBlockRect.BufTextBox.Text = textBlockRect.TextMy;
            
            textBlockRect.BufTextBox.TextWrapping =  TextWrapping.Wrap;
            // The box is 2 units larger than the label in each direction and is placed 1 unit
            // above and left of the shape's corner, so it covers the label.
            textBlockRect.BufTextBox.Width = textBlockRect.ActualWidth + 2;
            textBlockRect.BufTextBox.Height = textBlockRect.ActualHeight + 2;
            // Puts the caret after the existing text.
            textBlockRect.BufTextBox.SelectionStart = textBlockRect.BufTextBox.Text.Length;
            Canvas.SetLeft(textBlockRect.BufTextBox, Canvas.GetLeft(textBlockRect.ParentMy) - 1);
            Canvas.SetTop(textBlockRect.BufTextBox, Canvas.GetTop(textBlockRect.ParentMy) - 1);
          
            // Added last, so it draws above the shapes. It is not a ContentControl, which is why
            // loops over shapes pass it by.
            canvas1.Children.Add(textBlockRect.BufTextBox);
            // Focus is deferred to ContextIdle priority, so it is set after the current
            // double-click has been processed rather than during it.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(delegate { Keyboard.Focus(textBlockRect.BufTextBox); }));
        }
        
        void InText_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Return commits; every other key is left to the TextBox.
            if (e.Key == Key.Return)
            {
                // Leaves BufTextBox on the shape set. DeleteTextBoxes later finds the TextBox
                // already gone from the canvas and just clears the reference.
                redactor.TextMy = ((TextBox)sender).Text;
               
               canvas1.Children.Remove((TextBox)sender);
               
                
            }
            
        }
        void canvas1_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Asks for a target path and writes the diagram there through SaveDiagram. Any exception
        /// from building, encrypting or writing is reported in a message box instead of
        /// propagating.
        /// </summary>
        void ElementSaveToFile(object sender, RoutedEventArgs e)
        {
            // Create a file dialog instance and configure the name, filter and other properties
            System.Windows.Forms.SaveFileDialog dlg= new System.Windows.Forms.SaveFileDialog();
            // The first entry, .avg, is the default filter; the second accepts any name.
            dlg.Filter = "files (*.avg)|*.avg" + "|files (*.)|*.*";
            // RestoreDirectory puts the process's current directory back after the dialog closes.
            // This matters because config and help are opened by relative name.
            dlg.RestoreDirectory = true;


            // Call the ShowDialog method to show the dialog box         

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    SaveDiagram(dlg.FileName);
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("Error: Could not read file from disk. Original error: " + ex.Message);

                }
            }

        }
        /// <summary>
        /// Writes every shape with its position, size, text, type and attached arrows, then every
        /// LineGeometry in connectors, under a library root. The result is written plain or
        /// encrypted depending on encryptMenu.
        /// </summary>
        private void SaveDiagram(string fileName)
        {

            XDocument xdoc = new XDocument();
            XElement libraryLoad = new XElement("library");
            xdoc.Add(libraryLoad);
            // Starts at 1; non-shape children such as the Paths and an open editor fail the casts
            // and are skipped.
            int count1 = canvas1.Children.Count;
            for (int count = 1; count < count1; count++)
            {
                ContentControl control = canvas1.Children[count] as ContentControl;
                if (control != null)
                {
                    TextBlockRect textBlockRect1 = control.Content as TextBlockRect;
                    if (textBlockRect1 != null)
                    {
                        XElement element = new XElement("TextBlockRect");
                        element.Add(new XElement("ParentLeft", Canvas.GetLeft(textBlockRect1.ParentMy)));
                        element.Add(new XElement("ParentTop", Canvas.GetTop(textBlockRect1.ParentMy)));
                        // The actual laid-out sizes are stored, and loading sets them back as
                        // Width and Height, so a shape reloads at the size it was shown at rather
                        // than the size first requested.
                        element.Add(new XElement("ParentActualHeight", textBlockRect1.ParentMy.ActualHeight));
                        element.Add(new XElement("ParentActualWidth", textBlockRect1.ParentMy.ActualWidth));
                        element.Add(new XElement("ParentTextMy", textBlockRect1.TextMy));
                        element.Add(new XElement("ParentTypeObject", textBlockRect1.typeObject));

                        // Arrows that start at this shape. Each Arrow element stores its type name
                        // and both line end points; the head geometry is not stored and is rebuilt
                        // from the points when loading.
                        XElement startLines = new XElement("StartLines");

                        for (int count3 = 0; count3 < textBlockRect1.StartLines.Count; count3++)
                        {
                            ArrowGeometry arrowMyGeometry = textBlockRect1.StartLines[count3];
                            XElement arrow = new XElement("Arrow",
                                new XElement("ArrowType", arrowMyGeometry.typeArrow),
                                new XElement("StartPointX", arrowMyGeometry.lineGeometry.StartPoint.X),
                                new XElement("StartPointY", arrowMyGeometry.lineGeometry.StartPoint.Y),
                                new XElement("EndPointX", arrowMyGeometry.lineGeometry.EndPoint.X),
                                new XElement("EndPointY", arrowMyGeometry.lineGeometry.EndPoint.Y));
                            startLines.Add(arrow);

                        }
                        // IsEmpty is true for an element with no content, so a shape with no
                        // outgoing arrows gets no StartLines element, and loading then reads null
                        // for it.
                        if (!startLines.IsEmpty)
                        {
                            element.Add(startLines);
                        }
                        // Arrows that end at this shape are written as well, although loading
                        // reads only StartLines when rebuilding arrows.
                        XElement endLines = new XElement("EndLines");

                        for (int count3 = 0; count3 < textBlockRect1.EndLines.Count; count3++)
                        {
                            ArrowGeometry arrowMyGeometry = textBlockRect1.EndLines[count3];
                            XElement arrow = new XElement("Arrow",
                                new XElement("ArrowType", arrowMyGeometry.typeArrow),
                                new XElement("StartPointX", arrowMyGeometry.lineGeometry.StartPoint.X),
                                new XElement("StartPointY", arrowMyGeometry.lineGeometry.StartPoint.Y),
                                new XElement("EndPointX", arrowMyGeometry.lineGeometry.EndPoint.X),
                                new XElement("EndPointY", arrowMyGeometry.lineGeometry.EndPoint.Y));
                            endLines.Add(arrow);

                        }
                        if (!endLines.IsEmpty)
                        {
                            element.Add(endLines);
                        }
                        
                        // Shapes are appended in child order, which is the order LoadFile
                        // recreates them in and so the order getTextBlock searches them in.
                        xdoc.Root.Add(element);
                    }
                }
            }

            // One Geometry element is written for each LineGeometry in connectors. That covers
            // solid and double arrows but not dashed ones, whose lines sit in connectorsDash.
            // LoadFile reads only TextBlockRect elements.
            int count2 = connectors.Children.Count;

            for (int count = 0; count < count2; count++)
            {
                LineGeometry geometry = connectors.Children[count] as LineGeometry;
                if (geometry != null)
                {
                    XElement element = new XElement("Geometry",
                        new XElement("typeArrow",geometry),
                        new XElement("StartPointX", geometry.StartPoint.X),
                        new XElement("StartPointY", geometry.StartPoint.Y),
                        new XElement("EndPointX", geometry.EndPoint.X),
                        new XElement("EndPointY", geometry.EndPoint.Y));
                    xdoc.Root.Add(element);
                }
            }
            // Encrypted branch: the whole XML text goes through EncryptStringMain, a message tells
            // the user the encryption succeeded and to save the key, and Save_Dlg(true) is called
            // before the result is written. The file can only be read back by LoadFile with
            // encryptMenu checked.
            if (encryptMenu.IsChecked)
            {
                Encrypt encrypt = new Encrypt();
                string s = xdoc.ToString();
               string res= encrypt.EncryptStringMain(s);
               System.Windows.Forms.MessageBox.Show("Шифрование выполнилось успешно.Сохраните ключ");
               encrypt.Save_Dlg(true);
               File.WriteAllText(fileName, res);
            }
            else
            {
                // Plain branch: XDocument.Save writes the XML to the path and overwrites any
                // existing file.
                xdoc.Save(fileName);
            }
          
        }
        #region
        // Renders the canvas at its current size and saves it as an image file.
        public static void SaveCanvasToFile(Canvas surface, string filename)
        {
            // Measuring and arranging at the current size in a rectangle starting at (0,0) lays
            // the canvas out from its own corner, so the render begins there.
            Size visibleSize = new Size(surface.ActualWidth, surface.ActualHeight);
            surface.Measure(visibleSize);

            surface.Arrange(new Rect(visibleSize));

            // At 96 DPI one device-independent unit is one pixel. An 800.6 by 600 canvas gives an
            // 800 by 600 image, because the int casts truncate the fraction.
            RenderTargetBitmap renderBitmap = new RenderTargetBitmap((int)(visibleSize.Width), (int)(visibleSize.Height), 96d, 96d, PixelFormats.Pbgra32);
            renderBitmap.Render(surface);


            // Create a file stream for saving image


                using (System.IO.FileStream outStream =
                    new System.IO.FileStream(filename, System.IO.FileMode.Create))
                {
                    // Use png encoder for our data
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    // push the rendered bitmap to it
                    encoder.Frames.Add(BitmapFrame.Create(renderBitmap));
           
                    // save the data to the stream
                    encoder.Save(outStream);

                }           
        }
        #endregion
        /// <summary>
        /// Asks for a .png path and exports canvas1 through SaveCanvasToFile; failures show a
        /// message box. The image holds whatever is on the canvas at that moment, including an open
        /// editor TextBox.
        /// </summary>
        void SaveToImage(object sender, RoutedEventArgs e)
        {
            
            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
            dlg.Filter = "files (*.png)|*.png" + "|files (*.)|*.*";
            dlg.RestoreDirectory = true;


            // Call the ShowDialog method to show the dialog box         

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    SaveCanvasToFile(canvas1, dlg.FileName);

                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("Error: Could not read file from disk. Original error: " + ex.Message);

                }
                
            }
        }
        /// <summary>
        /// Replaces the diagram with one loaded from a chosen file and puts the path in the title.
        /// Any exception from reading, decrypting, parsing or rebuilding shows a broken-file
        /// message. Because LoadFile clears the canvas first, a failure leaves it cleared and
        /// possibly partly rebuilt.
        /// </summary>
        void ElementOpenFromFile(object sender, RoutedEventArgs e)
        {

            System.Windows.Forms.OpenFileDialog myFileDialog = new System.Windows.Forms.OpenFileDialog();

            myFileDialog.RestoreDirectory = true;
            myFileDialog.Filter = "files (*.avg)|*.avg" + "|files (*.)|*.*";
            if (myFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    {
                        LoadFile(myFileDialog.FileName, true);
                       // Set only after LoadFile returns, so a failed load keeps the previous
                       // title.
                       Title = "Диаграмма влияния " + myFileDialog.FileName;
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show("Битый файл" + ex.Message);

                }
            }
             


        }
        /// <summary>
        /// Rebuilds a diagram from saved XML in two passes: every shape is placed first, then the
        /// arrows are recreated and attached by finding the shapes under their end points. The
        /// second pass depends on the first, because getTextBlock can only find shapes already on
        /// the canvas.
        /// </summary>
        void LoadFile(string fileName, bool clear)
        {
            // With clear false, the file's shapes are added to whatever is already on the canvas.
            if (clear) ClearCanvasandConnectors();
            XDocument xdoc;
            // The current encryptMenu setting, not anything in the file, decides how the file is
            // read, so it must match the setting that was in force when the file was saved.
            if (encryptMenu.IsChecked)
            {
               Encrypt encrypt = new Encrypt();
                System.Windows.Forms.MessageBox.Show("Укажите файл с ключом");
               encrypt.Load_Dlg(true);
                // The file is read whole as text and decrypted before parsing; Load_Dlg(true) is
                // called after a message asking for the key file.
                string  coding = File.ReadAllText(fileName);
                string res = encrypt.DecryptString(coding);
                xdoc = XDocument.Parse(res);
                
            }
            else
            {
                xdoc = XDocument.Load(fileName);
            }

            // The query is deferred and runs again for each foreach, so the XML is read twice. The
            // double casts throw if a position or size element is missing or not a number, while a
            // missing text or type reads as null.
            var query = from xml in xdoc.Descendants("TextBlockRect")
                        select new
                        {

                            TypeObject = (string)xml.Element("ParentTypeObject"),
                            Left = (double)xml.Element("ParentLeft"),
                            Top = (double)xml.Element("ParentTop"),
                            ActualWidth = (double)xml.Element("ParentActualWidth"),
                            ActualHeight = (double)xml.Element("ParentActualHeight"),
                            TextMy = (string)xml.Element("ParentTextMy"),
                            StartLines = xml.Element("StartLines"),
                            EndLines = xml.Element("EndLines")

                        };

            // First pass: create every shape with its saved size, text and position.
            foreach (var v in query)
            {
                ContentControl item = new ContentControl();
                
                item.Padding = new Thickness(1d);
                item.Style = System.Windows.Application.Current.Resources["DesignerItemStyle"] as Style;
                item.Width = v.ActualWidth;
                item.Height = v.ActualHeight;
                TextBlockRect textBlockRect = new TextBlockRect(v.TypeObject, textBlock_MouseDoubleClick);
                textBlockRect.ParentMy = item;
                textBlockRect.TextMy = v.TextMy;
                textBlockRect.IsHitTestVisible = false;
                item.Content = textBlockRect;
                Canvas.SetLeft(item, v.Left);
                Canvas.SetTop(item, v.Top);
                canvas1.Children.Add(item);
            }
         

            // Second pass: arrows are rebuilt only from StartLines and never for Comentary shapes;
            // EndLines is read into the query but not used.
            foreach (var v in query)
            {
                if (v.TypeObject != "Comentary" && v.StartLines != null)
                {
                    var queryStartLines = from xml2 in v.StartLines.Descendants("Arrow")
                                          select new
                                          {
                                              TypeArrow = (string)xml2.Element("ArrowType"),
                                              StartPointX = (double)xml2.Element("StartPointX"),
                                              StartPointY = (double)xml2.Element("StartPointY"),
                                              EndPointX = (double)xml2.Element("EndPointX"),
                                              EndPointY = (double)xml2.Element("EndPointY")

                                          };

                    foreach (var v2 in queryStartLines)
                    {

                        // The three-argument constructor is relied on to supply streamGeometry and
                        // streamGeometryDoubleTouch, which are used below without being created
                        // here.
                        ArrowGeometry arrowMyGeometry = new ArrowGeometry(new Point(v2.StartPointX, v2.StartPointY),
                                                                                new Point(v2.EndPointX, v2.EndPointY),
                                                                                FillRule.Nonzero);

                        // The type name picks the group. Arrow and ArrowDoubleTouch lines go to
                        // connectors, and ArrowDash lines go to connectorsDash with isDashLine
                        // set, which the delete code reads to remove the line from the right
                        // group. An unknown name adds no line, but the head below is still added.
                        if (v2.TypeArrow == "Arrow")
                        {
                            arrowMyGeometry.typeArrow = "Arrow";
                            connectors.Children.Add(arrowMyGeometry.lineGeometry);
                        }                      
                        if (v2.TypeArrow == "ArrowDash")
                        {
                            arrowMyGeometry.typeArrow = "ArrowDash";
                            connectorsDash.Children.Add(arrowMyGeometry.lineGeometry);
                            arrowMyGeometry.isDashLine = true;
                        }
                        if (v2.TypeArrow == "ArrowDoubleTouch")
                        {
                            arrowMyGeometry.typeArrow = "ArrowDoubleTouch";
                            connectors.Children.Add(arrowMyGeometry.lineGeometry);
                            arrowMyGeometry.streamGeometryDoubleTouch.FillRule = FillRule.Nonzero;
                            connectors.Children.Add(arrowMyGeometry.streamGeometryDoubleTouch);
                            arrowMyGeometry.isDoubleTouch = true;
                        }

                        // Every head goes to connectors, dashed arrows included.
                        arrowMyGeometry.streamGeometry.FillRule = FillRule.Nonzero;
                        connectors.Children.Add(arrowMyGeometry.streamGeometry);

                        // Both ends are matched to shape edges within 3 units. An end that touches
                        // no edge gets a fresh TextBlockRect from getTextBlock, so LinkTo still
                        // runs, but with an object that is not on the canvas.
                        TextBlockRect textBlockRect1 = getTextBlock(arrowMyGeometry.lineGeometry.StartPoint);
                        TextBlockRect textBlockRect2 = getTextBlock(arrowMyGeometry.lineGeometry.EndPoint);
                        textBlockRect1.LinkTo(textBlockRect2, arrowMyGeometry);

                    }
                }
            }
        }
        /// <summary>
        /// Returns the first shape, in child order, that has the point within 3 units of one of its
        /// four edges, or a new unattached TextBlockRect when none does. Example: for a shape at
        /// (100,50) sized 92 by 72, (101,80) is within 3 of the left edge and matches, while
        /// (150,80) lies inside the shape but near no edge and does not.
        /// </summary>
        TextBlockRect getTextBlock(Point point)
        {
            double offset = 3;
            int count = canvas1.Children.Count;
            // Starts at index 2 to skip the two arrow Paths. A child that is not a ContentControl,
            // such as an open label editor, is passed over.
            for (int count2 = 2; count2 < count; count2++)
            {
                ContentControl control = canvas1.Children[count2] as ContentControl;
                TextBlockRect textBlockRect1 = control?.Content as TextBlockRect;
                if (textBlockRect1 != null)
                {
                    double left = Canvas.GetLeft(control);
                    double top = Canvas.GetTop(control);

                    // Left edge band: x within 3 of the left side, y anywhere from 3 above the top
                    // to 3 below the bottom.
                    if (left - offset <= point.X && left + offset >= point.X &&
                        top - offset <= point.Y && top + control.Height + offset >= point.Y)
                    {
                        return textBlockRect1;
                    }
                    // Top edge band.
                    if (left - offset <= point.X && left + control.Width + offset >= point.X &&
                        top - offset <= point.Y && top + offset >= point.Y)
                    {
                        return textBlockRect1;
                    }

                    // Right edge band. It uses Width and Height, which loading sets from the saved
                    // actual sizes.
                    if (left + control.Width + offset >= point.X && left + control.Width - offset <= point.X &&
                        top - offset <= point.Y && top + control.Height + offset >= point.Y)
                    {
                        return textBlockRect1;
                    }
                    // Bottom edge band.
                    if (left - offset <= point.X && left + control.Width + offset >= point.X &&
                        top + control.Height - offset <= point.Y && top + control.Height + offset >= point.Y)
                    {
                        return textBlockRect1;
                    }

                }
            }

            // A miss yields a TextBlockRect that belongs to no ContentControl, so callers never
            // receive null.
            return new TextBlockRect();
        }

        /// <summary>
        /// Offers to save when shapes exist. Cancel keeps the diagram; No clears it, and Yes clears
        /// it once it is saved. If the save dialog is dismissed or the save fails, the diagram is
        /// kept.
        /// </summary>
        void MenuItemNew_Click(object sender, RoutedEventArgs e)
        {
            // More than two children means something besides the two arrow Paths, which may be
            // nothing more than an open editor TextBox.
            if (canvas1.Children.Count > 2)
            {
                System.Windows.Forms.DialogResult dresult = System.Windows.Forms.MessageBox.Show("Вы хотите сохранить элементы?", "Создание поля для рисования", System.Windows.Forms.MessageBoxButtons.YesNoCancel);
                if (dresult == System.Windows.Forms.DialogResult.Cancel) return;
                if (dresult == System.Windows.Forms.DialogResult.Yes)
                {
                    System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();

                    // Set filter for file extension and default file extension 
                    dlg.Filter = "files (*.avg)|*.avg";

                    dlg.RestoreDirectory = true;


                    // Call the ShowDialog method to show the dialog box         

                    if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        try
                        {
                            SaveDiagram(dlg.FileName);
                        }
                        catch (Exception ex)
                        {
                            System.Windows.Forms.MessageBox.Show("Error: Could not read file from disk. Original error: " + ex.Message);
                            return;
                        }
                    }
                    else return;
                }
            }
            ClearCanvasandConnectors();
        }
        /// <summary>
        /// Removes every shape, any open label editor and every arrow geometry but keeps the two
        /// arrow Paths, which stay at indexes 0 and 1. Nothing happens when no shape is present,
        /// even if stray geometries remain.
        /// </summary>
        private void ClearCanvasandConnectors()
        {
            if (canvas1.Children.Count > 2)
            {
                // Number of children past the two Paths, fixed before the loop because the
                // collection shrinks as the loop runs.
                int count = canvas1.Children.Count - 2;
                
                for (int count1 = 0; count1 < count; count1++)
                {
                    // Always takes index 2, because each removal shifts the next child down into
                    // that slot. An open label editor is removed with the shapes.
                    UIElement control = canvas1.Children[2];
                    if (control != null)
                    {
                        canvas1.Children.Remove(control);
                    }

                }

                // The geometry groups follow the same pattern: the count is taken first and index
                // 0 is removed each time until every entry, lines and heads alike, is gone.
                int count2 = connectors.Children.Count;
                for (int count1 = 0; count1 < count2; count1++)
                {
                    Geometry arrow = connectors.Children[0];
                    if (arrow != null)
                    {
                        connectors.Children.Remove(arrow);
                    }

                }

                int count3 = connectorsDash.Children.Count;
                for (int count1 = 0; count1 < count3; count1++)
                {
                    Geometry arrow = connectorsDash.Children[0];
                    if (arrow != null)
                    {
                        connectorsDash.Children.Remove(arrow);
                    }

                }
            }
         }

         /// <summary>
         /// Runs before the canvas and shapes see a press. What it does depends on the checked
         /// tools: cu selects, the arrow tools start an arrow on a shape, and delete removes a
         /// shape. The exact GetType checks mean only plain ContentControl and Canvas sources
         /// count, not derived types.
         /// </summary>
         void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (cu.IsChecked == true)
            {
                // Selecting one shape first clears all the others and closes editors, so at most
                // one shape carries IsSelected afterwards.
                if (e.Source.GetType() == typeof(ContentControl))
                {
                    DeselectAll();
                    DeleteTextBoxes();
                    Control control = e.Source as Control;
                    control.SetValue(Selector.IsSelectedProperty, true);
                    dragStart = e.GetPosition(canvas1);
                }
                // A press on empty canvas only clears the selection and closes editors.
                if (e.Source.GetType() == typeof(Canvas))
                {
                    DeselectAll();
                    DeleteTextBoxes();
                }
            }

            if(ArrowDash.IsChecked==true||ArrowDoubleTouch.IsChecked==true || Arrow.IsChecked == true)
            {
                if (e.Source.GetType() == typeof(ContentControl))
                {
                    TextBlockRect t = ((ContentControl)e.Source).Content as TextBlockRect;
                    if (t != null)
                    {
                        // Comentary shapes cannot start an arrow; the press is swallowed so
                        // nothing else reacts to it.
                        if (t.typeObject == "Comentary") { e.Handled = true; return; }
                    }
                // Marking the preview event handled also marks the bubbling MouseLeftButtonDown
                // handled, so ordinary handlers on the canvas and shapes skip a press made with an
                // arrow tool.
                e.Handled = true;
                    // Both checks keep a second arrow from starting while one is still being
                    // dragged; the release handler resets both.
                    if (!isLinkStarted && arrowMyGeometry == null)
                    {

                        #region Begin new ArrowGeometry

                        arrowMyGeometry = new ArrowGeometry();

                        var pressPoint = e.GetPosition(canvas1);

                        // Starts as a zero-length line at the press point; the move handler then
                        // drags its end.
                        arrowMyGeometry.lineGeometry = new LineGeometry(pressPoint, pressPoint);
                        // Dashed lines go to connectorsDash, and solid and double lines go to
                        // connectors; isDashLine records which group holds the line so deletion
                        // can find it again.
                        if (ArrowDash.IsChecked == true)
                        {
                            connectorsDash.Children.Add(arrowMyGeometry.lineGeometry);
                            arrowMyGeometry.isDashLine = true;
                        }
                        else
                        {

                        connectors.Children.Add(arrowMyGeometry.lineGeometry);
                        }
                        isLinkStarted = true;
                        ContentControl c = e.Source as ContentControl;
                        // Start shape, compared with the release target later.
                        linkedTextBlockRect = c.Content as TextBlockRect;


                        #endregion

                        e.Handled = true;

                        #region Streams
                        // Heads start empty; the move handler calls UpdateMyArrow, and for double
                        // arrows UpdateDoubleTouch, after each change of the end point.
                        arrowMyGeometry.streamGeometry = new StreamGeometry();
                        // Only double arrows get the second head, which also goes into connectors.
                        if (ArrowDoubleTouch.IsChecked == true) 
                        {
                        arrowMyGeometry.streamGeometryDoubleTouch= new StreamGeometry();
                        arrowMyGeometry.streamGeometryDoubleTouch.FillRule = FillRule.Nonzero;
                        connectors.Children.Add(arrowMyGeometry.streamGeometryDoubleTouch);
                        arrowMyGeometry.isDoubleTouch = true;
                        }

                        
                        arrowMyGeometry.streamGeometry.FillRule = FillRule.Nonzero;
                        connectors.Children.Add(arrowMyGeometry.streamGeometry);

                        #endregion
                    }
                }
            }

            // Delete tool: removes every arrow attached to the clicked shape from whichever group
            // holds it and from the arrow list of the shape at its other end, then removes the
            // shape itself. Remove on an item that is not in a group does nothing, so the extra
            // calls for double arrows are harmless.
            if (delete.IsChecked == true)
            {
                if (e.Source.GetType() == typeof(ContentControl))
                {
                    ContentControl targetThumb = e.Source as ContentControl;
                    if (targetThumb != null)
                    {
                        // Only the far end of each arrow loses its list entry; this shape's own
                        // lists are left as they are, since the shape leaves the canvas.
                        TextBlockRect textBlockRect = targetThumb.Content as TextBlockRect;

                        // The loop walks this shape's StartLines while removing from other shapes'
                        // EndLines, so its own indexes stay valid.
                        for (int count = 0; count < textBlockRect.StartLines.Count; count++)
                        {
                            if (textBlockRect.StartLines[count].isDashLine)
                            {
                                connectorsDash.Children.Remove(textBlockRect.StartLines[count].lineGeometry);
                            }
                            else
                            {
                            connectors.Children.Remove(textBlockRect.StartLines[count].lineGeometry);
                            }
                                if (textBlockRect.StartLines[count].isDoubleTouch)
                                {
                                    connectors.Children.Remove(textBlockRect.StartLines[count].lineGeometry);
                                    connectors.Children.Remove(textBlockRect.StartLines[count].streamGeometryDoubleTouch);
                                }                          
                            
                            connectors.Children.Remove(textBlockRect.StartLines[count].streamGeometry);
                            (textBlockRect.StartLines[count].endControl?.Content as TextBlockRect)?.EndLines.Remove(textBlockRect.StartLines[count]);
                        }

                        for (int count = 0; count < textBlockRect.EndLines.Count; count++)
                        {
                            if (textBlockRect.EndLines[count].isDashLine)
                            {
                                connectorsDash.Children.Remove(textBlockRect.EndLines[count].lineGeometry);
                            }
                            else
                            {
                            connectors.Children.Remove(textBlockRect.EndLines[count].lineGeometry);
                            }
                            if (textBlockRect.EndLines[count].isDoubleTouch)
                            {
                                connectors.Children.Remove(textBlockRect.EndLines[count].lineGeometry);
                                connectors.Children.Remove(textBlockRect.EndLines[count].streamGeometryDoubleTouch);
                            }
                            connectors.Children.Remove(textBlockRect.EndLines[count].streamGeometry);
                            (textBlockRect.EndLines[count].startControl?.Content as TextBlockRect)?.StartLines.Remove(textBlockRect.EndLines[count]);
                        }
                        canvas1.Children.Remove(targetThumb);
                    }
                }
                
            }
        }

        /// <summary>
        /// Does the same removal as the delete tool in Window_PreviewMouseLeftButtonDown and is
        /// called by cut. Each attached arrow's line and heads leave the geometry groups, the arrow
        /// is dropped from the shape at its other end, and then the shape is removed. A shape whose
        /// lists are null is removed without touching arrows.
        /// </summary>
        private void DeleteContentControl(ContentControl targetThumb)
        {
            if (targetThumb != null)
            {
                TextBlockRect textBlockRect = targetThumb.Content as TextBlockRect;
                if (textBlockRect.StartLines != null && textBlockRect.EndLines != null)
                {
                    for (int count = 0; count < textBlockRect.StartLines.Count; count++)
                    {
                        if (textBlockRect.StartLines[count].isDashLine)
                        {
                            connectorsDash.Children.Remove(textBlockRect.StartLines[count].lineGeometry);
                        }
                        else
                        {
                        connectors.Children.Remove(textBlockRect.StartLines[count].lineGeometry);
                        }
                        if (textBlockRect.StartLines[count].isDoubleTouch)
                        {
                            connectors.Children.Remove(textBlockRect.StartLines[count].lineGeometry);
                            connectors.Children.Remove(textBlockRect.StartLines[count].streamGeometryDoubleTouch);
                        }
                        
                        connectors.Children.Remove(textBlockRect.StartLines[count].streamGeometry);
                        (textBlockRect.StartLines[count].endControl?.Content as TextBlockRect)?.EndLines.Remove(textBlockRect.StartLines[count]);
                    }

                    for (int count = 0; count < textBlockRect.EndLines.Count; count++)
                    {
                        if (textBlockRect.EndLines[count].isDashLine)
                        {
                            connectorsDash.Children.Remove(textBlockRect.EndLines[count].lineGeometry);
                        }
                        else
                        {
                        connectors.Children.Remove(textBlockRect.EndLines[count].lineGeometry);
                        }
                        if (textBlockRect.EndLines[count].isDoubleTouch)
                        {
                            connectors.Children.Remove(textBlockRect.EndLines[count].lineGeometry);
                            connectors.Children.Remove(textBlockRect.EndLines[count].streamGeometryDoubleTouch);
                        }
                        connectors.Children.Remove(textBlockRect.EndLines[count].streamGeometry);
                        (textBlockRect.EndLines[count].startControl?.Content as TextBlockRect)?.StartLines.Remove(textBlockRect.EndLines[count]);
                        
                    }
                }
                canvas1.Children.Remove(targetThumb);
            }
        }

         /// <summary>
         /// While an arrow is being drawn, moves its end to the pointer and calls the head updates.
         /// Marking the event handled keeps the move from reaching ordinary MouseMove handlers.
         /// </summary>
         void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (( Arrow.IsChecked == true || ArrowDash.IsChecked == true|| ArrowDoubleTouch.IsChecked == true) && isLinkStarted)
            {
                arrowMyGeometry.lineGeometry.EndPoint = e.GetPosition(canvas1);
                arrowMyGeometry.UpdateMyArrow();
                if (ArrowDoubleTouch.IsChecked == true) 
                {
                    arrowMyGeometry.UpdateDoubleTouch();
                }
                
                e.Handled = true;
            }
        }

           /// <summary>
           /// Finishes an arrow. It is kept only when released on a different shape, away from the
           /// start point, with the two shapes not already linked; otherwise its geometries are
           /// taken back out of the groups. In both cases the drawing state is reset.
           /// </summary>
           void Window_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if ((Arrow.IsChecked == true || ArrowDash.IsChecked == true || ArrowDoubleTouch.IsChecked == true) && isLinkStarted)
            {

                bool isGluing = false;
                if (e.Source.GetType() == typeof(ContentControl))
                {
                    ContentControl control = e.Source as ContentControl;
                    TextBlockRect textBlockRect2 = control.Content as TextBlockRect;
                        // The end is moved to the exact release point before the checks.
                        arrowMyGeometry.lineGeometry.EndPoint = e.GetPosition(canvas1);
                        // A click without movement gives equal points and is dropped, and so is a
                        // release back on the start shape.
                        if (arrowMyGeometry.lineGeometry.EndPoint != arrowMyGeometry.lineGeometry.StartPoint
                            && linkedTextBlockRect != textBlockRect2)
                        {
                            // IsLinked is asked with the end shape first; when it is false, LinkTo
                            // ties the start shape to the end shape with this arrow.
                            if (!TextBlockRect.IsLinked(textBlockRect2, linkedTextBlockRect))
                            {
                                linkedTextBlockRect.LinkTo(textBlockRect2, arrowMyGeometry);
                                isGluing = true;
                                // typeArrow is what SaveDiagram writes and LoadFile switches on,
                                // so it must be one of Arrow, ArrowDash or ArrowDoubleTouch.
                                if(Arrow.IsChecked == true)
                                arrowMyGeometry.typeArrow = "Arrow";
                                 if(ArrowDash.IsChecked == true)
                                arrowMyGeometry.typeArrow = "ArrowDash";
                                 if(ArrowDoubleTouch.IsChecked == true)
                                arrowMyGeometry.typeArrow = "ArrowDoubleTouch";
                            }
                            else
                            {
                                // A repeated link involving a Comentary shape is dropped silently;
                                // any other repeat shows a message that the shapes are already
                                // linked and no link was made.
                                if (textBlockRect2.typeObject == "Comentary" || linkedTextBlockRect.typeObject == "Comentary")
                                {
                                }
                                else
                                {
                                    System.Windows.Forms.MessageBox.Show("Объекты уже связаны.Cвязь не создана");
                                }
                             }

                        }
                }

                // Unkept arrow: its line leaves connectors when Arrow is checked and
                // connectorsDash otherwise. A double line, which sits in connectors, is removed
                // from there along with its second head.
                if (!isGluing)
                {
                    if(Arrow.IsChecked == true)
                    connectors.Children.Remove(arrowMyGeometry.lineGeometry);
                    else
                    connectorsDash.Children.Remove(arrowMyGeometry.lineGeometry);
                    if (ArrowDoubleTouch.IsChecked == true) 
                    {
                      connectors.Children.Remove(arrowMyGeometry.streamGeometryDoubleTouch);
                      connectors.Children.Remove(arrowMyGeometry.lineGeometry);
                    }
                    connectors.Children.Remove(arrowMyGeometry.streamGeometry);
                    arrowMyGeometry.lineGeometry = null;
                    arrowMyGeometry.streamGeometry = null;
                }
                // Cleared in every case so the press handler's guard lets the next arrow start.
                arrowMyGeometry = null;
                isLinkStarted = false;

                Mouse.OverrideCursor = null;
                e.Handled = true;
            }
             if (cu.IsChecked == true)
            {

            }
        }
         /// <summary>
         /// Switching to delete clears any selection and closes label editors, as the arrow and
         /// Comentary handlers below also do, so neither carries over into the new tool.
         /// </summary>
         void delete_Checked(object sender, RoutedEventArgs e)
        {
            DeselectAll();
            DeleteTextBoxes();
        }

        void Arrow_Checked(object sender, RoutedEventArgs e)
        {
            DeselectAll();
            DeleteTextBoxes();
        }

        void ArrowDash_Checked(object sender, RoutedEventArgs e)
        {
            DeselectAll();
            DeleteTextBoxes();
        }

        void ArrowDoubleTouch_Checked(object sender, RoutedEventArgs e)
        { 
            DeselectAll();
            DeleteTextBoxes();
        }
        void Comentary_Checked(object sender, RoutedEventArgs e)
        {
            DeselectAll();
            DeleteTextBoxes();       
        }
        /// <summary>
        /// Saves the encryption setting to a file named "config" in the current directory, which
        /// LoadProperty reads at startup. This handler is attached to both Checked and Unchecked.
        /// </summary>
        void MenuItem_Checked(object sender, RoutedEventArgs e)
        {
            MenuItem m = sender as MenuItem;
            if (m != null)
            {
                XDocument xdoc = new XDocument();
                XElement libraryLoad = new XElement("library");
                xdoc.Add(libraryLoad);
                // XElement writes the bool as true or false, which the bool cast in LoadProperty
                // reads back.
                XElement properties = new XElement("Property", new XElement("encrypt", m.IsChecked));
                xdoc.Root.Add(properties);
                xdoc.Save("config");

            }
        }
        /// <summary>
        /// Reads the encrypt value from config when that file exists; without the file, the menu
        /// item keeps its initial check state.
        /// </summary>
        private void LoadProperty()
        {
            if (File.Exists("config"))
            {
                XDocument load_params = XDocument.Load("config");
                var query_params = from xml in load_params.Descendants("encrypt")
                                   select xml;
                // SingleOrDefault throws when config holds more than one encrypt element. A file
                // with none gives null, which the bool cast rejects with an exception.
                XElement element = query_params.SingleOrDefault();
                bool isEncrypt = (bool)element;
                encryptMenu.IsChecked = isEncrypt;
            }
        }
        /// <summary>
        /// Puts the whole diagram on the clipboard as the same XML that SaveDiagram builds, never
        /// encrypted, so MenuItem_Click_1 can paste it back.
        /// </summary>
        void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            XDocument xdoc = new XDocument();
            XElement libraryLoad = new XElement("library");
            xdoc.Add(libraryLoad);
            int count1 = canvas1.Children.Count;
            for (int count = 1; count < count1; count++)
            {
                ContentControl control = canvas1.Children[count] as ContentControl;
                if (control != null)
                {
                    TextBlockRect textBlockRect1 = control.Content as TextBlockRect;
                    if (textBlockRect1 != null)
                    {
                        XElement element = new XElement("TextBlockRect");
                        element.Add(new XElement("ParentLeft", Canvas.GetLeft(textBlockRect1.ParentMy)));
                        element.Add(new XElement("ParentTop", Canvas.GetTop(textBlockRect1.ParentMy)));
                        element.Add(new XElement("ParentActualHeight", textBlockRect1.ParentMy.ActualHeight));
                        element.Add(new XElement("ParentActualWidth", textBlockRect1.ParentMy.ActualWidth));
                        element.Add(new XElement("ParentTextMy", textBlockRect1.TextMy));
                        element.Add(new XElement("ParentTypeObject", textBlockRect1.typeObject));

                        XElement startLines = new XElement("StartLines");

                        for (int count3 = 0; count3 < textBlockRect1.StartLines.Count; count3++)
                        {
                            ArrowGeometry arrowMyGeometry = textBlockRect1.StartLines[count3];
                            XElement arrow = new XElement("Arrow",
                                new XElement("ArrowType", arrowMyGeometry.typeArrow),
                                new XElement("StartPointX", arrowMyGeometry.lineGeometry.StartPoint.X),
                                new XElement("StartPointY", arrowMyGeometry.lineGeometry.StartPoint.Y),
                                new XElement("EndPointX", arrowMyGeometry.lineGeometry.EndPoint.X),
                                new XElement("EndPointY", arrowMyGeometry.lineGeometry.EndPoint.Y));
                            startLines.Add(arrow);

                        }
                        if (!startLines.IsEmpty)
                        {
                            element.Add(startLines);
                        }
                        XElement endLines = new XElement("EndLines");

                        for (int count3 = 0; count3 < textBlockRect1.EndLines.Count; count3++)
                        {
                            ArrowGeometry arrowMyGeometry = textBlockRect1.EndLines[count3];
                            XElement arrow = new XElement("Arrow",
                                new XElement("ArrowType", arrowMyGeometry.typeArrow),
                                new XElement("StartPointX", arrowMyGeometry.lineGeometry.StartPoint.X),
                                new XElement("StartPointY", arrowMyGeometry.lineGeometry.StartPoint.Y),
                                new XElement("EndPointX", arrowMyGeometry.lineGeometry.EndPoint.X),
                                new XElement("EndPointY", arrowMyGeometry.lineGeometry.EndPoint.Y));
                            endLines.Add(arrow);

                        }
                        if (!endLines.IsEmpty)
                        {
                            element.Add(endLines);
                        }

                        xdoc.Root.Add(element);
                    }
                }
            }

            int count2 = connectors.Children.Count;

            for (int count = 0; count < count2; count++)
            {
                LineGeometry geometry = connectors.Children[count] as LineGeometry;
                if (geometry != null)
                {
                    XElement element = new XElement("Geometry",
                        new XElement("typeArrow", geometry),
                        new XElement("StartPointX", geometry.StartPoint.X),
                         new XElement("StartPointY", geometry.StartPoint.Y),
                         new XElement("EndPointX", geometry.EndPoint.X),
                         new XElement("EndPointY", geometry.EndPoint.Y));
                    xdoc.Root.Add(element);
                }
            }
            // The XML travels as text, and the paste handlers read it back with GetData in the
            // same format.
            string res = xdoc.ToString();
            System.Windows.Clipboard.SetData(System.Windows.DataFormats.Text, res);

        }
        
        /// <summary>
        /// Pastes a whole diagram from clipboard XML on top of the current one, without clearing
        /// it, in the same two passes as LoadFile. The clipboard is cleared once read, so one copy
        /// pastes once. Bad XML or missing numbers show a paste-error message, and shapes added
        /// before the failure stay.
        /// </summary>
        void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            if (System.Windows.Clipboard.ContainsData(System.Windows.DataFormats.Text))
            {
                try
                {
                    // A result that is not a string becomes null, which Parse rejects with an
                    // exception caught below.
                    string s = System.Windows.Clipboard.GetData(System.Windows.DataFormats.Text) as string;
                    System.Windows.Clipboard.Clear();
                    XDocument xdoc = XDocument.Parse(s);

                    #region TextBlockRects

                    var query = from xml in xdoc.Descendants("TextBlockRect")
                                select new
                                {

                                    TypeObject = (string)xml.Element("ParentTypeObject"),
                                    Left = (double)xml.Element("ParentLeft"),
                                    Top = (double)xml.Element("ParentTop"),
                                    ActualWidth = (double)xml.Element("ParentActualWidth"),
                                    ActualHeight = (double)xml.Element("ParentActualHeight"),
                                    TextMy = (string)xml.Element("ParentTextMy"),
                                    StartLines = xml.Element("StartLines"),
                                    EndLines = xml.Element("EndLines")

                                };

                    foreach (var v in query)
                    {
                        ContentControl item = new ContentControl();

                        item.Padding = new Thickness(1d);
                        item.Style = System.Windows.Application.Current.Resources["DesignerItemStyle"] as Style;
                        item.Width = v.ActualWidth;
                        item.Height = v.ActualHeight;
                        TextBlockRect textBlockRect = new TextBlockRect(v.TypeObject, textBlock_MouseDoubleClick);
                        textBlockRect.ParentMy = item;
                        textBlockRect.TextMy = v.TextMy;
                        textBlockRect.IsHitTestVisible = false;
                        item.Content = textBlockRect;
                        Canvas.SetLeft(item, v.Left);
                        Canvas.SetTop(item, v.Top);
                        canvas1.Children.Add(item);
                    }

                    #endregion
                    // Arrows are rebuilt from StartLines, and getTextBlock searches the whole
                    // canvas, including shapes that were there before the paste.
                    foreach (var v in query)
                    {
                        if (v.TypeObject != "Comentary" && v.StartLines != null)
                        {
                            var queryStartLines = from xml2 in v.StartLines.Descendants("Arrow")
                                                  select new
                                                  {
                                                      TypeArrow = (string)xml2.Element("ArrowType"),
                                                      StartPointX = (double)xml2.Element("StartPointX"),
                                                      StartPointY = (double)xml2.Element("StartPointY"),
                                                      EndPointX = (double)xml2.Element("EndPointX"),
                                                      EndPointY = (double)xml2.Element("EndPointY")

                                                  };

                            foreach (var v2 in queryStartLines)
                            {

                                ArrowGeometry arrowMyGeometry = new ArrowGeometry(new Point(v2.StartPointX, v2.StartPointY),
                                                                                        new Point(v2.EndPointX, v2.EndPointY),
                                                                                        FillRule.Nonzero);

                                if (v2.TypeArrow == "Arrow")
                                {
                                    arrowMyGeometry.typeArrow = "Arrow";
                                    connectors.Children.Add(arrowMyGeometry.lineGeometry);
                                }                      
                        
                                if (v2.TypeArrow == "ArrowDash")
                                {
                                    arrowMyGeometry.typeArrow = "ArrowDash";
                                    connectorsDash.Children.Add(arrowMyGeometry.lineGeometry);
                                    arrowMyGeometry.isDashLine = true;
                                }
                                if (v2.TypeArrow == "ArrowDoubleTouch")
                                {
                                    arrowMyGeometry.typeArrow = "ArrowDoubleTouch";
                                    connectors.Children.Add(arrowMyGeometry.lineGeometry);
                                    arrowMyGeometry.streamGeometryDoubleTouch.FillRule = FillRule.Nonzero;
                                    connectors.Children.Add(arrowMyGeometry.streamGeometryDoubleTouch);
                                    arrowMyGeometry.isDoubleTouch = true;
                                }
                                arrowMyGeometry.streamGeometry.FillRule = FillRule.Nonzero;
                                connectors.Children.Add(arrowMyGeometry.streamGeometry);

                                TextBlockRect textBlockRect1 = getTextBlock(arrowMyGeometry.lineGeometry.StartPoint);
                                TextBlockRect textBlockRect2 = getTextBlock(arrowMyGeometry.lineGeometry.EndPoint);
                                textBlockRect1.LinkTo(textBlockRect2, arrowMyGeometry);

                            }
                        }
                    }
                }
                catch (Exception)
                {

                    System.Windows.Forms.MessageBox.Show("Ошибка вставки");
                }


            }
        }
        /// <summary>
        /// Puts the selected shape alone on the clipboard, without its arrows. If several are
        /// selected, each overwrites the previous one and the last in child order remains. With
        /// none selected, the clipboard is left unchanged.
        /// </summary>
        void MenuItem_Click_Copy(object sender, RoutedEventArgs e)
        {
            foreach (object item in canvas1.Children)
            {
                ContentControl contentPresenter = item as ContentControl;
                if (contentPresenter != null)
                {
                 
                    
                // IsSelected is the attached property that the cu tool sets and DeselectAll
                // clears.
                if ((bool)contentPresenter.GetValue(Selector.IsSelectedProperty))
                {
                    TextBlockRect textBlockRect = contentPresenter.Content as TextBlockRect;
                    string strClipboard = ElementToString(textBlockRect);
                   
                    System.Windows.Clipboard.SetData(System.Windows.DataFormats.Text, strClipboard);
                }
                }

            } 
            
         

        }
        /// <summary>
        /// Builds a library document holding one TextBlockRect element with the shape's position,
        /// size, text and type, but with no StartLines or EndLines. A null shape gives an empty
        /// library root, which pastes as nothing.
        /// </summary>
        private string ElementToString(TextBlockRect contentTextblock)
        {
            XDocument xdoc = new XDocument();
            XElement libraryLoad = new XElement("library");
            xdoc.Add(libraryLoad);
            if (contentTextblock != null)
            {
                XElement element = new XElement("TextBlockRect");
                element.Add(new XElement("ParentLeft", Canvas.GetLeft(contentTextblock.ParentMy)));
                element.Add(new XElement("ParentTop", Canvas.GetTop(contentTextblock.ParentMy)));
                element.Add(new XElement("ParentActualHeight", contentTextblock.ParentMy.ActualHeight));
                element.Add(new XElement("ParentActualWidth", contentTextblock.ParentMy.ActualWidth));
                element.Add(new XElement("ParentTextMy", contentTextblock.TextMy));
                element.Add(new XElement("ParentTypeObject", contentTextblock.typeObject));				
                xdoc.Root.Add(element);
            }
            string strClipboard = xdoc.ToString();
            return strClipboard;
        }
        /// <summary>
        /// Adds the shapes from clipboard XML at their saved positions, so a shape copied and
        /// pasted in place lies exactly over its source; any arrows in the XML are ignored. The
        /// clipboard is emptied on read, and a parse or conversion failure shows a paste-error
        /// message.
        /// </summary>
        void MenuItem_Click_Paste(object sender, RoutedEventArgs e)
        {
            if (System.Windows.Clipboard.ContainsData(System.Windows.DataFormats.Text))
            {
                try
                {
                    string strClipboard = System.Windows.Clipboard.GetData(System.Windows.DataFormats.Text) as string;
                    System.Windows.Clipboard.Clear();

                    XDocument xdoc = XDocument.Parse(strClipboard);

                    #region TextBlockRects

                    var query = from xml in xdoc.Descendants("TextBlockRect")
                                select new
                                {

                                    TypeObject = (string)xml.Element("ParentTypeObject"),
                                    Left = (double)xml.Element("ParentLeft"),
                                    Top = (double)xml.Element("ParentTop"),
                                    ActualWidth = (double)xml.Element("ParentActualWidth"),
                                    ActualHeight = (double)xml.Element("ParentActualHeight"),
                                    TextMy = (string)xml.Element("ParentTextMy"),
                                    StartLines = xml.Element("StartLines"),
                                    EndLines = xml.Element("EndLines")

                                };

                    foreach (var v in query)
                    {
                        ContentControl item = new ContentControl();

                        item.Padding = new Thickness(1d);
                        item.Style = System.Windows.Application.Current.Resources["DesignerItemStyle"] as Style;
                        item.Width = v.ActualWidth;
                        item.Height = v.ActualHeight;
                        TextBlockRect textBlockRect = new TextBlockRect(v.TypeObject, textBlock_MouseDoubleClick);
                        textBlockRect.ParentMy = item;
                        textBlockRect.TextMy = v.TextMy;
                        textBlockRect.IsHitTestVisible = false;
                        item.Content = textBlockRect;
                        Canvas.SetLeft(item, v.Left);
                        Canvas.SetTop(item, v.Top);
                        canvas1.Children.Add(item);
                    }

                    #endregion
                }
                catch (Exception)
                {

                    System.Windows.Forms.MessageBox.Show("Ошибка вставки");
                }


            }
        }
        /// <summary>
        /// Cuts a selected shape: its arrows are removed through DeleteContentControl, and the
        /// shape, written without arrows, goes to the clipboard. When several shapes are selected,
        /// the last one in child order is taken.
        /// </summary>
        void MenuItem_Click_Сut(object sender, RoutedEventArgs e)
        {
            ContentControl targetThumb = null;
            foreach (object item in canvas1.Children)
            {
                ContentControl contentPresenter = item as ContentControl;
                if (contentPresenter != null)
                {
               
                    
                if ((bool)contentPresenter.GetValue(Selector.IsSelectedProperty))
                {
                targetThumb = contentPresenter; 
               
                }
                }

            }
            if (targetThumb != null)
            {
                // The shape is deleted before it is written out; it keeps its Canvas.Left and
                // Canvas.Top values after removal, and ElementToString reads those.
                DeleteContentControl(targetThumb);
                TextBlockRect textBlockRect = targetThumb.Content as TextBlockRect;
                string strClipboard = ElementToString(textBlockRect);
               
                System.Windows.Clipboard.SetData(System.Windows.DataFormats.Text, strClipboard);
                
            }
        }
        /// <summary>
        /// Shows the text of a file named help, read from the current directory as Windows-1251
        /// text, in a modal Help window. A missing or unreadable file shows a read-error message.
        /// </summary>
        void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            try
            {
                using (StreamReader reader = new StreamReader("help", Encoding.GetEncoding(1251)))
                {
                    
                    // The reader stays open until the modal window closes, because ShowDialog runs
                    // inside the using block.
                    Help help = new Help();
                    help.richTextBox1.AppendText(reader.ReadToEnd());
                    help.ShowDialog();
                }
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("Ошибка чтения файла");
            }
        }

        /// <summary>
        /// This and each CanExecute handler below set true unconditionally, so the commands they
        /// serve stay enabled whatever the selection or clipboard holds.
        /// </summary>
        private void CanExecuteCut(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void CanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void CanExecuteCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void CanExecuteNew(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void CanExecuteOpen(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CanExecuteSave(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void CanExecuteExport(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void CanExecutePrint(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void CanExecuteHelp(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

    }

}

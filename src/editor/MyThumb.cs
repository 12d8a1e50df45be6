/*
 * A Thumb that drags its data-context ContentControl around a Canvas, keeping it inside the canvas
 * bounds. After each step it tells the TextBlockRect inside that item to move its links and
 * arrows. It also carries a Title dependency property, which OnApplyTemplate copies into a
 * template part named tplTextBlock.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System;







namespace editor
{
    public class MyThumb : Thumb
    {
        /// <summary>
        /// Defaults to empty, in which case OnApplyTemplate leaves the template text alone.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(MyThumb), new UIPropertyMetadata(""));

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        public ContentControl designerItem;


        public TextBlockRect textBlock;

        private int _IdUIElementCollection;

        public int IdUIElementCollection
        {
            get { return _IdUIElementCollection; }
            set { _IdUIElementCollection = value; }
        }


        public MyThumb()
        {
            this.DragDelta += new DragDeltaEventHandler(this.MoveThumb_DragDelta);            
            this.DragCompleted += MyThumb_DragCompleted; 
        }

        void MyThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
               
        }

        public MyThumb(Point position)
            : this()
        {
 
        }
        public MyThumb(Point position, DragDeltaEventHandler dragDelta)
            : this(position)
        {
 

        }
        public void SetPosition(Point value)
        {
            Canvas.SetLeft(this, value.X);
            Canvas.SetTop(this, value.Y);

        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (Title != string.Empty)
            {
                TextBlock text = this.Template.FindName("tplTextBlock", this) as TextBlock;
                if (text != null) text.Text = Title;
            }
        }





        private void MoveThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The item to move is read from DataContext on every step; anything other than a
            // ContentControl makes the drag do nothing.
            designerItem = this.DataContext as ContentControl;
            if (designerItem != null)
            {
                double newTop = Canvas.GetTop(designerItem) + e.VerticalChange;
                double newLeft = Canvas.GetLeft(designerItem) + e.HorizontalChange;
                try 
		        {	        
                    textBlock = designerItem.Content as TextBlockRect;
                    // Each axis is checked on its own, so hitting a side edge still lets the item
                    // slide vertically. Bounds are strict: on a 500-wide canvas, a 100-wide item
                    // needs 0 < left < 400. An unset Canvas.Left gives NaN, which fails the test.
                    if (newLeft > 0.0 && newLeft + designerItem.ActualWidth < ((Canvas)designerItem.Parent).ActualWidth)
                    {
                        Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) + e.HorizontalChange);
                        if (textBlock != null)
                        {
                            // Only the delta actually applied is passed, so links stay in step
                            // with the item.
                            textBlock.UpdateLinks(e.HorizontalChange, 0);
                        }
                    }
                    if (newTop > 0.0 && newTop + designerItem.ActualHeight < ((Canvas)designerItem.Parent).ActualHeight)
                    {
                        Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) + e.VerticalChange);
                        if (textBlock != null)
                        {
                            textBlock.UpdateLinks(0, e.VerticalChange);
                        }
                    }


                    // Called once after both axes so arrows redraw from the final position.
                    textBlock.UpdateLayoutMyArrow();
		        }
		        catch (Exception)
		        {
		        }



              

            }
        }


    }
}

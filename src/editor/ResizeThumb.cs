using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System;



namespace editor
{
    /// <summary>
    /// A thumb on one edge of a designer item. Its VerticalAlignment and HorizontalAlignment pick
    /// which edge it resizes. The item comes from DataContext and must sit directly on a Canvas.
    /// </summary>
    public class ResizeThumb : Thumb
    {
        Point transformOrigin;

        public ResizeThumb()
        {

            DragDelta += ResizeThumb_DragDelta;
        }

        /// <summary>
        /// Height and width are handled in separate switches, so a thumb aligned on both axes
        /// resizes both from one drag.
        /// </summary>
        void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {

            // p and s hold the position and size from before the change, so linked arrows can be
            // moved relative to the old bounds.
            Point p, s;

            ContentControl designerItem = DataContext as ContentControl;
            transformOrigin = designerItem.RenderTransformOrigin;



          
            if (designerItem != null)
            {

                switch (VerticalAlignment)
                {
                    // Bottom edge: dragging down gives a negative zn, which grows the item.
                    // Math.Min caps shrinking at MinHeight. For example, ActualHeight 100 and
                    // MinHeight 30 cap zn at 70.
                    case VerticalAlignment.Bottom:

                        p = new Point(Canvas.GetLeft(designerItem), Canvas.GetTop(designerItem));
                        s = new Point(designerItem.Width, designerItem.Height);
                        double zn = Math.Min(-e.VerticalChange, designerItem.ActualHeight - designerItem.MinHeight);
                        Canvas c = designerItem.Parent as Canvas;
                        // The step is applied only if the new top stays at or below 0 and the new
                        // bottom stays inside the canvas. Otherwise the whole step is dropped, not
                        // clamped.
                        if (Canvas.GetTop(designerItem) + transformOrigin.Y * zn >= 0 &&
                            Canvas.GetTop(designerItem) + (transformOrigin.Y * zn) + designerItem.Height - zn <= c.ActualHeight)
                        {
                            // Top moves by the origin fraction of the change. With
                            // RenderTransformOrigin.Y at 0 the top stays put; at 0.5 the item
                            // grows evenly around its centre.
                            Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) + transformOrigin.Y * zn);
                            designerItem.Height -= zn;
                            SetLinePoints(designerItem, 0, -1 * transformOrigin.Y * zn, p, "bottom", s);
                        }
                        break;
                    case VerticalAlignment.Top:

                        p = new Point(Canvas.GetLeft(designerItem), Canvas.GetTop(designerItem));
                        s = new Point(designerItem.Width, designerItem.Height);
                        // Top edge uses the drag sign as it is, so dragging up (negative) grows
                        // the item.
                        double zn2 = Math.Min(e.VerticalChange, designerItem.ActualHeight - designerItem.MinHeight);

                        Canvas c1 = designerItem.Parent as Canvas;
                        if (Canvas.GetTop(designerItem) + transformOrigin.Y * zn2 >= 0 &&
                           Canvas.GetTop(designerItem) + transformOrigin.Y * zn2 + designerItem.Height - zn2 <= c1.ActualHeight)
                        {
                            Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) + transformOrigin.Y * zn2);
                            designerItem.Height -= zn2;
                            SetLinePoints(designerItem, 0, 1 * transformOrigin.Y * zn2, p, "top", s);
                        }
                        break;
                }
                switch (HorizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        p = new Point(Canvas.GetLeft(designerItem), Canvas.GetTop(designerItem));
                        s = new Point(designerItem.Width, designerItem.Height);
                        double zn3 = Math.Min(e.HorizontalChange, designerItem.ActualWidth - designerItem.MinWidth);
                        Canvas c2 = designerItem.Parent as Canvas;
                        if (Canvas.GetLeft(designerItem) + transformOrigin.X * zn3 >= 0 &&
                           Canvas.GetLeft(designerItem) + transformOrigin.X * zn3 + designerItem.Width - zn3 <= c2.ActualWidth)
                        {
                            Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) + transformOrigin.X * zn3);
                            designerItem.Width -= zn3;
                            SetLinePoints(designerItem, 1 * transformOrigin.X * zn3, 0, p, "left", s);
                        }
                        break;
                    case HorizontalAlignment.Right:
                        p = new Point(Canvas.GetLeft(designerItem), Canvas.GetTop(designerItem));
                        s = new Point(designerItem.Width, designerItem.Height);
                        double zn4 = Math.Min(-e.HorizontalChange, designerItem.ActualWidth - designerItem.MinWidth);
                        Canvas c3 = designerItem.Parent as Canvas;
                        if (Canvas.GetLeft(designerItem) + transformOrigin.X * zn4 >= 0 &&
                            Canvas.GetLeft(designerItem) + transformOrigin.X * zn4 + designerItem.Width - zn4 <= c3.ActualWidth)
                        {
                            Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) + zn4 * transformOrigin.X);
                            designerItem.Width -= zn4;
                            SetLinePoints(designerItem, -1 * transformOrigin.X * zn4, 0, p, "right", s);
                        }
                        break;
                }
            }
            // Marked handled even when no change was applied, so the drag does not bubble further.
            e.Handled = true;
          }


        /// <summary>
        /// Only items whose content is a TextBlockRect have links to move. The edge name tells it
        /// which side changed.
        /// </summary>
        private void SetLinePoints(ContentControl designerItem, double p, double p_2, Point HandledPoint, string p_3, Point WidthHeight)
        {
            TextBlockRect textBlockRect = designerItem.Content as TextBlockRect;
            if (textBlockRect != null)
            {
                textBlockRect.setLinePoints(p, p_2,HandledPoint, p_3,WidthHeight);
            }
        }


      


    }
}

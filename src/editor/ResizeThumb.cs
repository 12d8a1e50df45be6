/*
 * Resizes a designer ContentControl on a Canvas from the edge the thumb sits on, chosen by its
 * VerticalAlignment and HorizontalAlignment. Each edge caps shrinking at the item's minimum size.
 * It shifts Canvas.Top or Canvas.Left by the RenderTransformOrigin share of the change, so that
 * origin point stays fixed. It rejects a step that would leave the canvas. After an applied step
 * it passes the shift, the old position and size, and an edge name to the item's TextBlockRect so
 * linked arrows can follow.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System;



namespace editor
{
    public class ResizeThumb : Thumb
    {
        /// <summary>
        /// Copied from the item on each drag step; X and Y are fractions of the item's size.
        /// </summary>
        Point transformOrigin;

        public ResizeThumb()
        {

            DragDelta += ResizeThumb_DragDelta;
        }

        void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {

            // oldPosition and oldSize hold the position and size from before the change, so linked
            // arrows can be moved relative to the old bounds.
            Point oldPosition, oldSize;

            ContentControl designerItem = DataContext as ContentControl;
            transformOrigin = designerItem.RenderTransformOrigin;



          
            if (designerItem != null)
            {

                // A corner thumb has both alignments set, so both switches can apply in one step;
                // Center or Stretch skips that axis.
                switch (VerticalAlignment)
                {
                    // Bottom edge: dragging down gives a negative bottomChange, which grows the
                    // item. Math.Min caps shrinking at MinHeight. For example, ActualHeight 100
                    // and MinHeight 30 cap bottomChange at 70.
                    case VerticalAlignment.Bottom:

                        oldPosition = new Point(Canvas.GetLeft(designerItem), Canvas.GetTop(designerItem));
                        oldSize = new Point(designerItem.Width, designerItem.Height);
                        double bottomChange = Math.Min(-e.VerticalChange, designerItem.ActualHeight - designerItem.MinHeight);
                        Canvas c = designerItem.Parent as Canvas;
                        // With origin 0.5, top 10 and height 100, a 10-unit drag down moves top to
                        // 5 and height to 110, keeping the centre at 60. Height, not ActualHeight,
                        // is tested, so an unset NaN Height fails and nothing changes; the parent
                        // must be a Canvas.
                        if (Canvas.GetTop(designerItem) + transformOrigin.Y * bottomChange >= 0 &&
                            Canvas.GetTop(designerItem) + (transformOrigin.Y * bottomChange) + designerItem.Height - bottomChange <= c.ActualHeight)
                        {
                            Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) + transformOrigin.Y * bottomChange);
                            designerItem.Height -= bottomChange;
                            // dy here is the negated top shift, while the top edge passes the
                            // shift itself; the edge name tells the receiver which case it has.
                            SetLinePoints(designerItem, 0, -transformOrigin.Y * bottomChange, oldPosition, "bottom", oldSize);
                        }
                        break;
                    case VerticalAlignment.Top:

                        oldPosition = new Point(Canvas.GetLeft(designerItem), Canvas.GetTop(designerItem));
                        oldSize = new Point(designerItem.Width, designerItem.Height);
                        // Unlike the bottom edge, dragging down is positive here and shrinks the
                        // item from the top.
                        double topChange = Math.Min(e.VerticalChange, designerItem.ActualHeight - designerItem.MinHeight);

                        Canvas c1 = designerItem.Parent as Canvas;
                        if (Canvas.GetTop(designerItem) + transformOrigin.Y * topChange >= 0 &&
                           Canvas.GetTop(designerItem) + transformOrigin.Y * topChange + designerItem.Height - topChange <= c1.ActualHeight)
                        {
                            Canvas.SetTop(designerItem, Canvas.GetTop(designerItem) + transformOrigin.Y * topChange);
                            designerItem.Height -= topChange;
                            SetLinePoints(designerItem, 0, transformOrigin.Y * topChange, oldPosition, "top", oldSize);
                        }
                        break;
                }
                switch (HorizontalAlignment)
                {
                    case HorizontalAlignment.Left:
                        oldPosition = new Point(Canvas.GetLeft(designerItem), Canvas.GetTop(designerItem));
                        oldSize = new Point(designerItem.Width, designerItem.Height);
                        // Mirrors the top edge: dragging right shrinks the item from the left,
                        // capped at MinWidth.
                        double leftChange = Math.Min(e.HorizontalChange, designerItem.ActualWidth - designerItem.MinWidth);
                        Canvas c2 = designerItem.Parent as Canvas;
                        if (Canvas.GetLeft(designerItem) + transformOrigin.X * leftChange >= 0 &&
                           Canvas.GetLeft(designerItem) + transformOrigin.X * leftChange + designerItem.Width - leftChange <= c2.ActualWidth)
                        {
                            Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) + transformOrigin.X * leftChange);
                            designerItem.Width -= leftChange;
                            SetLinePoints(designerItem, transformOrigin.X * leftChange, 0, oldPosition, "left", oldSize);
                        }
                        break;
                    case HorizontalAlignment.Right:
                        oldPosition = new Point(Canvas.GetLeft(designerItem), Canvas.GetTop(designerItem));
                        oldSize = new Point(designerItem.Width, designerItem.Height);
                        // Mirrors the bottom edge: dragging right makes rightChange negative and
                        // widens the item.
                        double rightChange = Math.Min(-e.HorizontalChange, designerItem.ActualWidth - designerItem.MinWidth);
                        Canvas c3 = designerItem.Parent as Canvas;
                        if (Canvas.GetLeft(designerItem) + transformOrigin.X * rightChange >= 0 &&
                            Canvas.GetLeft(designerItem) + transformOrigin.X * rightChange + designerItem.Width - rightChange <= c3.ActualWidth)
                        {
                            Canvas.SetLeft(designerItem, Canvas.GetLeft(designerItem) + rightChange * transformOrigin.X);
                            designerItem.Width -= rightChange;
                            SetLinePoints(designerItem, -transformOrigin.X * rightChange, 0, oldPosition, "right", oldSize);
                        }
                        break;
                }
            }
            // Marks the drag as handled even when the step was rejected, so ancestor elements do
            // not also react to it.
            e.Handled = true;
          }


        /// <summary>
        /// Only content that is a TextBlockRect gets its links updated; oldSize carries Width in X
        /// and Height in Y.
        /// </summary>
        private void SetLinePoints(ContentControl designerItem, double dx, double dy, Point oldPosition, string edge, Point oldSize)
        {
            TextBlockRect textBlockRect = designerItem.Content as TextBlockRect;
            if (textBlockRect != null)
            {
                textBlockRect.setLinePoints(dx, dy, oldPosition, edge, oldSize);
            }
        }


      


    }
}

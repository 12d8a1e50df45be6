using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace editor
{
    /// <summary>
    /// A shape on the canvas: the content of its ContentControl (ParentMy), drawn by typeObject
    /// with its label, and the arrows that start and end at it. Arrow ends sit on the border of the
    /// ParentMy rectangle, on the side named in the arrow ("left", "top", "right", "bottom").
    /// </summary>
    public class TextBlockRect : FrameworkElement
    {
        public string typeObject;
        public TextBox BufTextBox;
        public List<ArrowGeometry> StartLines = new List<ArrowGeometry>();
        public List<ArrowGeometry> EndLines = new List<ArrowGeometry>();

        private string _textMy = "";
        private ContentControl _parentMy;
        private MouseButtonEventHandler doubleClick;
        private ResizeRotateAdorner adorner;

        /// <summary>
        /// A detached shape with no ParentMy and no type.
        /// </summary>
        public TextBlockRect()
        {
        }

        public TextBlockRect(string typeObject, MouseButtonEventHandler doubleClick)
        {
            this.typeObject = typeObject;
            this.doubleClick = doubleClick;
        }

        public string TextMy
        {
            get { return _textMy; }
            set
            {
                _textMy = value;
                InvalidateVisual();
            }
        }

        /// <summary>
        /// The shape itself ignores hits, so its ContentControl passes on the double-click, shows
        /// the resize frame while selected and carries the font menu.
        /// </summary>
        public ContentControl ParentMy
        {
            get { return _parentMy; }
            set
            {
                _parentMy = value;
                _parentMy.MouseDoubleClick += delegate(object sender, MouseButtonEventArgs e) { doubleClick(this, e); };
                DependencyPropertyDescriptor.FromProperty(Selector.IsSelectedProperty, typeof(ContentControl))
                    .AddValueChanged(_parentMy, ParentMy_IsSelectedChanged);

                Font font = new Font();
                font.BufTextBlockRect = this;
                MenuItem fontItem = new MenuItem();
                fontItem.Header = "Шрифт";
                fontItem.Click += font.OnFontButtonClick;
                font.buttonContextMenu.Items.Add(fontItem);
                _parentMy.ContextMenu = font.buttonContextMenu;
            }
        }

        void ParentMy_IsSelectedChanged(object sender, EventArgs e)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(_parentMy);
            if (Selector.GetIsSelected(_parentMy))
            {
                adorner = new ResizeRotateAdorner(_parentMy);
                layer.Add(adorner);
            }
            else
            {
                layer.Remove(adorner);
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            double width = ActualWidth;
            double height = ActualHeight;
            Pen pen = new Pen(Brushes.Black, 1);
            switch (typeObject)
            {
                case "BasicShapeRomb":
                    StreamGeometry romb = new StreamGeometry();
                    using (StreamGeometryContext context = romb.Open())
                    {
                        context.BeginFigure(new Point(width / 2, 0), true, true);
                        context.LineTo(new Point(width, height / 2), true, false);
                        context.LineTo(new Point(width / 2, height), true, false);
                        context.LineTo(new Point(0, height / 2), true, false);
                    }
                    drawingContext.DrawGeometry(Brushes.White, pen, romb);
                    break;
                case "BasicShapeElipse":
                    drawingContext.DrawEllipse(Brushes.White, pen, new Point(width / 2, height / 2), width / 2, height / 2);
                    break;
                case "Comentary":
                    pen.DashStyle = DashStyles.Dash;
                    drawingContext.DrawRectangle(Brushes.White, pen, new Rect(0, 0, width, height));
                    break;
                default:
                    drawingContext.DrawRectangle(Brushes.White, pen, new Rect(0, 0, width, height));
                    break;
            }

            if (width > 4 && height > 0)
            {
                FormattedText label = new FormattedText(TextMy, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                    new Typeface(TextElement.GetFontFamily(this), FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                    TextElement.GetFontSize(this), Brushes.Black, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                label.MaxTextWidth = width - 4;
                label.MaxTextHeight = height;
                label.TextAlignment = TextAlignment.Center;
                drawingContext.DrawText(label, new Point(2, (height - label.Height) / 2));
            }
        }

        /// <summary>
        /// Links this shape to target with the arrow and puts each end on the nearest point of its
        /// shape's border. An end on a detached shape stays where it is.
        /// </summary>
        public void LinkTo(TextBlockRect target, ArrowGeometry arrow)
        {
            StartLines.Add(arrow);
            target.EndLines.Add(arrow);
            arrow.startControl = ParentMy;
            arrow.endControl = target.ParentMy;
            if (ParentMy != null)
            {
                arrow.lineGeometryStartPosition = NearestSide(Bounds(), arrow.lineGeometry.StartPoint);
                arrow.lineGeometry.StartPoint = OnSide(Bounds(), arrow.lineGeometry.StartPoint, arrow.lineGeometryStartPosition);
            }
            if (target.ParentMy != null)
            {
                arrow.lineGeometryEndPosition = NearestSide(target.Bounds(), arrow.lineGeometry.EndPoint);
                arrow.lineGeometry.EndPoint = OnSide(target.Bounds(), arrow.lineGeometry.EndPoint, arrow.lineGeometryEndPosition);
            }
            UpdateHeads(arrow);
        }

        public static bool IsLinked(TextBlockRect a, TextBlockRect b)
        {
            return a.StartLines.Exists(b.EndLines.Contains) || b.StartLines.Exists(a.EndLines.Contains);
        }

        /// <summary>
        /// Moves the arrow ends attached to this shape by (dx, dy).
        /// </summary>
        public void UpdateLinks(double dx, double dy)
        {
            Vector offset = new Vector(dx, dy);
            foreach (ArrowGeometry arrow in StartLines)
            {
                arrow.lineGeometry.StartPoint += offset;
            }
            foreach (ArrowGeometry arrow in EndLines)
            {
                arrow.lineGeometry.EndPoint += offset;
            }
        }

        public void UpdateLayoutMyArrow()
        {
            foreach (ArrowGeometry arrow in StartLines.Concat(EndLines))
            {
                UpdateHeads(arrow);
            }
        }

        /// <summary>
        /// Called after a resize. The new border is read from ParentMy, so the offsets and the old
        /// bounds are not needed: each attached end is put back on its side of the new border.
        /// </summary>
        public void setLinePoints(double dx, double dy, Point oldPosition, string edge, Point oldSize)
        {
            Rect bounds = Bounds();
            foreach (ArrowGeometry arrow in StartLines)
            {
                arrow.lineGeometry.StartPoint = OnSide(bounds, arrow.lineGeometry.StartPoint, arrow.lineGeometryStartPosition);
            }
            foreach (ArrowGeometry arrow in EndLines)
            {
                arrow.lineGeometry.EndPoint = OnSide(bounds, arrow.lineGeometry.EndPoint, arrow.lineGeometryEndPosition);
            }
            UpdateLayoutMyArrow();
        }

        private Rect Bounds()
        {
            return new Rect(Canvas.GetLeft(ParentMy), Canvas.GetTop(ParentMy), ParentMy.Width, ParentMy.Height);
        }

        private static void UpdateHeads(ArrowGeometry arrow)
        {
            arrow.UpdateMyArrow();
            if (arrow.isDoubleTouch)
            {
                arrow.UpdateDoubleTouch();
            }
        }

        /// <summary>
        /// The side of the rectangle nearest to the point, inside or outside it.
        /// </summary>
        private static string NearestSide(Rect bounds, Point point)
        {
            Point inside = OnSide(bounds, point, null);
            double left = inside.X - bounds.Left;
            double top = inside.Y - bounds.Top;
            double right = bounds.Right - inside.X;
            double bottom = bounds.Bottom - inside.Y;
            double nearest = Math.Min(Math.Min(left, top), Math.Min(right, bottom));
            if (nearest == left) return "left";
            if (nearest == top) return "top";
            if (nearest == right) return "right";
            return "bottom";
        }

        /// <summary>
        /// The point moved into the rectangle and, when a side is named, onto that side.
        /// </summary>
        private static Point OnSide(Rect bounds, Point point, string side)
        {
            double x = Math.Min(Math.Max(point.X, bounds.Left), bounds.Right);
            double y = Math.Min(Math.Max(point.Y, bounds.Top), bounds.Bottom);
            switch (side)
            {
                case "left": return new Point(bounds.Left, y);
                case "top": return new Point(x, bounds.Top);
                case "right": return new Point(bounds.Right, y);
                case "bottom": return new Point(x, bounds.Bottom);
            }
            return new Point(x, y);
        }
    }
}

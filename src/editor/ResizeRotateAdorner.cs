/*
 * Adorns a designer ContentControl with a ResizeRotateChrome whose DataContext is that item, so
 * the chrome's thumbs can find the item they act on. The chrome is the adorner's only visual
 * child.
 */
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows;






namespace editor
{
    public class ResizeRotateAdorner : Adorner
    {
        private VisualCollection visuals;
        private ResizeRotateChrome chrome;

        protected override int VisualChildrenCount
        {
            get { return visuals.Count; }
        }

        public ResizeRotateAdorner(ContentControl designerItem)
            : base(designerItem)
        {
                SnapsToDevicePixels = true;
                chrome = new ResizeRotateChrome();
                chrome.DataContext = designerItem;
                visuals = new VisualCollection(this);
                visuals.Add(chrome);

        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // Arranging to the full bounds makes the chrome cover the whole adorned item.
            chrome.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
        protected override Visual GetVisualChild(int index)
        {
            return visuals[index];
        }
    }
}

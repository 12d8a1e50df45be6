using System.Windows.Controls;

namespace editor
{
    /// <summary>
    /// The frame ResizeRotateAdorner places over a selected item. Its look, the ResizeThumbs on
    /// the edges, comes from the implicit style in App.xaml.
    /// </summary>
    public class ResizeRotateChrome : Control
    {
    }
}

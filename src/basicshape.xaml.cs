using System.Windows;
using System.Windows.Controls;



/// <summary>
/// Interaction logic for basicshape.xaml
/// </summary>
public partial class Font : ResourceDictionary
{
    /// <summary>
    /// Code-behind for the resource dictionary that declares textBox1 and contextMenu.
    /// </summary>
    public Font()
    {
    }
}

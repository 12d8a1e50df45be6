/*
 * Window code-behind whose constructor only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace editor
{
public partial class Help : Window
{
   public Help()
   {
	  InitializeComponent();
	  
   }
}
}

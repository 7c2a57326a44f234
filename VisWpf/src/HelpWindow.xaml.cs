/*
 * Code-behind for the help window; the constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace VisWpf
{
    public partial class HelpWindow : Window
    {
        public HelpWindow()
        {
            InitializeComponent();
        }
    }
}

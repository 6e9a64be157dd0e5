/*
 * Code-behind for a WPF window whose content is defined in XAML.
 */
using System.Windows;

namespace PIG.Views
{
    public partial class WindowHost : Window
    {
        public WindowHost()
        {
            // Builds the XAML-declared content; named elements are unset before this call.
            InitializeComponent();
        }
    }
}

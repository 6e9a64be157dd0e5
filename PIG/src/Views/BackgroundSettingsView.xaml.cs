/*
 * Shows a dialog, parented to the Revit window, for the 3D view background settings. On opening it
 * keeps a copy of the background mode and the sky, horizon and ground color values from the
 * settings object it is given. Cancel writes that copy back into the shared settings object, which
 * restores the values it held when the dialog opened; OK only sets a true dialog result.
 */
using System.ComponentModel;
using System.Windows;

namespace PIG.Views
{
    /// <summary>
    /// Interaction logic for BackgroundSettingsView.xaml
    /// </summary>
    public partial class BackgroundSettingsView : Window, INotifyPropertyChanged
    {
        public int Background3D { get; set; }
        public int SkyColorValue { get; set; }
        public int HorizonColorValue { get; set; }
        public int GroundColorValue { get; set; }
        
        public PIGViewSettings PIG3DViewSettings { get; set; }
   

        public BackgroundSettingsView(PIGViewSettings pig3DViewSettings)
        {
            // The four values are copied before InitializeComponent, so they hold the settings as
            // they were when the dialog opened.
            this.PIG3DViewSettings = pig3DViewSettings;
            Background3D = pig3DViewSettings.Background3D;
            SkyColorValue = pig3DViewSettings.SkyColorValue;
            HorizonColorValue = pig3DViewSettings.HorizonColorValue;
            GroundColorValue = pig3DViewSettings.GroundColorValue;
            InitializeComponent();
            RevitParentWindow.SetRevitAsParent(this);
            this.Loaded += BackgroundSettingsView_Loaded;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void BackgroundSettingsView_Loaded(object sender, RoutedEventArgs e)
        {
            // DataContext is set only once the window has loaded, so its XAML bindings resolve
            // against this window's own properties.
            DataContext = this;
        }
        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {         
            PIG3DViewSettings.Background3D = Background3D;
            PIG3DViewSettings.SkyColorValue = SkyColorValue;
            PIG3DViewSettings.HorizonColorValue = HorizonColorValue;
            PIG3DViewSettings.GroundColorValue = GroundColorValue;
        }
    }
}

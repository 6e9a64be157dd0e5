using PIG.Controls;
using System.Windows;
using PIGSettings = PIG.Settings.PIGSettings;

namespace PIG.Views
{
    /// <summary>
    /// Edits the view settings kept inside one or more families. The caller reads SaveToFile and
    /// RemoveOverrides after a true dialog result.
    /// </summary>
    public partial class FamilySettingsOverrideView : Window
    {
        /// <summary>
        /// The settings edited in place; set before ShowDialog.
        /// </summary>
        public PIGSettings Settings { get; set; }
        public bool Show2D { get; set; }
        public bool Show3D { get; set; }
        /// <summary>
        /// True when the dialog was closed with "Save to family".
        /// </summary>
        public bool SaveToFile { get; set; }
        /// <summary>
        /// True when the dialog was closed with "Remove overrides".
        /// </summary>
        public bool RemoveOverrides { get; set; }

        /// <summary>
        /// For several families; the caller chooses the parts shown with Show2D and Show3D.
        /// </summary>
        public FamilySettingsOverrideView()
        {
            InitializeComponent();
            RevitParentWindow.SetRevitAsParent(this);
        }

        /// <summary>
        /// For one family: 3D families get the 3D part; 2D, annotation and truss families the 2D
        /// part. Rebar and unknown categories use neither, so nothing is shown to edit.
        /// </summary>
        public FamilySettingsOverrideView(PIGCategoryType pigType) : this()
        {
            Show3D = pigType == PIGCategoryType.ThreeD;
            Show2D = pigType == PIGCategoryType.TwoD
                || pigType == PIGCategoryType.Annotation
                || pigType == PIGCategoryType.Truss;
        }

        private void FamilySettingsOverrideView_Loaded(object sender, RoutedEventArgs e)
        {
            RevitParentWindow.HideMinimizeMaximizeButton(this);

            // Settings is set after the constructor, so the bindings get it here.
            DataContext = Settings;

            bool hasSettings = Settings != null;
            stackThreeD.Visibility = Show3D && hasSettings ? Visibility.Visible : Visibility.Collapsed;
            stackTwoD.Visibility = Show2D && hasSettings ? Visibility.Visible : Visibility.Collapsed;
            txtNoViewSettings.Visibility = (Show3D || Show2D) && hasSettings ? Visibility.Collapsed : Visibility.Visible;
        }

        private void Background_Click(object sender, RoutedEventArgs e)
        {
            if (Settings?.PIG3DViewSettings != null)
            {
                new BackgroundSettingsView(Settings.PIG3DViewSettings).ShowDialog();
            }
        }

        private void SaveToFamily_Click(object sender, RoutedEventArgs e)
        {
            SaveToFile = true;
            DialogResult = true;
        }

        private void RemoveOverrides_Click(object sender, RoutedEventArgs e)
        {
            RemoveOverrides = true;
            DialogResult = true;
        }
    }
}

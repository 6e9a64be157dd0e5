using System.Windows;

namespace PIG.Views
{
    /// <summary>
    /// Edits the comma-separated list of subcategory names hidden in the preview views.
    /// </summary>
    public partial class SubcategoriesToHideView : Window
    {
        /// <summary>
        /// The text box content itself, so the value set before ShowDialog is the one shown.
        /// </summary>
        public string SubcategoriesToHide
        {
            get { return txtSubcategories.Text; }
            set { txtSubcategories.Text = value; }
        }

        public SubcategoriesToHideView()
        {
            InitializeComponent();
            RevitParentWindow.SetRevitAsParent(this);
        }

        private void SubcategoriesToHideView_Loaded(object sender, RoutedEventArgs e)
        {
            RevitParentWindow.HideMinimizeMaximizeButton(this);
            txtSubcategories.Focus();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}

using System.Diagnostics;
using System.Windows;

namespace PIG.Views
{
    /// <summary>
    /// Shows the add-in's name and version with the support mail and the help document link.
    /// </summary>
    public partial class AboutUI : Window
    {
        /// <summary>
        /// Same help document as the contextual help set on the ribbon buttons in PIGApp.
        /// </summary>
        private const string HelpDocumentLink = "http://docs.example/help/HelpDocument.pdf";

        public AboutUI()
        {
            InitializeComponent();
            RevitParentWindow.SetRevitAsParent(this);

            txtVersion.Text = "Version " + typeof(AboutUI).Assembly.GetName().Version;
            runSupportMail.Text = Properties.Resources.Links_SupportMail;
        }

        private void AboutUI_Loaded(object sender, RoutedEventArgs e)
        {
            RevitParentWindow.HideMinimizeMaximizeButton(this);
        }

        private void SupportMail_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("mailto:" + Properties.Resources.Links_SupportMail);
        }

        private void HelpDocument_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(HelpDocumentLink);
        }
    }
}

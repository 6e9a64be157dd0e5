/*
 * Runs a Revit-parented registration dialog for the free tier that switches between three layouts
 * (a sign-up intro, a registration form and a success view) by toggling element visibility. The
 * form binds to a UserRegisterFreeData instance set as DataContext. On sign-up, the password is
 * copied in, validated and checked against its confirmation. The user is then registered through
 * Backendless with Name and LastName properties. Back and Cancel close with a true result, and
 * Back then opens the login dialog, while Escape closes with false.
 */
using Autodesk.Revit.ApplicationServices;
using PIG.LicenseManagers;
using PIG.Properties;
using PIGBackendless;
using PIGBackendless.Exception;
using System;
using System.Windows;
using System.Windows.Input;

namespace PIG.Views.License
{
    /// <summary>
    /// Interaction logic for FreeUserRegisterUI.xaml
    /// </summary>
    public partial class FreeUserRegisterUI : Window
    {
        private LicenseManagers.UserRegisterFreeData UserData
        {
            get;
            set;
        }

        private Autodesk.Revit.ApplicationServices.Application RevitApp { get; set; }

        public FreeUserRegisterUI(Autodesk.Revit.ApplicationServices.Application revitApp)
        {
            InitializeComponent();

            //Sets parent window
            RevitParentWindow.SetRevitAsParent(this);

            // The data object is created before it becomes the DataContext, so every binding
            // targets this one instance, which btnSignUp_Click later reads.
            UserData = new LicenseManagers.UserRegisterFreeData();
            this.DataContext = UserData;

            RevitApp = revitApp;
        }

        private void FreeRegisterWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //Disables Maximize button, resize and hide icon
            RevitParentWindow.HideMinimizeMaximizeButton(this);

            // The window always opens on the intro layout, and the form is only reached through
            // btnRegister_Click.
            SignupContext();
        }

        /// <summary>
        /// Verifies and tries to create a user with a password
        /// </summary>
        private void btnSignUp_Click(object sender, RoutedEventArgs e)
        {
            string message = "";
            // The password box value is copied in by hand before Validate, so validation sees the
            // current password.
            UserData.Password = txtPassword.Password;

            UserData.EmailConfirm = UserData.Email;//They are the same when registering a new user

            if (!UserData.Validate(out message))
            {
                //We handle all validations in the Class
                PIGDialogs.ShowOKDialog(message, PIGDialogStyle.Warning);
            }
            else
            {
                // The confirmation is compared only after Validate passes, so the user sees at
                // most one warning per click.
                if (txtPassword.Password != txtPasswordConfirm.Password)
                {
                    PIGDialogs.ShowOKDialog(PIG.Properties.Resources._PasswordConfirmDoesntMatch, PIGDialogStyle.Warning);
                }
                else
                {
                    // The connection is set up on every attempt, before the Register call.
                    RegisterManager.ConnectApp();

                    var user = new BackendlessUser()
                    {
                        Email = UserData.Email,
                        Password = txtPassword.Password
                    };
                    user.AddProperty("Name", UserData.Name);
                    user.AddProperty("LastName", UserData.LastName);

                    try
                    {
                        Backendless.UserService.Register(user);

                        // The layout switches only if Register returns without throwing; on any
                        // failure the form stays visible so the user can edit and retry.
                        SucessContext();
                    }
                    catch (Exception ex)
                    {

                        // The as-cast with ?. yields null for any exception that is not a
                        // BackendlessException, so those fall to the generic branch with
                        // ex.Message; only fault code "3033" gets the already-exists text.
                        if ((ex as BackendlessException)?.FaultCode == "3033")
                        {
                            PIGDialogs.ShowOKDialog($"{PIG.Properties.Resources._LicenseUnableToLogin}\n{PIG.Properties.Resources._BackendlessMessageUserAlreadyExists}", PIGDialogStyle.Error);
                        }
                        else
                        {
                            PIGDialogs.ShowOKDialog($"{PIG.Properties.Resources._LicenseUnableToRegister}\n{ex.Message}", PIGDialogStyle.Error);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Shows the form and its buttons with btnSignUp visible, and hides the image, the intro
        /// panel and the success panels.
        /// </summary>
        private void RegisterContext()
        {

            stkRegister.Visibility = Visibility.Visible;
            stkRegisterButtons.Visibility = Visibility.Visible;

            imgPIG.Visibility = Visibility.Hidden;
            stkSucessButtons.Visibility = Visibility.Hidden;

            stkSignUp.Visibility = Visibility.Hidden;
            btnSignUp.Visibility = Visibility.Visible;
            stkSucess.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Keeps stkRegisterButtons visible but hides btnSignUp inside that layout, showing the
        /// stkSignUp intro in its place.
        /// </summary>
        private void SignupContext()
        {
            stkRegister.Visibility = Visibility.Hidden;
            stkRegisterButtons.Visibility = Visibility.Visible;

            imgPIG.Visibility = Visibility.Visible;

            stkSucessButtons.Visibility = Visibility.Hidden;

            stkSucess.Visibility = Visibility.Hidden;

            btnSignUp.Visibility = Visibility.Hidden;
            stkSignUp.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Hides both the form and its button row and shows the success panel and its buttons, so
        /// no further sign-up can be started from this layout.
        /// </summary>
        private void SucessContext()
        {

            stkRegister.Visibility = Visibility.Hidden;
            stkRegisterButtons.Visibility = Visibility.Hidden;

            imgPIG.Visibility = Visibility.Visible;

            stkSucessButtons.Visibility= Visibility.Visible;

            stkSucess.Visibility = Visibility.Visible;

            stkSignUp.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Returns to login UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // The result is set before the login dialog opens, so this window's caller receives
            // true.
            DialogResult = true;
            LicenseLogin license_login = new LicenseLogin(RevitApp);
            license_login.ShowDialog();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnRegister_Click(object sender, RoutedEventArgs e)
        { RegisterContext(); }

        private void btnPurchase_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start(PIG.Properties.Resources.Links_Purchase);            
        }

        private void txtComparison_MouseDown(object sender, MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start(PIG.Properties.Resources.Links_VersionComparison);
        }

        private void txtContactSupport_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PIGDialogs.ShowOKDialog(PIG.Properties.Resources.Links_SupportMail, PIGDialogStyle.Information);
        }

        private void FreeRegisterWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape sets false, which separates it from Back and Cancel, which both set true.
            if (e.Key == Key.Escape)
            {
                //Esc was pressed
                this.DialogResult = false;
            }
        }
    }
}

/*
 * A modal window for signing in to the Backendless backend, activating this device for the Revit
 * app, showing license details and handling forgotten or reset passwords. The constructor looks up
 * the stored user synchronously, and Loaded then shows either the activation form or the
 * license-info panel. Each *Context method moves the window into one state by setting the
 * visibility of every panel it touches and picking a window size. The states read shared license
 * fields (isAllowed, licenseErrorCode, LicenseMessage, LicensePermittion) brought in from
 * PIGExternalApp, so the RegisterManager calls that change them must run before a context is
 * redrawn.
 */
using Autodesk.Revit.ApplicationServices;
using PIG.LicenseManagers;
using PIG.Properties;
using PIG.Styles;
using PIGBackendless;
using PIGBackendless.Exception;
using PIGBackendless.Persistence;
using static PIG.PIGExternalApp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Application = Autodesk.Revit.ApplicationServices.Application;

namespace PIG.Views.License
{
    /// <summary>
    /// Interaction logic for LicenseLogin.xaml
    /// </summary>
    public partial class LicenseLogin : Window
    {
        /// <summary>
        /// Passed to device activation and to the free-registration window.
        /// </summary>
        Application RevitApp { get; set; }
        /// <summary>
        /// Left null when there is no stored email or the lookup fails; Loaded uses null to choose
        /// the activation form.
        /// </summary>
        UserRegisterFreeData UserRegisterData { get; set; }
        /// <summary>
        /// Set only by a successful login and later sent to the password-update service, so a reset
        /// needs a login first.
        /// </summary>
        string userId = string.Empty;

        public LicenseLogin(Application revitApp)
        {
            InitializeComponent();

            RevitParentWindow.SetRevitAsParent(this);

            this.RevitApp = revitApp;
            // Runs a network query before the window is shown, so construction blocks until it
            // returns or fails.
            FetchUserData();
        }

        private void FreeRegisterWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Repeats the style change now that a native handle exists.
            RevitParentWindow.HideMinimizeMaximizeButton(this);
            if (this.UserRegisterData == null)
                this.ActivationContext();
            else
            {
                this.LicenseInforContext();
                // Panel bindings read from this object, so it must be assigned after FetchUserData
                // has run.
                this.stkLicenseInfo.DataContext = this.UserRegisterData;
            }
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            // Each backend action connects first, because the button can be the first backend call
            // in this window.
            RegisterManager.ConnectApp();
            try
            {
                string passwordInsert = txtPassword.Password.Trim();
                // Bad credentials throw here and are handled by the catch below, so no activation
                // happens.
                BackendlessUser user = Backendless.UserService.Login(txtEmail.Text, passwordInsert);
                userId = user.ObjectId;
                RegisterManager.ActivateDevice(txtEmail.Text, RevitApp);

                // Read after ActivateDevice, so the text shown is whatever the shared message
                // holds after activation.
                this.txtWarning.Text = LicenseMessage;

                // If the property is missing or null the unboxing throws; the catch below then
                // reports it as a login failure, even though activation has already run.
                if ((bool)user.GetProperty("needsToResetPassword"))
                    ResetPassContext();
                else {
                    SucessContext();
                }
            }
            catch (Exception exception)
            {
                /// First check for the email validation, in case the client haven't 
                /// confirmed it yet
                if (exception is BackendlessException be && be.FaultCode == "3087")
                {

                    PIGDialogs.ShowOKDialog($"{PIG.Properties.Resources._LicenseUnableToLogin}\n{PIG.Properties.Resources._BackendlessMessageEmailNotConfirmed}", PIGDialogStyle.Error);
                }
                else
                {
                    PIGDialogs.ShowOKDialog($"{PIG.Properties.Resources._LicenseUnableToLogin}\n{exception.Message}", PIGDialogStyle.Error);
                }
                // Returning here skips the button refresh, so the ribbon changes only on a
                // successful login.
                return;
            }
            // Refreshes the add-in's button visibility after the shared license state has been
            // updated by activation.
            PIGExternalApp.SetButtonsVisibility();
        }

        private void switchWIndow_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Setting DialogResult closes this modal window before the free-registration dialog
            // opens modally.
            DialogResult = true;
            FreeUserRegisterUI freeuser = new FreeUserRegisterUI(this.RevitApp);
            freeuser.ShowDialog();
        }

        private void btnForgPass_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ForgotPassContext();
        }

        private void ResetPassContext()
        {
            SetSmallerWindow();
            this.imgPIG.Visibility = Visibility.Visible;
            this.stkResetPass.Visibility = Visibility.Visible;
            this.dockResetPassButtons.Visibility = Visibility.Visible;

            this.stkLogin.Visibility = Visibility.Collapsed;
            this.dockPass.Visibility = Visibility.Collapsed;
            this.dockActivate.Visibility = Visibility.Collapsed;
            this.dockForgoPass.Visibility = Visibility.Collapsed;
            this.dockLoginButtons.Visibility = Visibility.Collapsed;
            this.dockLicenseInfoButtons.Visibility = Visibility.Collapsed;
            this.stkLicenseInfo.Visibility = Visibility.Collapsed;
            this.stkLicenseInfo.Visibility = Visibility.Collapsed;
            this.stkWarning.Visibility = Visibility.Collapsed;
            this.dockForgoPass.Visibility = Visibility.Collapsed;
        }

        private void ForgotPassContext()
        {
            // Reuses the login email field but hides the password row, so only the email is sent
            // for restoration.
            SetSmallerWindow();
            this.imgPIG.Visibility = Visibility.Visible;
            this.stkResetPass.Visibility = Visibility.Collapsed;
            this.dockResetPassButtons.Visibility = Visibility.Collapsed;

            this.stkPleaseEnterEmail.Visibility = Visibility.Visible;
            this.stkTextContactSupport.Visibility = Visibility.Visible;
            this.stkLogin.Visibility = Visibility.Visible;
            this.dockPass.Visibility = Visibility.Collapsed;
            this.dockActivate.Visibility = Visibility.Collapsed;
            this.dockForgoPass.Visibility = Visibility.Visible;
            this.dockLoginButtons.Visibility = Visibility.Collapsed;
            this.dockLicenseInfoButtons.Visibility = Visibility.Collapsed;
            this.stkLicenseInfo.Visibility = Visibility.Collapsed;
            this.stkLicenseInfo.Visibility = Visibility.Collapsed;
            this.stkWarning.Visibility = Visibility.Collapsed;
        }

        private void ActivationContext()
        {
            // Also hides the success panel, so returning here after a reset or logout clears any
            // earlier result.
            SetSmallerWindow();
            this.imgPIG.Visibility = Visibility.Visible;
            this.stkResetPass.Visibility = Visibility.Collapsed;
            this.dockResetPassButtons.Visibility = Visibility.Collapsed;

            this.stkPleaseEnterEmail.Visibility = Visibility.Collapsed;
            this.stkTextContactSupport.Visibility = Visibility.Collapsed;
            this.stkLogin.Visibility = Visibility.Visible;
            this.dockPass.Visibility = Visibility.Visible;
            this.dockActivate.Visibility = Visibility.Visible;
            this.dockForgoPass.Visibility = Visibility.Collapsed;
            this.dockLoginButtons.Visibility = Visibility.Visible;
            this.dockLicenseInfoButtons.Visibility = Visibility.Collapsed;
            this.stkLicenseInfo.Visibility = Visibility.Collapsed;
            this.stkSucess.Visibility = Visibility.Collapsed;
            this.stkWarning.Visibility = Visibility.Collapsed;

        }

        private void LicenseInforContext()
        {
            // The large size fits the personal and expiration details shown below.
            SetLargeWindow();
            this.imgPIG.Visibility = Visibility.Collapsed;
            this.stkResetPass.Visibility = Visibility.Collapsed;
            this.dockResetPassButtons.Visibility = Visibility.Collapsed;

            this.stkLogin.Visibility = Visibility.Collapsed;
            this.dockPass.Visibility = Visibility.Collapsed;
            this.dockActivate.Visibility = Visibility.Collapsed;
            this.dockForgoPass.Visibility = Visibility.Collapsed;
            this.dockLoginButtons.Visibility = Visibility.Collapsed;
            this.dockLicenseInfoButtons.Visibility = Visibility.Visible;
            this.stkLicenseInfo.Visibility = Visibility.Visible;
            this.stkSucess.Visibility = Visibility.Collapsed;
            this.stkWarning.Visibility = Visibility.Collapsed;

            /// Settings for visible/collapse elments depending on Licesing type
            if (LicensePermittion == LicensePermission.Desktop ||
                LicensePermittion == LicensePermission.Batch)
                this.dockExpiration.Visibility = Visibility.Visible;
            else
                this.dockExpiration.Visibility = Visibility.Collapsed;

            if (LicensePermittion == LicensePermission.NotConnected)
                this.stkPersonalInfo.Visibility = Visibility.Collapsed;
            else
                this.stkPersonalInfo.Visibility = Visibility.Visible;

            if (LicensePermittion == LicensePermission.Batch)
                this.dockBuyBatch.Visibility = Visibility.Collapsed;
            else
                this.dockBuyBatch.Visibility = Visibility.Visible;

            if (isAllowed)
                this.dockLicenseMessage.Visibility = Visibility.Collapsed;
            else
                this.dockLicenseMessage.Visibility = Visibility.Visible;


            // The button label sets what btnDeactivate_Click will do. Allowed means deactivate.
            // Code 1301 means retry, which the click handler checks. Code 902 hides the button.
            // Codes 1401 and 1407 keep the button but hide the personal details shown above.
            if (isAllowed)
                btnRestartLicense.Content = "Deactivate License";
            else if (licenseErrorCode == "1301")
                btnRestartLicense.Content = "Retry Connection";
            else if (licenseErrorCode == "902")
                btnRestartLicense.Visibility = Visibility.Collapsed;
            else if (licenseErrorCode == "1401" || licenseErrorCode == "1407")
                stkPersonalInfo.Visibility = Visibility.Collapsed;


        }

        private void SucessContext()
        {
            this.stkResetPass.Visibility = Visibility.Collapsed;
            this.dockResetPassButtons.Visibility = Visibility.Collapsed;
            this.imgPIG.Visibility = Visibility.Visible;
            SetSmallerWindow();
            this.stkLogin.Visibility = Visibility.Collapsed;
            this.dockPass.Visibility = Visibility.Collapsed;
            this.dockActivate.Visibility = Visibility.Collapsed;
            this.dockForgoPass.Visibility = Visibility.Collapsed;
            this.dockLoginButtons.Visibility = Visibility.Collapsed;
            // The license-info button row stays visible so the user has a way to close the window
            // from the result screen.
            this.dockLicenseInfoButtons.Visibility = Visibility.Visible;
            this.stkLicenseInfo.Visibility = Visibility.Collapsed;
            // isAllowed decides whether the result reads as a success or as the warning text set
            // during login.
            if (isAllowed)
            {
                this.stkSucess.Visibility = Visibility.Visible;
                this.stkWarning.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.stkSucess.Visibility = Visibility.Collapsed;
                this.stkWarning.Visibility = Visibility.Visible;
            }
        }

        private void SetSmallerWindow()
        {
            // Width stays at 300 while the height follows the content, which is 355 by default.
            this.SizeToContent = SizeToContent.Height;
            this.Width = 300;
            this.Height = 355;
        }
        private void SetLargeWindow()
        {
            // Both dimensions follow the content, starting from 400 × 455.
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.Width = 400;
            this.Height = 455;
        }

        private void backToActivation_Click(object sender, RoutedEventArgs e)
        {
            this.ActivationContext();
        }

        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            RegisterManager.ConnectApp();
            try
            {
                if (string.IsNullOrWhiteSpace(txtEmail.Text) || txtEmail.Text.Split('@').Count() < 2 || !txtEmail.Text.Contains('.'))
                    throw new Exception(PIG.Properties.Resources._LicenseEmailInvalid);
                else
                {
                    // Failures from the service are caught below and shown in an error dialog; on
                    // success the form goes back to sign-in.
                    Backendless.UserService.RestorePassword(txtEmail.Text);
                    PIGDialogs.ShowOKDialog(PIG.Properties.Resources._LicenseRestorationSent, PIGDialogStyle.Success);
                    ActivationContext();
                }
            }
            catch (Exception exception)
            {
                PIGDialogs.ShowOKDialog(exception.Message, PIGDialogStyle.Error);
            }
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void FetchUserData()
        {
            // The email comes from local registration storage; blank means the user never
            // activated on this device.
            string email = RegisterManager.GetUserEmail();
            UserRegisterFreeData userData = null;

            if (!string.IsNullOrWhiteSpace(email))
            {
                try
                {
                    RegisterManager.ConnectApp();
                    DataQueryBuilder queryBuilder = DataQueryBuilder.Create();
                    // Single quotes are doubled so the email stays one string literal in the where
                    // clause; for example O'Neil becomes O''Neil.
                    queryBuilder.SetWhereClause($"email = '{email.Replace("'", "''")}'");
                    IList<BackendlessUser> persons = Backendless.Data.Of<BackendlessUser>().Find(queryBuilder);
                    // Only an exact single match is used; zero or several matches leave the data
                    // null.
                    if (persons.Count == 1)
                    {
                        BackendlessUser user = persons[0];
                        userData = new UserRegisterFreeData(user.GetProperty("Permission").ToString());
                        // A missing or non-date Expiration throws here, and the empty catch then
                        // leaves UserRegisterData unchanged.
                        userData.Expiration = (DateTime)user.GetProperty("Expiration");
                        userData.Email = user.Email;
                        userData.Name = user.GetProperty("Name") as string;
                        userData.LastName = user.GetProperty("LastName") as string;
                        this.UserRegisterData = userData;
                        return;
                    }
                }
                catch (Exception ex)
                {
                }
            }
            // Reached for a blank email, a match count other than one, or any exception, and
            // stores null.
            this.UserRegisterData = userData;
        }

        private void btnDeactivate_Click(object sender, RoutedEventArgs e)
        {
            // Code 1301 turns this button into a retry: it refreshes the online licensing state,
            // then redraws only if access is now allowed.
            if (licenseErrorCode == "1301")
            {
                RegisterManager.UserOnLineLicesingFetch();
                if (isAllowed)
                {
                    // The panel is unbound, the data re-fetched and then rebound, so the details
                    // match the refreshed license.
                    this.stkLicenseInfo.DataContext = null;
                    FetchUserData();
                    this.stkLicenseInfo.DataContext = this.UserRegisterData;
                    this.LicenseInforContext();
                }
                else
                {
                    PIGDialogs.ShowOKDialog(LicenseMessage, PIGDialogStyle.Warning);
                }
            }
            else
            if (PIGDialogs.ShowYesNoDialog(PIG.Properties.Resources._LicenseResetConfirm, PIGDialogStyle.Question))
            {
                RegisterManager.DeactivateDevice();
                // After deactivation the window returns to the sign-in form rather than closing.
                this.ActivationContext();
            }
        }

        private void btnResetPass_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in order: connectivity, stored email, empty password, length,
            // confirmation; the first failure shows its dialog and stops.
            if (!RegisterManager.IsConnectedToInternet())
            {
                PIGDialogs.ShowOKDialog(PIG.Properties.Resources._NotConnectedToInternet, PIGDialogStyle.Warning);
                return;
            }

            if (RegisterManager.GetUserEmail() == string.Empty)
            {
                PIGDialogs.ShowOKDialog("Couldn't retrieve user email!", PIGDialogStyle.Warning);
                return;
            }

            if (string.IsNullOrEmpty(txtResetPassword.Password))
            {
                PIGDialogs.ShowOKDialog(PIG.Properties.Resources._LicensePasswordEmpty, PIGDialogStyle.Warning);
                return;
            }
            else if (txtResetPassword.Password.Count() < 5)
            {
                PIGDialogs.ShowOKDialog(PIG.Properties.Resources._LicensePasswordTooShort, PIGDialogStyle.Warning);
                return;
            }
            else if (txtResetPassword.Password != txtConfirmResetPassword.Password)
            {
                PIGDialogs.ShowOKDialog(PIG.Properties.Resources._PasswordConfirmDoesntMatch, PIGDialogStyle.Warning);
                return;
            }

            string password = txtResetPassword.Password;
            // The service result is ignored, and exceptions are not caught here, so a failure
            // escapes the click handler before the success screen is shown.
            Backendless.CustomService.Invoke<object>("PasswordService", "UpdatePasswordById", new object[] { userId, password });

            SucessContext();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void btnPurchase_Click(object sender, RoutedEventArgs e)
        {
            // Process.Start with a URL opens it in the system's default handler.
            Process.Start(PIG.Properties.Resources.Links_Purchase);
        }

        private void btnContactSupport_Click(object sender, RoutedEventArgs e)
        {
            // Shows the support address in a dialog rather than opening a mail client.
            PIGDialogs.ShowOKDialog(PIG.Properties.Resources.Links_SupportMail, PIGDialogStyle.Information);
        }

        private void btnTextContactSupport_MouseDown(object sender, MouseButtonEventArgs e)
        {
            PIGDialogs.ShowOKDialog(PIG.Properties.Resources.Links_SupportMail, PIGDialogStyle.Information);
        }

        private void FreeRegisterWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape closes the dialog with a false result, unlike Close and Cancel, which set
                // true.
                this.DialogResult = false;
            }
        }
    }
}

/*
 * Revit add-in entry point that checks the license online, builds a ribbon panel and hooks
 * document saves. At startup it starts a repeating five-second timer that sets the shared CanRun
 * flag. It then runs the online license fetch and the cloud settings download on a background
 * task, waiting at most nine seconds. Next it builds the ribbon, and the buttons it shows depend
 * on the resulting LicensePermittion. Static fields hold the license state, the ribbon container
 * and the application handles so other code can read them and call SetButtonsVisibility again.
 * Save and save-as events are hooked at startup and unhooked at shutdown, each passing the
 * document and its target path to PIGAutoSave.Execute.
 */
#region Namespaces

using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using System.Windows.Media.Imaging;
using System.Timers;
using System.Threading.Tasks;
using PIG.LicenseManagers;
using PIG.Settings;
using PIG.Properties;
using PIG.Utils;
using Autodesk.Revit.ApplicationServices;
using PIG.Commands;
using System;

#endregion

namespace PIG
{
    /// <summary>
    /// Holds the ribbon items so SetButtonsVisibility can toggle them after they are created; every
    /// property is filled by CreateRibbonPanel.
    /// </summary>
    class PIGRibbonContainer
    {
        internal RibbonPanel PIGPanel { get; set; }

        /// <summary>
        /// These stay null until CreateRibbonPanel assigns them, and SetButtonsVisibility
        /// dereferences them without checks, so it must only run after the panel is built.
        /// </summary>
        internal PushButton Refresh { get; set; } = null;
        internal PushButton License { get; set; } = null;
        internal PushButton RunAndSave { get; set; } = null;
        internal PushButton OverrideSettings { get; set; } = null;
        internal PushButton Batch { get; set; } = null;
        internal PulldownButton PullButton { get; set; } = null;

    }

    /// <summary>
    /// Revit finds this class through the type-name string given in AvailabilityClassName; it
    /// enables a command in every context, including when no document is open.
    /// </summary>
    class ButtonAvailableAlways : IExternalCommandAvailability
    {
        public Boolean IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            return true;
        }
    }

    /// <summary>
    /// The &amp;&amp; chain short-circuits, so with no active document this returns false instead
    /// of throwing; it returns true only when the active document is a family document.
    /// </summary>
    class ButtonAvailableFamilyDoc : IExternalCommandAvailability
    {
        public Boolean IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            if (applicationData.ActiveUIDocument != null
                && applicationData.ActiveUIDocument.Document != null
                && applicationData.ActiveUIDocument.Document.IsFamilyDocument)
                return true;
            else
                return false;
        }
    }

    /// <summary>
    /// The user program, add-in main class.
    /// It will be started once the add-in is loaded.
    /// </summary>
    class PIGExternalApp : IExternalApplication
    {
        /// <summary>
        /// Starts as NotPermitted; if the startup task has not finished within its wait, OnStartup
        /// switches it to NotConnected before the ribbon is built.
        /// </summary>
        internal static LicensePermission LicensePermittion = LicensePermission.NotPermitted;
        internal static string LicenseMessage = "";
        internal static bool isAllowed = false;
        internal static string licenseErrorCode = "";
        internal static string company = "";

        internal static ControlledApplication PIGControlledApp { get; set; }
        internal static UIControlledApplication PIGUIControlledApp { get; set; }
        internal static PIGRibbonContainer PIGRibbonContainer { get; set; }
        /// <summary>
        /// Every 5000 ms its Elapsed handler sets CanRun to true; nothing in this class sets CanRun
        /// back to false.
        /// </summary>
        internal static Timer Timer { get; set; }
        internal static bool CanRun { get; set; }
        public static string SourceFamilyFolder { get; set; }
        public static string TargetFamilyFolder { get; set; }
        public static Application Application { get; set; }
        /// <summary>
        /// Assigned through the out parameter of RegisterManager.UpdateAndAds in AddAdButtons.
        /// </summary>
        internal static ButtonInfo updateButtonInfo = null;
        internal static PushButton updateButton = null;
        public static PreviewFamilyVisibilityMode PreviewForSimpleLicenseMode { get; internal set; }

        /// <summary>
        /// Both are set first in OnStartup because every button built later needs the assembly path
        /// and the "AssemblyName." prefix to form its command class name. For example, if the
        /// assembly is named PIG, "Commands.RefreshCommand" becomes "PIG.Commands.RefreshCommand".
        /// </summary>
        private string currentDll = "";
        private string nameSpace = "";
        /// <summary>
        /// The initial empty list is replaced by the out parameter in AddAdButtons, while adButtons
        /// collects each ad button actually placed on the panel.
        /// </summary>
        static internal IList<ButtonInfo> adButtonsInfo = new List<ButtonInfo>();
        static internal IList<PushButton> adButtons = new List<PushButton>();

        public Result OnStartup(UIControlledApplication application)
        {
            this.currentDll = Assembly.GetExecutingAssembly().Location;
            this.nameSpace = this.GetType().Assembly.GetName().Name + @".";
            PIGControlledApp = application.ControlledApplication;
            PIGUIControlledApp = application;
            // The handler is attached after Start, so a tick before subscription would go
            // unhandled; Elapsed is raised on a thread-pool thread, not the Revit UI thread.
            Timer = new Timer(5000);
            Timer.Start();
            Timer.Elapsed += Timer_Elapsed;
            Timer.AutoReset = true;

            // The network work runs on a background task so that startup can be bounded by a
            // timeout instead of blocking Revit until the calls return.
            var task = Task.Factory.StartNew(() =>
            {
                RegisterManager.UserOnLineLicesingFetch();
                 XMLLoadManager.DownloadCloudSettingFile();
             });
            try
            {
                // Wait(9000) returns false on timeout rather than throwing. An exception from
                // inside the task surfaces here as an AggregateException and is discarded; a
                // faulted task still reports IsCompleted as true, so only a timeout reaches the
                // block below.
                task.Wait(9000);
            }
            catch
            {

            }

            // The task is not cancelled on timeout and keeps running in the background after the
            // ribbon has been built.
            if (!task.IsCompleted)
            {
                LicensePermittion = LicensePermission.NotConnected;
                isAllowed = false;
                LicenseMessage = Resources._NotConnectedToInternet;
                licenseErrorCode = "1301";
            }

            // The ribbon is built only after the license outcome is settled, because
            // SetButtonsVisibility at its end reads LicensePermittion.
            CreateRibbonPanel(application);


            application.ControlledApplication.DocumentSaving += ControlledApplication_DocumentSaving;
            application.ControlledApplication.DocumentSavingAs += ControlledApplication_DocumentSavingAs;
            return Result.Succeeded;
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            CanRun = true;
        }

        private void CreateRibbonPanel(UIControlledApplication application)
        {
            PIGRibbonContainer = new PIGRibbonContainer();
            PIGRibbonContainer.PIGPanel = application.CreateRibbonPanel(Resources._PIGPanelName);

            // One help object is shared by every button and the pulldown.
            ContextualHelp targetHelp = new ContextualHelp(ContextualHelpType.Url, "http://docs.example/help/HelpDocument.pdf");

            // Refresh and License both run RefreshCommand and differ only in caption and tooltip;
            // in each license state SetButtonsVisibility shows at most one of the two.
            PIGRibbonContainer.Refresh = CreatePushButton(PIGRibbonContainer.PIGPanel, "Refresh\nLicense",
                "pig", @"Commands.RefreshCommand", "No internet connection was recognized. Click to reactivate.");
            PIGRibbonContainer.Refresh.AvailabilityClassName = @"PIG.ButtonAvailableAlways";
            PIGRibbonContainer.Refresh.SetContextualHelp(targetHelp);

            PIGRibbonContainer.License = CreatePushButton(PIGRibbonContainer.PIGPanel, "Activate\nNow",
                "pig", @"Commands.RefreshCommand", "Click to activate your computer.");
            PIGRibbonContainer.License.AvailabilityClassName = @"PIG.ButtonAvailableAlways";
            PIGRibbonContainer.License.SetContextualHelp(targetHelp);

            // Buttons that act on the current family use ButtonAvailableFamilyDoc, so they are
            // greyed out outside the family editor.
            PIGRibbonContainer.RunAndSave = CreatePushButton(PIGRibbonContainer.PIGPanel, "Update\nPreview",
                "updateThumb", @"Commands.PIGSaveCommand", "Saves the current family with an improved thumbnail preview image.");
            PIGRibbonContainer.RunAndSave.AvailabilityClassName = @"PIG.ButtonAvailableFamilyDoc";
            PIGRibbonContainer.RunAndSave.SetContextualHelp(targetHelp);

            PIGRibbonContainer.OverrideSettings = CreatePushButton(PIGRibbonContainer.PIGPanel, "Override\nSettings",
                "OverrideSettings", @"Commands.PIGOverrideSettingsCommand", "Overrides current family's preview settings.");
            PIGRibbonContainer.OverrideSettings.AvailabilityClassName = @"PIG.ButtonAvailableFamilyDoc";
            PIGRibbonContainer.OverrideSettings.SetContextualHelp(targetHelp);

            PIGRibbonContainer.Batch = CreatePushButton(PIGRibbonContainer.PIGPanel, "Batch\nGenerate",
                "files", @"Commands.PIGBatch2", "Generates consistent thumbnail preview images for a batch of families.");
            PIGRibbonContainer.Batch.AvailabilityClassName = @"PIG.ButtonAvailableAlways";
            PIGRibbonContainer.Batch.SetContextualHelp(targetHelp);

            // These are built as PushButtonData rather than placed buttons because pulldown
            // members are added through AddPushButton, not directly to the panel.
            PushButtonData PigSettingPushButtonData = CreatePushButtonData("Settings", "gear",
                @"Commands.PIGSettingCommand", "Allows full control over the appearance of the preview images.");
            PigSettingPushButtonData.AvailabilityClassName = @"PIG.ButtonAvailableAlways";
            PigSettingPushButtonData.SetContextualHelp(targetHelp);

            PushButtonData PigAboutPushButtonData = CreatePushButtonData("About", "pig",
                @"Commands.About", "Provide feedback and get support.");
            PigAboutPushButtonData.AvailabilityClassName = @"PIG.ButtonAvailableAlways";
            PigAboutPushButtonData.SetContextualHelp(targetHelp);

            PushButtonData PIGFreeRegisterPushButtonData = CreatePushButtonData("License", "key",
                @"Commands.PIGFreeRegisterCommand", "Configure licensing");
            PIGFreeRegisterPushButtonData.AvailabilityClassName = @"PIG.ButtonAvailableAlways";
            PIGFreeRegisterPushButtonData.SetContextualHelp(targetHelp);

            // AddItem returns a RibbonItem; the as cast yields the PulldownButton that the
            // following lines configure.
            PIGRibbonContainer.PullButton = PIGRibbonContainer.PIGPanel.AddItem(new PulldownButtonData("PullSettings", "Settings")) as PulldownButton;
            PIGRibbonContainer.PullButton.ToolTip = "Configure settings and learn more about P.I.G.";


            // The as cast yields null if ConvertBitmapSource returns an image source that is not a
            // BitmapImage.
            PIGRibbonContainer.PullButton.Image = Images.ConvertBitmapSource("gear16.png") as BitmapImage;
            PIGRibbonContainer.PullButton.LargeImage = Images.ConvertBitmapSource("gear32.png") as BitmapImage;




            PIGRibbonContainer.PullButton.AddPushButton(PigSettingPushButtonData);
            PIGRibbonContainer.PullButton.AddPushButton(PigAboutPushButtonData);
            PIGRibbonContainer.PullButton.AddPushButton(PIGFreeRegisterPushButtonData);

            PIGRibbonContainer.PullButton.SetContextualHelp(targetHelp);

            // Update and ad buttons are appended after the standard buttons, each group behind its
            // own separator.
            AddAdButtons(PIGRibbonContainer.PIGPanel);

            // Visibility is applied last because it dereferences every button created above.
            SetButtonsVisibility();
        }

        /// <summary>
        /// Maps the license permission to button visibility. A value that matches no branch leaves
        /// the current visibility unchanged. For example, Desktop and Free show Update Preview and
        /// the Settings pulldown but hide Override Settings and Batch Generate. Batch shows all
        /// four.
        /// </summary>
        internal static void SetButtonsVisibility()
        {
            //Batch
            if (LicensePermittion == LicensePermission.Batch)
            {
                PIGRibbonContainer.Refresh.Visible = false;
                PIGRibbonContainer.License.Visible = false;
                PIGRibbonContainer.RunAndSave.Visible = true;
                PIGRibbonContainer.OverrideSettings.Visible = true;
                PIGRibbonContainer.Batch.Visible = true;
                PIGRibbonContainer.PullButton.Visible = true;

            }
            else if (LicensePermittion == LicensePermission.Desktop)
            {
                PIGRibbonContainer.Refresh.Visible = false;
                PIGRibbonContainer.License.Visible = false;
                PIGRibbonContainer.RunAndSave.Visible = true;
                PIGRibbonContainer.OverrideSettings.Visible = false;
                PIGRibbonContainer.Batch.Visible = false;
                PIGRibbonContainer.PullButton.Visible = true;
            }
            else if (LicensePermittion == LicensePermission.Free)
            {
                PIGRibbonContainer.Refresh.Visible = false;
                PIGRibbonContainer.License.Visible = false;
                PIGRibbonContainer.RunAndSave.Visible = true;
                PIGRibbonContainer.OverrideSettings.Visible = false;
                PIGRibbonContainer.Batch.Visible = false;
                PIGRibbonContainer.PullButton.Visible = true;
            }
            else if (LicensePermittion == LicensePermission.NotPermitted)
            {
                // Without permission only Activate Now is shown, so no feature or settings button
                // is reachable.
                PIGRibbonContainer.Refresh.Visible = false;
                PIGRibbonContainer.License.Visible = true;
                PIGRibbonContainer.RunAndSave.Visible = false;
                PIGRibbonContainer.OverrideSettings.Visible = false;
                PIGRibbonContainer.Batch.Visible = false;
                PIGRibbonContainer.PullButton.Visible = false;
             }
            else if (LicensePermittion == LicensePermission.NotConnected)
            {
                // When the check timed out only Refresh License is shown, giving the user a way to
                // retry.
                PIGRibbonContainer.Refresh.Visible = true;
                PIGRibbonContainer.License.Visible = false;
                PIGRibbonContainer.RunAndSave.Visible = false;
                PIGRibbonContainer.OverrideSettings.Visible = false;
                PIGRibbonContainer.Batch.Visible = false;
                PIGRibbonContainer.PullButton.Visible = false;
            }

        }

        private void AddAdButtons(RibbonPanel pigPanel)
        {
             // Both out parameters overwrite the static fields, so any earlier values are replaced
             // on every call.
             RegisterManager.UpdateAndAds(nameSpace, out updateButtonInfo, out adButtonsInfo);

            // The update button is added only when info exists and has a non-empty name. Its
            // command class is nameSpace plus "Commands.AppUpdate".
            if (updateButtonInfo != null && updateButtonInfo.Name != "")
            {
                pigPanel.AddSeparator();
                updateButton = pigPanel.AddItem(new PushButtonData(updateButtonInfo.Name, updateButtonInfo.Name, currentDll,
                    nameSpace + "Commands.AppUpdate")) as PushButton;
                updateButton.LargeImage = updateButtonInfo.LargeImage;
                updateButton.Image = updateButtonInfo.Image;
                updateButton.ToolTip = updateButtonInfo.ToolTip;
                updateButton.LongDescription = updateButtonInfo.LongDescription;
                updateButton.AvailabilityClassName = nameSpace + "ButtonAvailableAlways";
            }

            // This relies on the enum's ordering: only permissions whose underlying value is at
            // most Error get ad buttons.
            if (LicensePermittion <= LicensePermission.Error)
            {
                if (adButtonsInfo != null && adButtonsInfo.Count > 0)
                {
                    pigPanel.AddSeparator();
                    for (int i = 0; i < adButtonsInfo.Count; i++)
                    {
                        // The loop stops at the first null entry, so any entries after it are not
                        // added.
                        if (adButtonsInfo[i] == null) break;
                        ButtonInfo buttonInfo = adButtonsInfo[i];
                        // Each command class is chosen by index, so the third entry maps to
                        // "PIG.Commands.Ad2"; unlike the other buttons, the prefix here is the
                        // literal "PIG." rather than nameSpace.
                        string commandRealName = "PIG.Commands.Ad" + i.ToString();
                        PushButton pushButton = pigPanel.AddItem(new PushButtonData(buttonInfo.Name, buttonInfo.Name, currentDll,
                            commandRealName)) as PushButton;
                        pushButton.LargeImage = buttonInfo.LargeImage;
                        pushButton.Image = buttonInfo.Image;
                        pushButton.ToolTip = buttonInfo.ToolTip;
                        pushButton.LongDescription = buttonInfo.LongDescription;
                        pushButton.AvailabilityClassName = nameSpace + "ButtonAvailableAlways";
                        adButtons.Add(pushButton);
                    }
                }
            }

        }

        /// <summary>
        /// Save-as passes e.PathName, the destination named in the event, whereas the plain save
        /// handler passes the document's own PathName.
        /// </summary>
        public static void ControlledApplication_DocumentSavingAs(object sender, DocumentSavingAsEventArgs e)
        {
           
            PIGAutoSave.Execute(e.Document, e.PathName);
        }
        public static void ControlledApplication_DocumentSaving(object sender, DocumentSavingEventArgs e)
        {

            PIGAutoSave.Execute(e.Document, e.Document.PathName);
        }
        /// <summary>
        /// Detaches the same static handlers that OnStartup attached.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            application.ControlledApplication.DocumentSaving -= ControlledApplication_DocumentSaving;
            application.ControlledApplication.DocumentSavingAs -= ControlledApplication_DocumentSavingAs;
            return Result.Succeeded;
        }



        /// <summary>
        /// The command class is nameSpace plus targetCommand, and the images are read as
        /// targetImage plus "32.png" and "16.png"; for example, "gear" loads gear32.png and
        /// gear16.png. If image loading throws, the button is still returned, just without images.
        /// </summary>
        private PushButton CreatePushButton(RibbonPanel targetPanel, string targetName, string targetImage, string targetCommand, string targetToolTip, string targetDescription = "")
        {
            PushButton pushButton = targetPanel.AddItem(new PushButtonData(targetName, targetName, currentDll, this.nameSpace + targetCommand)) as PushButton;

            try
            {
                BitmapImage large = Images.ConvertBitmapSource(targetImage + "32.png") as BitmapImage;
                BitmapImage small = Images.ConvertBitmapSource(targetImage + "16.png") as BitmapImage;
                pushButton.LargeImage = large;
                pushButton.Image = small;
            }
            catch { }

            pushButton.ToolTip = targetToolTip;
            pushButton.LongDescription = targetDescription;
            return pushButton;
        }

        /// <summary>
        /// Works like CreatePushButton but returns unattached data, which the caller adds to the
        /// pulldown itself.
        /// </summary>
        private PushButtonData CreatePushButtonData(string targetName, string targetImage, string targetCommand, string targetToolTip, string targetDescription = "")
        {
            PushButtonData data = new PushButtonData(targetName, targetName, currentDll, nameSpace + targetCommand);

            try
            {
                BitmapImage large = Images.ConvertBitmapSource(targetImage + "32.png") as BitmapImage;
                BitmapImage small = Images.ConvertBitmapSource(targetImage + "16.png") as BitmapImage;
                data.LargeImage = large;
                data.Image = small;
            }
            catch { }

            data.ToolTip = targetToolTip;
            data.LongDescription = targetDescription;


            return data;
        }

        /// <summary>
        /// Returns null for an empty list. Otherwise the first entry's Name becomes both the
        /// internal name and the caption, and every entry, including the first, is added in list
        /// order.
        /// </summary>
        private SplitButton CreateSplitButton(RibbonPanel targetPanel, IList<PushButtonData> targetPushButtons)
        {
            SplitButton splitButton = null;
            if (targetPushButtons.Count > 0)
            {
                string splitButtonName = targetPushButtons.FirstOrDefault().Name;
                splitButton = targetPanel.AddItem(new SplitButtonData(splitButtonName, splitButtonName)) as SplitButton;
                foreach (PushButtonData data in targetPushButtons)
                {
                    splitButton.AddPushButton(data);
                }
            }
            return splitButton;
        }

    }
}

/*
 * Builds a modal message dialog with a caller-defined row of buttons, an optional checkbox and an
 * optional style icon and sound. Callers construct it with the message, call AddButton in the
 * order the buttons should appear, and set DialogStyle and CheckBoxMessage before ShowDialog,
 * because the Loaded handler reads all of them once to build the controls. Clicking any button
 * stores its zero-based index in ClickedButton and closes the dialog with a true DialogResult. The
 * static helpers wrap this for OK and Yes/No prompts.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PIG.Views
{
    /// <summary>
    /// Interaction logic for PIGDialogs.xaml
    /// </summary>
    public partial class PIGDialogs : Window
    {
        /// <summary>
        /// Next tag to hand out; it starts at 0, so the first added button gets tag 0, the second
        /// tag 1, and so on.
        /// </summary>
        int currentTag;
        private IList<PIGButtonInfo> buttonList { get; set; }
        public PIGDialogStyle DialogStyle { get; set; }

        public bool IsChecked { get; set; }
        public int ClickedButton { get; set; }

        public String Message = "";
        public String CheckBoxMessage = "";

        /// <summary>
        /// ClickedButton starts at -1, so it stays -1 when the window is closed without pressing a
        /// button.
        /// </summary>
        public PIGDialogs(String message)
        {
            InitializeComponent();
            RevitParentWindow.SetRevitAsParent(this);
            Message = message;

            buttonList = new List<PIGButtonInfo>();
            DialogStyle = PIGDialogStyle.None;
            ClickedButton = -1;
        }

        private void PIGDialogWindow_Loaded(object sender, RoutedEventArgs e)
        {
            RevitParentWindow.HideMinimizeMaximizeButton(this);

            lblMsg.Text = Message;
            chckMsg.Content = CheckBoxMessage;
            IsChecked = false;

            chckMsg.Click += ChckMsg_Click;

            // The checkbox appears only when CheckBoxMessage has visible text; empty or whitespace
            // text collapses it.
            if (!String.IsNullOrWhiteSpace(chckMsg.Content.ToString()))
            {
                chckMsg.Visibility = Visibility.Visible;
            }
            else
            {
                chckMsg.Visibility = Visibility.Collapsed;
            }

            // Buttons are created in the order AddButton was called, which keeps each button's tag
            // equal to its position.
            foreach (PIGButtonInfo button in buttonList)
            {
                CreateButton(button.buttonText, button.buttonWidth, button.buttonTag);
            }

            ConfigureStyle();
        }

        /// <summary>
        /// None and any unknown value hide the image area; every other style plays a system sound
        /// and loads its icon.
        /// </summary>
        private void ConfigureStyle()
        {
            switch (DialogStyle)
            {
                case PIGDialogStyle.None:
                    dockImg.Visibility = Visibility.Collapsed;
                    break;

                case PIGDialogStyle.Warning:
                    System.Media.SystemSounds.Beep.Play();
                    imgMain.Source = Utils.Images.ConvertBitmapSource("warning64.png");
                    break;

                case PIGDialogStyle.Error:
                    System.Media.SystemSounds.Hand.Play();
                    imgMain.Source = Utils.Images.ConvertBitmapSource("unchecked64.png");
                    break;

                case PIGDialogStyle.Information:
                    System.Media.SystemSounds.Exclamation.Play();
                    imgMain.Source = Utils.Images.ConvertBitmapSource("information64.png");
                    break;

                case PIGDialogStyle.Question:
                    System.Media.SystemSounds.Exclamation.Play();
                    imgMain.Source = Utils.Images.ConvertBitmapSource("question64.png");
                    break;

                case PIGDialogStyle.Success:
                    System.Media.SystemSounds.Exclamation.Play();
                    imgMain.Source = Utils.Images.ConvertBitmapSource("checked64.png");
                    break;

                default:
                    dockImg.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        /// <summary>
        /// Flips IsChecked on each click, starting from the false set in the Loaded handler.
        /// </summary>
        private void ChckMsg_Click(object sender, RoutedEventArgs e)
        {
            if (IsChecked)
            {
                IsChecked = false;
            }
            else
            {
                IsChecked = true;
            }
        }

        /// <summary>
        /// Buttons added after the window has loaded are not shown, because the Loaded handler
        /// builds them only once.
        /// </summary>
        public void AddButton(String buttonText, int buttonWidth = 60)
        {
            buttonList.Add(new PIGButtonInfo(buttonText, buttonWidth, currentTag));
            currentTag++;
        }

        private void CreateButton(String buttonText, int buttonWidth, int buttonTag)
        {
            // A 5-wide transparent separator goes before each button to space it from the previous
            // element.
            Separator separator = new Separator();
            separator.Background = new SolidColorBrush(Colors.Transparent);
            separator.Width = 5;
            dockButtons.Children.Add(separator);

            Button button = new Button();
            button.Content = buttonText;
            button.Width = buttonWidth;
            button.Tag = buttonTag;
            button.Click += ButtonsClick;
            dockButtons.Children.Add(button);
        }

        private void ButtonsClick(object sender, RoutedEventArgs e)
        {
            // The tag holds the index from AddButton; if parsing fails, buttonTag becomes 0.
            Int32.TryParse((sender as Button).Tag.ToString(), out Int32 buttonTag);
            ClickedButton = buttonTag;
            // Setting DialogResult closes the modal window and makes ShowDialog return true.
            DialogResult = true;
        }

        /// <summary>
        /// Returns true when OK is pressed and false when the window is closed some other way.
        /// </summary>
        public static Nullable<bool> ShowOKDialog(string message, PIGDialogStyle dialogStyle)
        {
            PIGDialogs dialog = new PIGDialogs(message);
            dialog.AddButton("OK");
            dialog.DialogStyle = dialogStyle;

            return dialog.ShowDialog();
        }

        /// <summary>
        /// Yes has tag 0 and No has tag 1, so the result is true only for Yes; choosing No (1) or
        /// closing the window (-1) gives false.
        /// </summary>
        public static Boolean ShowYesNoDialog(string message, PIGDialogStyle dialogStyle)
        {
            PIGDialogs dialog = new PIGDialogs(message);
            dialog.AddButton("Yes");
            dialog.AddButton("No");
            dialog.DialogStyle = dialogStyle;
            dialog.Topmost = true;
            dialog.ShowDialog();
            return dialog.ClickedButton == 0;
        }

        private class PIGButtonInfo
        {
            public int buttonTag = 0;
            public string buttonText = "";
            public int buttonWidth = 60;

            public PIGButtonInfo(string text, int width, int tag)
            {
                buttonText = text;
                buttonWidth = width;
                buttonTag = tag;
            }
        }
    }
}

using Autodesk.Revit.DB;
using PIG.Controls;
using PIG.Settings;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PIG.Views
{
    /// <summary>
    /// Edits one custom appearance of the settings: the categories it applies to and its view
    /// settings.
    /// </summary>
    public partial class AddCustomCategoriesUI : Window
    {
        /// <summary>
        /// The settings passed in; the edited appearance is one of its list entries.
        /// </summary>
        public PIGSettings PIGSettings { get; set; }
        /// <summary>
        /// Bound from the XAML through ElementName; false leaves the window read-only.
        /// </summary>
        public bool EnabledControls { get; set; }

        /// <summary>
        /// Null when the index given does not point into PIG3DoverrideSettingsList.
        /// </summary>
        private PIGOverrideSettings Appearance { get; set; }
        /// <summary>
        /// Every category of the chosen kind, in display order.
        /// </summary>
        private IList<PIGCategoryInfo> AllCategories { get; set; }
        private ObservableCollection<PIGCategoryInfo> AppliedCategories { get; set; } = new ObservableCollection<PIGCategoryInfo>();
        private ObservableCollection<PIGCategoryInfo> LeftCategories { get; set; } = new ObservableCollection<PIGCategoryInfo>();

        /// <param name="pigSettings">Settings holding the appearance.</param>
        /// <param name="appearanceIndex">Index in PIG3DoverrideSettingsList; -1 or out of range leaves nothing to edit.</param>
        /// <param name="isThreeD">True lists the 3D categories, false the 2D ones.</param>
        /// <param name="enabledControls">False shows the appearance without letting it change.</param>
        public AddCustomCategoriesUI(PIGSettings pigSettings, int appearanceIndex, bool isThreeD, bool enabledControls)
        {
            PIGSettings = pigSettings;

            var appearances = pigSettings?.PIG3DoverrideSettingsList;
            if (appearances != null && appearanceIndex >= 0 && appearanceIndex < appearances.Count)
            {
                Appearance = appearances[appearanceIndex];
            }
            EnabledControls = enabledControls && Appearance != null;

            // Set before InitializeComponent so the ElementName bindings read the final value.
            InitializeComponent();
            RevitParentWindow.SetRevitAsParent(this);

            lstAppliedCategories.ItemsSource = AppliedCategories;
            lstLeftCategories.ItemsSource = LeftCategories;

            if (Appearance == null)
            {
                txtNoAppearance.Visibility = Visibility.Visible;
                return;
            }

            AllCategories = isThreeD ? PIGCategoryInfo.GetThreeDPIGCategories() : PIGCategoryInfo.GetTwoDPIGCategories();
            var appliedIds = Appearance.AppliedCategoriesIds;
            // Categories of the other appearances get the already-used warning.
            var usedByOthers = appearances
                .Where(a => a != null && a != Appearance)
                .SelectMany(a => a.AppliedCategoriesIds)
                .ToList();

            foreach (var category in PIGCategoryInfo.ConvertToPIGCategoryInfo(AllCategories, appliedIds))
            {
                AppliedCategories.Add(category);
            }
            var left = PIGCategoryInfo.GetPIGLeftCategories(AllCategories, appliedIds);
            foreach (var category in PIGCategoryInfo.GetPIGWithAlreadyUsedWarnings(left, usedByOthers))
            {
                LeftCategories.Add(category);
            }

            DataContext = Appearance;
        }

        private void AddCustomCategoriesUI_Loaded(object sender, RoutedEventArgs e)
        {
            RevitParentWindow.HideMinimizeMaximizeButton(this);
        }

        private void AddCategories_Click(object sender, RoutedEventArgs e)
        {
            MoveSelected(lstLeftCategories, LeftCategories, AppliedCategories);
        }

        private void RemoveCategories_Click(object sender, RoutedEventArgs e)
        {
            MoveSelected(lstAppliedCategories, AppliedCategories, LeftCategories);
        }

        /// <summary>
        /// Moves the selected categories of the list box from one list to the other, keeping the
        /// order of AllCategories.
        /// </summary>
        private void MoveSelected(ListBox listBox, ObservableCollection<PIGCategoryInfo> source, ObservableCollection<PIGCategoryInfo> target)
        {
            var selected = listBox.SelectedItems.OfType<PIGCategoryInfo>().ToList();
            foreach (var category in selected)
            {
                source.Remove(category);

                int order = AllCategories.IndexOf(category);
                int index = 0;
                while (index < target.Count && AllCategories.IndexOf(target[index]) < order)
                {
                    index++;
                }
                target.Insert(index, category);
            }
        }

        private void Background_Click(object sender, RoutedEventArgs e)
        {
            if (Appearance != null)
            {
                new BackgroundSettingsView(Appearance).ShowDialog();
            }
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            if (Appearance != null)
            {
                Appearance.AppliedCategories = AppliedCategories.Select(c => (BuiltInCategory)c.Id).ToList();
            }
            DialogResult = true;
        }
    }
}

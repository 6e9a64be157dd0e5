using PIG.Controls;
using PIG.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PIG.CustomControls
{
    /// <summary>
    /// The batch results list: one row per processed family, virtualized so long batches stay
    /// responsive.
    /// </summary>
    public partial class FamilyListResultVirtualizedScroll : UserControl
    {
        /// <summary>
        /// Raised whenever the selection of the list changes; SelectedItems is already up to date
        /// then.
        /// </summary>
        public event RoutedEventHandler SelectedItemsChanged;

        /// <summary>
        /// The results shown; the list box shows this object, so a new list replaces the rows.
        /// </summary>
        public IEnumerable<FamilyFileProcessedInfo> ItemsSource
        {
            get { return PART_ITEMSCONTROL.ItemsSource as IEnumerable<FamilyFileProcessedInfo>; }
            set { PART_ITEMSCONTROL.ItemsSource = value; }
        }

        /// <summary>
        /// The selected results, rebuilt on every selection change. Setting it does not change the
        /// list box selection.
        /// </summary>
        public IList<FamilyFileProcessedInfo> SelectedItems { get; set; } = new List<FamilyFileProcessedInfo>();

        /// <summary>
        /// Families open in Revit before the batch; handed on so they are not closed.
        /// </summary>
        public string[] OpenedFamilyDocuments { get; set; }

        public FamilyListResultVirtualizedScroll()
        {
            InitializeComponent();
        }

        public void ScrollToEnd()
        {
            int count = PART_ITEMSCONTROL.Items.Count;
            if (count > 0)
            {
                PART_ITEMSCONTROL.ScrollIntoView(PART_ITEMSCONTROL.Items[count - 1]);
            }
        }

        /// <summary>
        /// Opens the override settings dialog for the selected results and shows the previews and
        /// override marks the families have afterwards.
        /// </summary>
        public void OpenFamilyStorageSettings()
        {
            IList<FamilyFileProcessedInfo> selected = SelectedItems;
            if (selected == null || selected.Count == 0)
            {
                return;
            }

            List<string> filePaths = selected.Select(f => f.FileName).ToList();
            var results = new PIGStorageManager().FamilyStorageSettings(filePaths, closeDocsAfter: true, OpenedFamilyDocuments);

            // Null after an error and empty after cancel: nothing to refresh then.
            if (results == null || results.Count == 0)
            {
                return;
            }

            foreach (var result in results)
            {
                var item = selected.FirstOrDefault(f => string.Equals(f.FileName, result.FileName, StringComparison.OrdinalIgnoreCase));
                if (item != null)
                {
                    item.Image = result.Image;
                    item.IsOverriddenSettingUsed = result.IsOverriddenSettingUsed;
                }
            }

            // The entries raise no change notifications, so the rows are rebuilt.
            PART_ITEMSCONTROL.Items.Refresh();
        }

        private void PART_ITEMSCONTROL_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedItems = PART_ITEMSCONTROL.SelectedItems.OfType<FamilyFileProcessedInfo>().ToList();
            SelectedItemsChanged?.Invoke(this, new RoutedEventArgs());
        }

        private void OverrideSettings_Click(object sender, RoutedEventArgs e)
        {
            OpenFamilyStorageSettings();
        }
    }
}

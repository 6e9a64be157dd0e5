// Stand-in for the Autodesk Revit API (RevitAPI/RevitAPIUI): only the members PIG calls, in memory, no rendering.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using ImageSource = System.Windows.Media.ImageSource;

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1,
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public class UIApplication
    {
        public UIApplication(Application application)
        {
            Application = application ?? throw new ArgumentNullException(nameof(application));
        }

        public Application Application { get; }

        public UIDocument ActiveUIDocument => Application.ActiveDocument == null ? null : new UIDocument(Application.ActiveDocument);

        public UIDocument OpenAndActivateDocument(string fileName)
        {
            return new UIDocument(Application.OpenDocumentFile(fileName));
        }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document ?? throw new ArgumentNullException(nameof(document));
            Selection = new global::Autodesk.Revit.UI.Selection.Selection(document);
        }

        public Document Document { get; }
        public global::Autodesk.Revit.UI.Selection.Selection Selection { get; }

        public View ActiveView
        {
            get
            {
                return Document.ActiveView;
            }
            set
            {
                if (value == null || value.Document != Document || Document.GetElement(value.Id) != value)
                    throw new ArgumentException("The view is not a view of this document.", nameof(value));
                Document.ActiveView = value;
            }
        }

        public void SaveAs()
        {
            // Revit asks for a path here; the stand-in has no dialog, so it saves nothing and the
            // path stays as it was, as when the user cancels.
        }
    }

    public class UIView
    {
        private readonly View view;

        internal UIView(View view)
        {
            this.view = view;
        }

        public void ZoomToFit()
        {
            view.ZoomCorners = null;
        }

        public IList<XYZ> GetZoomCorners()
        {
            // Fitted to the crop box until zoomed.
            BoundingBoxXYZ box = view.CropBox;
            return (view.ZoomCorners ?? new[] { view.ToModel(box.Min.X, box.Min.Y), view.ToModel(box.Max.X, box.Max.Y) }).ToList();
        }

        public void ZoomAndCenterRectangle(XYZ viewCorner1, XYZ viewCorner2)
        {
            view.ZoomCorners = new[] { viewCorner1 ?? throw new ArgumentNullException(nameof(viewCorner1)), viewCorner2 ?? throw new ArgumentNullException(nameof(viewCorner2)) };
        }
    }

    public class UIControlledApplication
    {
        private readonly List<RibbonPanel> panels = new List<RibbonPanel>();

        public UIControlledApplication(Application application)
        {
            ControlledApplication = application?.ControlledApplication ?? throw new ArgumentNullException(nameof(application));
        }

        public ControlledApplication ControlledApplication { get; }

        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            if (string.IsNullOrWhiteSpace(panelName) || panels.Any(p => p.Name == panelName))
                throw new ArgumentException("The panel name is empty or already used.", nameof(panelName));
            var panel = new RibbonPanel(panelName);
            panels.Add(panel);
            return panel;
        }
    }

    public class RibbonPanel
    {
        // The items in order; a separator is kept as null.
        internal readonly List<RibbonItem> Items = new List<RibbonItem>();

        internal RibbonPanel(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            if (itemData == null)
                throw new ArgumentNullException(nameof(itemData));
            if (Items.Any(i => i != null && i.Name == itemData.Name))
                throw new ArgumentException("An item named \"" + itemData.Name + "\" is already on the panel.", nameof(itemData));
            RibbonItem item;
            if (itemData is PushButtonData pushButtonData)
                item = new PushButton(pushButtonData);
            else if (itemData is SplitButtonData splitButtonData)
                item = new SplitButton(splitButtonData);
            else if (itemData is PulldownButtonData pulldownButtonData)
                item = new PulldownButton(pulldownButtonData);
            else
                throw new ArgumentException("The item data is not supported.", nameof(itemData));
            Items.Add(item);
            return item;
        }

        public void AddSeparator()
        {
            Items.Add(null);
        }
    }

    public abstract class RibbonItemData
    {
        internal RibbonItemData(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("The name must not be empty.", nameof(name));
            Name = name;
        }

        public string Name { get; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        internal ContextualHelp ContextualHelp { get; private set; }

        public void SetContextualHelp(ContextualHelp contextualHelp)
        {
            ContextualHelp = contextualHelp;
        }
    }

    public abstract class ButtonData : RibbonItemData
    {
        internal ButtonData(string name, string text)
            : base(name)
        {
            Text = text;
        }

        // Kept as object so the class loads where WPF is missing (Mono); only the accessors need it.
        private object image;
        private object largeImage;

        public ImageSource Image { get => (ImageSource)image; set => image = value; }
        public ImageSource LargeImage { get => (ImageSource)largeImage; set => largeImage = value; }
        internal string Text { get; }
        internal object RawImage => image;
        internal object RawLargeImage => largeImage;
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
            : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AvailabilityClassName { get; set; }
        internal string AssemblyName { get; }
        internal string ClassName { get; }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text)
            : base(name, text)
        {
        }
    }

    public class SplitButtonData : PulldownButtonData
    {
        public SplitButtonData(string name, string text)
            : base(name, text)
        {
        }
    }

    public abstract class RibbonItem
    {
        internal RibbonItem(RibbonItemData data)
        {
            Name = data.Name;
            ToolTip = data.ToolTip;
            LongDescription = data.LongDescription;
            ContextualHelp = data.ContextualHelp;
        }

        public string Name { get; }
        public bool Visible { get; set; } = true;
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }
        internal ContextualHelp ContextualHelp { get; private set; }

        public void SetContextualHelp(ContextualHelp contextualHelp)
        {
            ContextualHelp = contextualHelp;
        }
    }

    public abstract class RibbonButton : RibbonItem
    {
        internal RibbonButton(ButtonData data)
            : base(data)
        {
            ItemText = data.Text;
            image = data.RawImage;
            largeImage = data.RawLargeImage;
        }

        // Kept as object so the class loads where WPF is missing (Mono); only the accessors need it.
        private object image;
        private object largeImage;

        public ImageSource Image { get => (ImageSource)image; set => image = value; }
        public ImageSource LargeImage { get => (ImageSource)largeImage; set => largeImage = value; }
        internal string ItemText { get; }
    }

    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data)
            : base(data)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
            AvailabilityClassName = data.AvailabilityClassName;
        }

        public string AvailabilityClassName { get; set; }
        internal string AssemblyName { get; }
        internal string ClassName { get; }
    }

    public class PulldownButton : RibbonButton
    {
        // The buttons under this one, in order.
        internal readonly List<PushButton> Buttons = new List<PushButton>();

        internal PulldownButton(PulldownButtonData data)
            : base(data)
        {
        }

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            var button = new PushButton(buttonData ?? throw new ArgumentNullException(nameof(buttonData)));
            Buttons.Add(button);
            return button;
        }
    }

    public class SplitButton : PulldownButton
    {
        internal SplitButton(SplitButtonData data)
            : base(data)
        {
        }
    }

    public enum ContextualHelpType
    {
        Url = 2,
    }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath)
        {
            HelpType = helpType;
            HelpPath = helpPath;
        }

        internal ContextualHelpType HelpType { get; }
        internal string HelpPath { get; }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        private readonly Document document;

        internal Selection(Document document)
        {
            this.document = document;
        }

        public void SetElementIds(ICollection<ElementId> elementIds)
        {
            if (elementIds == null)
                throw new ArgumentNullException(nameof(elementIds));
            if (elementIds.Any(id => document.GetElement(id) == null))
                throw new ArgumentException("An element is not in the document.", nameof(elementIds));
            document.SelectedIds = elementIds.ToList();
        }
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs
    {
        internal IdlingEventArgs()
        {
        }
    }
}

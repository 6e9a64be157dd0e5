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
            Application = application;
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
            Document = document;
            Selection = new global::Autodesk.Revit.UI.Selection.Selection();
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
            view.ZoomCorners = new[] { viewCorner1, viewCorner2 };
        }
    }

    public class UIControlledApplication
    {
        public UIControlledApplication(Application application)
        {
            ControlledApplication = application.ControlledApplication;
        }

        public ControlledApplication ControlledApplication { get; }

        /// <summary>
        /// The name is ignored and the panel is shown nowhere, whereas Revit adds a panel of that
        /// name to the Add-Ins tab.
        /// </summary>
        public RibbonPanel CreateRibbonPanel(string panelName)
        {
            return new RibbonPanel();
        }
    }

    public class RibbonPanel
    {
        internal RibbonPanel()
        {
        }

        /// <summary>
        /// The new item takes nothing from itemData, so its ToolTip, images and availability class
        /// start empty, whereas Revit carries them over from the data.
        /// </summary>
        public RibbonItem AddItem(RibbonItemData itemData)
        {
            RibbonItem item;
            if (itemData is PushButtonData)
                item = new PushButton();
            else if (itemData is SplitButtonData)
                item = new SplitButton();
            else
                item = new PulldownButton();
            return item;
        }

        public void AddSeparator()
        {
        }
    }

    public abstract class RibbonItemData
    {
        internal RibbonItemData(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }

        public void SetContextualHelp(ContextualHelp contextualHelp)
        {
        }
    }

    public abstract class ButtonData : RibbonItemData
    {
        internal ButtonData(string name)
            : base(name)
        {
        }

        // Kept as object so the class loads where WPF is missing (Mono); only the accessors need it.
        private object image;
        private object largeImage;

        public ImageSource Image { get => (ImageSource)image; set => image = value; }
        public ImageSource LargeImage { get => (ImageSource)largeImage; set => largeImage = value; }
    }

    public class PushButtonData : ButtonData
    {
        /// <summary>
        /// The text, assembly and class names are dropped, whereas Revit keeps them and loads that
        /// class when the button is pressed.
        /// </summary>
        public PushButtonData(string name, string text, string assemblyName, string className)
            : base(name)
        {
        }

        public string AvailabilityClassName { get; set; }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text)
            : base(name)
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
        internal RibbonItem()
        {
        }

        public bool Visible { get; set; } = true;
        public string ToolTip { get; set; }
        public string LongDescription { get; set; }

        public void SetContextualHelp(ContextualHelp contextualHelp)
        {
        }
    }

    public abstract class RibbonButton : RibbonItem
    {
        internal RibbonButton()
        {
        }

        // Kept as object so the class loads where WPF is missing (Mono); only the accessors need it.
        private object image;
        private object largeImage;

        public ImageSource Image { get => (ImageSource)image; set => image = value; }
        public ImageSource LargeImage { get => (ImageSource)largeImage; set => largeImage = value; }
    }

    public class PushButton : RibbonButton
    {
        internal PushButton()
        {
        }

        public string AvailabilityClassName { get; set; }
    }

    public class PulldownButton : RibbonButton
    {
        internal PulldownButton()
        {
        }

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            return new PushButton();
        }
    }

    public class SplitButton : PulldownButton
    {
        internal SplitButton()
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
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        internal Selection()
        {
        }

        /// <summary>
        /// Nothing is selected here, whereas Revit replaces the current selection with these
        /// elements.
        /// </summary>
        public void SetElementIds(ICollection<ElementId> elementIds)
        {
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

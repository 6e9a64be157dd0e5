// Stand-in for the Autodesk Revit API (RevitAPI/RevitAPIUI): only the members PIG calls, in memory, no rendering.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;

namespace Autodesk.Revit.DB
{
    public class View : Element
    {
        private HashSet<ElementId> hiddenCategories = new HashSet<ElementId>();
        private HashSet<ElementId> hiddenElements = new HashSet<ElementId>();
        private XYZ viewDirection;
        private XYZ upDirection;
        private BoundingBoxXYZ cropBox;
        private ViewDisplayModel displayModel = new ViewDisplayModel();

        internal View(Document document, string name, ViewType viewType, XYZ viewDirection, XYZ upDirection)
            : base(document, Category.GetCategory(document, new ElementId(BuiltInCategory.OST_Views)), name)
        {
            ViewType = viewType;
            this.viewDirection = viewDirection;
            this.upDirection = upDirection;
            cropBox = new BoundingBoxXYZ { Min = new XYZ(-5, -5, -5), Max = new XYZ(5, 5, 5) };
            TemporaryViewModes = new TemporaryViewModes(this);
        }

        public ViewType ViewType { get; }
        public XYZ ViewDirection => viewDirection;
        public XYZ UpDirection => upDirection;
        public XYZ RightDirection => upDirection.Cross(viewDirection);
        public XYZ Origin { get; } = new XYZ(0, 0, 0);
        /// <summary>
        /// Always false here, while in Revit it is true for view templates.
        /// </summary>
        public bool IsTemplate => false;
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
        public DisplayStyle DisplayStyle { get; set; } = DisplayStyle.HLR;
        public bool CropBoxActive { get; set; }
        public bool CropBoxVisible { get; set; }
        public bool AreAnnotationCategoriesHidden { get; set; }
        public bool AreImportCategoriesHidden { get; set; }
        public TemporaryViewModes TemporaryViewModes { get; private set; }

        internal XYZ[] ZoomCorners { get; set; }

        public int Scale { get; set; } = 12;

        public BoundingBoxXYZ CropBox
        {
            get
            {
                return new BoundingBoxXYZ { Min = cropBox.Min, Max = cropBox.Max };
            }
            set
            {
                if (value == null || value.Min.X >= value.Max.X || value.Min.Y >= value.Max.Y)
                    throw new ArgumentException("The crop box is empty.", nameof(value));
                cropBox = new BoundingBoxXYZ { Min = value.Min, Max = value.Max };
            }
        }

        /// <summary>
        /// These checks always say yes here; in Revit they can be false, for example when a view
        /// template controls the setting.
        /// </summary>
        public bool CanModifyDetailLevel()
        {
            return true;
        }

        public bool CanModifyDisplayStyle()
        {
            return true;
        }

        public bool AreGraphicsOverridesAllowed()
        {
            return true;
        }

        public bool CanCategoryBeHidden(ElementId categoryId)
        {
            Category category = Category.GetCategory(Document, categoryId);
            return category != null && category.CategoryType != CategoryType.Internal;
        }

        public void SetCategoryHidden(ElementId categoryId, bool hide)
        {
            if (hide)
                hiddenCategories.Add(categoryId);
            else
                hiddenCategories.Remove(categoryId);
        }

        public void HideElements(ICollection<ElementId> elementIdSet)
        {
            hiddenElements.UnionWith(elementIdSet);
        }

        public void UnhideElements(ICollection<ElementId> elementIdSet)
        {
            hiddenElements.ExceptWith(elementIdSet);
        }

        /// <summary>
        /// The three temporary hides have empty bodies: Revit hides the elements or category in the
        /// view until the temporary mode is reset, and this stub hides nothing.
        /// </summary>
        public void HideElementsTemporary(ICollection<ElementId> elementIds)
        {
        }

        public void HideElementTemporary(ElementId elementId)
        {
        }

        public void HideCategoryTemporary(ElementId categoryId)
        {
        }

        public ViewDisplayModel GetViewDisplayModel()
        {
            return displayModel.Copy();
        }

        public void SetViewDisplayModel(ViewDisplayModel viewDisplayModel)
        {
            displayModel = viewDisplayModel.Copy();
        }

        /// <summary>
        /// An empty body: Revit sets the view's background, while here it is dropped, and neither
        /// CreateGradient nor Color keeps the colours it is given.
        /// </summary>
        public void SetBackground(ViewDisplayBackground background)
        {
        }

        public ElementId Duplicate(ViewDuplicateOption duplicateOption)
        {
            // "Ref. Level" duplicates as "Ref. Level Copy 1", keeping the view's settings and hides
            // but not its temporary hides.
            var copy = (View)CloneAsNew(Document.UniqueViewName(ViewType, Name + " Copy"));
            copy.hiddenCategories = new HashSet<ElementId>(hiddenCategories);
            copy.hiddenElements = new HashSet<ElementId>(hiddenElements);
            copy.displayModel = displayModel.Copy();
            copy.TemporaryViewModes = new TemporaryViewModes(copy);
            copy.ZoomCorners = null;
            return copy.Id;
        }

        public ViewCropRegionShapeManager GetCropRegionShapeManager()
        {
            return new ViewCropRegionShapeManager(this);
        }

        public UIView GetCorrespondingUIView()
        {
            // Only the view shown in its document has a UI view.
            return Document.ActiveView == this ? new UIView(this) : null;
        }

        internal bool IsCategoryHidden(ElementId categoryId)
        {
            Category category = Category.GetCategory(Document, categoryId);
            return hiddenCategories.Contains(categoryId) || (category?.Parent != null && hiddenCategories.Contains(category.Parent.Id));
        }

        internal bool IsElementHidden(Element element)
        {
            return hiddenElements.Contains(element.Id) || (element.Category != null && IsCategoryHidden(element.Category.Id));
        }

        internal void SetDirections(XYZ viewDirection, XYZ upDirection)
        {
            this.viewDirection = viewDirection;
            this.upDirection = upDirection;
        }

        internal XYZ ToModel(double x, double y)
        {
            return Origin.Add(RightDirection.Multiply(x)).Add(UpDirection.Multiply(y));
        }
    }

    public class ViewPlan : View
    {
        internal ViewPlan(Document document, string name)
            : base(document, name, ViewType.FloorPlan, new XYZ(0, 0, 1), new XYZ(0, 1, 0))
        {
        }
    }

    public class ViewSection : View
    {
        internal ViewSection(Document document, string name, XYZ viewDirection)
            : base(document, name, ViewType.Elevation, viewDirection, new XYZ(0, 0, 1))
        {
        }
    }

    public class View3D : View
    {
        private bool locked;

        internal View3D(Document document, string name)
            : base(document, name, ViewType.ThreeD, new XYZ(0, 0, 1), new XYZ(0, 1, 0))
        {
            // Looking down from the front right corner, as a new 3D view does.
            Orient(new XYZ(-1, 1, -1));
        }

        /// <summary>
        /// The view family type id is ignored; Revit uses it and rejects an id that is not a 3D
        /// view type.
        /// </summary>
        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            return new View3D(document, document.UniqueViewName(ViewType.ThreeD, "3D View"));
        }

        public ViewOrientation3D GetOrientation()
        {
            return new ViewOrientation3D(ViewDirection.Multiply(-1));
        }

        public void OrientTo(XYZ forwardDirection)
        {
            if (locked)
                throw new InvalidOperationException("The view is locked.");
            Orient(forwardDirection);
        }

        /// <summary>
        /// An empty body: Revit stores the current orientation so it can be locked, and here
        /// nothing is stored.
        /// </summary>
        public void SaveOrientation()
        {
        }

        public void SaveOrientationAndLock()
        {
            SaveOrientation();
            locked = true;
        }

        public void Unlock()
        {
            locked = false;
        }

        public bool CanBeLocked()
        {
            return true;
        }

        private void Orient(XYZ forwardDirection)
        {
            // The up direction is the projection of Z on the view plane, or Y when looking straight
            // up or down.
            XYZ forward = forwardDirection.Normalize();
            XYZ up = new XYZ(0, 0, 1).Subtract(forward.Multiply(forward.Z));
            SetDirections(forward.Multiply(-1), up.GetLength() < 1e-9 ? new XYZ(0, 1, 0) : up.Normalize());
        }
    }

    public class ViewOrientation3D
    {
        internal ViewOrientation3D(XYZ forwardDirection)
        {
            ForwardDirection = forwardDirection;
        }

        public XYZ ForwardDirection { get; }
    }

    public class ViewCropRegionShapeManager
    {
        private readonly View view;

        internal ViewCropRegionShapeManager(View view)
        {
            this.view = view;
        }

        public IList<CurveLoop> GetCropShape()
        {
            // The crop box rectangle, corner by corner from its minimum, placed on the view plane.
            BoundingBoxXYZ box = view.CropBox;
            XYZ[] corners =
            {
                view.ToModel(box.Min.X, box.Min.Y),
                view.ToModel(box.Max.X, box.Min.Y),
                view.ToModel(box.Max.X, box.Max.Y),
                view.ToModel(box.Min.X, box.Max.Y),
            };
            return new List<CurveLoop> { new CurveLoop(corners.Select((c, i) => (Curve)Line.CreateBound(c, corners[(i + 1) % 4]))) };
        }
    }

    public class TemporaryViewModes
    {
        private readonly View view;

        internal TemporaryViewModes(View view)
        {
            this.view = view;
        }

        public PreviewFamilyVisibilityMode PreviewFamilyVisibility { get; set; } = PreviewFamilyVisibilityMode.Off;

        public bool IsModeAvailable(TemporaryViewMode mode)
        {
            // Preview visibility exists in family documents only.
            return mode == TemporaryViewMode.PreviewFamilyVisibility && view.Document.IsFamilyDocument;
        }

        public bool IsValidState(PreviewFamilyVisibilityMode state)
        {
            return IsModeAvailable(TemporaryViewMode.PreviewFamilyVisibility) && Enum.IsDefined(typeof(PreviewFamilyVisibilityMode), state);
        }
    }

    public class ViewDisplayModel
    {
        internal ViewDisplayModel()
        {
        }

        public bool EnableSilhouettes { get; set; }
        public ElementId SilhouetteEdgesGStyleId { get; set; } = new ElementId(-1);
        public bool SmoothEdges { get; set; }

        internal ViewDisplayModel Copy()
        {
            return (ViewDisplayModel)MemberwiseClone();
        }
    }

    public class ViewDisplayBackground
    {
        private ViewDisplayBackground()
        {
        }

        public static ViewDisplayBackground CreateGradient(Color skyColor, Color horizonColor, Color groundColor)
        {
            return new ViewDisplayBackground();
        }
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue)
        {
        }
    }
}

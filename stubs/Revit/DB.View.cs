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
        private HashSet<ElementId> temporaryHiddenElements = new HashSet<ElementId>();
        private HashSet<ElementId> temporaryHiddenCategories = new HashSet<ElementId>();
        private XYZ viewDirection;
        private XYZ upDirection;
        private BoundingBoxXYZ cropBox;
        private ViewDisplayModel displayModel = new ViewDisplayModel();
        private int scale = 12;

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
        public bool IsTemplate => false;
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
        public DisplayStyle DisplayStyle { get; set; } = DisplayStyle.HLR;
        public bool CropBoxActive { get; set; }
        public bool CropBoxVisible { get; set; }
        public bool AreAnnotationCategoriesHidden { get; set; }
        public bool AreImportCategoriesHidden { get; set; }
        public TemporaryViewModes TemporaryViewModes { get; private set; }

        internal ViewDisplayBackground Background { get; private set; }
        internal XYZ[] ZoomCorners { get; set; }

        public int Scale
        {
            get
            {
                return scale;
            }
            set
            {
                if (value < 1 || value > 24000)
                    throw new ArgumentOutOfRangeException(nameof(value), "The scale must be between 1 and 24000.");
                scale = value;
            }
        }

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
            if (!CanCategoryBeHidden(categoryId))
                throw new ArgumentException("The category cannot be hidden in this view.", nameof(categoryId));
            if (hide)
                hiddenCategories.Add(categoryId);
            else
                hiddenCategories.Remove(categoryId);
        }

        public void HideElements(ICollection<ElementId> elementIdSet)
        {
            hiddenElements.UnionWith(CheckElements(elementIdSet));
        }

        public void UnhideElements(ICollection<ElementId> elementIdSet)
        {
            hiddenElements.ExceptWith(CheckElements(elementIdSet));
        }

        public void HideElementsTemporary(ICollection<ElementId> elementIds)
        {
            temporaryHiddenElements.UnionWith(CheckElements(elementIds));
        }

        public void HideElementTemporary(ElementId elementId)
        {
            HideElementsTemporary(new[] { elementId });
        }

        public void HideCategoryTemporary(ElementId categoryId)
        {
            if (!CanCategoryBeHidden(categoryId))
                throw new ArgumentException("The category cannot be hidden in this view.", nameof(categoryId));
            temporaryHiddenCategories.Add(categoryId);
        }

        public ViewDisplayModel GetViewDisplayModel()
        {
            return displayModel.Copy();
        }

        public void SetViewDisplayModel(ViewDisplayModel viewDisplayModel)
        {
            displayModel = viewDisplayModel?.Copy() ?? throw new ArgumentNullException(nameof(viewDisplayModel));
        }

        public void SetBackground(ViewDisplayBackground background)
        {
            Background = background ?? throw new ArgumentNullException(nameof(background));
        }

        public ElementId Duplicate(ViewDuplicateOption duplicateOption)
        {
            // "Ref. Level" duplicates as "Ref. Level Copy 1", keeping the view's settings and hides
            // but not its temporary hides.
            var copy = (View)CloneAsNew(Document.UniqueViewName(ViewType, Name + " Copy"));
            copy.hiddenCategories = new HashSet<ElementId>(hiddenCategories);
            copy.hiddenElements = new HashSet<ElementId>(hiddenElements);
            copy.temporaryHiddenElements = new HashSet<ElementId>();
            copy.temporaryHiddenCategories = new HashSet<ElementId>();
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

        private IEnumerable<ElementId> CheckElements(ICollection<ElementId> elementIds)
        {
            if (elementIds == null || elementIds.Count == 0)
                throw new ArgumentException("The element set is empty.", nameof(elementIds));
            if (elementIds.Any(id => Document.GetElement(id) == null))
                throw new ArgumentException("An element is not in the document.", nameof(elementIds));
            return elementIds.ToList();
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

        internal ViewOrientation3D SavedOrientation { get; private set; }

        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId)
        {
            if (!(document.GetElement(viewFamilyTypeId) is ViewFamilyType viewFamilyType) || viewFamilyType.ViewFamily != ViewFamily.ThreeDimensional)
                throw new ArgumentException("The id is not a 3D view family type.", nameof(viewFamilyTypeId));
            return new View3D(document, document.UniqueViewName(ViewType.ThreeD, "3D View"));
        }

        public ViewOrientation3D GetOrientation()
        {
            return new ViewOrientation3D(Origin, UpDirection, ViewDirection.Multiply(-1));
        }

        public void OrientTo(XYZ forwardDirection)
        {
            if (locked)
                throw new InvalidOperationException("The view is locked.");
            if (forwardDirection == null || forwardDirection.GetLength() < 1e-9)
                throw new ArgumentException("The direction must not be a zero vector.", nameof(forwardDirection));
            Orient(forwardDirection);
        }

        public void SaveOrientation()
        {
            SavedOrientation = GetOrientation();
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
        internal ViewOrientation3D(XYZ eyePosition, XYZ upDirection, XYZ forwardDirection)
        {
            EyePosition = eyePosition;
            UpDirection = upDirection;
            ForwardDirection = forwardDirection;
        }

        public XYZ EyePosition { get; }
        public XYZ UpDirection { get; }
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
        private PreviewFamilyVisibilityMode previewFamilyVisibility = PreviewFamilyVisibilityMode.Off;

        internal TemporaryViewModes(View view)
        {
            this.view = view;
        }

        public PreviewFamilyVisibilityMode PreviewFamilyVisibility
        {
            get
            {
                return previewFamilyVisibility;
            }
            set
            {
                if (!IsValidState(value))
                    throw new InvalidOperationException("The preview visibility state is not valid for this view.");
                previewFamilyVisibility = value;
            }
        }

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
        private ViewDisplayBackground(Color skyColor, Color horizonColor, Color groundColor)
        {
            SkyColor = skyColor;
            HorizonColor = horizonColor;
            GroundColor = groundColor;
        }

        internal Color SkyColor { get; }
        internal Color HorizonColor { get; }
        internal Color GroundColor { get; }

        public static ViewDisplayBackground CreateGradient(Color skyColor, Color horizonColor, Color groundColor)
        {
            if (skyColor == null || horizonColor == null || groundColor == null)
                throw new ArgumentNullException(skyColor == null ? nameof(skyColor) : horizonColor == null ? nameof(horizonColor) : nameof(groundColor));
            return new ViewDisplayBackground(skyColor, horizonColor, groundColor);
        }
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }
}

// Stand-in for the Autodesk Revit API (RevitAPI/RevitAPIUI): only the members PIG calls, in memory, no rendering.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Exceptions;

namespace Autodesk.Revit.DB
{
    public class Document : IDisposable
    {
        // A 1x1 white PNG, written for every exported view.
        private static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC");

        private readonly List<Element> elements = new List<Element>();
        private readonly DocumentPreviewSettings previewSettings;
        private long lastId;
        private string sourceFile;
        private bool modified;
        private bool closed;

        internal Document(Application application, string pathName)
        {
            Application = application;
            PathName = pathName;
            sourceFile = pathName;
            IsFamilyDocument = pathName.EndsWith(".rfa", StringComparison.OrdinalIgnoreCase);
            previewSettings = new DocumentPreviewSettings(this);

            // The categories of a new family: the model, line and annotation categories PIG shows,
            // hides or looks up.
            var genericModels = new Category(BuiltInCategory.OST_GenericModel, CategoryType.Model, null);
            var lines = new Category(BuiltInCategory.OST_Lines, CategoryType.Model, null);
            new Category(BuiltInCategory.OST_InvisibleLines, CategoryType.Model, lines);
            Settings = new Settings(new Categories(new[]
            {
                genericModels,
                lines,
                new Category(BuiltInCategory.OST_RefLines, CategoryType.Model, null),
                new Category(BuiltInCategory.OST_CLines, CategoryType.Annotation, null),
                new Category(BuiltInCategory.OST_Dimensions, CategoryType.Annotation, null),
                new Category(BuiltInCategory.OST_Constraints, CategoryType.Annotation, null),
                new Category(BuiltInCategory.OST_Levels, CategoryType.Annotation, null),
                new Category(BuiltInCategory.OST_TextNotes, CategoryType.Annotation, null),
                new Category(BuiltInCategory.OST_Views, CategoryType.Internal, null),
            }));

            if (IsFamilyDocument)
                OwnerFamily = new Family(this, Path.GetFileNameWithoutExtension(pathName), genericModels);
            new GraphicsStyle(this, "Lines", lines);
            new ViewFamilyType(this, "Floor Plan", ViewFamily.FloorPlan);
            new ViewFamilyType(this, "Elevation", ViewFamily.Elevation);
            new ViewFamilyType(this, "3D View", ViewFamily.ThreeDimensional);

            ActiveView = new ViewPlan(this, "Ref. Level");
            new ViewSection(this, "Front", new XYZ(0, -1, 0));
            new ViewSection(this, "Back", new XYZ(0, 1, 0));
            new ViewSection(this, "Left", new XYZ(-1, 0, 0));
            new ViewSection(this, "Right", new XYZ(1, 0, 0));
            new View3D(this, "View 1");
            modified = false;
        }

        public Application Application { get; }
        public string PathName { get; private set; }
        public bool IsFamilyDocument { get; }
        public bool IsReadOnly => false;
        public bool IsReadOnlyFile => File.Exists(PathName) && (File.GetAttributes(PathName) & FileAttributes.ReadOnly) != 0;
        public View ActiveView { get; internal set; }
        public Family OwnerFamily { get; }
        public Settings Settings { get; }

        public Element GetElement(ElementId id)
        {
            return id == null ? null : elements.FirstOrDefault(e => e.Id == id);
        }

        /// <summary>
        /// Unlike Revit, which throws when no transaction is open and returns the ids of every
        /// dependent element it also deletes, this stub deletes outside a transaction and returns
        /// only the given id, even when nothing matched.
        /// </summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            elements.Remove(GetElement(elementId));
            modified = true;
            return new List<ElementId> { elementId };
        }

        public DocumentPreviewSettings GetDocumentPreviewSettings()
        {
            return previewSettings;
        }

        public void Save()
        {
            Save(new SaveOptions());
        }

        public void Save(SaveOptions options)
        {
            CheckOpen();
            if (string.IsNullOrEmpty(PathName))
                throw new InvalidOperationException("The document has never been saved; use SaveAs.");
            Application.ControlledApplication.RaiseDocumentSaving(this);
            WriteFile(PathName);
        }

        /// <summary>
        /// SaveAsOptions.Compact and PreviewViewId are ignored here, so the preview view chosen
        /// through them does not take effect as it does in Revit.
        /// </summary>
        public void SaveAs(string filepath, SaveAsOptions options)
        {
            CheckOpen();
            if (File.Exists(filepath) && !options.OverwriteExistingFile)
                throw new FileArgumentAlreadyExistsException("The file \"" + filepath + "\" already exists.", nameof(filepath));
            Application.ControlledApplication.RaiseDocumentSavingAs(this, filepath);
            WriteFile(filepath);
            PathName = filepath;
        }

        /// <summary>
        /// Revit refuses to close the document that is active in the UI; this stub closes any
        /// document, the active one included.
        /// </summary>
        public bool Close(bool saveModified)
        {
            if (closed)
                return false;
            if (saveModified && modified && !string.IsNullOrEmpty(PathName))
                Save();
            closed = true;
            Application.RemoveDocument(this);
            return true;
        }

        public void Dispose()
        {
            Close(false);
        }

        /// <summary>
        /// Revit renders each view at the zoom, pixel size and file type set in the options; this
        /// stub ignores all of those settings.
        /// </summary>
        public void ExportImage(ImageExportOptions options)
        {
            CheckOpen();

            // "C:\Lib\Door.rfa" exports the view as "C:\Lib\Door - 3D View - PIG.png".
            string basePath = options.FilePath;
            int dot = basePath.LastIndexOf('.');
            if (dot > basePath.LastIndexOfAny(new[] { '\\', '/' }))
                basePath = basePath.Substring(0, dot);
            foreach (ElementId viewId in options.ViewIds)
                File.WriteAllBytes(basePath + ImageExportOptions.GetFileName(this, viewId) + ".png", BlankPng);
        }

        internal ElementId NextId()
        {
            return new ElementId(++lastId);
        }

        internal void AddElement(Element element)
        {
            elements.Add(element);
            modified = true;
        }

        internal IList<Element> GetAllElements()
        {
            return elements.ToList();
        }

        internal bool CanDelete(ElementId elementId)
        {
            Element element = GetElement(elementId);
            return element != null && element != OwnerFamily && element != ActiveView;
        }

        internal View FindView(ViewType viewType, string name, View except)
        {
            return elements.OfType<View>().FirstOrDefault(v => v != except && v.ViewType == viewType && v.Name == name);
        }

        internal string UniqueViewName(ViewType viewType, string baseName)
        {
            int number = 1;
            while (FindView(viewType, baseName + " " + number, null) != null)
                number++;
            return baseName + " " + number;
        }

        internal void OnTransactionCommitted()
        {
            modified = true;
            Application.RaiseFailuresProcessing();
        }

        private void CheckOpen()
        {
            if (closed)
                throw new InvalidOperationException("The document is closed.");
        }

        private void WriteFile(string target)
        {
            // The bytes of the file the document came from are copied, so a real family stays one.
            if (File.Exists(sourceFile) && !IsSameFile(sourceFile, target))
                File.Copy(sourceFile, target, true);
            else if (File.Exists(target))
                File.SetLastWriteTimeUtc(target, DateTime.UtcNow);
            else
                File.WriteAllBytes(target, new byte[0]);
            sourceFile = target;
            modified = false;
        }

        private static bool IsSameFile(string path1, string path2)
        {
            try
            {
                return string.Equals(Path.GetFullPath(path1), Path.GetFullPath(path2), StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return string.Equals(path1, path2, StringComparison.OrdinalIgnoreCase);
            }
        }
    }

    public class DocumentPreviewSettings
    {
        private readonly Document document;

        internal DocumentPreviewSettings(Document document)
        {
            this.document = document;
        }

        public ElementId PreviewViewId { get; set; } = new ElementId(-1);

        public bool IsViewIdValidForPreview(ElementId viewId)
        {
            return document.GetElement(viewId) is View view && !view.IsTemplate;
        }

        /// <summary>
        /// An empty body: Revit records whether the preview view is regenerated on save, and this
        /// stub keeps nothing.
        /// </summary>
        public void ForceViewUpdate(bool forceViewUpdate)
        {
        }
    }

    public class Transaction : IDisposable
    {
        private readonly Document document;
        private bool started;

        public Transaction(Document document, string name)
        {
            this.document = document;
        }

        /// <summary>
        /// Revit's Start and Commit return a TransactionStatus, and Start refuses a second open
        /// transaction in the same document; here both return nothing and each transaction tracks
        /// only itself.
        /// </summary>
        public void Start()
        {
            if (started)
                throw new InvalidOperationException("The transaction has already been started.");
            started = true;
        }

        public void Commit()
        {
            if (!started)
                throw new InvalidOperationException("The transaction has not been started.");
            started = false;
            document.OnTransactionCommitted();
        }

        /// <summary>
        /// Revit rolls back a started transaction that is disposed without a commit; here changes
        /// happen at once, so disposing only clears the flag and undoes nothing.
        /// </summary>
        public void Dispose()
        {
            started = false;
        }
    }

    public class ModelPath : IDisposable
    {
        internal ModelPath(string path)
        {
            UserVisiblePath = path;
        }

        internal string UserVisiblePath { get; }

        public void Dispose()
        {
        }
    }

    public class FilePath : ModelPath
    {
        public FilePath(string path)
            : base(path)
        {
        }
    }

    public class OpenOptions : IDisposable
    {
        public bool Audit { get; set; }
        public bool AllowOpeningLocalByWrongUser { get; set; }

        public void Dispose()
        {
        }
    }

    public class SaveOptions
    {
        public bool Compact { get; set; }
    }

    public class SaveAsOptions
    {
        public bool OverwriteExistingFile { get; set; }
        public bool Compact { get; set; }
        public ElementId PreviewViewId { get; set; } = new ElementId(-1);
    }

    public class ImageExportOptions : IDisposable
    {
        internal IList<ElementId> ViewIds { get; private set; }

        public ZoomFitType ZoomType { get; set; }
        public ExportRange ExportRange { get; set; }
        public ImageFileType HLRandWFViewsFileType { get; set; }
        public ImageFileType ShadowViewsFileType { get; set; }
        public ImageResolution ImageResolution { get; set; }
        public int PixelSize { get; set; }
        public FitDirectionType FitDirection { get; set; }
        public string FilePath { get; set; }

        public void SetViewsAndSheets(IList<ElementId> viewsAndSheets)
        {
            ViewIds = viewsAndSheets.ToList();
        }

        public static string GetFileName(Document document, ElementId viewId)
        {
            View view = (View)document.GetElement(viewId);
            string viewTypeLabel = view.ViewType == ViewType.ThreeD ? "3D View" : view.ViewType == ViewType.FloorPlan ? "Floor Plan" : "Elevation";
            return " - " + viewTypeLabel + " - " + view.Name;
        }

        public void Dispose()
        {
        }
    }
}

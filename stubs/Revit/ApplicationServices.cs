// Stand-in for the Autodesk Revit API (RevitAPI/RevitAPIUI): only the members PIG calls, in memory, no rendering.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        // Open documents, the active one (most recently opened or activated) last.
        private readonly List<Document> documents = new List<Document>();

        public Application(string versionNumber)
        {
            VersionNumber = versionNumber;
            ControlledApplication = new ControlledApplication(this);
        }

        public string VersionNumber { get; }
        public DocumentSet Documents => new DocumentSet(documents);

        public event EventHandler<FailuresProcessingEventArgs> FailuresProcessing;

        internal ControlledApplication ControlledApplication { get; }
        internal Document ActiveDocument => documents.LastOrDefault();

        public Document OpenDocumentFile(string fileName)
        {
            Document document = documents.FirstOrDefault(d => string.Equals(d.PathName, fileName, StringComparison.OrdinalIgnoreCase));
            if (document == null)
            {
                if (!File.Exists(fileName))
                    throw new FileNotFoundException("The file does not exist.", fileName);
                document = new Document(this, fileName);
            }
            Activate(document);
            return document;
        }

        /// <summary>
        /// The open options are ignored in this stub, so every file opens the same way, unlike
        /// Revit, which applies them, for example to detach a workshared file from its central
        /// model.
        /// </summary>
        public Document OpenDocumentFile(ModelPath modelPath, OpenOptions openOptions)
        {
            return OpenDocumentFile(modelPath.UserVisiblePath);
        }

        internal void Activate(Document document)
        {
            documents.Remove(document);
            documents.Add(document);
        }

        internal void RemoveDocument(Document document)
        {
            documents.Remove(document);
        }

        internal void RaiseFailuresProcessing()
        {
            FailuresProcessing?.Invoke(this, new FailuresProcessingEventArgs(new FailuresAccessor()));
        }
    }

    public class ControlledApplication
    {
        private readonly Application application;

        internal ControlledApplication(Application application)
        {
            this.application = application;
        }

        public string VersionNumber => application.VersionNumber;

        public event EventHandler<DocumentSavingEventArgs> DocumentSaving;
        public event EventHandler<DocumentSavingAsEventArgs> DocumentSavingAs;

        internal void RaiseDocumentSaving(Document document)
        {
            DocumentSaving?.Invoke(this, new DocumentSavingEventArgs(document));
        }

        internal void RaiseDocumentSavingAs(Document document, string pathName)
        {
            DocumentSavingAs?.Invoke(this, new DocumentSavingAsEventArgs(document, pathName));
        }
    }
}

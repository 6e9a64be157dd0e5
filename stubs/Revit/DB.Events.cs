// Stand-in for the Autodesk Revit API (RevitAPI/RevitAPIUI): only the members PIG calls, in memory, no rendering.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Events
{
    public class DocumentSavingEventArgs : EventArgs
    {
        internal DocumentSavingEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }

    public class DocumentSavingAsEventArgs : EventArgs
    {
        internal DocumentSavingAsEventArgs(Document document, string pathName)
        {
            Document = document;
            PathName = pathName;
        }

        public Document Document { get; }
        public string PathName { get; }
    }

    public class FailuresProcessingEventArgs : EventArgs
    {
        private readonly FailuresAccessor failuresAccessor;

        internal FailuresProcessingEventArgs(FailuresAccessor failuresAccessor)
        {
            this.failuresAccessor = failuresAccessor;
        }

        public FailuresAccessor GetFailuresAccessor()
        {
            return failuresAccessor;
        }

        /// <summary>
        /// An empty body: Revit uses the result to decide how failure processing goes on, and this
        /// stub ignores it.
        /// </summary>
        public void SetProcessingResult(FailureProcessingResult result)
        {
        }
    }
}

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// The stand-in raises no failures, so there is never a message to delete or resolve.
    /// </summary>
    public class FailuresAccessor
    {
        internal FailuresAccessor()
        {
        }

        public IList<FailureMessageAccessor> GetFailureMessages()
        {
            return new List<FailureMessageAccessor>();
        }

        public void DeleteWarning(FailureMessageAccessor failure)
        {
        }

        public void ResolveFailure(FailureMessageAccessor failure)
        {
        }
    }

    public class FailureMessageAccessor
    {
        internal FailureMessageAccessor()
        {
        }

        public FailureSeverity GetSeverity()
        {
            return FailureSeverity.None;
        }
    }
}

// Stand-in for the Autodesk Revit API (RevitAPI/RevitAPIUI): only the members PIG calls, in memory, no rendering.
using System;
using System.Collections.Generic;
using System.Linq;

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

        internal FailureProcessingResult ProcessingResult { get; private set; } = FailureProcessingResult.Continue;

        public FailuresAccessor GetFailuresAccessor()
        {
            return failuresAccessor;
        }

        public void SetProcessingResult(FailureProcessingResult result)
        {
            ProcessingResult = result;
        }
    }
}

namespace Autodesk.Revit.DB
{
    public class FailuresAccessor
    {
        // The stand-in raises no failures; the list stays empty.
        private readonly List<FailureMessageAccessor> messages = new List<FailureMessageAccessor>();

        internal FailuresAccessor()
        {
        }

        public IList<FailureMessageAccessor> GetFailureMessages()
        {
            return messages.ToList();
        }

        public FailureSeverity GetSeverity()
        {
            return messages.Count == 0 ? FailureSeverity.None : FailureSeverity.Warning;
        }

        public void DeleteWarning(FailureMessageAccessor failure)
        {
            messages.Remove(failure);
        }

        public void ResolveFailure(FailureMessageAccessor failure)
        {
            messages.Remove(failure);
        }
    }

    public class FailureMessageAccessor
    {
        internal FailureMessageAccessor()
        {
        }
    }
}

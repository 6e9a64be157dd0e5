// Stand-in for the Autodesk Revit API (RevitAPI/RevitAPIUI): only the members PIG calls, in memory, no rendering.
using System;

namespace Autodesk.Revit.Exceptions
{
    // Thrown by Document.SaveAs when the target exists and OverwriteExistingFile is false.
    public class FileArgumentAlreadyExistsException : ArgumentException
    {
        internal FileArgumentAlreadyExistsException(string message, string paramName)
            : base(message, paramName)
        {
        }
    }
}

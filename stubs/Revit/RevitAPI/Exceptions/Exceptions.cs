// Stand-in for the Revit API's exceptions (Autodesk.Revit.Exceptions).
namespace Autodesk.Revit.Exceptions
{
    public class ApplicationException : System.ApplicationException
    {
        public ApplicationException() { }
        public ApplicationException(string message) : base(message) { }
    }
    public class ArgumentException : ApplicationException { public ArgumentException() { } public ArgumentException(string message) : base(message) { } }
    public class ArgumentNullException : ArgumentException { public ArgumentNullException(string message) : base(message) { } }
    public class ArgumentsInconsistentException : ArgumentException { public ArgumentsInconsistentException(string message) : base(message) { } }
    public class InvalidOperationException : ApplicationException { public InvalidOperationException() { } public InvalidOperationException(string message) : base(message) { } }
    public class ModificationOutsideTransactionException : InvalidOperationException { public ModificationOutsideTransactionException(string message) : base(message) { } }
    public class InvalidObjectException : InvalidOperationException { public InvalidObjectException(string message) : base(message) { } }
    public class OperationCanceledException : ApplicationException { public OperationCanceledException() : base("The user aborted the pick operation.") { } public OperationCanceledException(string message) : base(message) { } }
    public class FileNotFoundException : ApplicationException { public FileNotFoundException(string message) : base(message) { } }
}

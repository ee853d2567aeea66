// Revit's plain stand-in, not Revit: only what the add-in calls.
namespace Autodesk.Revit.Exceptions;

public class ApplicationException : System.ApplicationException
{
    public ApplicationException(string message) : base(message) { }
}

public class ArgumentException : ApplicationException
{
    public ArgumentException(string message) : base(message) { }
}

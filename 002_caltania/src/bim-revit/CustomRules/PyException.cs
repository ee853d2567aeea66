namespace Caltania.Rules.Engine.Py;

// a TypeError or ValueError that Python would raise while a rule is evaluated
public sealed class PyException : System.Exception
{
    public PyException(string message) : base(message)
    {
    }

    public static PyException A(string message) => new(message);
}

namespace Caltania.Bim.Contracts;

/// <summary>Where a contract was read, as a decode failure names it: the reading type and its operation.</summary>
public static class OperationAddress
{
    public static string From<T>(string operation) => typeof(T).Name + "." + operation;
}

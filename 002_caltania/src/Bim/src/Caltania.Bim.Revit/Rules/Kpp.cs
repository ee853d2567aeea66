namespace Caltania.Bim.Rules
{
    /// <summary>The audit of the open set: the checks every build runs without a licence.</summary>
    public static class Kpp
    {
        public const string Audit = "kpp";
    }
}

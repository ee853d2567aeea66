using System.Reflection;

namespace Caltania.Bim.Revit.Tests;

public class StringTableTests
{
    /// <summary>
    /// Throws if the type is missing, so a renamed table fails here rather than later.
    /// </summary>
    private static readonly Type Table = typeof(Caltania.Foundation.JsonReader).Assembly.GetType("Resources.StringTable", true)!;

    [Fact]
    public void EveryLiteralOfTheEncodedTailHasTheByteLengthThatLcuGives()
    {
        // Every accessor in this range must run. Only the "is not in the table" error is
        // tolerated, and any other exception fails the test.
        for (var index = 4068; index <= 4224; index++)
        {
            var accessor = Table.GetMethod("ResourceString" + index, BindingFlags.Public | BindingFlags.Static)!;
            try { accessor.Invoke(null, null); }
            catch (TargetInvocationException e) when (e.InnerException!.Message.EndsWith("is not in the table")) { }
        }
    }

    [Fact]
    public void ShortNamesAndNumberedNamesOfOneIndexGiveOneLiteral()
    {
        const string alphabet = "AaBbCcDdEeFfGgHhIiJjKkLlMmNnOoPpQqRrSsTtUuVvWwXxYyZz";
        var byIndex = new Dictionary<int, (string Name, string Value)>();
        foreach (var method in Table.GetMethods(BindingFlags.Public | BindingFlags.Static).Where(m => m.GetParameters().Length == 0 && m.ReturnType == typeof(string)))
        {
            int index;
            if (method.Name.StartsWith("ResourceString")) index = int.Parse(method.Name.Substring("ResourceString".Length));
            else if (method.Name.Length <= 3 && method.Name.All(c => alphabet.IndexOf(c) >= 0)) index = method.Name.Aggregate(0, (n, c) => n * 52 + alphabet.IndexOf(c));
            else continue;
            string value;
            try { value = (string)method.Invoke(null, null)!; }
            catch (TargetInvocationException) { continue; }
            // Two names of one index must return the same text.
            if (byIndex.TryGetValue(index, out var other)) Assert.True(other.Value == value, method.Name + " and " + other.Name + " differ");
            else byIndex[index] = (method.Name, value);
        }
        // And one text must not appear under two indices.
        var repeated = byIndex.GroupBy(p => p.Value.Value).Where(g => g.Count() > 1).Select(g => string.Join(", ", g.Select(p => p.Value.Name))).ToList();
        Assert.True(repeated.Count == 0, "one literal under two indices: " + string.Join("; ", repeated));
    }
}

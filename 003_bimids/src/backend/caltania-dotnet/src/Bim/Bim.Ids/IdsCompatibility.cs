/*
 * Bit flags that combine, so Product | ClassNameCase equals 3 and None means no flag.
 */
namespace Caltania.Bim.Ids;

[System.Flags]
public enum IdsCompatibility
{
    None = 0,
    Product = 1 << 0,
    ClassNameCase = 1 << 1,
}

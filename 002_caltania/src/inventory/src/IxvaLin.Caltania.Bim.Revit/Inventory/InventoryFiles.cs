using System.Collections.Generic;
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.Reflection;
using Caltania.Bim.Inventory.V2;

namespace Caltania.Bim.Inventory
{
    public static class InventoryFiles
    {
        /// <summary>
        /// File names for the binary and JSON forms of the same package.
        /// </summary>
        public const string Package = "inventory.binpb";
        public const string PackageJson = "inventory.json";

        // The BuiltInCategory name prefix of the MEP device categories.
        public const string RevitMepCategoryPrefix = "OST_MEP";

        // One name per section field, in field-number order, read once from
        // the package descriptor.
        public static IReadOnlyList<string> Sections { get; } =
            InventoryPackage.Descriptor.Fields.InFieldNumberOrder()
                .Where(f => f.FieldType == FieldType.Message
                            && typeof(IInventorySection).IsAssignableFrom(f.MessageType.ClrType))
                .Select(f => f.Name)
                .ToList();

        /// <summary>
        /// FindFieldByNumber gives null for an unknown number, so this throws
        /// NullReferenceException there.
        /// </summary>
        public static string SectionName(int fieldNumber) =>
            InventoryPackage.Descriptor.FindFieldByNumber(fieldNumber).Name;
    }
}

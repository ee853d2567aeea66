// What net48 lacks and the code uses that PolySharp does not generate: the attributes that the obfuscator moved
// under namespaces f and Caltania.Ranges, and the read-only one-item lists that the decompiler wrote for collection expressions.
using System.Collections.ObjectModel;

namespace f
{
    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    internal sealed class NotNullWhenAttribute : Attribute
    {
        public NotNullWhenAttribute(bool returnValue) => ReturnValue = returnValue;
        public bool ReturnValue { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Struct, Inherited = false)]
    internal sealed class StackTraceHiddenAttribute : Attribute
    {
    }
}

namespace Caltania.Ranges
{
    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    internal sealed class MaybeNullWhenAttribute : Attribute
    {
        public MaybeNullWhenAttribute(bool returnValue) => ReturnValue = returnValue;
        public bool ReturnValue { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    internal sealed class MaybeNullAttribute : Attribute
    {
        public MaybeNullAttribute(bool returnValue) => ReturnValue = returnValue;
        public bool ReturnValue { get; }
    }
}

namespace G
{
    internal sealed class MessageList<T> : global::MessageList<T>
    {
        public MessageList(T item) : base(item) { }
    }
}

internal class MessageList<T> : ReadOnlyCollection<T>
{
    public MessageList(T item) : base(new[] { item }) { }
}

internal sealed class SingleItemList<T> : MessageList<T>
{
    public SingleItemList(T item) : base(item) { }
}

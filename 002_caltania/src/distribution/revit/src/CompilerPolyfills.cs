// What net48 lacks and the code uses that PolySharp does not generate: the read-only one-item lists that the decompiler
// wrote for collection expressions.
using System.Collections.ObjectModel;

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

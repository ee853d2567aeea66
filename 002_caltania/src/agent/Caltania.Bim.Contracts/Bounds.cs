namespace Wire;

using Google.Protobuf;
using Google.Protobuf.Reflection;

using System;

using Resources;

/// <summary>
/// Measures a message's fields without building them.
///
/// <para>A body is measured here <i>before</i> anything is built from it, so by
/// the time a message exists it is known to be bounded.</para>
/// </summary>
internal static class FieldScanner
{
    /// <summary>
    /// Returns why the body exceeds its limits, or <see langword="null"/> if it
    /// does not - in which case it is known to be bounded and safe to build.
    /// </summary>
    public static String? FirstExcess(MessageDescriptor descriptor,Byte[] data,
        Int32 maxFields,Int32 maxDepth)
    {
        Int32 fields=0;

        // Depth starts at 1 for the top message, so a MaxDepth of 32 allows 31 nested levels. The
        // field count is shared by ref, so the limit covers the whole message and not each
        // sub-message.
        return Scan(descriptor,data,0,data.Length,1,ref fields,
            maxFields,maxDepth);
    }

    /// <summary>Scans the operation.</summary>
    /// <param name="descriptor">Protocol message.</param>
    /// <param name="data">Value for data.</param>
    /// <param name="start">Start timestamp.</param>
    /// <param name="end">Value for end.</param>
    /// <param name="depth">Value for depth.</param>
    /// <param name="fields">Value for fields.</param>
    /// <param name="maxFields">Value for max fields.</param>
    /// <param name="maxDepth">Value for max depth.</param>
    /// <returns>A result carrying the computed value.</returns>
    private static String? Scan(MessageDescriptor? descriptor,
        Byte[] data,Int32 start,Int32 end,Int32 depth,ref Int32 fields,
        Int32 maxFields,Int32 maxDepth)
    {
        if(depth>maxDepth)
        {
            return StringTable.TooDeepMessage();
        }

        for(Int32 cursor=start;cursor<end;)
        {
            if(!TryVarint(data,ref cursor,end,out UInt64 tag))
            {
                return StringTable.MalformedMessage();
            }

            // Every tag counts, including unknown fields and those inside sub-messages.
            if(++fields>maxFields)
            {
                return StringTable.TooManyFieldsMessage();
            }

            Int32 number=(Int32)(tag>>3);

            // Field number 0 is invalid on the wire, and a cast that lands negative is refused the
            // same way.
            if(number<=0)
            {
                return StringTable.MalformedMessage();
            }

            Int32 wire=(Int32)(tag&7);

            // Only wire types 0, 1, 2 and 5 are accepted; group types 3 and 4 and the unused 6 and
            // 7 are malformed.
            switch(wire)
            {
                case 0:
                    if(!TryVarint(data,ref cursor,end,out _))
                    {
                        return StringTable.MalformedMessage();
                    }
                    break;

                case 1:
                    if(end-cursor<8)
                    {
                        return StringTable.MalformedMessage();
                    }
                    cursor+=8;
                    break;

                case 5:
                    if(end-cursor<4)
                    {
                        return StringTable.MalformedMessage();
                    }
                    cursor+=4;
                    break;

                case 2:
                    // The length is compared as UInt64 before the Int32 cast, so a huge varint
                    // cannot wrap negative. Afterwards it fits within end - cursor.
                    if(!TryVarint(data,ref cursor,end,out UInt64 length)||
                        length>(UInt64)(end-cursor))
                    {
                        return StringTable.MalformedMessage();
                    }

                    Int32 size=(Int32)length;
                    // An unknown field number, or no descriptor, is skipped as opaque bytes
                    // without being scanned.
                    FieldDescriptor? field=descriptor?.FindFieldByNumber(number);

                    // Length-delimited: a sub-message, and the only field kind
                    // that can make the validator recurse without bound. Scalars,
                    // strings, bytes and packed repeated numerics are all leaves.
                    if(field is not null&&field.FieldType==FieldType.Message)
                    {
                        // The nested scan stops at cursor + size, so a sub-message can never read
                        // past its parent's declared length.
                        String? nested=Scan(field.MessageType,data,cursor,
                            cursor+size,depth+1,ref fields,maxFields,maxDepth);

                        if(nested is not null)
                        {
                            return nested;
                        }
                    }
                    cursor+=size;
                    break;

                default:
                    return StringTable.MalformedMessage();
            }
        }
        return null;
    }

    /// <summary>
    /// Reads a base-128 varint.
    ///
    /// <para><b>A varint has ten bytes at most.</b> Ten bytes carry sixty-four
    /// bits, which is the whole of <c>ulong</c>; a longer run is refused rather
    /// than decoded without stopping.</para>
    /// </summary>
    private static Boolean TryVarint(byte[] data,ref Int32 at,Int32 end,
        out UInt64 value)
    {
        value=0;

        // i runs 0, 7, ..., 63, which is ten iterations and so ten bytes at most. Only the lowest
        // bit of a tenth byte still fits into the 64 bits.
        for(Int32 i=0;i<64;i+=7)
        {
            if(at>=end)
            {
                return false;
            }

            Byte b=data[at++];
            value|=(UInt64)(b&0x7F)<<i;

            if((b&0x80)==0)
            {
                return true;
            }
        }
        // A continuation bit on the tenth byte would need an eleventh, so the varint is refused.
        return false;
    }
}

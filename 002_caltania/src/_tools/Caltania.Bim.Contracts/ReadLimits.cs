namespace Caltania.Bim.Contracts;

using System;
using System.Collections.Generic;
using System.Text;

using Resources;


/// <summary>How much a reader is willing to take from one message.</summary>
/// <remarks>
/// A message is bounded three ways: by its size in bytes, by the number of
/// fields it carries and by how deeply its sub-messages nest.
/// </remarks>
public sealed class ReadLimits
    :IEquatable<ReadLimits>
{
    /// <summary>The default for a report: 32 MiB per message.</summary>
    static readonly ReadLimits _report=new(MaxBytes:32*1024*1024,
        MaxFields:500_000,MaxDepth:32);

    /// <summary>A deliberately small budget, for messages that should be tiny.</summary>
    static readonly ReadLimits _small=new(MaxBytes:16*1024,
        MaxFields:1000,MaxDepth:32);

    /// <summary>Initializes a new instance of the <see cref="ReadLimits"/> class.</summary>
    /// <param name="MaxBytes">Maximum bytes in one message.</param>
    /// <param name="MaxFields">Maximum fields in one message.</param>
    /// <param name="MaxDepth">Maximum nested depth.</param>
    public ReadLimits(Int32 MaxBytes,Int32 MaxFields,Int32 MaxDepth)
    {
        // Wire fields.
        this.MaxBytes=MaxBytes;
        this.MaxFields=MaxFields;
        this.MaxDepth=MaxDepth;
    }

    /// <summary>Gets the type of this instance.</summary>
    /// <returns>The type of this instance.</returns>
    private Type type_ { get => typeof(ReadLimits); }


    /// <summary>Gets the default for a report: 32 MiB per message.</summary>
    /// <returns>The default for a report: 32 MiB per message.</returns>
    public static ReadLimits Report { get => _report; }

    /// <summary>Gets a deliberately small budget, for messages that should be tiny.</summary>
    /// <returns>A deliberately small budget, for messages that should be tiny.</returns>
    public static ReadLimits Small { get => _small; }

    /// <summary>Gets or sets maximum bytes in one message.</summary>
    /// <returns>Maximum bytes in one message.</returns>
    /// <value>Maximum bytes in one message.</value>
    public Int32 MaxBytes { get; set; }
    /// <summary>Gets or sets maximum fields in one message.</summary>
    /// <returns>Maximum fields in one message.</returns>
    /// <value>Maximum fields in one message.</value>
    public Int32 MaxFields { get; set; }
    /// <summary>Gets or sets maximum nested depth.</summary>
    /// <returns>Maximum nested depth.</returns>
    /// <value>Maximum nested depth.</value>
    public Int32 MaxDepth { get; set; }
    /// <summary>Returns a string that represents the current object.</summary>
    /// <returns>A string that represents the current object.</returns>
    public override String ToString()
    {
        StringBuilder builder=new StringBuilder();

        builder.Append(StringTable.ReadLimitsName());
        builder.Append(StringTable.ResourceString81());
        // PrintMembers always returns true, so the space before the closing brace is always
        // written.
        if(PrintMembers(builder))
        {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }

    /// <summary>Runs the operation.</summary>
    /// <param name="builder">Value for builder.</param>
    /// <returns>True if successful; otherwise false.</returns>
    private Boolean PrintMembers(StringBuilder builder)
    {
        // This throws InsufficientExecutionStackException when the stack is nearly exhausted,
        // rather than letting a deep ToString chain overflow.
        System.Runtime.CompilerServices.RuntimeHelpers.
            EnsureSufficientExecutionStack();

        // Wire fields.
        builder.Append(StringTable.MaxBytesLabel());
        // Int32.ToString() uses the current culture's negative sign, so this text is for display
        // and not for parsing.
        builder.Append(MaxBytes.ToString());
        builder.Append(StringTable.MaxFieldsLabel());
        builder.Append(MaxFields.ToString());
        builder.Append(StringTable.MaxDepthLabel());
        builder.Append(MaxDepth.ToString());
        return true;
    }

    /// <summary>
    /// Compares two values of <see cref="ReadLimits"/> for inequality using
    /// <see cref="IEquatable{T}"/>.
    /// </summary>
    /// <param name="left">A <see cref="ReadLimits"/> to compare.</param>
    /// <param name="right">A <see cref="ReadLimits"/> to compare.</param>
    /// <returns>
    /// <see langword="true"/> if the two <see cref="ReadLimits"/> values are not equal to
    /// one another; otherwise, <see langword="false"/>.
    /// </returns>
    public static Boolean operator !=(ReadLimits? left,ReadLimits? right)
    {
        // This is defined through == so the two operators can never disagree.
        return !(left==right);
    }

    /// <summary>
    /// Compares two values of <see cref="ReadLimits"/> for equality using
    /// <see cref="IEquatable{T}"/>.
    /// </summary>
    /// <param name="left">A value to compare.</param>
    /// <param name="right">A value to compare.</param>
    /// <returns>
    /// <see langword="true"/> if the <see cref="ReadLimits"/> values are equal to one another;
    /// otherwise, <see langword="false"/>.
    /// </returns>
   public static Boolean operator ==(ReadLimits? left,ReadLimits? right)
    {
        // ReferenceEquals covers both null, which is equal. A null left with a non-null right is
        // false, and Equals handles a null right.
        return ReferenceEquals(left,right)||
            (left is not null&&left.Equals(right));
    }

    /// <summary>Returns a hash code for this instance.</summary>
    /// <returns>The hash value generated for this instance.</returns>
    public override int GetHashCode()
    {
        // This hashes the same fields Equals compares, so equal instances hash alike; the
        // multiplications wrap on overflow in the default unchecked context. The fields are
        // settable, so changing an instance already used as a set or dictionary key moves its
        // hash.
        return (((EqualityComparer<Type>.Default.GetHashCode(type_)*
-1521134295+
EqualityComparer<Int32>.Default.GetHashCode(MaxBytes))*
-1521134295+
EqualityComparer<Int32>.Default.GetHashCode(MaxFields))*
-1521134295+
EqualityComparer<Int32>.Default.GetHashCode(MaxDepth));
    }

    /// <summary>Returns a value indicating whether two instances are equal.</summary>
    /// <param name="obj">The object to compare with the current object.</param>
    /// <returns>
    /// <see langword="true"/> if <paramref name="obj"/> and the current instance are both of type
    /// <see cref="ReadLimits"/> and are equal to each other; otherwise,
    /// <see langword="false"/>.
    /// </returns>
    public override Boolean Equals(System.Object? obj)
    {
        // A non-ReadLimits object turns into null here, and Equals(ReadLimits?) then returns
        // false.
        return Equals(obj as ReadLimits);
    }

    /// <summary>Returns a value indicating whether two instances are equal.</summary>
    /// <param name="other">The value to compare with the current value.</param>
    /// <returns>
    /// <see langword="true"/> if <paramref name="other"/> and the current instance are both of type
    /// <see cref="ReadLimits"/> and are equal to each other; otherwise,
    /// <see langword="false"/>.
    /// </returns>
    public Boolean Equals(ReadLimits? other)
    {
        return ReferenceEquals(this,other)||
            (other is not null&&
            type_==other.type_&&
            EqualityComparer<Int32>.Default.Equals(MaxBytes,other.MaxBytes)&&
            EqualityComparer<Int32>.Default.Equals(MaxFields,other.MaxFields)&&
            EqualityComparer<Int32>.Default.Equals(MaxDepth,other.MaxDepth));
    }

    /// <summary>Copies the fields to a clone.</summary>
    /// <returns>An independent copy of this instance.</returns>
    public ReadLimits Clone()
    {
        // Report and Small are shared instances with public setters. Changing one changes the
        // default for every reader, so clone first and adjust the copy.
        return new ReadLimits(this);
    }

    /// <summary>Copies the fields to a clone.</summary>
    /// <param name="original">Object being copied.</param>
    /// <returns>A new instance carrying the copied state.</returns>
    private ReadLimits(ReadLimits original)
    {
        // This copies every field. A new field has to be added here and also in Equals,
        // GetHashCode, PrintMembers and Deconstruct, or clones and comparisons silently drop it.
        this.MaxBytes=original.MaxBytes;
        this.MaxFields=original.MaxFields;
        this.MaxDepth=original.MaxDepth;
    }

    /// <summary>Deconstructs the instance into its component values.</summary>
    /// <param name="MaxBytes">Value for max bytes.</param>
    /// <param name="MaxFields">Value for max fields.</param>
    /// <param name="MaxDepth">Value for max depth.</param>
    public void Deconstruct(out Int32 MaxBytes,out Int32 MaxFields,out Int32 MaxDepth)
    {
        // The order matches the constructor, so deconstructing and reconstructing round-trips the
        // same limits.
        MaxBytes=this.MaxBytes;
        MaxFields=this.MaxFields;
        MaxDepth=this.MaxDepth;
    }
}

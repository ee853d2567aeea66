namespace Caltania.Bim.Consent;

using Foundation;

using System;

using Resources;

/// <summary>Remembers the answer on disk.</summary>
/// <remarks>
/// The version in the value lets the wording change later without every host
/// that read the old words being treated as consenting to the new ones.
/// </remarks>
public sealed class ConsentStore
    :IConsent
{
    /// <summary>Bumped when the <i>wording</i> changes, not when the rule does.</summary>
    public const Int32 CurrentVersion=1;

    /// <summary>Builds the current value.</summary>
    /// <returns>A string representation.</returns>
    static String Current()
    {
        // The stored value is the prefix plus the version, e.g. the prefix followed by "1".
        // Raising CurrentVersion makes every earlier answer read as not given until Give runs
        // again.
        return StringTable.ConsentValuePrefix()+CurrentVersion.ToString();
    }

    /// <summary>The record.</summary>
    internal const String ConsentKey="consent";

    /// <summary>The value that distinguishes withdrawal from never asked.</summary>
    /// <remarks>
    /// An absent value must read as "not consented", and a positively recorded
    /// withdrawal must too - but they are different states and the difference is
    /// worth keeping on disk for the support case "we asked and were told no".
    /// </remarks>
    internal const String WithdrawnValue="withdrawn";

    /// <summary>The store this instance operates against.</summary>
    private SettingsStore store;

    /// <summary>Initializes a new instance of the <see cref="ConsentStore"/> class.</summary>
    /// <param name="store">Persistent host settings store.</param>
    public ConsentStore(SettingsStore store)
    {
        this.store=store;
    }

    /// <summary>Gets whether is given.</summary>
    /// <returns>True if is given; otherwise false.</returns>
    public Boolean IsGiven
    {
        get
        {
            // Only an exact match counts. An absent value, the withdrawn marker and an older
            // version all read as not given.
            return store.Read(StringTable.ConsentKeyText())==Current();
        }
    }

    /// <summary>Runs the operation.</summary>
    /// <returns>True if successful; otherwise false.</returns>
    public Boolean Give()
    {
        // On a failed write this returns false and the stored answer stays as it was.
        return store.Write(StringTable.ConsentKeyText(),Current()).IsSuccess;
    }

    /// <summary>Writes the value to the owning store.</summary>
    /// <returns>True if successful; otherwise false.</returns>
    public Boolean Withdraw()
    {
        // Recorded, not deleted, so that support can tell "told no" apart
        // from "never asked".
        return store.Write(StringTable.ConsentKeyText(),StringTable.WithdrawnText()).IsSuccess;
    }
}

namespace Caltania.Bim.Consent;

using System;

/// <summary>An in-memory consent record, for tests and for a host that cannot persist one.</summary>
public sealed class MemoryConsent
    :IConsent
{
    /// <summary>The effective consent state.</summary>
    private Boolean given;

    /// <summary>Initializes a new instance of the <see cref="MemoryConsent"/> class.</summary>
    /// <param name="given">Value for given.</param>
    public MemoryConsent(Boolean given)
    {
        // Memory keeps no "withdrawn" marker, so a withdrawal and never asking both read as false.
        this.given=given;
    }

    /// <summary>Gets whether is given.</summary>
    /// <returns>True if is given; otherwise false.</returns>
    public Boolean IsGiven 
    { 
        get => this.given;
        private set => this.given=value;
    }

    /// <summary>Runs the operation.</summary>
    /// <returns>True if successful; otherwise false.</returns>
    public Boolean Give()
    {
        // Nothing is persisted and no write can fail here, so this always reports success; the
        // answer is lost with the instance.
        IsGiven=true;
        return true;
    }

    /// <summary>Writes the value to the owning store.</summary>
    /// <returns>True if successful; otherwise false.</returns>
    public Boolean Withdraw()
    {
        IsGiven=false;
        return true;
    }
}

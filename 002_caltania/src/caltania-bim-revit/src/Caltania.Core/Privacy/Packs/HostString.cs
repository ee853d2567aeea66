using System;

namespace Caltania.Privacy.Packs;

/// <summary>A client name or in-house host literal in the call, masked under its category.</summary>
public readonly record struct HostString(string Value, string Category = PackDepersonalizer.FailClosedCategory) : IEquatable<HostString>;

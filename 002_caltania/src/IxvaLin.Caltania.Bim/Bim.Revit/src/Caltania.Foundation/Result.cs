/*
 * Holds either a value or a Failure made of a code and an optional detail, so steps can be chained
 * without exceptions. A result is a success exactly when its failure field is null. Map and Bind
 * run their function only on success; otherwise they pass the same failure on under the new type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Caltania.Foundation;

public sealed record Failure(string Code, string? Detail = null)
{
public const string FormatNot = "format/not-recognised";
public const string IncompatibleVersion = "format/incompatible-version";
public override string ToString() => Detail is null ? Code : Code + ": " + Detail;
}

public static class Result
{
public static Result<T> Ok<T>(T value) => new(value, null);
/// <summary>
/// A null Failure throws, because a null failure field would read as success.
/// </summary>
public static Result<T> Fail<T>(Failure failure) => new(default!, failure ?? throw new ArgumentNullException(nameof(failure)));
public static Result<T> Fail<T>(string code, string? detail = null) => Fail<T>(new Failure(code, detail));
}

public readonly struct Result<T> : IEquatable<Result<T>>
{
private readonly T value;
private readonly Failure? failure;

/// <summary>
/// A default-initialized Result&lt;T&gt; also has a null failure, so it counts as a success holding
/// default(T).
/// </summary>
internal Result(T value, Failure? failure)
{
this.value = value;
this.failure = failure;
}

public bool IsSuccess => failure is null;
public Failure? FailureOrNull => failure;
/// <summary>
/// Lets a method that returns Result&lt;T&gt; return a Failure directly.
/// </summary>
public static implicit operator Result<T>(Failure failure) => Result.Fail<T>(failure);
public bool TryGetValue([MaybeNullWhen(false)] out T value, [MaybeNullWhen(true)] out Failure? failure) { value = this.value; failure = this.failure; return this.failure is null; }
public TOut Match<TOut>(Func<T, TOut> onSuccess, Func<Failure, TOut> onFailure) => failure is null ? onSuccess(value) : onFailure(failure);
public Result<TOut> Map<TOut>(Func<T, TOut> map) => failure is null ? Result.Ok(map(value)) : Result.Fail<TOut>(failure);
public Result<TOut> Bind<TOut>(Func<T, Result<TOut>> next) => failure is null ? next(value) : Result.Fail<TOut>(failure);
public T ValueOrThrow() => failure is null ? value : throw new InvalidOperationException(failure.ToString());
/// <summary>
/// Failures compare by record value (code and detail); successes compare by their values.
/// </summary>
public bool Equals(Result<T> other) => Equals(failure, other.failure) && EqualityComparer<T>.Default.Equals(value, other.value);
public override bool Equals(object? obj) => obj is Result<T> other && Equals(other);
/// <summary>
/// A failed result hashes by its failure alone. A success hashes by its value, or 0 when the value
/// is null.
/// </summary>
public override int GetHashCode() => failure?.GetHashCode() ?? value?.GetHashCode() ?? 0;
public static bool operator ==(Result<T> left, Result<T> right) => left.Equals(right);
public static bool operator !=(Result<T> left, Result<T> right) => !left.Equals(right);
public override string ToString() => failure is null ? "Ok(" + value + ")" : "Fail(" + failure + ")";
}

/*
 * Stores each setting as its own text file named key.txt inside one folder. Read and Write both
 * build the path through PathFor outside their try blocks, so an invalid key throws
 * ArgumentException to the caller.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Caltania.Foundation;

/// <summary>General-purpose local key/value settings store that writes one file per key under a single folder.</summary>
public sealed class SettingsStore
{
/// <summary>
/// A key is 1 to 128 characters, starts with a letter or digit and has no path separators, so every
/// file lands directly in Folder.
/// </summary>
private static readonly Regex KeyPattern = new Regex("^[A-Za-z0-9][A-Za-z0-9._-]{0,127}$", RegexOptions.CultureInvariant);

public SettingsStore(string folder) => Folder = folder;
public string Folder { get; }

public static SettingsStore ForLocalAppData(string appFolder) =>
new(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appFolder));

public string? Read(string key)
{
var path = PathFor(key);
// A missing file, or an IO or access error, returns null. Whitespace is trimmed, so a value
// written as " x\n" reads back as "x".
try { return File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8).Trim() : null; }
catch (IOException) { return null; }
catch (UnauthorizedAccessException) { return null; }
}

public Result<bool> Write(string key, string value)
{
var path = PathFor(key);
try
{
Directory.CreateDirectory(Folder);
File.WriteAllText(path, value, new UTF8Encoding(false));
return Result.Ok(true);
}
catch (IOException exception) { return Result.Fail<bool>("settings_error", exception.Message); }
catch (UnauthorizedAccessException exception) { return Result.Fail<bool>("settings_error", exception.Message); }
}

private string PathFor(string key)
{
if (!KeyPattern.IsMatch(key)) throw new ArgumentException("Invalid settings key: " + KeyPattern, nameof(key));
return Path.Combine(Folder, key + ".txt");
}
}

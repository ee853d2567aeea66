using System.Collections.Concurrent;
using System.IO;
using System.Text;
using Caltania.Bim.Privacy;
using Caltania.Diagnostics;

namespace Caltania.Platform;

/// <summary>
/// The fingerprint key of each model, made at random when the model is first seen and kept in a file of the settings
/// folder (one line a model: its id, a tab, the key in base64), so that a model keeps its key from run to run.
/// </summary>
public sealed class FingerprintKeyStore : IFingerprintKeys
{
    private static readonly LogEvent KeysUnsaved = new(1092, "fingerprint.keysUnsaved");

    private readonly string path;
    private readonly Log log;
    /// <summary>
    /// Lazy, so the file is read on the first KeyFor call rather than in the constructor, and read
    /// only once.
    /// </summary>
    private readonly Lazy<ConcurrentDictionary<string, byte[]>> keys;
    private readonly object gate = new();

    public FingerprintKeyStore(string folder, string name, Log log)
    {
        path = Path.Combine(folder, name);
        this.log = log;
        keys = new Lazy<ConcurrentDictionary<string, byte[]>>(Load);
    }

    public byte[] KeyFor(string modelId)
    {
        // A null id shares the key of the empty id.
        modelId ??= string.Empty;
        // The lookup, the creation and the append form one step, so two callers never get
        // different new keys for one model or write two lines for it.
        lock (gate)
        {
            if (keys.Value.TryGetValue(modelId, out var key))
            {
                return key;
            }

            key = MemoryFingerprintKeys.NewKey();
            // Stored in memory before the write, so a failed write still gives the same key for
            // the rest of the session.
            keys.Value[modelId] = key;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path)!);
                File.AppendAllText(path, modelId + "\t" + Convert.ToBase64String(key) + "\n", new UTF8Encoding(false));
            }
            catch (Exception error) when (error is IOException or UnauthorizedAccessException)
            {
                log.Warn(KeysUnsaved, "a model's fingerprint key was not saved; it lasts for this session", ("error", error.GetType().Name));
            }

            return key;
        }
    }

    private ConcurrentDictionary<string, byte[]> Load()
    {
        var loaded = new ConcurrentDictionary<string, byte[]>(StringComparer.Ordinal);
        try
        {
            if (File.Exists(path))
            {
                foreach (var line in File.ReadAllLines(path, Encoding.UTF8))
                {
                    // Splits at the last tab, because base64 never holds a tab while an id might.
                    var tab = line.LastIndexOf('\t');
                    if (tab >= 0)
                    {
                        try
                        {
                            // A later line for the same id overwrites an earlier one.
                            loaded[line.Substring(0, tab)] = Convert.FromBase64String(line.Substring(tab + 1));
                        }
                        catch (FormatException)
                        {
                            // a damaged line is skipped; the lines after it still load
                        }
                    }
                }
            }
        }
        catch (Exception error) when (error is IOException or UnauthorizedAccessException)
        {
            // An unreadable file leaves the map empty. Each model then gets a new key that is
            // appended, and because later lines win on load, the new key replaces the old one.
            log.Warn(KeysUnsaved, "the saved fingerprint keys could not be read", ("error", error.GetType().Name));
        }

        return loaded;
    }
}

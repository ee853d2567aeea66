/*
 * Keeps one machine licence key and the time of its last grant behind a single lock, and hands
 * creation, erasure and grant persistence to optional callbacks given at construction. The key is
 * created lazily on the first request, and Forget clears both key and grant before calling the
 * erase callback.
 */
using System;
using Caltania.Bim.Rules;
namespace Caltania.Bim.Host.Norms;
public sealed class LicenceHolder
{
    private readonly object _gate;
    private readonly Func<LicenceKeys?>? _create;
    private readonly Action? _erase;
    private readonly Func<DateTimeOffset?>? _readGrant;
    private readonly Action<DateTimeOffset>? _writeGrant;
    private LicenceKeys? _current;
    private DateTimeOffset? _lastGrant;
    public LicenceHolder(LicenceKeys? initial,
        Func<LicenceKeys?>? create = null, Action? erase = null,
        Func<DateTimeOffset?>? readGrant = null, Action<DateTimeOffset>? writeGrant = null)
    {
        _create = create;
        _erase = erase;
        _readGrant = readGrant;
        _writeGrant = writeGrant;
        _gate = new object();
        _current = initial;
    }
    public DateTimeOffset? LastGrant
    {
        // When a reader callback exists it wins over the in-memory value, so grants recorded by
        // MarkGrant show up here only through that reader.
        get { lock (_gate) return _readGrant is not null ? _readGrant() : _lastGrant; }
    }
    public void MarkGrant(DateTimeOffset at)
    {
        lock (_gate)
        {
            _lastGrant = at;
            _writeGrant?.Invoke(at);
        }
    }
    public static LicenceHolder Of(LicenceKeys? keys) => new(keys);
    public LicenceKeys? Current { get { lock (_gate) return _current; } }
    public LicenceKeys? ForRequest()
    {
        lock (_gate) return _current ??= _create?.Invoke();
    }
    public void Forget()
    {
        lock (_gate)
        {
            _current = null;
            _lastGrant = null;
            _erase?.Invoke();
        }
    }
}

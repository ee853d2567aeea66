namespace Caltania.Bim.Privacy;

/// <summary>The fingerprint key of each model: the same model always gets the same key from one store.</summary>
public interface IFingerprintKeys
{
	byte[] KeyFor(string modelId);
}

/*
 * Declares the contract that turns a file's raw bytes into an audit report.
 */
namespace Caltania.Bim.Ids;

public interface IIdsAuditor
{
    IdsAuditReport Audit(byte[] file);
}

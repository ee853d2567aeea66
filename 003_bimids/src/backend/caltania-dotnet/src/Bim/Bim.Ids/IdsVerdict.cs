/*
 * Four audit outcomes, and an unassigned verdict reads as Pass, its zero value.
 */
namespace Caltania.Bim.Ids;

public enum IdsVerdict
{
    Pass,
    Fail,
    Invalid,
    Unsupported,
}

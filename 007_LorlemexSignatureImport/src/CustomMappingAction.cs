/*
 * Lists the mapping choices for an import; None is an alias with Standard's value.
 */
namespace Lorlemex.Signature.Import;

public enum CustomMappingAction
{
	Standard,
	NoSplit,
	SwapAdat1And2,
	None = Standard
}

namespace Lorlemex.Signature.Import;

public enum CustomMappingAction
{
	Standard,
	NoSplit
}

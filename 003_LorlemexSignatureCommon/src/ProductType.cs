/*
 * Product families with fixed numbers; None (0) is the default value.
 */
namespace Lorlemex.Signature.Common
{
    public enum ProductType
    {
        None = 0,
        Target96 = 1,
        Target48 = 2,
        Focus = 3,
        Flex = 4,
        FlexFootprint = 5,
    }
}

/*
 * Gives each of the four named product types its display string and throws for any other value, so
 * a new enum member needs a case here before it can be named.
 */
using System;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Export.Extensions;

public static class ProductTypeExtensions
{
    public static string ToProductName(this ProductType productType)
    {
        return productType switch
        {
            ProductType.Target48 => "Lorlemex® Target 48",
            ProductType.Target96 => "Lorlemex® Target 96",
            ProductType.Focus => "Lorlemex® Focus",
            ProductType.Flex => "Lorlemex® Flex",
            _ => throw new Exception($"Unknown product type: {productType}")
        };
    }
}

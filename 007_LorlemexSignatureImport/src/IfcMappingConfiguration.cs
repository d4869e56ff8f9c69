/*
 * One mapping entry from the JSON configuration: product type, IfcType, custom action and its
 * source plates.
 */
using System.Collections.Generic;
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Import;

internal class IfcMappingConfiguration
{
    public required ProductType ProductType { get; init; }
    public required IfcType IfcType { get; init; }
    public required CustomMappingAction CustomMappingAction { get; init; }
    public required List<SourcePlateConfiguration> SourcePlates { get; init; }

    /// <summary>
    /// System.Text.Json binds constructor parameters to the same-named properties. The required
    /// modifier makes deserialization throw JsonException when any of these properties is absent.
    /// </summary>
    public IfcMappingConfiguration(ProductType productType, IfcType ifcType, CustomMappingAction customMappingAction, List<SourcePlateConfiguration> sourcePlates)
    {
        ProductType = productType;
        IfcType = ifcType;
        CustomMappingAction = customMappingAction;
        SourcePlates = sourcePlates;
    }
}

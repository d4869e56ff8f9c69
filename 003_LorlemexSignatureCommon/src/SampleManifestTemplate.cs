/*
 * Built-in sample manifest templates, each with a Description attribute holding its display text.
 * Members take implicit values 0 to 6 in declaration order, so inserting one shifts those after
 * it.
 */
using System.ComponentModel;

namespace Lorlemex.Signature.Common;

public enum SampleManifestTemplate
{
    [Description("Target 96 Default")]
    Target96,
    [Description("Target 48 Left Default")]
    Target48Left,
    [Description("Target 48 Right Default")]
    Target48Right,
    [Description("Flex 48 Left Default")]
    Flex48Left,
    [Description("Flex 48 Right Default")]
    Flex48Right,
    [Description("Focus Default Plate 1")]
    FocusPlate1,
    [Description("Focus Default Plate 2")]
    FocusPlate2,
}

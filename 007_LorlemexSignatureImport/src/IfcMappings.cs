/*
 * Builds, for each product type and IFC type, the plate lists that tie sample and assay positions
 * to well numbers and IFC inlets. Sample mappings are copied from configurations loaded once, when
 * the class is first used. Each sample lookup selects exactly one configuration by product type,
 * IFC type and mapping action, then reads the well, inlet and chip-order arrays from its first or
 * last source plate. Assay mappings come from the fixed well tables in this class instead.
 * SampleMapping and AssayMapping dispatch the same product types, so for arguments that both
 * accept they return the same number of plates with the same split types.
 */
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Import;

internal static class IfcMappings
{
    /// <summary>
    /// The static constructor fills this once, and afterwards it is only read. Every sample builder
    /// queries it with Single, so each product, IFC type and action combination it asks for must
    /// appear exactly once. Null entries are skipped by the predicates.
    /// </summary>
    private static readonly List<IfcMappingConfiguration> _ifcMappingConfigurations;
    /// <summary>
    /// Holds 48 one-based well numbers: the first six of each run of twelve from 1 to 96. Entries
    /// step by 1 within a group of six and jump by 7 between groups (6 → 13). Used for the left
    /// half of the split 96-well assay and for both 48-well IFC types.
    /// </summary>
    private static readonly int[] LEFT_SIDE_96_PLATE_ASSAY =
    {
        1, 2, 3, 4, 5, 6,
        13, 14, 15, 16, 17, 18,
        25, 26, 27, 28, 29, 30,
        37, 38, 39, 40, 41, 42,
        49, 50, 51, 52, 53, 54,
        61, 62, 63, 64, 65, 66,
        73, 74, 75, 76, 77, 78,
        85, 86, 87, 88, 89, 90
    };
    /// <summary>
    /// Complement of the left table: the last six of each run of twelve (7–12, 19–24, … 91–96), 48
    /// entries. Read only for the right half of the split Ifc96x96_136x assay mapping.
    /// </summary>
    private static readonly int[] RIGHT_SIDE_96_PLATE_ASSAY =
    {
        7, 8, 9, 10, 11, 12,
        19, 20, 21, 22, 23, 24,
        31, 32, 33, 34, 35, 36,
        43, 44, 45, 46, 47, 48,
        55, 56, 57, 58, 59, 60,
        67, 68, 69, 70, 71, 72,
        79, 80, 81, 82, 83, 84,
        91, 92, 93, 94, 95, 96
    };
    /// <summary>
    /// Holds 24 well numbers, the first three of each run of twelve. An entry's position in this
    /// array becomes the assay index, and that position plus one becomes the inlet.
    /// </summary>
    private static readonly int[] FOCUS_ASSAY =
    {
        1, 2, 3, 13, 14, 15, 25, 26, 27, 37, 38, 39, 49, 50, 51, 61, 62, 63, 73, 74, 75, 85, 86, 87
    };
    /// <summary>
    /// Holds the same 48 values as the left-side table. It is read only by the NoSplit branch,
    /// where each well number doubles as its inlet number.
    /// </summary>
    private static readonly int[] T48_AND_FLEX_NO_SPLIT_ASSAY =
    {
        1, 2, 3, 4, 5, 6,
        13, 14, 15, 16, 17, 18,
        25, 26, 27, 28, 29, 30,
        37, 38, 39, 40, 41, 42,
        49, 50, 51, 52, 53, 54,
        61, 62, 63, 64, 65, 66,
        73, 74, 75, 76, 77, 78,
        85, 86, 87, 88, 89, 90
    };
    /// <summary>
    /// Runs before the first use of any member. If Load throws, that first call and every later
    /// call fail with a TypeInitializationException.
    /// </summary>
    static IfcMappings()
    {
        _ifcMappingConfigurations = IfcMappingConfigurationProvider.Load();
    }

    /// <summary>
    /// Flex shares the Target48 path. The configuration lookups there always use
    /// ProductType.Target48, so Flex needs no configurations of its own. Any other
    /// product type throws.
    /// </summary>
    internal static List<PlateSampleIfcMapping> SampleMapping(ProductType productType, IfcType ifcType, CustomMappingAction mappingAction)
    {
        // The Target96 and Focus builders take neither ifcType nor mappingAction, so for those
        // products any IFC type or action yields the same configured table.
        return productType switch
        {
            ProductType.Target96 => SampleMappingTarget96(),
            ProductType.Target48 => SampleMappingTarget48AndFlex(productType, ifcType, mappingAction),
            ProductType.Focus => SampleMappingFocus(),
            ProductType.Flex => SampleMappingTarget48AndFlex(productType, ifcType, mappingAction),
            _ => throw new SignatureException($"Unsupported product type {productType}"),
        };
    }
    /// <summary>
    /// The product type is passed explicitly only so that error messages name the right product.
    /// The tables are the same for Target48 and Flex.
    /// </summary>
    internal static List<PlateAssayIfcMapping> AssayMapping(ProductType productType, IfcType ifcType, CustomMappingAction mappingAction)
    {
        // Here Focus is checked against Ifc192x24_169x, which SampleMapping never does. The
        // mapping action matters only on the Target48/Flex path.
        return productType switch
        {
            ProductType.Target96 => AssayMappingTarget96(ifcType),
            ProductType.Target48 => AssayMappingTarget48AndFlex(ProductType.Target48, ifcType, mappingAction),
            ProductType.Focus => AssayMappingFocus(ifcType),
            ProductType.Flex => AssayMappingTarget48AndFlex(ProductType.Flex, ifcType, mappingAction),
            _ => throw new SignatureException($"Unsupported product type {productType}"),
        };
    }

    /// <summary>
    /// Returns one unsplit plate of 96 samples, whatever IFC type and action were requested. Sample
    /// i takes element i of the first source plate's Wells, IfcInlets and IfcInletChipOrders, so
    /// each of those arrays needs at least 96 entries.
    /// </summary>
    private static List<PlateSampleIfcMapping> SampleMappingTarget96()
    {
        // Single throws if the standard Target96 configuration for Ifc96x96_136x is absent or
        // listed twice.
        var mappings = _ifcMappingConfigurations.Single(c =>
            c is not null
            && c.ProductType == ProductType.Target96
            && c.IfcType == IfcType.Ifc96x96_136x
            && c.CustomMappingAction == CustomMappingAction.Standard);

        return
        [
            new PlateSampleIfcMapping
            {
                PlateSplitType = PlateSplitType.None,
                SampleIfcMappings = Enumerable.Range(0, 96).ToDictionary(
                   i => new SampleIndex(i),
                   i => new SampleIfcMapping
                   {
                       WellIndex = new WellIndex(mappings.SourcePlates.First().Wells[i]),
                       IfcInlet = new IfcInlet(mappings.SourcePlates.First().IfcInlets[i]),
                       IfcInletChipOrder = new IfcInlet(mappings.SourcePlates.First().IfcInletChipOrders[i])
                   })
            }
        ];
    }

    /// <summary>
    /// Returns two unsplit 96-sample plates, the first from the configuration's first source plate
    /// and the second from its last. With only one source plate, both entries read the same arrays.
    /// </summary>
    private static List<PlateSampleIfcMapping> SampleMappingFocus()
    {
        // The lookup is fixed to Ifc192x24_169x and the standard action, whatever the caller asked
        // for.
        var mappings = _ifcMappingConfigurations.Single(c => c is not null && c.ProductType == ProductType.Focus && c.IfcType == IfcType.Ifc192x24_169x && c.CustomMappingAction == CustomMappingAction.Standard);

        return
        [
            new PlateSampleIfcMapping
            {
                PlateSplitType = PlateSplitType.None,
                SampleIfcMappings = Enumerable.Range(0, 96).ToDictionary(
                    i => new SampleIndex(i),
                    i => new SampleIfcMapping
                    {
                        WellIndex = new WellIndex(mappings.SourcePlates.First().Wells[i]),
                        IfcInlet = new IfcInlet(mappings.SourcePlates.First().IfcInlets[i]),
                        IfcInletChipOrder = new IfcInlet(mappings.SourcePlates.First().IfcInletChipOrders[i])
                    })
            },
            new PlateSampleIfcMapping
            {
                PlateSplitType = PlateSplitType.None,
                SampleIfcMappings = Enumerable.Range(0, 96).ToDictionary(
                    i => new SampleIndex(i),
                    i => new SampleIfcMapping
                    {
                        WellIndex = new WellIndex(mappings.SourcePlates.Last().Wells[i]),
                        IfcInlet = new IfcInlet(mappings.SourcePlates.Last().IfcInlets[i]),
                        IfcInletChipOrder = new IfcInlet(mappings.SourcePlates.Last().IfcInletChipOrders[i])
                    })
            }
        ];
    }

    /// <summary>
    /// Picks one of four layouts. NoSplit with Ifc96x96_136x gives one unsplit 96-sample plate.
    /// Standard Ifc96x96_136x gives a Left and Right pair of 48 samples. Either 48-well type gives
    /// one Left plate of 48 samples. Only NoSplit is tested, so any other action behaves as
    /// Standard.
    /// </summary>
    private static List<PlateSampleIfcMapping> SampleMappingTarget48AndFlex(ProductType productType, IfcType ifcType, CustomMappingAction mappingAction)
    {
        // NoSplit applies only together with Ifc96x96_136x. NoSplit with a half type falls through to
        // the standard tables below.
        if (mappingAction == CustomMappingAction.NoSplit && ifcType == IfcType.Ifc96x96_136x)
        {
            // The NoSplit configuration is looked up only in this branch, so it may be absent when
            // NoSplit is never requested.
            var mappingsNoSplit = _ifcMappingConfigurations.Single(c =>
                c is not null
                && c.ProductType == ProductType.Target48
                && c.IfcType == IfcType.Ifc96x96_136x
                && c.CustomMappingAction == CustomMappingAction.NoSplit);

            return
            [
                new PlateSampleIfcMapping
                {
                    // All 96 positions of the first source plate go into one plate with no split.
                    PlateSplitType = PlateSplitType.None,
                    SampleIfcMappings = Enumerable.Range(0, 96).ToDictionary(
                       i => new SampleIndex(i),
                       i => new SampleIfcMapping
                       {
                           WellIndex = new WellIndex(mappingsNoSplit.SourcePlates.First().Wells[i]),
                           IfcInlet = new IfcInlet(mappingsNoSplit.SourcePlates.First().IfcInlets[i]),
                           IfcInletChipOrder = new IfcInlet(mappingsNoSplit.SourcePlates.First().IfcInletChipOrders[i])
                       })
                }
            ];
        }

        // All three standard lookups run before the switch on ifcType, so each must exist exactly
        // once even though only one is used. If any is absent, Single throws before an unsupported
        // ifcType reaches the SignatureException arm.
        var mappings48 = _ifcMappingConfigurations.Single(c =>
            c is not null
            && c.ProductType == ProductType.Target48
            && c.IfcType == IfcType.Ifc48x48_113x
            && c.CustomMappingAction == CustomMappingAction.Standard);

        var mappings48Rev = _ifcMappingConfigurations.Single(c =>
            c is not null
            && c.ProductType == ProductType.Target48
            && c.IfcType == IfcType.Ifc48x48cs_124x
            && c.CustomMappingAction == CustomMappingAction.Standard);

        // This configuration feeds only the split Ifc96x96_136x arm below.
        var mappingsIfc = _ifcMappingConfigurations.Single(c =>
            c is not null
            && c.ProductType == ProductType.Target48
            && c.IfcType == IfcType.Ifc96x96_136x
            && c.CustomMappingAction == CustomMappingAction.Standard);

        return ifcType switch
        {
            IfcType.Ifc96x96_136x =>
            [
                new PlateSampleIfcMapping
                {
                    // The Left half takes positions 0–47 of the first source plate, and the Right
                    // half takes positions 0–47 of the last. Sample indices restart at 0 in each
                    // half, so the split type, not the index, tells the halves apart.
                    PlateSplitType = PlateSplitType.Left,
                    SampleIfcMappings = Enumerable.Range(0, 48).ToDictionary(
                        i => new SampleIndex(i),
                        i => new SampleIfcMapping
                        {
                            WellIndex = new WellIndex(mappingsIfc.SourcePlates.First().Wells[i]),
                            IfcInlet = new IfcInlet(mappingsIfc.SourcePlates.First().IfcInlets[i]),
                            IfcInletChipOrder = new IfcInlet(mappingsIfc.SourcePlates.First().IfcInletChipOrders[i])
                        })
                },
                new PlateSampleIfcMapping
                {
                    PlateSplitType = PlateSplitType.Right,
                    SampleIfcMappings = Enumerable.Range(0, 48).ToDictionary(
                        i => new SampleIndex(i),
                        i => new SampleIfcMapping
                        {
                            WellIndex = new WellIndex(mappingsIfc.SourcePlates.Last().Wells[i]),
                            IfcInlet = new IfcInlet(mappingsIfc.SourcePlates.Last().IfcInlets[i]),
                            IfcInletChipOrder = new IfcInlet(mappingsIfc.SourcePlates.Last().IfcInletChipOrders[i])
                        })
                }
            ],
            IfcType.Ifc48x48_113x =>
            [
                new PlateSampleIfcMapping
                {
                    // A 48-well IFC yields a single Left plate and no Right plate.
                    PlateSplitType = PlateSplitType.Left,
                    SampleIfcMappings = Enumerable.Range(0, 48).ToDictionary(
                        i => new SampleIndex(i),
                        i => new SampleIfcMapping
                        {
                            WellIndex = new WellIndex(mappings48.SourcePlates.First().Wells[i]),
                            IfcInlet = new IfcInlet(mappings48.SourcePlates.First().IfcInlets[i]),
                            IfcInletChipOrder = new IfcInlet(mappings48.SourcePlates.First().IfcInletChipOrders[i])
                        })
                }
            ],
            IfcType.Ifc48x48cs_124x =>
            [
                new PlateSampleIfcMapping
                {
                    // This differs from Ifc48x48_113x only in which configuration it reads. The assay
                    // side uses the same table for both.
                    PlateSplitType = PlateSplitType.Left,
                    SampleIfcMappings = Enumerable.Range(0, 48).ToDictionary(
                        i => new SampleIndex(i),
                        i => new SampleIfcMapping
                        {
                            WellIndex = new WellIndex(mappings48Rev.SourcePlates.First().Wells[i]),
                            IfcInlet = new IfcInlet(mappings48Rev.SourcePlates.First().IfcInlets[i]),
                            IfcInletChipOrder = new IfcInlet(mappings48Rev.SourcePlates.First().IfcInletChipOrders[i])
                        })
                }
            ],
            _ => throw new SignatureException($"Invalid ifc type {ifcType} for product type {productType}"),
        };
    }

    /// <summary>
    /// Only Ifc96x96_136x is valid for this product. Any other type throws, even though the sample side
    /// never checks the type.
    /// </summary>
    private static List<PlateAssayIfcMapping> AssayMappingTarget96(IfcType ifcType)
    {
        return ifcType switch
        {
            IfcType.Ifc96x96_136x =>
            [
                new PlateAssayIfcMapping
                {
                    // Pairing Range(1, 96) with its position gives zero-based assay keys and
                    // one-based well numbers. Assay 0 maps to well 1 and inlet 1; assay 95 maps to
                    // well 96 and inlet 96.
                    PlateSplitType = PlateSplitType.None,
                    AssayIfcMappings = Enumerable.Range(1, 96).Select((w, i) => (w, i)).ToDictionary(
                   t => new AssayIndex(t.i),
                   t => new AssayIfcMapping
                   {
                       WellIndex = new WellIndex(t.w),
                       IfcInlet = new IfcInlet(t.w),
                   })
                }
            ],
            _ => throw new SignatureException($"Invalid ifc type {ifcType} for product type {ProductType.Target96}"),
        };
    }

    /// <summary>
    /// Returns two identical unsplit plates of 24 assays, matching the two sample plates from
    /// SampleMappingFocus. The table does not depend on which plate it serves.
    /// </summary>
    private static List<PlateAssayIfcMapping> AssayMappingFocus(IfcType ifcType)
    {
        return ifcType switch
        {
            IfcType.Ifc192x24_169x =>
            [
                new PlateAssayIfcMapping
                {
                    // Inlets are numbered by position, not by well. Assay 3 reads well 13 from the
                    // table and gets inlet 4, so inlets run 1–24 while the wells skip.
                    PlateSplitType = PlateSplitType.None,
                    AssayIfcMappings = FOCUS_ASSAY.Select((w, i) => (w, i)).ToDictionary(
                        t => new AssayIndex(t.i),
                        t => new AssayIfcMapping
                        {
                            WellIndex = new WellIndex(t.w),
                            IfcInlet = new IfcInlet(t.i + 1),
                        })
                },
                new PlateAssayIfcMapping
                {
                    PlateSplitType = PlateSplitType.None,
                    AssayIfcMappings = FOCUS_ASSAY.Select((w, i) => (w, i)).ToDictionary(
                        t => new AssayIndex(t.i),
                        t => new AssayIfcMapping
                        {
                            WellIndex = new WellIndex(t.w),
                            IfcInlet = new IfcInlet(t.i + 1),
                        })
                }
            ],
            _ => throw new SignatureException($"Invalid ifc type {ifcType} for product type {ProductType.Focus}"),
        };
    }

    /// <summary>
    /// Mirrors the sample builder's branching for the NoSplit case and the same three IFC types. It
    /// reads only the fixed tables in this class, never the loaded configurations, so only an
    /// unsupported IFC type makes it throw.
    /// </summary>
    private static List<PlateAssayIfcMapping> AssayMappingTarget48AndFlex(ProductType productType, IfcType ifcType, CustomMappingAction mappingAction)
    {
        // Uses the same condition as the sample side, so NoSplit with a 48-well type falls through
        // to the standard 48-well tables.
        if (mappingAction == CustomMappingAction.NoSplit && ifcType == IfcType.Ifc96x96_136x)
        {
            return
            [
                new PlateAssayIfcMapping
                {
                    // The NoSplit sample plate holds 96 samples, while this plate holds 48 assays.
                    // Each well number is also its inlet number; for example, assay 6 maps to well
                    // 13 and inlet 13.
                    PlateSplitType = PlateSplitType.None,
                    AssayIfcMappings = T48_AND_FLEX_NO_SPLIT_ASSAY.Select((w, i) => (w, i)).ToDictionary(
                        t => new AssayIndex(t.i),
                        t => new AssayIfcMapping
                        {
                            WellIndex = new WellIndex(t.w),
                            IfcInlet = new IfcInlet(t.w),
                        })
                }
            ];
        }

        // Reached for any action when ifcType is a 48-well type, and for every action other than
        // NoSplit with Ifc96x96_136x.
        return ifcType switch
        {
            IfcType.Ifc96x96_136x =>
            [
                new PlateAssayIfcMapping
                {
                    // Both halves keep the full 96-well numbering for wells and inlets, and both
                    // start their keys at 0. Right assay 0 maps to well 7 and inlet 7; left assay
                    // 6 maps to well 13 and inlet 13.
                    PlateSplitType = PlateSplitType.Left,
                    AssayIfcMappings = LEFT_SIDE_96_PLATE_ASSAY.Select((w, i) => (w, i)).ToDictionary(
                       t => new AssayIndex(t.i),
                       t => new AssayIfcMapping
                       {
                           WellIndex = new WellIndex(t.w),
                           IfcInlet = new IfcInlet(t.w),
                       })
                },
                new PlateAssayIfcMapping
                {
                    PlateSplitType = PlateSplitType.Right,
                    AssayIfcMappings = RIGHT_SIDE_96_PLATE_ASSAY.Select((w, i) => (w, i)).ToDictionary(
                       t => new AssayIndex(t.i),
                       t => new AssayIfcMapping
                       {
                           WellIndex = new WellIndex(t.w),
                           IfcInlet = new IfcInlet(t.w),
                       })
                }
            ],
            IfcType.Ifc48x48_113x =>
            [
                new PlateAssayIfcMapping
                {
                    // Wells keep the 96-well numbering, but inlets are renumbered 1–48 by
                    // position. For example, assay 6 maps to well 13 and inlet 7.
                    PlateSplitType = PlateSplitType.Left,
                    AssayIfcMappings = LEFT_SIDE_96_PLATE_ASSAY.Select((w, i) => (w, i)).ToDictionary(
                        t => new AssayIndex(t.i),
                        t => new AssayIfcMapping
                        {
                            WellIndex = new WellIndex(t.w),
                            IfcInlet = new IfcInlet(t.i + 1),
                        })
                }
            ],
            IfcType.Ifc48x48cs_124x =>
            [
                new PlateAssayIfcMapping
                {
                    // Same table as Ifc48x48_113x. The reverse order affects only the sample
                    // configuration.
                    PlateSplitType = PlateSplitType.Left,
                    AssayIfcMappings = LEFT_SIDE_96_PLATE_ASSAY.Select((w, i) => (w, i)).ToDictionary(
                        t => new AssayIndex(t.i),
                        t => new AssayIfcMapping
                        {
                            WellIndex = new WellIndex(t.w),
                            IfcInlet = new IfcInlet(t.i + 1),
                        })
                }
            ],
            _ => throw new SignatureException($"Invalid ifc type {ifcType} for product type {productType}"),
        };
    }
}

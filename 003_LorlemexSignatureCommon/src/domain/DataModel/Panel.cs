/*
 * Models a panel whose assays are kept in three lists: Assays, ExcludedAssays and UndefinedAssays.
 * It also carries source file, product and normalization details. Lookups search these lists by
 * identifier, short name or index, and the in-use checks scan each assay's sample-control or
 * normalizer context. Two panels are equal when both PanelId and PanelVersion match, and the hash
 * uses the same pair, so panels can serve as set or dictionary keys.
 */
namespace Lorlemex.Signature.Common.domain.DataModel;

public class Panel : IEquatable<Panel>
{
    public required string Name { get; init; }
    public required string ShortName { get; init; }
    public required string SourceFileName { get; init; }
    public required string SourceFileFullPath { get; init; }
    public required bool IsSystemPanel { get; init; }
    public required List<Assay> Assays { get; init; }
    public required List<Assay> ExcludedAssays { get; init; }
    public required List<AssayBase> UndefinedAssays { get; init; }
    public required ProductType ProductType { get; set; }
    public required NormalizationType NormalizationType { get; init; }
    public required PanelId PanelId { get; init; }
    public required PanelVersion PanelVersion { get; init; }

    public HashSet<string> GetAssayIdentifiers(bool useInternalControlAliases = false)
    {
        // Assays of type Assay always yield their LorlemexId value; other types yield ShortName
        // only when aliases are requested, and duplicates collapse in the set.
        return Assays
            .Select(x => x.AssayType == AssayType.Assay || !useInternalControlAliases ? x.LorlemexId.Value : x.ShortName)
            .ToHashSet();
    }

    public bool IsSampleControlInUse(SampleControlType sampleControlType)
    {
        // Any stops at the first used control, but Get throws if an assay reached before that has
        // no control of the requested type.
        var inUse = Assays
            .Select(a => a.SampleControlContext.Get(sampleControlType))
            .Any(st => st.Use);
        return inUse;
    }

    public bool SampleControlsExist()
    {
        return Assays.Any(assay => !assay.SampleControlContext.Missing);
    }

    public bool IsNormalizerInUse(NormalizerType normalizerType)
    {
        return Assays.Select(a => a.NormalizerContext.Get(normalizerType)).Any(n => n.Use);
    }

    public Assay? GetAssayFromHeader(string assayIdOrShortName)
    {
        // Matches the id exactly or the short name ignoring case; the first match in list order
        // wins.
        return Assays.FirstOrDefault(p => p.LorlemexId.Value == assayIdOrShortName ||
                                          p.ShortName.Equals(assayIdOrShortName, StringComparison.OrdinalIgnoreCase));
    }

    public Assay? GetExcludedAssayFromHeader(string lorlemexIdOrSn)
    {
        return ExcludedAssays.FirstOrDefault(p => p.LorlemexId.Value == lorlemexIdOrSn ||
                                                  p.ShortName.Equals(lorlemexIdOrSn,
                                                      StringComparison.OrdinalIgnoreCase));
    }

    public AssayBase? GetAssayFromLorlemexId(LorlemexId lorlemexId)
    {
        // Undefined assays are not searched here, unlike in GetAssayByIndex.
        return Assays.Concat(ExcludedAssays).FirstOrDefault(assay => assay.LorlemexId == lorlemexId);
    }

    public AssayBase? GetAssayByIndex(int index)
    {
        // Searches Assays, then excluded, then undefined assays, and returns the first whose Index
        // matches.
        return Assays.Concat(ExcludedAssays).Concat(UndefinedAssays).FirstOrDefault(assay => assay.Index == index);
    }

    public bool Equals(Panel? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        return PanelId.Equals(other.PanelId) && PanelVersion.Equals(other.PanelVersion);
    }

    public override bool Equals(object? obj)
    {
        // Requires the exact runtime type, so an instance of a derived type never equals a plain
        // Panel.
        return ReferenceEquals(this, obj) || obj is not null && obj.GetType() == GetType() && Equals((Panel)obj);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(PanelId, PanelVersion);
    }

    public override string ToString()
    {
        return $"{Name} (v.{PanelVersion})";
    }

    public IEnumerable<string> GetAssayNames()
    {
        return Assays.Select(a => a.DisplayName);
    }
}

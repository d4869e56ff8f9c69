/*
 * Builds domain Panel objects and lighter PanelInfo summaries from the PanelDTO records that the
 * injected repository exposes. Each public lookup scans the repository's All sequence and takes
 * the first DTO whose datafiles match the requested version, along with a short name, id or
 * product type. It then hands that DTO and version to Init, which maps the assays and turns the
 * text fields into enums. Assays are split by the category recorded in that version's datafile
 * parameters, then given curve, normalizer and sample-control data. The class keeps no state
 * besides the repository reference.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.Services.PanelService;
using Lorlemex.Signature.DataImport;
using System.Runtime.InteropServices;

namespace Lorlemex.Signature.Core.Services;

public class PanelService : IPanelService
{
    /// <summary>
    /// Every query reads the repository's All sequence again; nothing is cached here.
    /// </summary>
    private readonly IPanelDtoRepository _panelDtoRepo;

    public PanelService(IPanelDtoRepository panelDtoRepo)
    {
        // A null repository fails at construction rather than on the first query.
        _panelDtoRepo = panelDtoRepo ?? throw new ArgumentNullException(nameof(panelDtoRepo));
    }

    public List<string> GetAllPanelNames()
    {
        // Distinct collapses DTOs that share a name, so a panel stored once per version is listed
        // once.
        return _panelDtoRepo.All.Select(dto => dto.Name).Distinct().ToList();
    }

    /// <summary>
    /// Category0 and Category1 assays go to Assays, Category2 and Category3 to ExcludedAssays.
    /// Passing null categories makes MapAssaysDto return only the entries without a short name.
    /// Because MapAssaysDto uses Single, the version must match exactly one datafile whenever the
    /// panel has named assays. Otherwise Init throws.
    /// </summary>
    private static Panel Init(PanelDTO panelDto, PanelVersion version)
    {
        var panel = new Panel
        {
            ShortName = panelDto.SN,
            Assays = MapAssaysDto(
                panelDto,
                version,
                [
                    AssayCategory.Category0,
                    AssayCategory.Category1
                ]).Cast<Assay>().ToList(),
            ExcludedAssays = MapAssaysDto(panelDto, version, [AssayCategory.Category2, AssayCategory.Category3])
                .Cast<Assay>().ToList(),
            UndefinedAssays = MapAssaysDto(panelDto, version, null),
            ProductType = ConvertProductType(panelDto.ProductType),
            Name = panelDto.Name,
            PanelId = new PanelId(panelDto.PanelId),
            PanelVersion = version,
            SourceFileName = Path.GetFileNameWithoutExtension(panelDto.SourceFileFullPath),
            SourceFileFullPath = panelDto.SourceFileFullPath,
            NormalizationType = GetNormalizationType(panelDto.NormalizationType),
            IsSystemPanel = panelDto.IsSystemPanel
        };

        return panel;
    }
    /// <summary>
    /// Upper-casing first means "abs_q" and "Abs_Q" both give AbsQ. Any other text throws, which
    /// aborts Init, MapPanelInfo and every caller built on them.
    /// </summary>
    private static NormalizationType GetNormalizationType(string normalizationType)
    {
        return normalizationType.ToUpper() switch
        {
            "ABS_Q" => NormalizationType.AbsQ,
            "REL_Q" => NormalizationType.RelQ,
            _ => throw new ArgumentOutOfRangeException(normalizationType, "Invalid normalization type.")
        };
    }

    /// <summary>
    /// The short-name test sits inside the inner Any, so a panel qualifies only if it has the short
    /// name and at least one datafile has the requested version. If no panel qualifies, a
    /// SignatureException is raised.
    /// </summary>
    public PanelId GetPanelId(PanelShortName panelShortName, PanelVersion version)
    {
        var panelDto = _panelDtoRepo.All.FirstOrDefault(panel =>
            panel.Datafiles.Any(dataFile => dataFile.Version == version.Value && panel.SN == panelShortName.Value));
        if (panelDto == null)
        {
            throw new SignatureException($"Could not find panel with shortname {panelShortName} and version {version}");
        }
        return new PanelId(panelDto.PanelId);
    }

    /// <summary>
    /// Matches on the datafile's own PanelId and PanelVersion rather than on Version strings. The
    /// first qualifying DTO is built for the requested version.
    /// </summary>
    public Panel GetPanel(PanelId panelId, PanelVersion panelVersion)
    {
        var panelDto = _panelDtoRepo.All.FirstOrDefault(panel =>
            panel.Datafiles.Any(dataFile => dataFile.PanelId == panelId && dataFile.PanelVersion == panelVersion));
        if (panelDto is null)
        {
            throw new SignatureException($"Could not find panel ${panelId}::{panelVersion}");
        }

        return Init(panelDto, panelVersion);

    }

    /// <summary>
    /// Uses the same predicate as GetPanel, so a true result means GetPanel will find a DTO instead
    /// of throwing SignatureException.
    /// </summary>
    public bool HasPanel(PanelId panelId, PanelVersion panelVersion)
    {
        return _panelDtoRepo.All.Any(panel =>
            panel.Datafiles.Any(dataFile => dataFile.PanelId == panelId && dataFile.PanelVersion == panelVersion));
    }

    /// <summary>
    /// Uses the same filter as GetPanelId, but builds the full Panel for the version given.
    /// </summary>
    public Panel GetByShortNameAndVersion(PanelShortName panelShortName, PanelVersion version)
    {
        var panelDto =
            _panelDtoRepo.All.FirstOrDefault(panel =>
                panel.Datafiles.Any(dataFile => dataFile.Version == version.Value) && panel.SN == panelShortName.Value);
        if (panelDto is null)
        {
            throw new SignatureException($"Could not find panel with shortname {panelShortName} and version {version}");
        }

        return Init(panelDto, version);
    }

    /// <summary>
    /// The product type is compared as a raw, case-sensitive string. Only the first DTO that also
    /// has a datafile with this version is used.
    /// </summary>
    public Panel GetByProductTypeAndVersion(string productType, PanelVersion version)
    {
        var panelDto = _panelDtoRepo.All.FirstOrDefault(panel =>
            panel.Datafiles.Any(dataFile => dataFile.Version == version.Value) &&
            panel.ProductType == productType);
        if (panelDto is null)
        {
            throw new SignatureException($"Could not find panel with product type {productType} and version {version}");
        }

        return Init(panelDto, version);
    }
    /// <summary>
    /// Numeric text such as "2" also parses, to the enum value 2.
    /// </summary>
    private static ProductType ConvertProductType(string productTypeString)
    {
        // Matching ignores case, and an unrecognised or empty string gives None rather than
        // throwing.
        if (!Enum.TryParse(productTypeString, true, out ProductType productType))
        {
            return ProductType.None;
        }
        return productType;
    }

    /// <summary>
    /// Produces one PanelInfo per datafile. For example, a DTO with three datafiles gives three
    /// entries that share SN, Name and normalization type but differ in id and version.
    /// </summary>
    private static List<PanelInfo> MapPanelInfo(IEnumerable<PanelDTO> panelDtos)
    {
        var panelInfos = new List<PanelInfo>();
        foreach (var panelDto in panelDtos)
        {
            panelInfos.AddRange(panelDto.Datafiles.Select(panelVersion =>
                new PanelInfo
                {
                    Id = panelVersion.PanelId,
                    PanelVersion = panelVersion.PanelVersion,
                    ShortName = panelDto.SN,
                    Name = panelDto.Name,
                    NormalizationType = GetNormalizationType(panelDto.NormalizationType)
                }));
        }
        return panelInfos;
    }

    /// <summary>
    /// In category mode, only entries with a short name are considered. In null mode, only entries
    /// without one are considered, and each becomes a placeholder AssayBase. Entries that fit
    /// neither mode are skipped.
    /// </summary>
    private static List<AssayBase> MapAssaysDto(PanelDTO panelDto, PanelVersion version, IList<AssayCategory>? assayCategories)
    {
        // index counts every list entry, so Index is the position in the source list. displayIndex
        // counts only the assays kept, giving their zero-based rank. For example, with [A cat0, B
        // cat2, C cat1] and categories {0,1}: A gets index 0 and display 0, B is skipped, and C
        // gets index 2 and display 1.
        short index = 0;
        short displayIndex = 0;
        var assays = new List<AssayBase>();
        foreach (var assayDto in panelDto.AssaysDTO.AssayLists)
        {
            if (!string.IsNullOrEmpty(assayDto.SN) && assayCategories != null)
            {
                // Single throws if the version matches zero or several datafiles, or if the short
                // name appears zero or several times in that datafile's parameters.
                var assayParameter = panelDto.Datafiles.Single(p => p.Version == version.Value).AssayParameters.Single(ap => ap.SN == assayDto.SN);
                if (assayCategories.Contains((AssayCategory)assayParameter.Category))
                {
                    var assay = MapAssayDto(assayDto, index, displayIndex, assayParameter);
                    assays.Add(assay);
                    displayIndex++;
                }
            }
            else if (string.IsNullOrEmpty(assayDto.SN) && assayCategories == null)
            {
                // This default id is used when the DTO carries no LorlemexID.
                var lorlemexId = new LorlemexId("OID0000000");
                if (assayDto?.LorlemexID != null)
                {
                    lorlemexId = new LorlemexId(assayDto.LorlemexID);
                }
                // The category is the enum value -1, not one read from the parameters, because
                // unnamed entries have no parameter row to look up.
                var assayBase = new AssayBase
                {
                    Index = index,
                    LorlemexId = lorlemexId,
                    Category = (AssayCategory)(-1),
                };
                assays.Add(assayBase);
            }
            // This runs for skipped entries too, which keeps Index aligned with the source list.
            index++;

        }

        return assays;
    }

    /// <summary>
    /// DisplayName is one-based, so displayIndex 0 with short name "X" gives "1. X".
    /// InternalControl is derived from the same mapped AssayType.
    /// </summary>
    private static Assay MapAssayDto(AssayDTO assayDto, short index, short displayIndex, AssayParametersDTO assayParameter)
    {
        var assay = new Assay
        {
            Name = assayDto.Name,
            ShortName = assayDto.SN,
            Category = (AssayCategory)assayParameter.Category,
            UniprotId = assayDto.UniprotID,
            LorlemexId = new LorlemexId(assayDto.LorlemexID),
            Unit = assayParameter.Unit,
            Sequence = assayDto.Sequence,
            Index = index,
            DisplayIndex = displayIndex,
            DisplayName = $"{displayIndex + 1}. {assayDto.SN}",
            Bimodal = assayDto.Bimodal,
            AssayType = MapToAssayType(assayDto.AssayType),
            InternalControl = MapAssaysInternalControl(MapToAssayType(assayDto.AssayType)),
        };
        // Only Category0 and Category1 assays receive curve, normalizer, normalization and
        // sample-control data. Other categories keep the defaults of those fields.
        if ((AssayCategory)assayParameter.Category == AssayCategory.Category0 || (AssayCategory)assayParameter.Category == AssayCategory.Category1)
        {
            MapFourPlParamsDto(assay, assayParameter.FourPlParams);
            MapNormalizersDto(assay, assayParameter.Normalizers);
            MapNormalizationParamsDto(assay, assayParameter.NormalizationParams);
            MapSampleControlsDto(assay, assayParameter.SampleControls);
        }
        // This must follow MapFourPlParamsDto, because it reads the Uloq and Lloq set there, along
        // with the assay's curve parameters.
        assay.QuantifiedUloq = Statistics.Calculate4Pl(assay.Uloq, assay);
        assay.QuantifiedLloq = Statistics.Calculate4Pl(assay.Lloq, assay);
        return assay;
    }

    public List<ProductType> GetAvailableProductTypes()
    {
        // Types that fail to parse become None and are dropped here, so only recognised product
        // types are offered.
        return _panelDtoRepo.All
            .Select(panel => ConvertProductType(panel.ProductType))
            .Where(productType => productType != ProductType.None)
            .Distinct()
            .ToList();
    }

    private static bool MapAssaysInternalControl(AssayType assayType)
    {
        // True for the three incubation controls and the detection and extension controls. Assay
        // and None give false.
        return assayType == AssayType.IncCtrl || assayType == AssayType.IncCtrl1
                                              || assayType == AssayType.IncCtrl2
                                              || assayType == AssayType.DetCtrl || assayType == AssayType.ExtCtrl;
    }

    private static AssayType MapToAssayType(string assayType)
    {
        // Matching is exact and case-sensitive. Any other text gives None, which also makes
        // InternalControl false.
        return assayType switch
        {
            "assay" => AssayType.Assay,
            "inc_ctrl" => AssayType.IncCtrl,
            "inc_ctrl_1" => AssayType.IncCtrl1,
            "inc_ctrl_2" => AssayType.IncCtrl2,
            "ext_ctrl" => AssayType.ExtCtrl,
            "det_ctrl" => AssayType.DetCtrl,
            _ => AssayType.None
        };
    }

    private static void MapNormalizationParamsDto(Assay assay, NormalizationParamsDTO normalizationParams)
    {
        // When the parameters are null, FixSd, BackgroundCap and CorrectionFactor keep their
        // defaults.
        if (normalizationParams is null) return;

        assay.FixSd = normalizationParams.FixSd;
        assay.BackgroundCap = normalizationParams.BgCap;
        assay.CorrectionFactor = normalizationParams.CorrectionFactor;
    }

    private static void MapFourPlParamsDto(Assay assay, FourPlParamsDTO fourPlParams)
    {
        // When the parameters are null, the curve parameters and limits keep their defaults, and
        // Calculate4Pl later runs on those.
        if (fourPlParams is null) return;

        assay.ParameterA = fourPlParams.A;
        assay.ParameterB = fourPlParams.B;
        assay.ParameterC = fourPlParams.C;
        assay.ParameterD = fourPlParams.D;
        assay.Lloq = fourPlParams.LLOQ;
        assay.Uloq = fourPlParams.ULOQ;
    }

    private static void MapNormalizersDto(Assay assay, NormalizersDTO normalizersDto)
    {
        foreach (var normalizer in normalizersDto?.NormalizerList ?? [])
        {
            // Parsing is case-sensitive here, unlike ConvertProductType. Unknown names become
            // Undefined.
            var normalizerType = Enum.TryParse<NormalizerType>(normalizer.Type, out var type)
                ? type
                : NormalizerType.Undefined;

            Normalizer assayNormalizer = new Normalizer
            {
                Type = normalizerType,
                Use = normalizer.Use,
                PrecisionCv = normalizersDto.GetValueIfUsed(normalizer.Type)
            };

            assay.NormalizerContext.Normalizers.Add(assayNormalizer);
        }

        // Adds an unused NaN entry for each type in NormalizerTypes.All that is still absent. A
        // null DTO therefore yields only filler entries.
        foreach (var type in NormalizerTypes.All)
        {
            // This is re-evaluated on each pass, so filler entries added earlier count as present
            // and no type is added twice.
            var normalizerTypes = assay.NormalizerContext.Normalizers.Select(n => n.Type);

            if (normalizerTypes.Contains(type))
                continue;

            assay.NormalizerContext.Normalizers.Add(new Normalizer
            {
                Type = type,
                Use = false,
                PrecisionCv = double.NaN,
            });
        }
    }

    private static void MapSampleControlsDto(Assay assay, SampleControlsDTO sampleControlsDto)
    {
        if (sampleControlsDto is not null)
        {
            foreach (var sampleControl in sampleControlsDto.SampleControlList)
            {
                // Unknown type text falls back to Sample. If two entries both become Sample, both
                // are kept.
                var sampleControlType = Enum.TryParse<SampleControlType>(sampleControl.Type, out var type)
                    ? type
                    : SampleControlType.Sample;

                SampleControl assayNormalizer = new SampleControl
                {
                    Type = sampleControlType,
                    Use = sampleControl.Use,
                    AccuracyMedian = sampleControl.AccuracyMedian,
                    AccuracyDiff = sampleControl.AccuracyDiff,
                    PrecisionCv = sampleControl.PrecisionCv
                };

                assay.SampleControlContext.SampleControls.Add(assayNormalizer);
            }
        }
        else
        {
            // Missing is set only when the whole DTO is null. The filler loop below still runs in
            // that case.
            assay.SampleControlContext.Missing = true;
        }

        // Just to make sure the qc check goes true for all instead of exceptions.
        foreach (var type in SampleControlTypes.All)
        {
            var sampleControlTypes = assay.SampleControlContext.SampleControls.Select(n => n.Type);

            if (sampleControlTypes.Contains(type))
                continue;

            assay.SampleControlContext.SampleControls.Add(new SampleControl
            {
                Type = type,
                Use = false,
                AccuracyMedian = double.NaN,
                AccuracyDiff = double.NaN,
                PrecisionCv = double.NaN,
            });
        }
    }

    public List<PanelInfo> GetAllSystemPanelInfoByType(ProductType productType)
    {
        var systemPanels = _panelDtoRepo.All.Where(panel =>
            panel.IsSystemPanel && panel.ProductType == productType.GetDisplayName().ToUpperInvariant());
        return MapPanelInfo(systemPanels);
    }

    public List<PanelInfo> GetAllPanelInfoByType(ProductType productType)
    {
        // This uses the same product-type match as the system-panel query, without the system
        // filter.
        var systemPanels = _panelDtoRepo.All.Where(panel =>
            panel.ProductType == productType.GetDisplayName().ToUpperInvariant());
        return MapPanelInfo(systemPanels);
    }

    public List<PanelInfo> GetAllPanelInfo()
    {
        return MapPanelInfo(_panelDtoRepo.All);
    }

    public List<PanelInfo> GetAllUserPanelInfoByType(ProductType productType)
    {
        var systemPanels = _panelDtoRepo.All.Where(panel =>
            panel.IsSystemPanel == false && panel.ProductType == productType.GetDisplayName().ToUpperInvariant());
        return MapPanelInfo(systemPanels);
    }

    public List<Panel> GetAllPanels()
    {
        // Builds one Panel per datafile by passing each datafile's Version to Init. A single bad
        // DTO makes the whole call throw.
        var allPanels = new List<Panel>();
        foreach (var panelDto in _panelDtoRepo.All)
        {
            allPanels.AddRange(panelDto.Datafiles.Select(datafile =>
                Init(panelDto, new PanelVersion(datafile.Version))));
        }

        return allPanels;
    }
}

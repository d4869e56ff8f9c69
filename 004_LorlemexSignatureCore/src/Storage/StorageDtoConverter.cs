/*
 * Converts between the storage DTOs and the core domain objects, in both directions. Loading
 * starts from the project DTO: it builds the Project, loads its information and selected panels,
 * then converts each plate DTO against that project, and only then initialises the checksum. While
 * a plate is converted, its panel is resolved from the project and used to rebuild samples and
 * data points. It can also fill in the project's product type. Saving goes the other way, with the
 * project and its plates flattened separately. The amplification-curve and raw probe DTOs are
 * turned into per-well, per-assay lookups for one plate.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.domain.enumerations;
using Lorlemex.Signature.Core.Domain;
using Lorlemex.Signature.Storage.extensions;
using AuditItem = Lorlemex.Signature.Common.AuditItem;
using Dto = Lorlemex.Signature.Storage.Dto;
using ManualQcState = Lorlemex.Signature.Common.DataModel.ManualQcState;
using Panel = Lorlemex.Signature.Common.domain.DataModel.Panel;
using Project = Lorlemex.Signature.Core.Project;
using User = Lorlemex.Signature.Common.User;

namespace Lorlemex.Signature.Core.Storage;

public static class StorageDtoConverter
{
    public static Project Into(
        this Dto.Project project,
        string studyPath,
        Common.Services.PanelService.IPanelService panelService,
        IEnumerable<Dto.Plate> plates
    )
    {
        // History is converted first because it goes into the Project constructor, which is called
        // with import: true.
        Common.domain.History history = project.History.Into();

        var result = new Project(
            studyPath,
            panelService,
            project.ProductType,
            project.Name,
            history: history,
            import: true
        );

        // This must come before the plate loop: each plate conversion asks the project for the
        // panel with its PanelId, and the selected panels are handed over here.
        result.LoadProjectInformation(
            project.SampleMatrix,
            project.NormalizationMethod,
            project.ReportInformation.CustomerName,
            project.ReportInformation.CustomerEmail,
            project.ReportInformation.BusinessDevelopmentManagerName,
            project.ReportInformation.BusinessDevelopmentManagerEmail,
            project.ReportInformation.AnalysisLabName,
            project.ReportInformation.AnalysisLabEmail,
            project.ReportInformation.Comment,
            project.ReportInformation.ReportComment,
            project.ReportInformation.AnalysisReportGenerated,
            project.Migration202Verified,
            project.PlateLayouts,
            project.PlateChecksums,
            project.SelectedPanels
        );

        // Plates are added in the order the caller supplies them, and each conversion may set the
        // project's product type.
        foreach (Dto.Plate plate1 in plates)
        {
            result.Plates.Add(plate1.Into(result));
        }

        // Runs only once every plate is in result.Plates.
        result.InitChecksum();

        return result;
    }

    /// <summary>
    /// Keeps the audit items in their stored order.
    /// </summary>
    private static Common.domain.History Into(this Dto.History history)
    {
        return new Common.domain.History(
            history.AuditItems
                .Select(item => item.Into())
                .ToList()
        );
    }

    /// <summary>
    /// The user is rebuilt from the stored id and name pair, which Into(AuditItem) writes back out
    /// when saving.
    /// </summary>
    private static AuditItem Into(this Dto.AuditItem auditItem)
    {
        AuditItem result = new()
        {
            AuditReason = auditItem.Reason,
            TimeStamp = auditItem.Timestamp,
            User = new User(auditItem.UserId, auditItem.Username),
            SoftwareVersion = auditItem.SoftwareVersion,
            AuditAction = auditItem.AuditAction,
            PanelDataArchiveFileNames = auditItem.PanelDataArchiveFileNames
        };

        return result;
    }

    /// <summary>
    /// Plates are not part of the project DTO; each one is saved through Into(Plate).
    /// SelectedPanels is copied into a new dictionary, so later changes to the project's selection
    /// do not alter the DTO's dictionary.
    /// </summary>
    public static Dto.Project Into(this Project project)
    {
        Dto.History history = project.GetHistory().Into();
        Dto.Project result = new()
        {
            Id = project.Id,
            Name = project.Name,
            ProductType = project.ProductType,
            SampleMatrix = project.SampleMatrix,
            NormalizationMethod = project.NormalizationMethod,
            History = history,
            ReportInformation = new Dto.ReportInformation()
            {
                CustomerName = project.CustomerName,
                CustomerEmail = project.CustomerEmail,
                BusinessDevelopmentManagerName = project.BusinessDevelopmentManagerName,
                BusinessDevelopmentManagerEmail = project.BusinessDevelopmentManagerEmail,
                AnalysisLabName = project.AnalysisLabName,
                AnalysisLabEmail = project.AnalysisLabEmail,
                Comment = project.Comment,
                ReportComment = project.ReportComment,
                AnalysisReportGenerated = project.AnalysisReportGenerated
            },
            Migration202Verified = project.Migration202Verified,
            PlateLayouts = project.PlateLayouts,
            PlateChecksums = project.PlateChecksums,
            SelectedPanels = project.SelectedPanels.ToDictionary(x => x.Key, x => x.Value)
        };

        return result;
    }

    private static Dto.History Into(this IHistory history)
    {
        return new Dto.History
        {
            AuditItems = history.GetAllItems
                .Select(item => item.Into())
                .ToList()
        };
    }

    /// <summary>
    /// Mirror of the loading conversion: the user is split back into UserId and Username.
    /// </summary>
    private static Dto.AuditItem Into(this AuditItem item)
    {
        Dto.AuditItem result = new()
        {
            Timestamp = item.TimeStamp,
            UserId = item.User.Id,
            Username = item.User.Name,
            Reason = item.AuditReason,
            SoftwareVersion = item.SoftwareVersion,
            AuditAction = item.AuditAction,
            PanelDataArchiveFileNames = item.PanelDataArchiveFileNames
        };

        return result;
    }

    private static Plate Into(this Dto.Plate plate, Project project)
    {
        // This panel is looked up once and reused for the data status, SetPanel, the product type
        // and every data point's assay lookup.
        Panel panel = project.GetSelectedPanel(plate.PlateInformation.PanelId);
        if (plate.HasAllDatapoints == DataStatus.Unknown)
        {
            // Set data status of "legacy" projects imported without DataImport input config.
            plate.SetDataStatus(panel);
        }

        var result = new Plate
        {
            HasAllDatapoints = plate.HasAllDatapoints,
            Id = plate.Id,
            AmpCurvesChecksum = plate.Checksums.AmplificationCurves,
            RawProbeFamChecksum = plate.Checksums.RawProbeFam,
            PlateSplitType = plate.PlateInformation.PlateSplitType,
            PanelLotId = plate.PlateInformation.PanelLotId,
            PlateId = plate.PlateInformation.PlateId,
            RerunOf = plate.PlateInformation.RerunOf,
            FluidigmFile = plate.PlateInformation.FluidigmFile,
            UserExcluded = plate.PlateQcInformation.UserExcluded,
            UserExcludedReason = plate.PlateQcInformation.UserExcludedReason,
            ReviewComments = plate.PlateQcInformation.ReviewComments,
            RunDate = plate.RunMetadata.RunDate,
            ChipBarcode = plate.RunMetadata.ChipBarcode,
            RunName = plate.RunMetadata.RunName,
            InstrumentName = plate.RunMetadata.InstrumentName,
            RunUser = plate.RunMetadata.User,
            IfcType = plate.IfcType
        };

        // The two QC review values go in through LoadQcReviewed rather than the initializer.
        result.LoadQcReviewed(
            plate.PlateQcInformation.QcReviewComplete,
            plate.PlateQcInformation.QcReviewCompletedBy
        );

        result.SetPanel(panel);

        // Fills the project's product type only while it is still None, so the first plate
        // converted decides it. For example, if plate A's panel has type X and plate B's has Y,
        // the project ends up with X.
        SetProjectProductTypeFromPlate(project, panel);

        // Each sample gets its own new list of data points resolved against this plate's panel;
        // SampleQcWarn and SampleQcFail are not set here.
        result.Samples = plate.Samples
            .Select(s => new Sample(ReadDataPoints(s, panel))
                {
                    SampleId = s.SampleId,
                    WellIndex = s.WellIndex,
                    IfcInlet = s.IfcInlet,
                    IfcInletChipOrder = s.IfcInletChipOrder,
                    Type = s.SampleType
                }
            )
            .ToList();
        // Applied last, once the panel and samples are in place.
        result.UpdateManualQcState(plate.ManualQcState);

        return result;
    }

    private static void SetProjectProductTypeFromPlate(
        Project currentProject,
        Panel panel
    )
    {
        if (currentProject.ProductType == ProductType.None)
        {
            currentProject.ProductType = panel.ProductType;
        }
    }

    /// <summary>
    /// Keeps the stored order; a sample with no data points gets an empty list.
    /// </summary>
    private static List<DataPoint> ReadDataPoints(this Dto.Sample sample, Panel panel)
    {
        var result = new List<DataPoint>();

        foreach (Dto.Datapoint datapoint in sample.DataPoints)
        {
            DataPoint dataPoint = datapoint.Into(panel);
            result.Add(dataPoint);
        }

        return result;
    }

    /// <summary>
    /// When the stored LorlemexId is exactly "OID0000000", the assay is found by its AssayIndex in
    /// the panel; any other id is looked up by id. For example, a point with that id and AssayIndex
    /// 5 gets the panel's assay at index 5.
    /// </summary>
    private static DataPoint Into(this Dto.Datapoint datapoint, Panel panel)
    {
        var result = new DataPoint
        {
            CtRaw = datapoint.CtRaw,
            QualityResult = datapoint.QualityResult,
            Assay = datapoint.LorlemexId.Value == "OID0000000"
                ? panel.GetAssayByIndex(datapoint.AssayIndex)
                : panel.GetAssayFromLorlemexId(datapoint.LorlemexId)
        };
        return result;
    }

    /// <summary>
    /// Passing true to GetAllDataPoints stores points of every assay category, not only Category0
    /// and Category1. Both the assay index and the LorlemexId are written, so loading can resolve
    /// the assay either way.
    /// </summary>
    public static Dto.Plate Into(this Plate plate)
    {
        var result = new Dto.Plate
        {
            HasAllDatapoints = plate.HasAllDatapoints,
            Id = plate.Id,
            Checksums = new Dto.Checksums
            {
                AmplificationCurves = plate.AmpCurvesChecksum,
                RawProbeFam = plate.RawProbeFamChecksum
            },
            PlateInformation = new Dto.PlateInformation
            {
                PlateSplitType = plate.PlateSplitType,
                PanelId = plate.PanelId,
                PanelLotId = plate.PanelLotId,
                PlateId = plate.PlateId,
                RerunOf = plate.RerunOf,
                FluidigmFile = plate.FluidigmFile
            },
            PlateQcInformation = new Dto.PlateQcInformation
            {
                UserExcluded = plate.UserExcluded,
                UserExcludedReason = plate.UserExcludedReason,
                QcReviewComplete = plate.QcReviewComplete,
                QcReviewCompletedBy = plate.QcReviewCompletedBy,
                ReviewComments = plate.ReviewComments
            },
            ManualQcState = plate.GetManualQcState(false),
            RunMetadata = new Dto.RunMetadata
            {
                RunDate = plate.RunDate,
                ChipBarcode = plate.ChipBarcode,
                RunName = plate.RunName,
                InstrumentName = plate.InstrumentName,
                User = plate.RunUser
            },
            Samples = plate.Samples
                .Select(sample => new Dto.Sample
                {
                    SampleId = sample.SampleId,
                    SampleType = sample.Type,
                    WellIndex = sample.WellIndex,
                    IfcInlet = sample.IfcInlet,
                    IfcInletChipOrder = sample.IfcInletChipOrder,
                    DataPoints = sample.GetAllDataPoints(true)
                        .Select(dp => new Dto.Datapoint
                        {
                            AssayIndex = dp.Assay.Index,
                            LorlemexId = dp.Assay.LorlemexId,
                            CtRaw = dp.CtRaw,
                            QualityResult = dp.QualityResult
                        })
                        .ToList()
                })
                .ToList(),
            IfcType = plate.IfcType
        };

        return result;
    }

    /// <summary>
    /// The plate id check runs before any sample is read, and a mismatch throws ArgumentException.
    /// Dictionary.Add throws if a well index appears twice, or an assay index twice within one
    /// well. For example, well 1 with assays 0 and 1 gives samples[1] = {0: curve, 1: curve}.
    /// </summary>
    public static PlateAmplificationCurves Into(
        this Dto.AmpCurvePlate ampCurvePlate,
        Plate plate)
    {
        RunUnitId runUnitId = ampCurvePlate.Id;
        var samples = new Dictionary<WellIndex, Dictionary<AssayIndex, AmplificationCurve>>();

        if (runUnitId != plate.Id)
        {
            throw new ArgumentException(
                "Cannot annotate amplification curve samples from a plate with another plate id");
        }

        foreach (var sample in ampCurvePlate.Samples)
        {
            samples.Add(sample.WellIndex, new Dictionary<AssayIndex, AmplificationCurve>());

            foreach (var datapoint in sample.Datapoints)
            {
                AssayIndex assayIndex = datapoint.AssayIndex;
                AmplificationCurve curve = new(datapoint.CurveValues);

                samples[sample.WellIndex].Add(assayIndex, curve);
            }
        }

        return new PlateAmplificationCurves(runUnitId, samples);
    }

    /// <summary>
    /// Same shape and rules as the amplification-curve conversion, with the same id check and
    /// duplicate handling, but each entry holds the datapoint's Values as a RawProbeFam.
    /// </summary>
    public static PlateRawProbeFam Into(this Dto.RawProbeFamPlate rawProbeFamPlate, Plate plate)
    {
        RunUnitId runUnitId = rawProbeFamPlate.Id;
        var samples = new Dictionary<WellIndex, Dictionary<AssayIndex, RawProbeFam>>();

        if (runUnitId != plate.Id)
        {
            throw new ArgumentException("Cannot annotate raw data samples from a plate with another plate id");
        }

        foreach (var sample in rawProbeFamPlate.Samples)
        {
            samples.Add(sample.WellIndex, new Dictionary<AssayIndex, RawProbeFam>());

            foreach (var datapoint in sample.Datapoints)
            {
                AssayIndex assayIndex = datapoint.AssayIndex;
                RawProbeFam raw = new(datapoint.Values);

                samples[sample.WellIndex].Add(assayIndex, raw);
            }
        }

        return new PlateRawProbeFam(runUnitId, samples);
    }
}

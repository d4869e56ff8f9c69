/*
 * Converts stored plate records between the protobuf message types under Proto and the Dto types
 * used elsewhere, in both directions. Each direction has one internal entry point for the whole
 * plate. That entry point hands each nested part (checksums, plate information, QC information,
 * manual QC state, run metadata, samples and their datapoints) to a private Into overload, which
 * is chosen by the type of its argument. Enums are stored as their name strings and parsed back on
 * load. Typed ids are unwrapped to their Value on save and wrapped again on load. A missing inlet
 * and an empty datapoint id are mapped to and from sentinel values.
 */
using System;
using System.Linq;
using Google.Protobuf.WellKnownTypes;
using Lorlemex.Signature.Common.DataModel;

namespace Lorlemex.Signature.Storage;

internal static class PlateConverters
{
    /// <summary>
    /// Rebuilds a Dto.Plate from a stored message. A malformed Id makes Guid.Parse throw. An
    /// unknown IfcType name also throws, and this parse is case-sensitive, while the nested enum
    /// parses ignore case. An empty IfcType, the proto3 default for an unset string, loads as
    /// Biomark. HasAllDatapoints is cast straight from the stored int, so the stored numbers must
    /// match the DataStatus enum values.
    /// </summary>
    internal static Dto.Plate Into(this Proto.Plate plate)
    {
        return new Dto.Plate
        {
            Id = new Common.RunUnitId(Guid.Parse(plate.Id)),
            Checksums = plate.Checksums.Into(),
            PlateInformation = plate.PlateInformation.Into(),
            PlateQcInformation = plate.PlateQcInformation.Into(),
            ManualQcState = plate.ManualQcState.Into(),
            RunMetadata = plate.RunMetadata.Into(),
            Samples = plate.Samples.Select(x => x.Into()).ToList(),
            IfcType = string.IsNullOrEmpty(plate.IfcType)
                ? Common.IfcType.Biomark
                : System.Enum.Parse<Common.IfcType>(plate.IfcType),
            HasAllDatapoints = (Common.domain.enumerations.DataStatus)plate.HasAllDatapoints
        };
    }

    private static Dto.Checksums Into(this Proto.Checksums checksums)

    {
        return new Dto.Checksums
        {
            AmplificationCurves = checksums.AmplificationCurves,
            RawProbeFam = checksums.RawProbeFam
        };
    }

    /// <summary>
    /// PlateSplitType is parsed ignoring case, so a stored name that differs only in case still
    /// loads. An unknown name throws.
    /// </summary>
    private static Dto.PlateInformation Into(this Proto.PlateInformation plateInformation)
    {
        return new Dto.PlateInformation
        {
            PlateId = new Common.PlateId(plateInformation.PlateId),
            PanelId = new Common.PanelId(plateInformation.PanelId),
            PanelLotId = plateInformation.PanelLotId,
            RerunOf = new Common.RerunOf(plateInformation.RerunOf),
            FluidigmFile = plateInformation.FluidigmFile,
            PlateSplitType = System.Enum.Parse<Common.PlateSplitType>(plateInformation.PlateSplitType, true)
        };
    }

    private static Dto.PlateQcInformation Into(this Proto.PlateQcInformation plateQcInformation)
    {
        return new Dto.PlateQcInformation
        {
            UserExcluded = plateQcInformation.UserExcluded,
            UserExcludedReason = plateQcInformation.UserExcludedReason,
            QcReviewComplete = plateQcInformation.QcReviewComplete,
            QcReviewCompletedBy = plateQcInformation.QcReviewCompletedBy,
            ReviewComments = plateQcInformation.ReviewComments
        };
    }

    /// <summary>
    /// Rebuilds the three lookup tables from their repeated entries. ToDictionary throws if two
    /// entries share a key, for example two assay entries with the same LorlemexId. Datapoint
    /// entries are keyed by the (WellIndex, LorlemexId) tuple, which the save side splits into two
    /// separate fields.
    /// </summary>
    private static ManualQcState Into(this Proto.ManualQcState state)
    {
        return new ManualQcState
        {
            Assays = state.Assays.ToDictionary(
                x => new Common.LorlemexId(x.LorlemexId),
                x => new ManualQcEntry
                {
                    Flag = System.Enum.Parse<Common.ManualQcFlag>(x.Flag, true),
                    Reason = x.Reason
                }),
            Samples = state.Samples.ToDictionary(
                x => new Common.WellIndex(x.WellIndex),
                x => new ManualQcEntry
                {
                    Flag = System.Enum.Parse<Common.ManualQcFlag>(x.Flag, true),
                    Reason = x.Reason
                }),
            DataPoints = state.Datapoints.ToDictionary(
                x => (new Common.WellIndex(x.WellIndex), new Common.LorlemexId(x.LorlemexId)),
                x => new ManualQcEntry
                {
                    Flag = System.Enum.Parse<Common.ManualQcFlag>(x.Flag, true),
                    Reason = x.Reason
                })
        };
    }

    /// <summary>
    /// ToDateTime on a protobuf Timestamp returns a DateTime in UTC.
    /// </summary>
    private static Dto.RunMetadata Into(this Proto.RunMetadata runMetadata)
    {
        return new Dto.RunMetadata
        {
            RunDate = runMetadata.RunDate.ToDateTime(),
            ChipBarcode = runMetadata.ChipBarcode,
            RunName = runMetadata.RunName,
            InstrumentName = runMetadata.InstrumentName,
            User = runMetadata.User
        };
    }


    /// <summary>
    /// A stored inlet value of 0 means no inlet and becomes null. The save side writes null back as
    /// 0, so the two directions map null and 0 onto each other. IfcInletChipOrder is wrapped in the
    /// same IfcInlet type.
    /// </summary>
    private static Dto.Sample Into(this Proto.Sample sample)

    {
        return new Dto.Sample
        {
            SampleId = new Common.SampleId(sample.Id),
            SampleType = System.Enum.Parse<Common.SampleType>(sample.SampleType, true),
            WellIndex = new Common.WellIndex(sample.WellIndex),
            IfcInlet = sample.IfcInlet == 0 ? null : new Common.IfcInlet(sample.IfcInlet),
            IfcInletChipOrder = sample.IfcInletChipOrder == 0 ? null : new Common.IfcInlet(sample.IfcInletChipOrder),
            DataPoints = sample.Datapoints.Select(x => x.Into()).ToList()
        };
    }

    // Data input may provide datapoint with empty LorlemexId, but C# class LorlemexId is non nullable, so we have to check for this
    private static Dto.Datapoint Into(this Proto.Datapoint dataPoint)
    {
        // The placeholder "OID0000000" stands in for an empty stored LorlemexId; the reverse
        // converter turns it back into "", so a real id equal to the placeholder would also be
        // saved as empty.
        return new Dto.Datapoint
        {
            LorlemexId = new Common.LorlemexId(dataPoint.LorlemexId == "" ? "OID0000000" : dataPoint.LorlemexId),
            CtRaw = dataPoint.CtRaw,
            QualityResult = System.Enum.Parse<Common.QualityResult>(dataPoint.QualityResult, true),
            AssayIndex = dataPoint.AssayIndex
        };
    }


    /// <summary>
    /// Saves enums with ToString, which gives the enum names that the loader parses back. The Guid
    /// inside Id is written as a string that Guid.Parse reads on load.
    /// </summary>
    internal static Proto.Plate Into(this Dto.Plate plate)
    {
        var ret = new Proto.Plate
        {
            Id = plate.Id.ToString(),
            Checksums = plate.Checksums.Into(),
            PlateInformation = plate.PlateInformation.Into(),
            PlateQcInformation = plate.PlateQcInformation.Into(),
            ManualQcState = plate.ManualQcState.Into(),
            RunMetadata = plate.RunMetadata.Into(),
            IfcType = plate.IfcType.ToString(),
            HasAllDatapoints = (int)plate.HasAllDatapoints
        };
        // Repeated fields in generated protobuf classes are get-only, so the samples are appended
        // after the message is built rather than set in the initializer.
        ret.Samples.AddRange(plate.Samples.Select(x => x.Into()));
        return ret;
    }

    private static Proto.Checksums Into(this Dto.Checksums checksums)

    {
        return new Proto.Checksums
        {
            AmplificationCurves = checksums.AmplificationCurves,
            RawProbeFam = checksums.RawProbeFam,
        };
    }

    /// <summary>
    /// PanelLotId is replaced with an empty string when null, because protobuf string setters
    /// reject null. On load the empty string is kept as it is and does not become null again.
    /// </summary>
    private static Proto.PlateInformation Into(this Dto.PlateInformation plateInformation)
    {
        return new Proto.PlateInformation
        {
            PlateId = plateInformation.PlateId.Value,
            PanelId = plateInformation.PanelId.Value,
            PanelLotId = plateInformation.PanelLotId ?? "",
            RerunOf = plateInformation.RerunOf.Value,
            FluidigmFile = plateInformation.FluidigmFile,
            PlateSplitType = plateInformation.PlateSplitType.ToString()
        };
    }

    private static Proto.PlateQcInformation Into(this Dto.PlateQcInformation plateQcInformation)
    {
        return new Proto.PlateQcInformation
        {
            UserExcluded = plateQcInformation.UserExcluded,
            UserExcludedReason = plateQcInformation.UserExcludedReason,
            QcReviewComplete = plateQcInformation.QcReviewComplete,
            QcReviewCompletedBy = plateQcInformation.QcReviewCompletedBy,
            ReviewComments = plateQcInformation.ReviewComments
        };
    }

    private static Proto.ManualQcState Into(this ManualQcState state)
    {
        // Flattens each dictionary into its repeated field in the dictionary's enumeration order.
        // The loader rebuilds dictionaries, so that order is not relied on.
        var ret = new Proto.ManualQcState();
        ret.Assays.AddRange(state.Assays.Select(x => new Proto.ManualAssayQcEntry
        {
            LorlemexId = x.Key.Value,
            Flag = x.Value.Flag.ToString(),
            Reason = x.Value.Reason
        }));
        ret.Samples.AddRange(state.Samples.Select(x => new Proto.ManualSampleQcEntry
        {
            WellIndex = x.Key.Value,
            Flag = x.Value.Flag.ToString(),
            Reason = x.Value.Reason
        }));
        // Each key is a (WellIndex, LorlemexId) tuple; both parts are written out so the pair can
        // be rebuilt as the dictionary key on load.
        foreach (var item in state.DataPoints)
            ret.Datapoints.Add(new Proto.ManualDatapointQcEntry
            {
                WellIndex = item.Key.Item1.Value,
                LorlemexId = item.Key.Item2.Value,
                Flag = item.Value.Flag.ToString(),
                Reason = item.Value.Reason
            });

        return ret;
    }

    /// <summary>
    /// Timestamp.FromDateTime throws unless the DateTime's Kind is Utc, so RunDate must be in UTC
    /// before saving. Dates loaded by the converter above already are.
    /// </summary>
    private static Proto.RunMetadata Into(this Dto.RunMetadata runMetadata)
    {
        return new Proto.RunMetadata
        {
            RunDate = Timestamp.FromDateTime(runMetadata.RunDate),
            ChipBarcode = runMetadata.ChipBarcode,
            RunName = runMetadata.RunName,
            InstrumentName = runMetadata.InstrumentName,
            User = runMetadata.User
        };
    }

    /// <summary>
    /// A null inlet is written as 0, which the loader reads back as null. Datapoints are appended
    /// after construction because the repeated field is get-only, as with the plate's samples.
    /// </summary>
    private static Proto.Sample Into(this Dto.Sample sample)

    {
        var ret = new Proto.Sample
        {
            Id = sample.SampleId.Value,
            SampleType = sample.SampleType.ToString(),
            WellIndex = sample.WellIndex.Value,
            IfcInlet = sample.IfcInlet?.Value ?? 0,
            IfcInletChipOrder = sample.IfcInletChipOrder?.Value ?? 0
        };
        ret.Datapoints.AddRange(sample.DataPoints.Select(x => x.Into()));
        return ret;
    }

    /// <summary>
    /// QualityResult is saved by name, and the loader parses it ignoring case.
    /// </summary>
    private static Proto.Datapoint Into(this Dto.Datapoint dataPoint)
    {
        return new Proto.Datapoint
        {
            LorlemexId = dataPoint.LorlemexId.Value == "OID0000000"
                ? ""
                : dataPoint
                    .LorlemexId
                    .Value, // Data input may provide datapoint with empty LorlemexId, but C# class LorlemexId is non nullable, so we have to check for this
            CtRaw = dataPoint.CtRaw,
            QualityResult = dataPoint.QualityResult.ToString(),
            AssayIndex = dataPoint.AssayIndex
        };
    }
}

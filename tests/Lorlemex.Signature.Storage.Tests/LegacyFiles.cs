/*
 * Builds legacy .oaf and .npx files field by field with BinaryWriter, in the order and per-version
 * shape the legacy readers expect. It also provides a fixed Focus panel and a one-panel
 * IPanelService for the migration tests. WriteOaf writes the project header, plates, samples and
 * datapoints, then one audit entry. WriteAux, called after WriteOaf on the same writer, appends
 * the auxiliary part of an .npx. No field carries a tag, so every value must be written in exact
 * order and type; a shifted or wrongly typed field corrupts everything read after it.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Common.domain.DataModel;
using Lorlemex.Signature.Common.Services.PanelService;

namespace Lorlemex.Signature.Storage.Tests;

/// <summary>
/// Writes legacy .oaf/.npx files in the layout the Storage.Legacy readers read.
/// </summary>
internal static class LegacyFiles
{
    /// <summary>
    /// Curve and Raw are written only by WriteAux. Pass drives the failure flags and status in
    /// WriteDatapoint.
    /// </summary>
    internal record Datapoint(string Assay, float Ct, bool Pass, float[] Curve, int[] Raw);
    /// <summary>
    /// Position and SampleTypeId are written as given. In the migration tests, 2 comes out as a
    /// sample and 3 as a negative control.
    /// </summary>
    internal record Sample(string Id, int Position, int SampleTypeId, params Datapoint[] Datapoints);
    internal record Plate(string Name, int PlateType, bool RightSide, int Normalisation, params Sample[] Samples);
    internal record AuxPlate(Guid Guid, string Manifest, string Lot);

    /// <summary>
    /// The .oaf part: header texts are SampleMatrix, Comment, ReportComment, CustomerName, CustomerEmail,
    /// BDM name and email, lab name and email, PerformedBy, Reviewer. All plates use the given panel (by default "FOC" v2).
    /// </summary>
    internal static void WriteOaf(BinaryWriter w, int version, string name, string[] texts, Plate[] plates,
        string panel = "FOC", int panelVersion = 2, int productType = 3)
    {
        // The version goes first because it decides the shape of each datapoint.
        w.Write(version);
        w.Write(name);
        w.Write(productType); // Legacy ProductType, 3 is Focus
        // No count precedes the texts, so the array must hold exactly the eleven fields the
        // summary lists.
        foreach (var text in texts) w.Write(text);
        w.Write(plates.Length);
        foreach (var plate in plates)
        {
            w.Write(plate.Name);
            // The panel and its version are repeated for every plate.
            w.Write(panel);
            w.Write(panelVersion);
            w.Write(plate.PlateType);
            w.Write(plate.RightSide);
            w.Write(plate.Normalisation);
            w.Write(plate.Samples.Length);
            foreach (var sample in plate.Samples)
            {
                w.Write(sample.Id);
                w.Write(sample.Position);
                w.Write(sample.SampleTypeId);
                w.Write(sample.Datapoints.Length);
                // Datapoints are written in the sample's own order, which need not match the
                // panel's assay order.
                foreach (var d in sample.Datapoints) WriteDatapoint(w, d, version);
            }
        }
        // The trailer holds one audit entry: its reason is 1001 characters long, followed by a
        // timestamp in ticks, a user ID and a user name. The migration test expects the reason cut
        // to 1000 characters.
        w.Write(1);
        w.Write(new string('r', 1001));
        w.Write(new DateTime(2020, 3, 4).Ticks);
        w.Write("S-1-5-21");
        w.Write("olduser");
    }

    /// <summary>
    /// The layout changes with the version. Before 10, Ct and a zero go as doubles; from 10 they go
    /// as floats. Before 8 the status is an int, 0 for pass and 2 for fail; from 8 it is a bool.
    /// Zero fields follow: four doubles before 8, one double before 10, one float from 10. The
    /// failure text exists only from version 5, and a last bool only from 18. For example, version
    /// 4 writes the name, two doubles, a bool, an int, two bools and four doubles.
    /// </summary>
    private static void WriteDatapoint(BinaryWriter w, Datapoint d, int version)
    {
        w.Write(d.Assay);
        if (version < 10) { w.Write((double)d.Ct); w.Write(0.0); }
        else { w.Write(d.Ct); w.Write(0f); }
        // This flag is the inverse of Pass.
        w.Write(!d.Pass);
        if (version < 8) w.Write(d.Pass ? 0 : 2);
        else w.Write(d.Pass);
        w.Write(false);
        w.Write(false);
        if (version < 8) { w.Write(0.0); w.Write(0.0); w.Write(0.0); w.Write(0.0); }
        else if (version < 10) w.Write(0.0);
        else w.Write(0f);
        // A failing datapoint gets the text "failed", and a passing one an empty string.
        if (version > 4) w.Write(d.Pass ? "" : "failed");
        if (version > 17) w.Write(false);
    }

    /// <summary>
    /// The auxiliary part of an .npx: one aux plate per entry, each holding the curves and raw values
    /// of the given OAF plate's samples, and one manifest "M1" with an "Age" column.
    /// </summary>
    internal static void WriteAux(BinaryWriter w, DateTime reportGenerated, Plate plate, params AuxPlate[] auxPlates)
    {
        // The report time goes first as ticks, and the migration test expects it back as
        // AnalysisReportGenerated.
        w.Write(reportGenerated.Ticks);
        w.Write(auxPlates.Length);
        foreach (var aux in auxPlates)
        {
            // The Guid is written as text. The migration test uses it as the run unit ID of the
            // migrated plate.
            w.Write(aux.Guid.ToString());
            w.Write(aux.Manifest);
            w.Write(true);
            w.Write("Reviewer");
            // The time is written as UTC ticks.
            w.Write(new DateTime(2021, 6, 7, 8, 9, 10, DateTimeKind.Utc).Ticks);
            // Five strings in fixed order. The migration test reads the first back as the chip
            // barcode and the last, the lot, as the panel lot ID.
            foreach (var text in new[] { "CHIP1", "Run 1", "BX", "operator", aux.Lot }) w.Write(text);
            // The data is taken from the given OAF plate's samples, with one curve and one raw
            // array per datapoint in the datapoint order. Every aux plate repeats the same values.
            w.Write(plate.Samples.Length);
            foreach (var sample in plate.Samples)
            {
                w.Write(sample.Id);
                w.Write(sample.Datapoints.Length);
                foreach (var d in sample.Datapoints)
                {
                    w.Write(d.Curve.Length);
                    foreach (var v in d.Curve) w.Write(v);
                    w.Write(d.Raw.Length);
                    foreach (var v in d.Raw) w.Write(v);
                }
            }
        }
        // The manifest section has one manifest, M1, with one column, Age. Then comes one sample,
        // S1, whose single annotation is Age = 42. Each list is preceded by its count.
        w.Write(1);
        w.Write("M1");
        w.Write(1);
        w.Write("Age");
        w.Write(1);
        w.Write("S1");
        w.Write(1);
        w.Write("Age");
        w.Write("42");
    }

    /// <summary>
    /// The Focus panel "FOC" v2: assays A1 (index 0), A2 (1), A3 (5) and excluded X (2).
    /// </summary>
    internal static Panel FocusPanel()
    {
        // IDs are "OID0" plus the index, so index 5 gives "OID05". The index also serves as the
        // display index.
        Assay Assay(string shortName, short index) => new()
        {
            LorlemexId = new LorlemexId($"OID0{index}"), Index = index, Category = default, Name = shortName, ShortName = shortName,
            UniprotId = "", Unit = "", Sequence = null, DisplayIndex = index, DisplayName = shortName, Bimodal = false, AssayType = AssayType.Assay, InternalControl = false
        };
        // A1, A2 and A3 sit at indices 0, 1 and 5, with the excluded X at 2. Indices 3 and 4
        // belong to no assay.
        return new Panel
        {
            Name = "Focus", ShortName = "FOC", SourceFileName = "", SourceFileFullPath = "", IsSystemPanel = true,
            Assays = [Assay("A1", 0), Assay("A2", 1), Assay("A3", 5)], ExcludedAssays = [Assay("X", 2)], UndefinedAssays = [],
            ProductType = ProductType.Focus, NormalizationType = default, PanelId = new PanelId("PNL-FOC"), PanelVersion = new PanelVersion(2)
        };
    }

    /// <summary>
    /// Only GetPanelId and GetPanel answer. Every other member throws NotSupportedException, so a
    /// migration that calls any of them fails the test.
    /// </summary>
    internal class PanelService(Panel panel) : IPanelService
    {
        /// <summary>
        /// The short name and the version must both match the single panel. Otherwise the lookup
        /// fails with the short name as message.
        /// </summary>
        public PanelId GetPanelId(PanelShortName panelShortName, PanelVersion panelVersion) =>
            panelShortName.Value == panel.ShortName && panelVersion == panel.PanelVersion ? panel.PanelId : throw new KeyNotFoundException(panelShortName.Value);
        /// <summary>
        /// Only the ID is compared; the version is not checked.
        /// </summary>
        public Panel GetPanel(PanelId panelId, PanelVersion panelVersion) => panelId == panel.PanelId ? panel : throw new KeyNotFoundException(panelId.Value);
        public bool HasPanel(PanelId panelId, PanelVersion panelVersion) => throw new NotSupportedException();
        public Panel GetByProductTypeAndVersion(string productType, PanelVersion version) => throw new NotSupportedException();
        public List<string> GetAllPanelNames() => throw new NotSupportedException();
        public Panel GetByShortNameAndVersion(PanelShortName panelShortName, PanelVersion version) => throw new NotSupportedException();
        public List<PanelInfo> GetAllUserPanelInfoByType(ProductType productType) => throw new NotSupportedException();
        public List<PanelInfo> GetAllSystemPanelInfoByType(ProductType productType) => throw new NotSupportedException();
        public List<PanelInfo> GetAllPanelInfoByType(ProductType productType) => throw new NotSupportedException();
        public List<PanelInfo> GetAllPanelInfo() => throw new NotSupportedException();
        public List<Panel> GetAllPanels() => throw new NotSupportedException();
        public List<ProductType> GetAvailableProductTypes() => throw new NotSupportedException();
    }
}

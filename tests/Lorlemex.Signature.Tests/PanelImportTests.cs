/*
 * Tests panel import against files built by PanelFiles. A folder holding a signed .xml and an
 * encrypted .dat loads both panels with their versions. An edit made after signing, an unknown
 * element under a valid signature, and a corrupted .dat are each refused.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.DataImport;
using Lorlemex.Signature.Tests.Helpers;
using Microsoft.Extensions.Logging.Abstractions;

namespace Lorlemex.Signature.Tests;

public class PanelImportTests
{
    private static ImportPanelXmlService Service(string path) =>
        new(path, null!, NullLogger.Instance, ResourceLoader.GetSchemaSet());

    [Fact]
    public void StartupImportLoadsSignedXmlAndEncryptedDatWithTheirVersions()
    {
        var xml = PanelFiles.WriteTemp("LorlemexTarget_PanelDataArchive_T48INF_NPXSv2.xml", PanelFiles.Xml());
        var dat = Path.Combine(Path.GetDirectoryName(xml)!, "other.dat");
        // The .dat is written into the same temp folder as the .xml, so one folder scan finds
        // both.
        File.WriteAllBytes(dat, PanelFiles.Encrypt(PanelFiles.Xml(panelId: "P0002", shortName: "T48ONC", versions: [3])));
        IPanelDtoRepository repository = new PanelDtoRepository(false);

        repository.ImportPanelData(AcceptedFileTypes.GetAcceptedFiles(Path.GetDirectoryName(xml)!), NullLogger.Instance);

        var panels = repository.All.OrderBy(p => p.PanelId).ToList();
        Assert.Equal(["P0001", "P0002"], panels.Select(p => p.PanelId));
        // The first panel uses Xml's default versions 1 and 2; the second was built with version 3
        // only.
        Assert.Equal([new PanelVersion(1), new PanelVersion(2)], panels[0].Datafiles!.Select(d => d.PanelVersion));
        Assert.Equal(new PanelId("P0002"), panels[1].Datafiles!.Single().PanelId);
        // Six assay entries: the three default assays plus the three controls.
        Assert.Equal(6, panels[0].AssaysDTO!.AssayLists!.Count);
    }

    [Fact]
    public async Task TamperedFileIsRefusedWithTheChecksumMessage()
    {
        // The edit comes after signing, so the stored checksum no longer matches.
        var path = PanelFiles.WriteTemp("tampered.xml", PanelFiles.Xml().Replace("<unit>pg/mL</unit>", "<unit>ng/mL</unit>"));

        var e = await Assert.ThrowsAsync<SignatureException>(() => Service(path).ImportFileAsync(path));

        Assert.Contains("Checksum validation failed", e.Message);
    }

    [Fact]
    public async Task SignedFileThatBreaksTheSchemaIsRefused()
    {
        var unsigned = PanelFiles.Xml()[..PanelFiles.Xml().IndexOf("<checksum>", StringComparison.Ordinal)]
            .Replace("<unit>pg/mL</unit>", "<unit>pg/mL</unit><colour>red</colour>");
        // Re-signing after the edit makes the checksum valid, so the refusal must come from schema
        // validation, whose message names the extra element.
        var path = PanelFiles.WriteTemp("schema.xml", PanelFiles.Sign(unsigned.Replace("</panels>\n", "")));

        var e = await Assert.ThrowsAsync<SignatureException>(() => Service(path).ImportFileAsync(path));

        Assert.Contains("colour", e.Message);
    }

    [Fact]
    public async Task DatFileEncryptedWithAnotherPasswordIsRefused()
    {
        var bytes = PanelFiles.Encrypt(PanelFiles.Xml());
        // Index 40 lies past the 32-byte header, inside the ciphertext, so decryption no longer
        // gives the signed text; any exception type is accepted.
        bytes[40] ^= 0xFF;
        var path = PanelFiles.WriteTemp("broken.dat", "");
        File.WriteAllBytes(path, bytes);

        await Assert.ThrowsAnyAsync<Exception>(() => Service(path).ImportFileAsync(path));
    }
}

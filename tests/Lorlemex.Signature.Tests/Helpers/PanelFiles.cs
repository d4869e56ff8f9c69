/*
 * Builds signed panel XML for the import tests: Xml assembles the document from assays plus three
 * fixed controls, Sign appends a salted SHA-512 checksum, and Encrypt wraps text in the encrypted
 * .dat form. WriteTemp writes a file into a fresh temp folder.
 */
using System.Security.Cryptography;
using System.Text;

namespace Lorlemex.Signature.Tests.Helpers;

/// <summary>Writes panel data files in the layout the panel import reads, signed with its checksum rule.</summary>
public static class PanelFiles
{
    /// <summary>
    /// Prefixed to the text before hashing in Sign.
    /// </summary>
    public const string Salt = "CHECKSUM_SALT_PLACEHOLDER";
    /// <summary>
    /// Fed to PBKDF2 in Encrypt together with the random header.
    /// </summary>
    public const string Password = "PANEL_DATAFILE_PASSWORD_PLACEHOLDER";

    /// <summary>A panel with the given assays (short name, Lorlemex id) followed by the controls Inc Ctrl 1, Ext Ctrl and Det Ctrl.</summary>
    public static string Xml(string panelId = "P0001", string shortName = "T48INF", string productType = "TARGET48",
        int[]? versions = null, (string Sn, string Id)[]? assays = null)
    {
        versions ??= [1, 2];
        assays ??= [("IL6", "OID05001"), ("IL8", "OID05002"), ("TNF", "OID05003")];
        // Controls follow the assays, so with the defaults the panel has six entries: three
        // assays, then the three controls.
        var all = assays.Select(a => (a.Sn, a.Id, Type: "assay"))
            .Concat(new (string Sn, string Id, string Type)[] { ("Inc Ctrl 1", "OID00001", "inc_ctrl_1"), ("Ext Ctrl", "OID00002", "ext_ctrl"), ("Det Ctrl", "OID00003", "det_ctrl") })
            .ToList();
        var sb = new StringBuilder();
        sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<panels datafile_version=\"2.0\">\n");
        sb.Append($"  <panel system_panel=\"false\" panel_id=\"{panelId}\" sn=\"{shortName}\" product_type=\"{productType}\" normalization_type=\"ABS_Q\">\n");
        sb.Append($"    <name>Test panel {shortName}</name>\n    <assays count=\"{all.Count}\">\n");
        var sequence = 1;
        foreach (var a in all)
            sb.Append($"      <assay sn=\"{a.Sn}\" sequence=\"{sequence++}\" bimodal=\"false\" assay_type=\"{a.Type}\"><name>{a.Sn}</name><UniprotID>P{sequence:00000}</UniprotID><LorlemexID>{a.Id}</LorlemexID></assay>\n");
        sb.Append("    </assays>\n");
        foreach (var version in versions)
        {
            sb.Append($"    <datafile version=\"{version}\">\n");
            var first = true;
            foreach (var a in all)
            {
                // Category is 0 for assays and 1 for the three controls.
                sb.Append($"      <assay_parameters sn=\"{a.Sn}\" category=\"{(a.Type == "assay" ? 0 : 1)}\"><unit>pg/mL</unit>");
                sb.Append("<normalization_params><param type=\"fix_sd\">0.25</param><param type=\"correction_factor\">1</param><param type=\"bg_cap\">25</param></normalization_params>");
                sb.Append("<normalizers><normalizer type=\"A\" use=\"true\"><param type=\"precision_cv\">20</param></normalizer></normalizers>");
                // first is reset for each datafile, so only the first assay_parameters of every
                // version carries four_pl_params.
                if (first)
                    sb.Append("<four_pl_params><param type=\"A\">1.2</param><param type=\"B\">1</param><param type=\"C\">1</param><param type=\"D\">10</param><param type=\"lloq\">0.1</param><param type=\"uloq\">1000</param><param type=\"llod\">0.05</param></four_pl_params>");
                first = false;
                sb.Append("<sample_controls><sample_control type=\"SampleControl1\" use=\"true\"><param type=\"accuracy_median\">5.1</param><param type=\"accuracy_diff\">0.5</param><param type=\"precision_cv\">20</param></sample_control></sample_controls>");
                sb.Append("</assay_parameters>\n");
            }
            sb.Append("    </datafile>\n");
        }
        sb.Append("  </panel>\n");
        // The text ends without the closing panels tag; Sign adds it after the checksum.
        return Sign(sb.ToString());
    }

    /// <summary>Appends the checksum element: SHA-512 of the salt and the text without it, in lower-case hex.</summary>
    public static string Sign(string xmlWithoutChecksum)
    {
        // The hashed text is the salt plus the finished document as it would read without the
        // checksum element.
        var hash = SHA512.HashData(Encoding.UTF8.GetBytes(Salt + xmlWithoutChecksum + "</panels>\n"));
        return xmlWithoutChecksum + "<checksum>" + Convert.ToHexStringLower(hash) + "</checksum></panels>\n";
    }

    /// <summary>The encrypted (.dat) form: a 32-byte random header, then AES-256-CBC with key and IV derived from the password and the header.</summary>
    public static byte[] Encrypt(string text)
    {
        // The random header serves as the PBKDF2 salt, so encrypting the same text twice gives
        // different bytes.
        var header = RandomNumberGenerator.GetBytes(32);
        // Of the 48 derived bytes, the first 32 are the AES-256 key and the last 16 are the CBC
        // IV.
        var derived = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(Password), header, 50000, HashAlgorithmName.SHA1, 48);
        using var aes = Aes.Create();
        aes.Key = derived[..32];
        var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), derived[32..48], PaddingMode.PKCS7);
        return [.. header, .. cipher];
    }

    public static string WriteTemp(string fileName, string text)
    {
        // A new folder for each call keeps files from separate calls apart, and tests add sibling
        // files to the folder of the returned path.
        var folder = Directory.CreateTempSubdirectory("panels").FullName;
        var path = Path.Combine(folder, fileName);
        File.WriteAllText(path, text);
        return path;
    }
}

/*
 * Manifest file formats; None is zero and the default.
 */
namespace Lorlemex.Signature.Common;

public enum SampleManifestFileType
{
    None,
    Xlsx,
    CsvBioMark,
    CsvTargetR
}

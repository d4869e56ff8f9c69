namespace Lorlemex.Signature.Export;

/// Defines the format for writing delimited text files.
public enum CsvFormat
{
    /// Includes many details.
    Internal,

    /// Normalized gene expression per sample relative to a plate reference. Includes experimental QC information.
    ExtendedRelQ,

    /// Protein concentration values per sample, Unit. Includes experimental QC information.
    ExtendedAbsQ,

    /// Normalized gene expression per sample relative to a plate reference.
    StandardRelQ,

    /// Protein concentration values per sample, Unit.
    StandardAbsQ,

    /// Detailed QC information.
    QcSummary
}

/// To specify which quantification values to export to file.
public enum Quantification
{
    /// Export absolute quantification information
    Absolute,

    /// Export relative quantification information.
    Relative,

    /// Export both absolute and relative quantification information.
    Both
}

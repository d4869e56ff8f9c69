/*
 * Turns record lists and audit-log lists into semicolon-separated CSV with CsvHelper. Class maps
 * fix column names and order. Converters turn values into export text: they write "NA" for missing
 * or unusable values and throw on values that may not be exported. CsvExporter writes either the
 * attribute-selected record columns, after filtering and sorting, or the QC summary, and
 * LogHistoryExporter writes the audit log. Each export method disposes the writer passed to its
 * constructor, so one exporter instance can serve only a single export call.
 */
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Export.Dto;
using System.Globalization;
using System.IO;
using System.Collections.Generic;
using System;

namespace Lorlemex.Signature.Export;

/// <summary>
/// Fixes the QC summary columns in the order they are written. The two ID columns go through
/// CsvStringConverter because this export never quotes fields.
/// </summary>
public sealed class QcSummaryClassMap : ClassMap<RecordDto>
{
    public QcSummaryClassMap()
    {
        Map(m => m.SampleId).Name("SampleID").TypeConverter(new CsvStringConverter());
        Map(m => m.SampleType).Name("SampleType");
        Map(m => m.WellId).Name("WellID");
        Map(m => m.Index).Name("Index");
        Map(m => m.PlateId).Name("PlateID").TypeConverter(new CsvStringConverter());
        Map(m => m.LorlemexId).Name("LorlemexID");
        Map(m => m.UniProt).Name("UniProt");
        Map(m => m.Assay).Name("Assay");
        Map(m => m.AssayType).Name("AssayType");
        Map(m => m.Panel).Name("Panel");
        Map(m => m.PanelVersion).Name("PanelVersion");
        Map(m => m.Product).Name("Product");
        Map(m => m.SampleQc).Name("SampleQC");
        Map(m => m.AssayQc).Name("AssayQC");
        Map(m => m.RunQcStatusHuman).Name("RunQCStatusFlags");
        Map(m => m.SampleQcStatusFlagsHuman).Name("SampleQCStatusFlags");
        Map(m => m.AssayQcStatusHuman).Name("AssayQCStatusFlags");
    }
}

public sealed class LogHistoryClassMap : ClassMap<LogHistoryDto>
{
    public LogHistoryClassMap()
    {
        Map(m => m.DateTime).Name("DateTime").TypeConverter(new CustomDateConverter());
        Map(m => m.User).Name("User");
        Map(m => m.Event).Name("Event");
        Map(m => m.AuditAction).Name("AuditAction");
        Map(m => m.SoftwareVersion).Name("SoftwareVersion");
    }
}

public class CustomDateConverter : DefaultTypeConverter
{
    /// <summary>
    /// Writes "NA" for null; any other value must be a DateTime, or the cast throws.
    /// </summary>
    public override string? ConvertToString(object? value, IWriterRow row, MemberMapData memberMapData)
    {
        return value is null ? "NA" : ((DateTime)value).ToDisplayValue();
    }
}

public class CsvStringConverter : DefaultTypeConverter
{
    /// <summary>
    /// The record exports turn quoting off, so a string holding ';', a comma or a line break would
    /// split or shift columns. Such strings become "NA", as do null, empty and non-string values.
    /// For example, "P-01" is written as is, while "A;B" and "" both become "NA".
    /// </summary>
    public override string? ConvertToString(object? value, IWriterRow row, MemberMapData memberMapData)
    {
        if (value is null)
        {
            return "NA";
        }

        if (value is string content)
        {
            if (string.IsNullOrEmpty(content) ||
                content.Contains(';') ||
                content.Contains(',') ||
                content.Contains('\r') ||
                content.Contains('\n'))
            {
                return "NA";
            }
            else
            {
                return content;
            }
        }
        else
        {
            return "NA";
        }
    }
}

public class CustomDecimalConverter : DefaultTypeConverter
{
    /// <summary>
    /// Null and non-finite values become "NA". Other values are rounded to five places and always
    /// printed with five decimals, so 1.234567 gives "1.23457" and 2 gives "2.00000". The value
    /// must be a boxed double, or the cast throws.
    /// </summary>
    public override string? ConvertToString(object? value, IWriterRow row, MemberMapData memberMapData)
    {
        if (value is null || double.IsNaN((double)value) || double.IsInfinity((double)value))
        {
            return "NA";
        }

        // de-DE will add , as decimal separator if this is not set
        var nfi = new NumberFormatInfo() { NumberDecimalSeparator = "." };
        return Math.Round((double)value, 5).ToString("0.00000", nfi);
    }
}

public class RawDataFlagConverter : DefaultTypeConverter
{
    /// <summary>
    /// Null and false give "Pass"; true, or any other non-null value, gives "Flag".
    /// </summary>
    public override string? ConvertToString(object? value, IWriterRow row, MemberMapData memberMapData)
    {
        return value is null or false ? "Pass" : "Flag";
    }
}

public class CapitalizeConverter : DefaultTypeConverter
{
    /// <summary>
    /// Upper-cases strings with ToUpper; null and non-string values give "NA".
    /// </summary>
    public override string? ConvertToString(object? value, IWriterRow row, MemberMapData memberMapData)
    {
        if (value is null)
        {
            return "NA";
        }

        return value is string content ? content.ToUpper() : "NA";
    }
}

public class SampleTypeConverter : DefaultTypeConverter
{
    /// <summary>
    /// Throws for anything that is not a SampleType and for the NotUsed type, which stops the
    /// CsvHelper write. Any other type is written by its type name.
    /// </summary>
    public override string? ConvertToString(object? value, IWriterRow row, MemberMapData memberMapData)
    {
        if (value is not SampleType content)
        {
            throw new Exception("value was not an SampleType.");
        }

        if (content == SampleType.NotUsed)
        {
            throw new Exception($"SampleType: '{content.ToTypeName()}' not allowed in export.");
        }

        return content.ToTypeName();
    }
}

public class AssayTypeConverter : DefaultTypeConverter
{
    public override string? ConvertToString(object? value, IWriterRow row, MemberMapData memberMapData)
    {
        if (value is not AssayType content)
        {
            throw new Exception("value was not an AssayType.");
        }

        return content.ToTypeName();
    }
}

public class AssayCategoryConverter : DefaultTypeConverter
{
    public override string? ConvertToString(object? value, IWriterRow row, MemberMapData memberMapData)
    {
        if (value is not AssayCategory content)
        {
            throw new Exception("value was not an AssayCategory.");
        }

        // Category2 and Category3 throw; every other category is written by its type name.
        if (content is AssayCategory.Category2 or AssayCategory.Category3)
        {
            throw new Exception("Only AssayCategory 0 and 1 are allowed in export.");
        }

        return content.ToTypeName();
    }
}

public class ProductTypeConverter : DefaultTypeConverter
{
    public override string? ConvertToString(object? value, IWriterRow row, MemberMapData memberMapData)
    {
        if (value is not ProductType content)
        {
            throw new Exception("value was not a ProductType.");
        }

        return content.ToTypeName();
    }
}

public class CsvExporter
{
    private readonly TextWriter _writer;

    public CsvExporter(TextWriter writer)
    {
        _writer = writer;
    }

    /// <summary>
    /// Registers RecordClassMap, then calls IncludeAttribute&lt;T&gt; and drops the columns for the
    /// other quantification: RelQ for absolute and AbsQ for relative. Any other quantification
    /// value keeps both. Rows are then narrowed by the T instance from ObjectResolver and sorted by
    /// panel, plate, well and assay before writing.
    /// </summary>
    public void Export<T>(RecordList data, Quantification quantification) where T : RecordAttribute
    {
        var config = new CsvConfiguration(CultureInfo.InvariantCulture)
        {
            Delimiter = ";",
            ShouldQuote = _ => false
        };

        using (var textWriter = _writer)
        {
            using (var csv = new CsvWriter(textWriter, config, leaveOpen: false))
            {
                var map = new RecordClassMap();

                csv.Context.RegisterClassMap(map);

                map.IncludeAttribute<T>();

                switch (quantification)
                {
                    case Quantification.Absolute:
                        map.ExcludeAttribute<RelQ>();
                        break;

                    case Quantification.Relative:
                        map.ExcludeAttribute<AbsQ>();
                        break;
                }

                // The filter comes from the attribute type resolved for T; RecordAttribute's own
                // Filter returns the list unchanged.
                data = ObjectResolver.Current.Resolve<T>().Filter(data);

                data = RecordAttribute.Sort(data);

                csv.WriteRecords(data.Records);
            }
        }
    }


    /// <summary>
    /// Uses the same unquoted format as Export, but QcSummaryClassMap fixes the columns and
    /// QcSummary.Filter narrows the rows; no sorting is applied.
    /// </summary>
    public void ExportQcSummary(RecordList data)
    {
        var config = new CsvConfiguration(CultureInfo.InvariantCulture)
        {
            Delimiter = ";",
            ShouldQuote = args => false
        };

        using (var textWriter = _writer)
        {
            using (var csv = new CsvWriter(textWriter, config, leaveOpen: false))
            {
                csv.Context.RegisterClassMap<QcSummaryClassMap>();

                data = new QcSummary().Filter(data);

                csv.WriteRecords(data.Records);
            }
        }
    }
}

public class LogHistoryExporter
{
    private readonly TextWriter _writer;

    public LogHistoryExporter(TextWriter writer)
    {
        _writer = writer;
    }

    /// <summary>
    /// Unlike the record exports, every field is quoted, so users and events may contain ';' or
    /// line breaks without breaking rows.
    /// </summary>
    public void Export(List<LogHistoryDto> data)
    {
        var config = new CsvConfiguration(CultureInfo.InvariantCulture)
        {
            Delimiter = ";",
            ShouldQuote = _ => true
        };

        using (var textWriter = _writer)
        {
            using (var csv = new CsvWriter(textWriter, config, leaveOpen: false))
            {
                var map = new LogHistoryClassMap();

                csv.Context.RegisterClassMap(map);

                csv.WriteRecords(data);
            }
        }
    }
}

/*
 * Entry points that write a project's data to files: an analysis report, the audit-log history,
 * and CSV exports in several formats. The two desktop entry points refuse a modified project, and
 * each public method taking a file path wraps UnauthorizedAccessException and IOException into
 * SignatureException, keeping the original as inner exception. Export itself writes to any
 * TextWriter, so callers choose the destination.
 */
using System.Security.Cryptography;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Core.DataModel;
using Lorlemex.Signature.Core.Interface;
using Lorlemex.Signature.Export;
using Lorlemex.Signature.Export.Dto;

namespace Lorlemex.Signature.Core.Export;

public static class ExportUtils
{
    public static void ExportAnalysisReportFromDesktop(IProject project, string filePath, string version, string settingsFolder)
    {
        // Checked before any file is touched, so a modified project leaves the target file as it
        // was.
        if (project.IsModified)
        {
            throw new SignatureException("Project can not be in a modified state when creating an export.");
        }

        try
        {
            ExportAnalysisReport(project, filePath, version, settingsFolder);
        }
        catch (UnauthorizedAccessException e)
        {
            throw new SignatureException(e.Message, e);
        }
        catch (IOException e)
        {
            throw new SignatureException(e.Message, e);
        }
    }

    private static void ExportAnalysisReport(IProject project, string filePath, string version, string settingsFolder)
    {
        // The cast requires the concrete Project type; any other IProject implementation throws
        // InvalidCastException, which the caller's catch blocks do not wrap.
        var exporter = new ExportAnalysisReport((Project)project, filePath);
        exporter.GenerateAnalysisReportData(version, settingsFolder);
        // The written file is read back and hashed, so the audit entry records the MD5 of the
        // bytes on disk; the hash is lowercase hex without dashes, e.g. bytes 0A-1B become 0a1b.
        using (var md5 = MD5.Create())
        {
            using (var stream = File.OpenRead(filePath))
            {
                string md5Hash = BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToLowerInvariant();
                project.Audit(AuditItem.Create($"Analysis Report exported to '{filePath}' (MD5='{md5Hash}').", AuditAction.ExportAnalysisReport));
                // Set only after the audit entry, and only when generation and hashing both
                // succeeded.
                project.AnalysisReportGenerated = DateTime.UtcNow;
            }
        }
    }

    public static void ExportHistory(IProject project, string filePath)
    {
        try
        {
            // No modified-state check here; StreamWriter creates or truncates the file before the
            // audit items are converted.
            using (var writer = new StreamWriter(filePath))
            {
                var exporter = new LogHistoryExporter(writer);
                var converter = new LogHistoryDTOConverter(project.GetAuditItems());
                exporter.Export(converter.Records);
            }
        }
        catch (UnauthorizedAccessException e)
        {
            throw new SignatureException(e.Message, e);
        }
        catch (IOException e)
        {
            throw new SignatureException(e.Message, e);
        }
    }

    public static void ExportFromDesktop(IProject project, string filePath, CsvFormat format, string version)
    {
        if(project.IsModified)
        {
            throw new SignatureException("Project can not be in a modified state when creating an export.");
        }

        try
        {
            // StreamWriter creates or overwrites the file, and disposing it flushes the output
            // before the method returns.
            using (var writer = new StreamWriter(filePath))
            {
                Export(project, writer, format, version);
            }
        }
        catch (UnauthorizedAccessException e)
        {
            throw new SignatureException(e.Message, e);
        }
        catch (IOException e)
        {
            throw new SignatureException(e.Message, e);
        }
    }

    /// <summary>
    /// Internal and QC summary exports add no audit entry; the extended and standard formats
    /// each record one after a successful write.
    /// </summary>
    public static void Export(IProject project, TextWriter writer, CsvFormat format, String version)
    {
        var exporter = new CsvExporter(writer);

        // One converter serves every format; the cases differ only in row type (Internal,
        // Extended, Standard, or the QC summary) and quantification mode.
        var converter = new ExportDtoConverter(project, version);

        switch (format)
        {
            case CsvFormat.Internal:
                // Quantification.Both is used only for the Internal format.
                exporter.Export<Internal>(converter.Records, Quantification.Both);
                break;

            case CsvFormat.ExtendedAbsQ:
                exporter.Export<Extended>(converter.Records, Quantification.Absolute);
                project.Audit(AuditItem.Create("Extended data exported", AuditAction.ExportedExtended));
                break;

            case CsvFormat.ExtendedRelQ:
                exporter.Export<Extended>(converter.Records, Quantification.Relative);
                project.Audit(AuditItem.Create("Extended data exported", AuditAction.ExportedExtended));
                break;

            case CsvFormat.StandardAbsQ:
                exporter.Export<Standard>(converter.Records, Quantification.Absolute);
                project.Audit(AuditItem.Create("Standard data exported", AuditAction.ExportedStandard));
                break;

            case CsvFormat.StandardRelQ:
                exporter.Export<Standard>(converter.Records, Quantification.Relative);
                project.Audit(AuditItem.Create("Standard data exported", AuditAction.ExportedStandard));
                break;

            case CsvFormat.QcSummary:
                exporter.ExportQcSummary(converter.Records);
                break;

            default:
                // Reached for a CsvFormat value without a case; no audit entry is recorded then.
                throw new ArgumentException($"Unknown {nameof(CsvFormat)}: {format}");
        }
    }
}

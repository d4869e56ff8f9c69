/*
 * Carries one audit log row. LogHistoryClassMap writes only five of its properties, so
 * PanelDataArchiveFileNames never reaches the CSV.
 */
namespace Lorlemex.Signature.Export.Dto;

using System;
using System.Collections.Generic;

public class LogHistoryDto
{
    public DateTime DateTime { get; init; }
    public string User { get; init; }
    public string Event { get; init; }
    public string AuditAction { get; init; }
    public string SoftwareVersion { get; init; }

    public List<string> PanelDataArchiveFileNames { get; init; }
}

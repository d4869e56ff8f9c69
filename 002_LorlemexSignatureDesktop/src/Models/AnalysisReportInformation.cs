/*
 * Holds the optional customer, business development manager and analysis lab contacts plus a
 * report comment; every property is nullable and set only at initialization.
 */
using Lorlemex.Signature.Common;

namespace Lorlemex.Signature.Desktop.Models;

public class AnalysisReportInformation
{
    public Name? CustomerName { get; init; }
    public Email? CustomerEmail { get; init; }
    public Name? BusinessDevelopmentManagerName { get; init; }
    public Email? BusinessDevelopmentManagerEmail { get; init; }
    public Name? AnalysisLabName { get; init; }
    public Email? AnalysisLabEmail { get; init; }
    public Notes? ReportComment { get; init; }
}

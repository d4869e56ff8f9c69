/*
 * Plain settable record of one QC result: its text, recommendation, name and header, plus separate
 * fail, warn and pass flags.
 */
namespace Lorlemex.Signature.Desktop.Models;

public class QcResultInfo
{
    public string Result { get; set; }
    public string Recommended { get; set; }
    public string QcResultName { get; set; }
    public string QcResultHeader { get; set; }
    public bool Failed { get; set; }
    public bool Warned { get; set;}
    public bool Pass { get; set; }
}

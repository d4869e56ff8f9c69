/*
 * Holds one history entry as plain strings for date, time, user and event.
 */
namespace Lorlemex.Signature.Desktop.Models.History;

public class HistoryModel
{
    public string Date { get; set; }
    public string Time { get; set; }
    public string User { get; set; }
    public string Event { get; set; }
}

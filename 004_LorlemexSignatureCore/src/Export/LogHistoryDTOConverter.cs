/*
 * Converts audit items at construction into a list of LogHistoryDto, one record per item in input
 * order. Each record copies timestamp, reason, user name, software version and archive file names,
 * and stores the audit action as its enum name text.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Export.Dto;

namespace Lorlemex.Signature.Core.Export;

public class LogHistoryDTOConverter
{
    public List<LogHistoryDto> Records { get; }
        
    public LogHistoryDTOConverter(IEnumerable<AuditItem> eventLogDtos)
    {
        Records = Convert(eventLogDtos);
    }

    private static List<LogHistoryDto> Convert(IEnumerable<AuditItem> eventLogDtos)
    {
        var records = new List<LogHistoryDto>();
        foreach (var dto in eventLogDtos)
        {
            LogHistoryDto record = new LogHistoryDto
            {
                DateTime = dto.TimeStamp,
                Event = dto.AuditReason,
                User = dto.User.Name,
                AuditAction = dto.AuditAction.ToString(),
                SoftwareVersion = dto.SoftwareVersion,
                PanelDataArchiveFileNames = dto.PanelDataArchiveFileNames,
            };
            records.Add(record);
        }

        return records;
    }
}

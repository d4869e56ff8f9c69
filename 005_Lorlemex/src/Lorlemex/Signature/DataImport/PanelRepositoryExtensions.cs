/*
 * Helpers over IPanelDtoRepository. One imports a set of files and replaces the matching panels in
 * the repository; the other lists which incoming PanelIds already exist there.
 */
using Microsoft.Extensions.Logging;

namespace Lorlemex.Signature.DataImport
{
    public static class PanelRepositoryExtensions
    {
        public static void ImportPanelData(this IPanelDtoRepository dtoRepository, string[] panelDataFilePaths, ILogger logger)
        {
            // Every path must exist before anything is imported; an empty array passes this check.
            if (!panelDataFilePaths.All(File.Exists))
            {
                throw new ArgumentException($"Invalid Panel data file paths array: {panelDataFilePaths}");
            }
            // The checksum validator receives a null salt, and the report returned by Replace is
            // discarded.
            var importPanelXmlService = new ImportPanelXmlService(panelDataFilePaths, salt: null, logger: logger, ResourceLoader.GetSchemaSet());
            importPanelXmlService.ImportPanelDataFiles();
            dtoRepository.Replace(importPanelXmlService.GetImportedPanels());
        }

        public static List<string> CheckAlreadyExistOnes(this IPanelDtoRepository dtoRepository, IEnumerable<PanelDTO> newPanels)
        {
            List<string> conflictedPanelIds = [];
            foreach (var panel in newPanels)
            {
                // An ID repeated in newPanels is listed once for each occurrence.
                if (dtoRepository.All.Any(p => p.PanelId == panel.PanelId))
                {
                    conflictedPanelIds.Add(panel.PanelId);
                }
            }
            return conflictedPanelIds;
        }
    }
}

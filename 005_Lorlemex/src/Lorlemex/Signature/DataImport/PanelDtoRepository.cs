/*
 * Keeps the in-memory set of panels keyed by PanelId and, when copySourceToUserFolder is set,
 * mirrors each added panel's source file into the folder read from the AppContext
 * "LocalDatafilesFolder" setting. Add ignores a panel whose PanelId is already present. Replace
 * removes the old panel first and then re-adds; the old panel's copied file is deleted unless the
 * new panel was read from that same file. AddPanels and Replace both build a text report of what
 * changed. _copiedSourceFiles holds the file names copied during one call, so a file shared by
 * several panels is copied once and is not deleted later in that call.
 */
using System.Text;

namespace Lorlemex.Signature.DataImport
{
    public class PanelDtoRepository : IPanelDtoRepository
    {
        private readonly string _userAppFolder;
        private readonly bool _copySourceToUserFolder;
        /// <summary>
        /// Holds at most one panel per PanelId, because Add skips any ID already present.
        /// </summary>
        private readonly List<PanelDTO> _panelDtoRepo = [];
        /// <summary>
        /// Cleared at the start of AddPanels and Replace; only Replace returns its text.
        /// </summary>
        private readonly StringBuilder actionReport = new();
        private readonly List<string> _copiedSourceFiles = [];

        public PanelDtoRepository(bool copySourceToUserFolder = true)
        {
            _copySourceToUserFolder = copySourceToUserFolder;
            _userAppFolder = AppContext.GetData("LocalDatafilesFolder") as string;
        }

        List<PanelDTO> IPanelDtoRepository.All => _panelDtoRepo;

        public void AddPanels(IEnumerable<PanelDTO> panels)
        {
            actionReport.Clear();
            foreach (var panel in panels)
            {
                Add(panel);
            }
            _copiedSourceFiles.Clear();
        }

        private void RemovePanel(PanelDTO panel)
        {
            // Example: an old panel read from C:\in\a.xml was copied to <user folder>\a.xml;
            // replacing it with a panel from b.xml deletes <user folder>\a.xml. A file copied
            // earlier in this call, or the user-folder file itself, is kept.
            if (_copySourceToUserFolder && !_copiedSourceFiles.Contains(Path.GetFileName(panel.SourceFileFullPath)) && !IsFileFromDestinationFolder(panel.SourceFileFullPath))
            {
                RemoveFileFromUserData(Path.GetFileName(panel.SourceFileFullPath));
            }
            _panelDtoRepo.Remove(panel);
        }

        private bool IsFileFromDestinationFolder(string sourceFileFullPath)
        {
            // The user-folder path is compared case-insensitively, so a source at "<user
            // folder>\A.XML" still counts as already being there.
            var destFile = Path.Combine(_userAppFolder, Path.GetFileName(sourceFileFullPath)!);
            return sourceFileFullPath.Equals(destFile, StringComparison.OrdinalIgnoreCase);
        }

        private void RemoveFileFromUserData(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }
            try
            {
                var fullPathName = Path.Combine(_userAppFolder, fileName);
                // Delete errors are swallowed below, so RemovePanel still drops the panel from
                // memory.
                if (File.Exists(fullPathName))
                {
                    File.Delete(fullPathName);
                }
            }
            catch (Exception)
            {
                // do nothing
            }
        }

        private void Add(PanelDTO panel, string actionMessage = null)
        {
            // A duplicate PanelId is skipped silently, with no report line and no file copy.
            if (!_panelDtoRepo.Any(p => p.PanelId == panel.PanelId))
            {
                _panelDtoRepo.Add(panel);

                if (string.IsNullOrEmpty(actionMessage))
                {
                    actionReport.AppendLine($"Panel '{panel.PanelId}-{panel.Name}' Newly added.");
                    // Example: datafiles with versions 1 and 2 give "  Versions: 1, 2"; a null
                    // Datafiles gives "  Versions: ".
                    actionReport.AppendLine($"  Versions: {string.Join(", ", panel.Datafiles?.Select(d => d.Version) ?? Enumerable.Empty<int>())}");
                }
                else
                {
                    actionReport.AppendLine(actionMessage);
                }

                if (_copySourceToUserFolder)
                {
                    CopySoureFileToUserFolder(panel.SourceFileFullPath);
                }
            }
        }

        private void CopySoureFileToUserFolder(string fullPathSourceFile)
        {
            // An empty path, or a file name already copied during this call, is skipped, so a
            // shared source file is copied only once.
            if (!string.IsNullOrEmpty(fullPathSourceFile) && !_copiedSourceFiles.Contains(Path.GetFileName(fullPathSourceFile)))
            {
                try
                {
                    var destFile = Path.Combine(_userAppFolder, Path.GetFileName(fullPathSourceFile)!);
                    // A file already at its destination is not copied onto itself, and its name is
                    // not recorded.
                    if (fullPathSourceFile != destFile)
                    {
                        File.Copy(fullPathSourceFile, Path.Combine(_userAppFolder, Path.GetFileName(fullPathSourceFile)!), overwrite: true);
                        _copiedSourceFiles.Add(Path.GetFileName(fullPathSourceFile));
                    }
                }
                catch (Exception exp)
                {
                    // The panel was added to the list before this copy, so it stays there even
                    // though the copy error is rethrown.
                    throw new Exception($"Error on copying file: {fullPathSourceFile} err:{exp.Message}", exp);
                }
            }
        }

        public string Replace(IEnumerable<PanelDTO> panels)
        {
            actionReport.Clear();
            // Names from an earlier call must not stop this call from copying files or let it
            // delete them.
            _copiedSourceFiles.Clear();
            foreach (var newPanel in panels)
            {
                var oldPanel = _panelDtoRepo.FirstOrDefault(p => p.PanelId == newPanel.PanelId);

                if (oldPanel is null)
                {
                    Add(newPanel);
                }
                else
                {
                    // File names must match because RemovePanel deletes by name in the user
                    // folder, and that is the file the new panel was read from.
                    if (!string.IsNullOrEmpty(newPanel.SourceFileFullPath)
                        && string.Equals(Path.GetFileName(newPanel.SourceFileFullPath), Path.GetFileName(oldPanel.SourceFileFullPath), StringComparison.OrdinalIgnoreCase)
                        && IsFileFromDestinationFolder(newPanel.SourceFileFullPath))
                    {
                        // The new panel is read from the user-folder file itself, so that file is kept.
                        _panelDtoRepo.Remove(oldPanel);
                    }
                    else
                    {
                        RemovePanel(oldPanel);
                    }
                    // The old panel is already removed, so Add stores newPanel and logs this
                    // message instead of the version list.
                    Add(newPanel, actionMessage: $"Panel '{newPanel.PanelId}-{newPanel.Name}' Replaced with new one.");
                }
            }
            _copiedSourceFiles.Clear();
            return actionReport.ToString();
        }
    }
}

/*
 * Opens Avalonia storage-provider dialogs from a TopLevel, one per kind of file or folder the app
 * reads or writes, each with its own title and filter. The open pickers return the chosen items as
 * a list, and the save pickers return one file. The three folder pickers wrap the dialog in a
 * try/catch, pass any exception to Handle, and then return an empty read-only list.
 * ValidateProjectDirectory combines SelectProjectTargetAsync with a caller-supplied overwrite
 * check to produce a path string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Platform.Storage;
using Lorlemex.Signature.DataImport;
using Lorlemex.Signature.Desktop.Enums;

namespace Lorlemex.Signature.Desktop.Extensions;

public static class TopLevelExtensions
{
    /// <summary>
    /// Allows only one file. The accepted patterns come from AcceptedFileTypes.GetAllAsPatterns(),
    /// so the filter follows that list.
    /// </summary>
    public static async Task<IReadOnlyList<IStorageFile>> SelectPanelDataFile(this TopLevel topLevel)
    {
        ArgumentNullException.ThrowIfNull(topLevel);
        
        var storageProvider = topLevel.StorageProvider;
        var movePath = await storageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = $"Panel Data file",
            AllowMultiple = false,
            FileTypeFilter = new List<FilePickerFileType>
            {
                new("Panel Data file") { Patterns = AcceptedFileTypes.GetAllAsPatterns() }
            }
        });
        return movePath;
    }

    /// <summary>
    /// Picks one project file, filtered to the .npx, .oaf and .osp extensions.
    /// </summary>
    public static async Task<IReadOnlyList<IStorageFile>> SelectProjectFile(this TopLevel topLevel)
    {
        ArgumentNullException.ThrowIfNull(topLevel);
        var storageProvider = topLevel.StorageProvider;
        var options =  new FilePickerOpenOptions
        {
            Title = "Open Project",
            AllowMultiple = false,
            FileTypeFilter = new List<FilePickerFileType>
            {
                new("Project file") { Patterns = new [] { "*.npx", "*.oaf", "*.osp", } }
            }
        };
        var files = await storageProvider.OpenFilePickerAsync(options);
        
        return files;
    }
    
    /// <summary>
    /// Returns the picker task without awaiting it. Unlike the other open pickers, it allows
    /// several csv or xlsx manifests at once.
    /// </summary>
    public static Task<IReadOnlyList<IStorageFile>> SelectManifestFileAsync(this TopLevel topLevel)
    {
        ArgumentNullException.ThrowIfNull(topLevel);
        var storageProvider = topLevel.StorageProvider;
        return storageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = "Import sample manifest files",
            AllowMultiple = true,
            FileTypeFilter = new []
            {
                new FilePickerFileType("Manifest file")
                {
                    Patterns = new [] { "*.csv", "*.xlsx" },
                }
            }
        });
    }
    
    /// <summary>
    /// The caller decides whether several run data files may be picked.
    /// </summary>
    public static Task<IReadOnlyList<IStorageFile>> SelectRunDataFilesAsync(this TopLevel topLevel, bool allowMultiple)
    {
        ArgumentNullException.ThrowIfNull(topLevel);
        var storageProvider = topLevel.StorageProvider;
        return storageProvider.OpenFilePickerAsync(new FilePickerOpenOptions
        {
            Title = "Import run data files",
            AllowMultiple = allowMultiple,
            FileTypeFilter = new[]
            {
                new FilePickerFileType("Run data file")
                {
                    Patterns = new [] { "*.q100", "*.zip", "*.csv", "*.csvx" }
                }
            }
        });
    }

    /// <summary>
    /// The save dialog prompts before overwriting an existing file and uses xlsx as the default
    /// extension.
    /// </summary>
    public static async Task<IStorageFile?> SelectManifestTemplateFile(this TopLevel topLevel, string suggestedFileName)
    {
        ArgumentNullException.ThrowIfNull(topLevel);
        var storageProvider = topLevel.StorageProvider;
        return await storageProvider.SaveFilePickerAsync(new FilePickerSaveOptions
        {
            Title = "Export sample manifest template",
            SuggestedFileName = suggestedFileName,
            ShowOverwritePrompt = true,
            DefaultExtension = "xlsx",
        });
    }

    /// <summary>
    /// The dialog's settings all come from fileType.ToSaveOptions(projectName).
    /// </summary>
    public static Task<IStorageFile> SelectReportFileAsync(this TopLevel topLevel, FileType fileType, string projectName)
    {
        ArgumentNullException.ThrowIfNull(topLevel);
        var storageProvider = topLevel.StorageProvider;
        return storageProvider.SaveFilePickerAsync(fileType.ToSaveOptions(projectName));
    }

    /// <summary>
    /// Suggests the name HistoryLog, with a single csv file type.
    /// </summary>
    public static async Task<IStorageFile> SelectHistoryFile(this TopLevel topLevel)
    {
        ArgumentNullException.ThrowIfNull(topLevel);
        var storageProvider = topLevel.StorageProvider;
        var options = new FilePickerSaveOptions
        {
            Title = "History Export",
            SuggestedFileName = "HistoryLog",
            FileTypeChoices = new[]
            {
                new FilePickerFileType("csv")
                {
                    Patterns = new[] { "*.csv" }
                }
            }
        };
        return await storageProvider.SaveFilePickerAsync(options);
    }

    public static async Task<IReadOnlyList<IStorageFolder>> SelectProjectTargetAsync(this TopLevel topLevel)
    {
        ArgumentNullException.ThrowIfNull(topLevel);
        // The null check sits outside the try, so a null topLevel still throws
        // ArgumentNullException instead of becoming an empty list.
        try
        {
            var storageProvider = topLevel!.StorageProvider;
            IReadOnlyList<IStorageFolder> movePath = await storageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
            {
                Title = $"Select Location to Save Project",
                AllowMultiple = false
            });
            return movePath;
        }
        catch (Exception e)
        {
            e.Handle();
        }

        // Reached only after an exception has been handled. The empty list lets callers test the
        // result with Any() instead of catching.
        return new List<IStorageFolder>().AsReadOnly();
    }
    
    /// <summary>
    /// Follows the same flow as SelectProjectTargetAsync, with a title for the migrated project's
    /// location.
    /// </summary>
    public static async Task<IReadOnlyList<IStorageFolder>> SelectMigrateProjectTarget(this TopLevel topLevel)
    {
        ArgumentNullException.ThrowIfNull(topLevel);
        try
        {
            var storageProvider = topLevel!.StorageProvider;
            IReadOnlyList<IStorageFolder> movePath = await storageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
            {
                Title = $"Select Location to Save Migrated Project",
                AllowMultiple = false
            });
            return movePath; 
        }
        catch (Exception e)
        {
            e.Handle();
        }
        
        return new List<IStorageFolder>().AsReadOnly();
    }
    
    public static async Task<IReadOnlyList<IStorageFolder>> SelectManifestTemplateDirectory(this TopLevel topLevel)
    {
        ArgumentNullException.ThrowIfNull(topLevel);
        try
        {
            var storageProvider = topLevel.StorageProvider;
            return await storageProvider.OpenFolderPickerAsync(new FolderPickerOpenOptions
            {
                Title = $"Export sample manifest template",
                AllowMultiple = false,
                SuggestedFileName = string.Empty,
            });
        }
        catch (Exception e)
        {
            e.Handle();
        }
        
        return new List<IStorageFolder>().AsReadOnly();
    }

    /// <summary>
    /// Returns the local path of the first chosen folder. It returns an empty string when no folder
    /// is chosen, when the picker fails, or when checkOverwrite returns false, so callers treat ""
    /// as abort.
    /// </summary>
    public static async Task<string> ValidateProjectDirectory(this TopLevel topLevel, CheckOverwrite checkOverwrite)
    {
        var folders = await SelectProjectTargetAsync(topLevel);
        if (!folders.Any()) return "";
        var path = folders[0].Path.LocalPath;
        // checkOverwrite runs only once a folder has been chosen, and it receives that folder's
        // path.
        if (!(await checkOverwrite(path))) return "";
        return path;
    }

    /// <summary>
    /// Receives the candidate path and returns true when the caller may use it.
    /// </summary>
    public delegate Task<bool> CheckOverwrite(string path);
}

/*
 * Keeps the per-user folder taken from the application config and passes it to every UserUtil call
 * that reads, saves or removes recent-project entries or checks UseRnd, so callers never handle
 * the folder themselves.
 */
using System;
using System.Collections.Generic;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Core;
using Lorlemex.Signature.DataImport;
using Lorlemex.Signature.Desktop.Common;
using Lorlemex.Signature.Desktop.Models;

namespace Lorlemex.Signature.Desktop.Services
{
    public class ApplicationService
    {
        public ApplicationService(ApplicationConfig applicationConfig)
        {
            UserDataFolder = applicationConfig.UserLocalAppData;
        }

        private string UserDataFolder { get; }

        public IEnumerable<Mru> GetMostRecentProjects()
        {
            return UserUtil.GetUserMru(UserDataFolder);
        }

        public void SaveToMostRecentProjects(string path, Core.Interface.IProject project)
        {
            // Progress and the panel, plate and run counts come from a ProjectStatusDto built from
            // the project, and Opened is stamped in UTC, so any local-time display must convert
            // it.
            var dto = new ProjectStatusDto(project);
            var mruItem = new Mru()
            {
                ProjectName = project.Name.ToString(),
                ProductType = project.ProductType,
                FilePath = path,
                Opened = DateTime.UtcNow,
                Progress = dto.Progress,
                PanelCount = dto.PanelCount,
                PlateCount = dto.PlateCount,
                RunCount = dto.RunCount
            };
            UserUtil.SaveUserMru(UserDataFolder, mruItem);
        }

        public void RemoveFromMostRecentProjects(string path)
        {
            UserUtil.RemoveUserMru(UserDataFolder, path);
        }

        /// <summary>
        /// Expression-bodied, so UserUtil is asked again on every read and nothing is cached here.
        /// </summary>
        public bool UseRnd => UserUtil.UseRnd(UserDataFolder);
    }
}

/*
 * Imports panel data files. Each file is loaded through FileProcessorFactory, checked by a chain
 * of version, checksum, XSD and custom validators, deserialized into PanelsDTO under a "panels"
 * root, stamped with panel IDs, versions and source path, then appended to one in-memory list.
 * ImportPanelDataFiles handles files in order and logs a failing file without stopping the rest.
 * ImportFileAsync runs one file on a thread-pool thread and lets its exceptions reach the caller.
 * The shared list is guarded by a lock so concurrent imports can append while GetImportedPanels is
 * read.
 */
using Microsoft.Extensions.Logging;
using Lorlemex.Signature.Common;
using System.Xml.Schema;
using System.Xml.Serialization;
using XmlValidation;

namespace Lorlemex.Signature.DataImport
{
    public class ImportPanelXmlService
    {
        private readonly ILogger _logger;
        private readonly string[] _filePaths;
        private readonly List<PanelDTO> _panelDtoList = [];
        private readonly XmlSchemaSet _xsdSchemaSet;
        private readonly string _salt;
        /// <summary>
        /// Lock object shared by AddNewPanels and GetImportedPanels to guard _panelDtoList.
        /// </summary>
        private readonly object _lock = true;

        public ImportPanelXmlService(string[] filePaths, string salt, ILogger logger, XmlSchemaSet xsdSchemaSet)
        {
            _filePaths = filePaths;
            _salt = salt;
            _logger = logger;
            _xsdSchemaSet = xsdSchemaSet;
        }

        public ImportPanelXmlService(string filePath, string salt, ILogger logger, XmlSchemaSet xsdSchemaSet)
        {
            _filePaths = [filePath];
            _salt = salt;
            _logger = logger;
            _xsdSchemaSet = xsdSchemaSet;
        }

        public void ImportPanelDataFiles()
        {
            // A failing file is logged and skipped; panels from files imported before it stay in
            // the list.
            foreach (var filePath in _filePaths)
            {
                try
                {
                    ImportFile(filePath);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, message: "Error on importing panel data files");
                }
            }
            _logger.LogInformation("Panel Data import completed.");
        }

        public async Task ImportFileAsync(string filePath)
        {
            // Unlike ImportPanelDataFiles, nothing is caught here, so a failure faults the
            // returned task.
            await Task.Run(() => ImportFile(filePath));
        }

        private void ImportFile(string filePath)
        {
            var fileProcessor = FileProcessorFactory.GetProcessor(filePath);

            var validationResult = Validate(fileProcessor);
            // Throwing here keeps every panel from an invalid file out of the list.
            if (!validationResult.IsValid)
            {
                throw new SignatureException($"Validation error in file {filePath}: {validationResult.ErrorMessage}");
            }

            var panelsDTO = Deserialize(validationResult, filePath);

            AddNewPanels(panelsDTO);

            _logger.LogInformation("File imported {FilePath}", filePath);
        }

        private ValidationResult Validate(IPanelDataFileProcessor fileProcessor)
        {
            return new ValidatorBuilder()
                .LoadXmlDocument(fileProcessor)
                .AddVersionValidator()
                .AddChecksumValidator(_salt)
                .AddXsdValidator(_xsdSchemaSet)
                .AddCustomValidator()
                .Build()
                .Validate();
        }

        private PanelsDTO Deserialize(ValidationResult validationResult, string filePath)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(PanelsDTO), new XmlRootAttribute("panels"));
            // Empty validated content yields null, which AddNewPanels then rejects by throwing, so
            // the import fails.
            if (!validationResult.IsValid || string.IsNullOrEmpty(validationResult.ValidatedContext))
            {
                return null;
            }
            using (StringReader stringReader = new StringReader(validationResult.ValidatedContext))
            {
                var obj = (PanelsDTO)serializer.Deserialize(stringReader);
                if (obj != null)
                {
                    SetPanelIdAndVersion(obj);
                    SetSourceFile(obj, filePath);
                    // Validated is set only after IDs, versions and source paths are applied;
                    // AddNewPanels accepts nothing else.
                    obj.Validated = true;
                }
                return obj;
            }
        }

        private void AddNewPanels(PanelsDTO panels)
        {
            if (panels == null || !panels.Validated)
            {
                throw new SignatureException("This panel is not validated and cannot be added!");
            }
            lock (_lock)
            {
                _panelDtoList.AddRange(panels.PanelList);
            }
        }

        public IEnumerable<PanelDTO> GetImportedPanels()
        {
            lock (_lock)
            {
                // AsReadOnly wraps the live list, so panels added later still appear through the
                // returned view.
                return _panelDtoList.AsReadOnly();
            }
        }

        private void SetSourceFile(PanelsDTO panelsDTO, string filePath)
        {
            // Each panel records the path it came from; PanelDtoRepository later uses it to copy
            // or delete the file in the user folder.
            panelsDTO.PanelList.ForEach(panel =>
            {
                panel.SourceFileFullPath = filePath;
            });
        }

        private void SetPanelIdAndVersion(PanelsDTO panelsDTO)
        {
            if (panelsDTO == null || panelsDTO.PanelList == null) return;

            foreach (var p in panelsDTO.PanelList)
            {
                if (p.Datafiles != null)
                {
                    foreach (var datafile in p.Datafiles)
                    {
                        // Each datafile receives its parent panel's trimmed PanelId and a
                        // PanelVersion built from its own Version.
                        datafile.PanelId = new PanelId(p.PanelId.Trim());
                        datafile.PanelVersion = new PanelVersion(datafile.Version);
                    }
                }
            }
        }
    }
}

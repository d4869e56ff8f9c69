/*
 * Checks each panel's declared assay count against the number of its assay entries with a
 * non-empty SN, failing on the first panel that differs.
 */
using Lorlemex.Signature.DataImport;

namespace XmlValidation;

public class AssayCountValidator : IXmlValidator
{
    private readonly PanelsDTO _panelsDTO;

    public AssayCountValidator(PanelsDTO panelsDTO)
    {
        _panelsDTO = panelsDTO;
    }

    public ValidationResult Validate()
    {
        // A missing panel list fails outright, while panels without an assays block are skipped.
        if (_panelsDTO?.PanelList is null)
            return new ValidationResult(false, "No panels found.");

        foreach (var panel in _panelsDTO.PanelList)
        {
            if (panel.AssaysDTO is null)
                continue;

            // Example: count 3 with assays whose SN are A, B and empty gives 2, so the panel
            // fails.
            var actualAssayCount = panel.AssaysDTO.AssayLists?.Count(assay => !string.IsNullOrEmpty(assay.SN)) ?? 0;
            if (actualAssayCount != panel.AssaysDTO.Count)
                return new ValidationResult(false, $"Mismatch in assay count for panel '{panel.PanelId}'.");
        }

        return new ValidationResult(true);
    }
}

/*
 * Declares the panel store: read all panels, add panels, or replace them, returning a string.
 */
namespace Lorlemex.Signature.DataImport
{
    public interface IPanelDtoRepository
    {
        List<PanelDTO> All { get; }

        void AddPanels(IEnumerable<PanelDTO> panels);

        string Replace(IEnumerable<PanelDTO> panels);
    }
}

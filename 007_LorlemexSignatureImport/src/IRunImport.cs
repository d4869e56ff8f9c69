/*
 * Declares importing a path into a Run for a product type and mapping action.
 */
using Lorlemex.Signature.Common;
using Lorlemex.Signature.Import.Dto;

namespace Lorlemex.Signature.Import
{
    public interface IRunImport
    {
        Run Import(string path, ProductType productType, CustomMappingAction mappingAction);
    }
    public struct RunInfo
    {
        public string RunName;
    }
}

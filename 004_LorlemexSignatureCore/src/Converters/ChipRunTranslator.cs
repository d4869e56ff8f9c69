/*
 * Copies a legacy plate's run details into a ChipRunVM view model through an extension method.
 */
using Lorlemex.Signature.Common.domain.legacy;

namespace Lorlemex.Signature.Core.Converters
{
    public static class ChipRunTranslator
    {
        public static ChipRunVM GetChipRunVMFromLorlemex(this Plate plate)
        {

            var vm = new ChipRunVM
            {
                Runs = new[] { plate.Id.Value.ToString() },
                RunName = plate.RunName,
                Barcode = plate.ChipBarcode,
                RunDate = plate.RunDate,
                ChipRunFile = plate.FluidigmFile,
                Instrument = plate.InstrumentName
            };

            return vm;
        }
    }
}

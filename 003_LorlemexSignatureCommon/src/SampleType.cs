/*
 * Sample and control kinds with Display labels. Numbering starts at NotUsed = 1, so values run up
 * to Ipc = 13, and default(SampleType), which is zero, matches no member.
 */
using System.ComponentModel.DataAnnotations;

namespace Lorlemex.Signature.Common
{
    public enum SampleType
    {
        [Display(Name = "Not Used")]
        NotUsed = 1,
        [Display(Name = "Sample")]
        Sample,
        [Display(Name = "Negative Control")]
        NegCtrl,
        /// <summary>
        /// Control and Calibrator are generic kinds next to the numbered and lettered ones. The
        /// Display name "Inter Plate Control" differs from the "Interplate Control" of QcText.Ipc.
        /// </summary>
        [Display(Name = "Sample Control")]
        Control,
        [Display(Name = "Sample Control 1")]
        Control1,
        [Display(Name = "Sample Control 2")]
        Control2,
        [Display(Name = "Sample Control 3")]
        Control3,
        [Display(Name = "Sample Control 4")]
        Control4,
        [Display(Name = "Calibrator")]
        Calibrator,
        [Display(Name = "Calibrator A")]
        CalibratorA,
        [Display(Name = "Calibrator B")]
        CalibratorB,
        [Display(Name = "Calibrator C")]
        CalibratorC,
        [Display(Name = "Inter Plate Control")]
        Ipc,
    }
}

/*
 * Selects which value kind is shown for datapoints, with Display names supplying readable labels.
 */
using Lorlemex.Signature.Common.Constants;
using System.ComponentModel.DataAnnotations;

namespace Lorlemex.Signature.Common
{
    public enum DisplayType
    {
        [Display(Name = "Ct Value")]
        CtValue,
        [Display(Name = "NPX Value")]
        NpxValue,
        /// <summary>
        /// NpxLinear and CtCapValue have no Display attribute, so reading a DisplayAttribute for
        /// them by reflection yields null.
        /// </summary>
        NpxLinear,
        [Display(Name = "Quantified Value")]
        Quantified,
        CtCapValue,
        [Display(Name = "Raw Intensity 1")]
        RawIntensity1,
        [Display(Name = "Raw Intensity 2")]
        RawIntensity2,
    }
}

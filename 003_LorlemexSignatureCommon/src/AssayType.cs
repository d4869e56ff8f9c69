/*
 * Lists assay kinds, each with a Display attribute giving its shown label; None is the zero
 * default and displays as "Not Used".
 */
using System.ComponentModel.DataAnnotations;

namespace Lorlemex.Signature.Common;

public enum AssayType
{
    [Display(Name = "Not Used")]
    // ReSharper disable once InconsistentNaming
    None,

    [Display(Name = "Assay")]
    Assay,

    [Display(Name = "Inc Ctrl")]
    IncCtrl,

    [Display(Name = "Inc Ctrl 1")]
    IncCtrl1,

    [Display(Name = "Inc Ctrl 2")]
    IncCtrl2,

    [Display(Name = "Ext Ctrl")]
    ExtCtrl,

    [Display(Name = "Det Ctrl")]
    DetCtrl
}

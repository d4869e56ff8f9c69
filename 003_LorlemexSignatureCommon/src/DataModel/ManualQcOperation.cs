/*
 * Lists manual QC actions; each Display name gives a past-tense label, e.g. Warn shows as
 * "Warned".
 */
using System.ComponentModel.DataAnnotations;
using System.Net.Mail;

namespace Lorlemex.Signature.Common.DataModel
{
    public enum ManualQcOperation
    {
        [Display(Name = "Warned")]
        Warn,
        [Display(Name = "Failed")]
        Fail,
        [Display(Name = "Cleared")]
        Clear
    }
}

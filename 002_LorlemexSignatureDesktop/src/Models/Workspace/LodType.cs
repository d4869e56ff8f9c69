/*
 * Kinds of limit, each with a Display name used as its label, such as LOD (NPX).
 */
using System.ComponentModel.DataAnnotations;

namespace Lorlemex.Signature.Desktop.Models.Workspace;

public enum LodType
{
    [Display(Name = "LOD (NPX)")]
    LodNpx,
    [Display(Name = "LLOQ")]
    Lloq,
    [Display(Name = "ULOQ")]
    Uloq,
    [Display(Name = "LQL")]
    Lql,
    [Display(Name = "LOD (Quant)")]
    LodQuant,
}

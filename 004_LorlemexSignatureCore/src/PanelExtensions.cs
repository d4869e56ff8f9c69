/*
 * Finds a panel's control assays by short name, ignoring case under the current culture. IncCtrl
 * takes the first name beginning with "inc ctrl" but skips those beginning with "inc ctrl 2".
 * IncCtrl, DetCtrl and ExtCtrl throw when nothing matches, and the last two also throw on
 * duplicates, while IncCtrl2OrDefault returns null.
 */
using Lorlemex.Signature.Common.domain.DataModel;
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Lorlemex.Signature.Core
{
    public static class PanelExtensions
    {
        public static Assay IncCtrl(this Panel panel) => panel.Assays.First(ass => ass.ShortName.StartsWith("inc ctrl", StringComparison.CurrentCultureIgnoreCase) && !ass.ShortName.StartsWith("inc ctrl 2", StringComparison.CurrentCultureIgnoreCase));
        public static Assay DetCtrl(this Panel panel) => panel.Assays.Single(ass => ass.ShortName.Equals("det ctrl", StringComparison.CurrentCultureIgnoreCase));
        public static Assay ExtCtrl(this Panel panel) => panel.Assays.Single(ass => ass.ShortName.Equals("ext ctrl", StringComparison.CurrentCultureIgnoreCase));
        public static Assay IncCtrl2OrDefault(this Panel panel) => panel.Assays.FirstOrDefault(ass => ass.ShortName.Equals("inc ctrl 2", StringComparison.CurrentCultureIgnoreCase));
    }
}

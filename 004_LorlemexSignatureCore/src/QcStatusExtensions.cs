/*
 * Turns the Na value of each QC enumeration into Pass and returns every other value unchanged,
 * with one overload per enum type chosen from the argument's type.
 */
using Lorlemex.Signature.Common.domain.enumerations;

namespace Lorlemex.Signature.Core
{
    public static class QcStatusExtensions
    {
        /// <summary>
        /// DataPointQcFail.Na becomes Pass, a failure value comes back as is, and calling it twice
        /// gives the same result as calling it once.
        /// </summary>
        public static DataPointQcFail MarkAsPassedIfOk(this DataPointQcFail enumeration) => enumeration == DataPointQcFail.Na ? DataPointQcFail.Pass : enumeration; 
        public static SampleQcWarn MarkAsPassedIfOk(this SampleQcWarn enumeration) => enumeration == SampleQcWarn.Na ? SampleQcWarn.Pass : enumeration;
        public static SampleQcFail MarkAsPassedIfOk(this SampleQcFail enumeration) => enumeration == SampleQcFail.Na ? SampleQcFail.Pass : enumeration;
        public static RunQcWarn MarkAsPassedIfOk(this RunQcWarn enumeration) => enumeration == RunQcWarn.Na ? RunQcWarn.Pass : enumeration;
        public static AssayQcWarn MarkAsPassedIfOk(this AssayQcWarn enumeration) => enumeration == AssayQcWarn.Na ? AssayQcWarn.Pass : enumeration;
        public static AssayQcFail MarkAsPassedIfOk(this AssayQcFail enumeration) => enumeration == AssayQcFail.Na ? AssayQcFail.Pass : enumeration;

    }
}

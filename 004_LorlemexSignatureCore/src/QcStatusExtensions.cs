using Lorlemex.Signature.Common.domain.enumerations;

namespace Lorlemex.Signature.Core
{
    /// <summary>
    /// Turns the OK value into Passed and returns every other value as it is, so failures and
    /// warnings already set are never overwritten.
    /// </summary>
    public static class QcStatusExtensions
    {
        /// <summary>
        /// Calling this twice gives the same result as calling it once, since Passed is not OK.
        /// </summary>
        public static DataPointQcFail MarkAsPassedIfOk(this DataPointQcFail enumeration) => enumeration == DataPointQcFail.OK ? DataPointQcFail.Passed : enumeration; 
        public static SampleQcWarn MarkAsPassedIfOk(this SampleQcWarn enumeration) => enumeration == SampleQcWarn.OK ? SampleQcWarn.Passed : enumeration;
        public static SampleQcFail MarkAsPassedIfOk(this SampleQcFail enumeration) => enumeration == SampleQcFail.OK ? SampleQcFail.Passed : enumeration;
        public static RunQcWarn MarkAsPassedIfOk(this RunQcWarn enumeration) => enumeration == RunQcWarn.OK ? RunQcWarn.Passed : enumeration;
        public static AssayQcWarn MarkAsPassedIfOk(this AssayQcWarn enumeration) => enumeration == AssayQcWarn.OK ? AssayQcWarn.Passed : enumeration;
        public static AssayQcFail MarkAsPassedIfOk(this AssayQcFail enumeration) => enumeration == AssayQcFail.OK ? AssayQcFail.Passed : enumeration;

    }
}

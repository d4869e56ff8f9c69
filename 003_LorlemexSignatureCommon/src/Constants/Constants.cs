/*
 * Fixed datapoint totals per product family plus an undefined-identifier value; 9216 is four times
 * 2304.
 */
namespace Lorlemex.Signature.Common.Constants
{
    public static class Constants
    {
        public const int NumberOfAllDatapointsForT48FlexOrFocus = 2304;
        public const int NumberOfAllDatapointsForT96 = 9216;

        public const string UnDefinedLorlemexId = "OID0000000";

    }
}

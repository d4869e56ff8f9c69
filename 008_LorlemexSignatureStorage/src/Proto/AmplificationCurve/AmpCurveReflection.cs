/*
 * Builds the protobuf file descriptor for the Plate, Sample and Datapoint message classes in this
 * namespace from an embedded serialized descriptor, and exposes it through Descriptor. The static
 * constructor runs before Descriptor is first read, so readers never see it unset.
 */
using Google.Protobuf;
using Google.Protobuf.Reflection;

namespace Lorlemex.Signature.Storage.Proto.AmplificationCurve
{
    public static class AmpCurveReflection {
        private static FileDescriptor descriptor;
        public static FileDescriptor Descriptor { get { return descriptor; } }
        static AmpCurveReflection() {
            // The empty array means the descriptor has no dependencies. The three type infos bind
            // Plate, Sample and Datapoint, in that order, to the message types in the serialized
            // descriptor. Each listed property name is matched to a field by position.
            descriptor = FileDescriptor.FromGeneratedCode(
                System.Convert.FromBase64String("Cg9hbXBfY3VydmUucHJvdG8SD29saW5rLnNpZ25hdHVyZSI9CgVQbGF0ZRIK" +
                    "CgJpZBgBIAEoCRIoCgdzYW1wbGVzGAIgAygLMhcub2xpbmsuc2lnbmF0dXJl" +
                    "LlNhbXBsZSJMCgZTYW1wbGUSEgoKd2VsbF9pbmRleBgBIAEoBRIuCgpkYXRh" +
                    "cG9pbnRzGAIgAygLMhoub2xpbmsuc2lnbmF0dXJlLkRhdGFwb2ludCI9CglE" +
                    "YXRhcG9pbnQSEwoLYXNzYXlfaW5kZXgYASABKAUSGwoTYW1wbGlmaWNhdGlv" +
                    "bl9jdXJ2ZRgCIAMoDUIzqgIwT2xpbmsuU2lnbmF0dXJlLlN0b3JhZ2UuUHJv" +
                    "dG8uQW1wbGlmaWNhdGlvbkN1cnZlYgZwcm90bzM="),
                new FileDescriptor[] { },
                new GeneratedClrTypeInfo(null, null, new GeneratedClrTypeInfo[] {
                    new GeneratedClrTypeInfo(typeof(Plate), Plate.Parser, new[] { "Id", "Samples" }, null, null, null, null),
                    new GeneratedClrTypeInfo(typeof(Sample), Sample.Parser, new[] { "WellIndex", "Datapoints" }, null, null, null, null),
                    new GeneratedClrTypeInfo(typeof(Datapoint), Datapoint.Parser, new[] { "AssayIndex", "AmplificationCurve" }, null, null, null, null)
                })
            );
        }
    }
}

/*
 * Builds the protobuf file descriptor for plate.proto once per process and exposes it through the
 * static Descriptor property. The static constructor joins and base64-decodes an embedded
 * serialized descriptor. It passes those bytes to FileDescriptor.FromGeneratedCode, together with
 * the Timestamp well-known-type descriptor it depends on and a list of bindings that tie each
 * generated message class and its parser to its property names. Generated message code and
 * reflection-based tooling read Descriptor to obtain field metadata.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Lorlemex.Signature.Storage.Proto {

  /// <summary>Holder for reflection information generated from plate.proto</summary>
  public static class PlateReflection {

    #region Descriptor
    /// <summary>File descriptor for plate.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Reading this property first runs the static constructor, so callers see the descriptor
      // assigned there and never an uninitialized field.
      get { return descriptor; }
    }
    /// <summary>
    /// Written only once, by the static constructor below.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs a static constructor at most once, before any static member is first used,
    /// and holds its type-initialization lock while doing so. If decoding or building throws here,
    /// every later use of this class raises TypeInitializationException.
    /// </summary>
    static PlateReflection() {
      // The pieces are concatenated before decoding, so they must stay in this order and
      // unchanged. Altering any chunk corrupts the bytes that FromGeneratedCode parses and makes
      // type initialization fail.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgtwbGF0ZS5wcm90bxIPb2xpbmsuc2lnbmF0dXJlGh9nb29nbGUvcHJvdG9i",
            "dWYvdGltZXN0YW1wLnByb3RvIogDCgVQbGF0ZRIKCgJpZBgBIAEoCRItCglj",
            "aGVja3N1bXMYAiABKAsyGi5vbGluay5zaWduYXR1cmUuQ2hlY2tzdW1zEjwK",
            "EXBsYXRlX2luZm9ybWF0aW9uGAMgASgLMiEub2xpbmsuc2lnbmF0dXJlLlBs",
            "YXRlSW5mb3JtYXRpb24SQQoUcGxhdGVfcWNfaW5mb3JtYXRpb24YBCABKAsy",
            "Iy5vbGluay5zaWduYXR1cmUuUGxhdGVRY0luZm9ybWF0aW9uEjcKD21hbnVh",
            "bF9xY19zdGF0ZRgFIAEoCzIeLm9saW5rLnNpZ25hdHVyZS5NYW51YWxRY1N0",
            "YXRlEjIKDHJ1bl9tZXRhZGF0YRgGIAEoCzIcLm9saW5rLnNpZ25hdHVyZS5S",
            "dW5NZXRhZGF0YRIoCgdzYW1wbGVzGAcgAygLMhcub2xpbmsuc2lnbmF0dXJl",
            "LlNhbXBsZRIQCghpZmNfdHlwZRgIIAEoCRIaChJoYXNfYWxsX2RhdGFwb2lu",
            "dHMYCSABKAUiQAoJQ2hlY2tzdW1zEhwKFGFtcGxpZmljYXRpb25fY3VydmVz",
            "GAEgASgJEhUKDXJhd19wcm9iZV9mYW0YAiABKAkijwEKEFBsYXRlSW5mb3Jt",
            "YXRpb24SEAoIcGxhdGVfaWQYASABKAkSEAoIcGFuZWxfaWQYAiABKAkSFAoM",
            "cGFuZWxfbG90X2lkGAMgASgJEhAKCHJlcnVuX29mGAQgASgJEhUKDWZsdWlk",
            "aWdtX2ZpbGUYBSABKAkSGAoQcGxhdGVfc3BsaXRfdHlwZRgGIAEoCSKeAQoS",
            "UGxhdGVRY0luZm9ybWF0aW9uEhUKDXVzZXJfZXhjbHVkZWQYASABKAgSHAoU",
            "dXNlcl9leGNsdWRlZF9yZWFzb24YAiABKAkSGgoScWNfcmV2aWV3X2NvbXBs",
            "ZXRlGAMgASgIEh4KFnFjX3Jldmlld19jb21wbGV0ZWRfYnkYBCABKAkSFwoP",
            "cmV2aWV3X2NvbW1lbnRzGAUgASgJIooBCgtSdW5NZXRhZGF0YRIsCghydW5f",
            "ZGF0ZRgBIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASFAoMY2hp",
            "cF9iYXJjb2RlGAIgASgJEhAKCHJ1bl9uYW1lGAMgASgJEhcKD2luc3RydW1l",
            "bnRfbmFtZRgEIAEoCRIMCgR1c2VyGAUgASgJIrgBCg1NYW51YWxRY1N0YXRl",
            "EjMKBmFzc2F5cxgBIAMoCzIjLm9saW5rLnNpZ25hdHVyZS5NYW51YWxBc3Nh",
            "eVFjRW50cnkSNQoHc2FtcGxlcxgCIAMoCzIkLm9saW5rLnNpZ25hdHVyZS5N",
            "YW51YWxTYW1wbGVRY0VudHJ5EjsKCmRhdGFwb2ludHMYAyADKAsyJy5vbGlu",
            "ay5zaWduYXR1cmUuTWFudWFsRGF0YXBvaW50UWNFbnRyeSJEChJNYW51YWxB",
            "c3NheVFjRW50cnkSEAoIb2xpbmtfaWQYASABKAkSDAoEZmxhZxgCIAEoCRIO",
            "CgZyZWFzb24YAyABKAkiRwoTTWFudWFsU2FtcGxlUWNFbnRyeRISCgp3ZWxs",
            "X2luZGV4GAEgASgFEgwKBGZsYWcYAiABKAkSDgoGcmVhc29uGAMgASgJIlwK",
            "Fk1hbnVhbERhdGFwb2ludFFjRW50cnkSEgoKd2VsbF9pbmRleBgBIAEoBRIQ",
            "CghvbGlua19pZBgCIAEoCRIMCgRmbGFnGAMgASgJEg4KBnJlYXNvbhgEIAEo",
            "CSKeAQoGU2FtcGxlEgoKAmlkGAEgASgJEhMKC3NhbXBsZV90eXBlGAIgASgJ",
            "EhIKCndlbGxfaW5kZXgYAyABKAUSLgoKZGF0YXBvaW50cxgEIAMoCzIaLm9s",
            "aW5rLnNpZ25hdHVyZS5EYXRhcG9pbnQSEQoJaWZjX2lubGV0GAUgASgFEhwK",
            "FGlmY19pbmxldF9jaGlwX29yZGVyGAYgASgFIloKCURhdGFwb2ludBIQCghv",
            "bGlua19pZBgBIAEoCRIOCgZjdF9yYXcYAiABKAESFgoOcXVhbGl0eV9yZXN1",
            "bHQYAyABKAkSEwoLYXNzYXlfaW5kZXgYBCABKAVCIKoCHU9saW5rLlNpZ25h",
            "dHVyZS5TdG9yYWdlLlByb3RvYgZwcm90bzM="));
      // Listing Timestamp's descriptor as a dependency lets references to that well-known type
      // inside these bytes resolve. The null arguments mean no file-level enums or extensions, and
      // for each message no oneofs, nested enums, extensions or nested types. The type entries are
      // matched to the descriptor's messages by position. Each name array is matched to that
      // message's fields in field order, so reordering either list mislabels properties.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Lorlemex.Signature.Storage.Proto.Plate), global::Lorlemex.Signature.Storage.Proto.Plate.Parser, new[]{ "Id", "Checksums", "PlateInformation", "PlateQcInformation", "ManualQcState", "RunMetadata", "Samples", "IfcType", "HasAllDatapoints" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Lorlemex.Signature.Storage.Proto.Checksums), global::Lorlemex.Signature.Storage.Proto.Checksums.Parser, new[]{ "AmplificationCurves", "RawProbeFam" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Lorlemex.Signature.Storage.Proto.PlateInformation), global::Lorlemex.Signature.Storage.Proto.PlateInformation.Parser, new[]{ "PlateId", "PanelId", "PanelLotId", "RerunOf", "FluidigmFile", "PlateSplitType" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Lorlemex.Signature.Storage.Proto.PlateQcInformation), global::Lorlemex.Signature.Storage.Proto.PlateQcInformation.Parser, new[]{ "UserExcluded", "UserExcludedReason", "QcReviewComplete", "QcReviewCompletedBy", "ReviewComments" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Lorlemex.Signature.Storage.Proto.RunMetadata), global::Lorlemex.Signature.Storage.Proto.RunMetadata.Parser, new[]{ "RunDate", "ChipBarcode", "RunName", "InstrumentName", "User" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Lorlemex.Signature.Storage.Proto.ManualQcState), global::Lorlemex.Signature.Storage.Proto.ManualQcState.Parser, new[]{ "Assays", "Samples", "Datapoints" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Lorlemex.Signature.Storage.Proto.ManualAssayQcEntry), global::Lorlemex.Signature.Storage.Proto.ManualAssayQcEntry.Parser, new[]{ "LorlemexId", "Flag", "Reason" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Lorlemex.Signature.Storage.Proto.ManualSampleQcEntry), global::Lorlemex.Signature.Storage.Proto.ManualSampleQcEntry.Parser, new[]{ "WellIndex", "Flag", "Reason" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Lorlemex.Signature.Storage.Proto.ManualDatapointQcEntry), global::Lorlemex.Signature.Storage.Proto.ManualDatapointQcEntry.Parser, new[]{ "WellIndex", "LorlemexId", "Flag", "Reason" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Lorlemex.Signature.Storage.Proto.Sample), global::Lorlemex.Signature.Storage.Proto.Sample.Parser, new[]{ "Id", "SampleType", "WellIndex", "Datapoints", "IfcInlet", "IfcInletChipOrder" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Lorlemex.Signature.Storage.Proto.Datapoint), global::Lorlemex.Signature.Storage.Proto.Datapoint.Parser, new[]{ "LorlemexId", "CtRaw", "QualityResult", "AssayIndex" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code

/*
 * Defines three nested protobuf messages: a Plate holds an Id string and a list of Sample
 * messages, each Sample holds a WellIndex and a list of Datapoint messages, and each Datapoint
 * holds an AssayIndex and a packed list of 32-bit integers exposed as RawProbeFam. Each class
 * finds its descriptor by position in RawProbeFamReflection's message list, so the order Plate,
 * Sample, Datapoint must match that descriptor. Writing goes from WriteTo into InternalWriteTo,
 * and parsing goes from Parser or MergeFrom(CodedInputStream) into InternalMergeFrom. Nested
 * messages are handed to their own class through a field codec. Fields at their proto3 default
 * (empty string, zero, empty list) are left off the wire, and unrecognised fields are kept and
 * written back out.
 */
using System.CodeDom.Compiler;
using System.Diagnostics;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;

namespace Lorlemex.Signature.Storage.Proto.RawProbeFam
{
    /// <summary>
    /// Top-level message: field 1 is Id, length-delimited, and field 2 is the repeated Sample list,
    /// each Sample written as its own length-delimited record.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class Plate : IMessage<Plate>, IMessage, System.IEquatable<Plate>, IDeepCloneable<Plate>, IBufferMessage {
        /// <summary>
        /// Holds fields with tags this class does not know. It stays null until such a field is
        /// read or merged, so every use checks for null first.
        /// </summary>
        private UnknownFieldSet _unknownFields;
        public const int IdFieldNumber = 1;
        public const int SamplesFieldNumber = 2;

        /// <summary>
        /// Shared parser whose factory gives each parse a fresh empty Plate to merge the input
        /// into.
        /// </summary>
        private static readonly MessageParser<Plate> _parser = new MessageParser<Plate>(() => new Plate());
        /// <summary>
        /// Tag 18 is (2 &lt;&lt; 3) | 2, field 2 with wire type 2, so each Sample is written under
        /// this tag followed by its length and its bytes.
        /// </summary>
        private static readonly FieldCodec<Sample> _repeated_samples_codec = FieldCodec.ForMessage(18u, Sample.Parser);

        /// <summary>
        /// Starts as an empty string rather than null, and the setter keeps it non-null, so the
        /// Id.Length checks below never meet null.
        /// </summary>
        private string id_ = "";
        private readonly RepeatedField<Sample> samples_ = new RepeatedField<Sample>();

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageParser<Plate> Parser { get { return _parser; } }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor { get { return RawProbeFamReflection.Descriptor.MessageTypes[0]; } }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor { get { return Descriptor; } }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public Plate() {
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public Plate(Plate other) : this() {
            id_ = other.id_;
            samples_ = other.samples_.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public Plate Clone() {
            return new Plate(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public string Id {
            get { return id_; }
            // Null throws ArgumentNullException, so to clear the field assign an empty string.
            set { id_ = ProtoPreconditions.CheckNotNull(value, "value"); }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public RepeatedField<Sample> Samples { get { return samples_; } }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override bool Equals(object other) {
            return Equals(other as Plate);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public bool Equals(Plate other) {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (Id != other.Id) return false;
            if (!samples_.Equals(other.samples_)) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override int GetHashCode() {
            int hash = 1;
            // An empty Id adds nothing to the hash, matching the default that is never written. A
            // new Plate therefore hashes to 1 XOR the empty list's hash.
            if (Id.Length != 0) hash ^= Id.GetHashCode();
            hash ^= samples_.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override string ToString() {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output) {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output) {
            // An empty Id is skipped. Tag 10 is (1 << 3) | 2, field 1 as a length-delimited
            // string.
            if (Id.Length != 0) {
                output.WriteRawTag(10);
                output.WriteString(Id);
            }
            // An empty list writes nothing. Known fields go out in field-number order, and kept
            // unknown fields follow them.
            samples_.WriteTo(ref output, _repeated_samples_codec);
            if (_unknownFields != null) {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public int CalculateSize() {
            int size = 0;
            // Counts one byte for tag 10 plus the length prefix and the UTF-8 bytes. For Id "A1"
            // that is 1 + (1 + 2) = 4. An enclosing message uses this size as its length prefix,
            // so it must agree with InternalWriteTo.
            if (Id.Length != 0) size += 1 + CodedOutputStream.ComputeStringSize(Id);
            size += samples_.CalculateSize(_repeated_samples_codec);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(Plate other) {
            if (other == null) return;
            // A non-empty Id replaces the current one, but an empty Id leaves it alone, so merging
            // can never reset Id to empty. Samples are appended, not replaced.
            if (other.Id.Length != 0) Id = other.Id;
            samples_.Add(other.samples_);
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input) {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input) {
            uint tag;
            // ReadTag returns 0 at the end of the input or at the end of this message's length
            // limit, which ends the loop.
            while ((tag = input.ReadTag()) != 0u) {
                switch (tag) {
                    case 10:
                        // If tag 10 appears more than once, each read overwrites the last, so the
                        // final Id on the wire wins.
                        Id = input.ReadString();
                        break;
                    case 18:
                        samples_.AddEntriesFrom(ref input, _repeated_samples_codec);
                        break;
                    default:
                        // Any other tag is stored as an unknown field rather than dropped,
                        // including field 1 or 2 sent with an unexpected wire type.
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Middle level: field 1 is WellIndex as a varint, and field 2 is the repeated Datapoint list.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class Sample : IMessage<Sample>, IMessage, System.IEquatable<Sample>, IDeepCloneable<Sample>, IBufferMessage {
        private UnknownFieldSet _unknownFields;
        public const int WellIndexFieldNumber = 1;
        public const int DatapointsFieldNumber = 2;

        private static readonly MessageParser<Sample> _parser = new MessageParser<Sample>(() => new Sample());
        /// <summary>
        /// Uses the same tag 18 as Plate's Samples (field 2, length-delimited), but here each
        /// record holds one Datapoint.
        /// </summary>
        private static readonly FieldCodec<Datapoint> _repeated_datapoints_codec = FieldCodec.ForMessage(18u, Datapoint.Parser);

        /// <summary>
        /// Zero is the unset value, so a zero well index is never written and reads back the same
        /// as a missing one.
        /// </summary>
        private int wellIndex_;
        private readonly RepeatedField<Datapoint> datapoints_ = new RepeatedField<Datapoint>();

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageParser<Sample> Parser { get { return _parser; } }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor { get { return RawProbeFamReflection.Descriptor.MessageTypes[1]; } }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor { get { return Descriptor; } }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public Sample() {
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public Sample(Sample other) : this() {
            wellIndex_ = other.wellIndex_;
            // Clones the Datapoint list and each element in it, so the copy shares no mutable
            // state with the source.
            datapoints_ = other.datapoints_.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public Sample Clone() {
            return new Sample(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public int WellIndex {
            get { return wellIndex_; }
            set { wellIndex_ = value; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public RepeatedField<Datapoint> Datapoints { get { return datapoints_; } }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override bool Equals(object other) {
            return Equals(other as Sample);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public bool Equals(Sample other) {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (WellIndex != other.WellIndex) return false;
            if (!datapoints_.Equals(other.datapoints_)) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override int GetHashCode() {
            int hash = 1;
            // A zero WellIndex is left out of the hash, in the same way an empty Id is for Plate.
            if (WellIndex != 0) hash ^= WellIndex.GetHashCode();
            hash ^= datapoints_.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override string ToString() {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output) {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output) {
            // Tag 8 is (1 << 3) | 0, field 1 as a varint. Zero is not written.
            if (WellIndex != 0) {
                output.WriteRawTag(8);
                output.WriteInt32(WellIndex);
            }
            datapoints_.WriteTo(ref output, _repeated_datapoints_codec);
            if (_unknownFields != null) {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public int CalculateSize() {
            int size = 0;
            // For example, WellIndex 5 takes 1 + 1 = 2 bytes. A negative value is sign-extended to
            // 64 bits and takes 1 + 10 = 11 bytes.
            if (WellIndex != 0) size += 1 + CodedOutputStream.ComputeInt32Size(WellIndex);
            size += datapoints_.CalculateSize(_repeated_datapoints_codec);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(Sample other) {
            if (other == null) return;
            // As in Plate, a zero WellIndex does not overwrite the current value, and the other's
            // Datapoints are appended after the existing ones.
            if (other.WellIndex != 0) WellIndex = other.WellIndex;
            datapoints_.Add(other.datapoints_);
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input) {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input) {
            uint tag;
            while ((tag = input.ReadTag()) != 0u) {
                switch (tag) {
                    case 8:
                        // A repeated tag 8 overwrites the earlier value, so the last WellIndex
                        // read is kept.
                        WellIndex = input.ReadInt32();
                        break;
                    case 18:
                        datapoints_.AddEntriesFrom(ref input, _repeated_datapoints_codec);
                        break;
                    default:
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Innermost level: field 1 is AssayIndex, and field 2 is a repeated int32 list exposed as
    /// RawProbeFam.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public sealed class Datapoint : IMessage<Datapoint>, IMessage, System.IEquatable<Datapoint>, IDeepCloneable<Datapoint>, IBufferMessage {
        private UnknownFieldSet _unknownFields;
        public const int AssayIndexFieldNumber = 1;
        public const int RawProbeFamFieldNumber = 2;

        private static readonly MessageParser<Datapoint> _parser = new MessageParser<Datapoint>(() => new Datapoint());
        /// <summary>
        /// A codec with tag 18 writes the list packed: one tag, one total length, then all the
        /// varints back to back.
        /// </summary>
        private static readonly FieldCodec<int> _repeated_rawProbeFam_codec = FieldCodec.ForInt32(18u);

        private int assayIndex_;
        private readonly RepeatedField<int> rawProbeFam_ = new RepeatedField<int>();

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageParser<Datapoint> Parser { get { return _parser; } }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public static MessageDescriptor Descriptor { get { return RawProbeFamReflection.Descriptor.MessageTypes[2]; } }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        MessageDescriptor IMessage.Descriptor { get { return Descriptor; } }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public Datapoint() {
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public Datapoint(Datapoint other) : this() {
            assayIndex_ = other.assayIndex_;
            // The list holds plain ints, so cloning it gives an independent list with no shared
            // elements.
            rawProbeFam_ = other.rawProbeFam_.Clone();
            _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public Datapoint Clone() {
            return new Datapoint(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public int AssayIndex {
            get { return assayIndex_; }
            set { assayIndex_ = value; }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public RepeatedField<int> RawProbeFam { get { return rawProbeFam_; } }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override bool Equals(object other) {
            return Equals(other as Datapoint);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public bool Equals(Datapoint other) {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(other, this)) return true;
            if (AssayIndex != other.AssayIndex) return false;
            if (!rawProbeFam_.Equals(other.rawProbeFam_)) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override int GetHashCode() {
            int hash = 1;
            // A zero AssayIndex adds nothing to the hash, matching the fact that it is never
            // written.
            if (AssayIndex != 0) hash ^= AssayIndex.GetHashCode();
            hash ^= rawProbeFam_.GetHashCode();
            if (_unknownFields != null) hash ^= _unknownFields.GetHashCode();
            return hash;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public override string ToString() {
            return JsonFormatter.ToDiagnosticString(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void WriteTo(CodedOutputStream output) {
            output.WriteRawMessage(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalWriteTo(ref WriteContext output) {
            // Tag 8, field 1 as a varint. It is skipped when AssayIndex is zero.
            if (AssayIndex != 0) {
                output.WriteRawTag(8);
                output.WriteInt32(AssayIndex);
            }
            // Packed example: the values 1 and 300 become tag 18, length 3, then 01 AC 02, five
            // bytes in all. An empty list writes nothing, not even the tag.
            rawProbeFam_.WriteTo(ref output, _repeated_rawProbeFam_codec);
            if (_unknownFields != null) {
                _unknownFields.WriteTo(ref output);
            }
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public int CalculateSize() {
            int size = 0;
            if (AssayIndex != 0) size += 1 + CodedOutputStream.ComputeInt32Size(AssayIndex);
            // Counts the tag, the length prefix and the packed varints, so it must match the
            // packed form written above. For the list 1 and 300 that is 5.
            size += rawProbeFam_.CalculateSize(_repeated_rawProbeFam_codec);
            if (_unknownFields != null) size += _unknownFields.CalculateSize();
            return size;
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(Datapoint other) {
            if (other == null) return;
            // A zero AssayIndex is ignored, and the other's values are appended after the current
            // ones, never merged element by element.
            if (other.AssayIndex != 0) AssayIndex = other.AssayIndex;
            rawProbeFam_.Add(other.rawProbeFam_);
            _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        public void MergeFrom(CodedInputStream input) {
            input.ReadRawMessage(this);
        }

        [DebuggerNonUserCode, GeneratedCode("protoc", null)]
        void IBufferMessage.InternalMergeFrom(ref ParseContext input) {
            uint tag;
            while ((tag = input.ReadTag()) != 0u) {
                switch (tag) {
                    case 8:
                        AssayIndex = input.ReadInt32();
                        break;
                    // Accepts both encodings of field 2. Tag 16 is one unpacked varint per
                    // element, and tag 18 is a packed block, and both append to the same list.
                    // Input in either form therefore yields the same values, though this class
                    // always writes the packed form.
                    case 16:
                    case 18:
                        rawProbeFam_.AddEntriesFrom(ref input, _repeated_rawProbeFam_codec);
                        break;
                    default:
                        // Any other tag is kept as an unknown field, so it survives a parse and
                        // write round trip.
                        _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
                        break;
                }
            }
        }
    }
}

/*
 * Holds a plate record made of an identifier string, an ordered list of Well messages and a list
 * of annotation strings, and moves it to and from the protocol buffer wire format. Parser creates
 * an empty instance and fills it through InternalMergeFrom, which sends each tag to its field.
 * InternalWriteTo writes the same fields in field-number order, and CalculateSize predicts the
 * byte count of that output. Fields this type does not recognise survive a read and are written
 * back unchanged.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

namespace Lorlemex.Signature.Storage.Proto {

  /// <summary>
  /// Information about a plate
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class PlateLayout : pb::IMessage<PlateLayout>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Shared by every caller; its factory returns an empty PlateLayout that parsing then fills, so
    /// a parsed message starts from all-default values.
    /// </summary>
    private static readonly pb::MessageParser<PlateLayout> _parser = new pb::MessageParser<PlateLayout>(() => new PlateLayout());
    /// <summary>
    /// Stays null until a tag other than 10, 18 or 26 is read; it then keeps those raw fields so
    /// that writing reproduces them after the known ones.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<PlateLayout> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Position 2 in the file descriptor's message list, so it must follow the order in which
      // that descriptor declares its messages.
      get { return global::Lorlemex.Signature.Storage.Proto.ProjectReflection.Descriptor.MessageTypes[2]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PlateLayout() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PlateLayout(PlateLayout other) : this() {
      // Strings are immutable, so sharing the reference is enough, while both lists are cloned so
      // that adding to or removing from the copy leaves the original untouched.
      plateId_ = other.plateId_;
      wells_ = other.wells_.Clone();
      customAnnotations_ = other.customAnnotations_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public PlateLayout Clone() {
      return new PlateLayout(this);
    }

    /// <summary>Field number for the "PlateId" field.</summary>
    public const int PlateIdFieldNumber = 1;
    private string plateId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string PlateId {
      get { return plateId_; }
      set {
        // Null throws ArgumentNullException; an empty string is the unset value and is left out of
        // the encoded output.
        plateId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "Wells" field.</summary>
    public const int WellsFieldNumber = 2;
    /// <summary>
    /// Tag 18 is field 2 times eight (16) plus wire type 2 for length-delimited data; every Well is
    /// written and read under this tag.
    /// </summary>
    private static readonly pb::FieldCodec<global::Lorlemex.Signature.Storage.Proto.Well> _repeated_wells_codec
        = pb::FieldCodec.ForMessage(18, global::Lorlemex.Signature.Storage.Proto.Well.Parser);
    /// <summary>
    /// Has no setter: callers change the list in place, and merging or parsing appends to it.
    /// </summary>
    private readonly pbc::RepeatedField<global::Lorlemex.Signature.Storage.Proto.Well> wells_ = new pbc::RepeatedField<global::Lorlemex.Signature.Storage.Proto.Well>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<global::Lorlemex.Signature.Storage.Proto.Well> Wells {
      get { return wells_; }
    }

    /// <summary>Field number for the "CustomAnnotations" field.</summary>
    public const int CustomAnnotationsFieldNumber = 3;
    /// <summary>
    /// Tag 26 is field 3 times eight plus wire type 2, with one tag per annotation string.
    /// </summary>
    private static readonly pb::FieldCodec<string> _repeated_customAnnotations_codec
        = pb::FieldCodec.ForString(26);
    private readonly pbc::RepeatedField<string> customAnnotations_ = new pbc::RepeatedField<string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public pbc::RepeatedField<string> CustomAnnotations {
      get { return customAnnotations_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      return Equals(other as PlateLayout);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(PlateLayout other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (PlateId != other.PlateId) return false;
      if(!wells_.Equals(other.wells_)) return false;
      if(!customAnnotations_.Equals(other.customAnnotations_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // An empty PlateId adds nothing; the parts are combined with XOR, so their order does not
      // affect the result.
      if (PlateId.Length != 0) hash ^= PlateId.GetHashCode();
      hash ^= wells_.GetHashCode();
      hash ^= customAnnotations_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void WriteTo(pb::CodedOutputStream output) {
      output.WriteRawMessage(this);
    }

    /// <summary>
    /// Internal implementation of the 'WriteTo' method that takes a WriteContext instead of a CodedOutputStream.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
      // Tag 10 is field 1 with wire type 2; an empty PlateId is skipped, and a reader then gets
      // the same empty default back.
      if (PlateId.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(PlateId);
      }
      // Each Well becomes its own tag-18 record with a length prefix; an empty list writes
      // nothing.
      wells_.WriteTo(ref output, _repeated_wells_codec);
      customAnnotations_.WriteTo(ref output, _repeated_customAnnotations_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      int size = 0;
      if (PlateId.Length != 0) {
        // One byte for tag 10, then the length prefix and the UTF-8 bytes: a PlateId of "P1" gives
        // 1 + 1 + 2 = 4 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PlateId);
      }
      size += wells_.CalculateSize(_repeated_wells_codec);
      size += customAnnotations_.CalculateSize(_repeated_customAnnotations_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(PlateLayout other) {
      if (other == null) {
        return;
      }
      // An empty PlateId in other leaves the current value in place, because empty means unset.
      if (other.PlateId.Length != 0) {
        PlateId = other.PlateId;
      }
      // Lists are appended, not replaced: merging a layout with two wells into one with three
      // leaves five.
      wells_.Add(other.wells_);
      customAnnotations_.Add(other.customAnnotations_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      input.ReadRawMessage(this);
    }

    /// <summary>
    /// Internal implementation of the 'MergeFrom' method that takes a ParseContext instead of a CodedInputStream.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which stops the loop; each pass consumes one
      // field.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Unrecognised tags are stored rather than dropped so they can be written back.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            // When field 1 appears more than once, the last value read wins.
            PlateId = input.ReadString();
            break;
          }
          case 18: {
            // Each tag 18 carries one Well and appends it, so wells accumulate in arrival order,
            // and parsing into a non-empty instance adds to the wells it already holds.
            wells_.AddEntriesFrom(ref input, _repeated_wells_codec);
            break;
          }
          case 26: {
            customAnnotations_.AddEntriesFrom(ref input, _repeated_customAnnotations_codec);
            break;
          }
        }
      }
    }
  }
}

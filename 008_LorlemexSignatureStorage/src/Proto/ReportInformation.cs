/*
 * Carries the descriptive fields of a report: ten text fields and an optional Timestamp for when
 * the analysis report was generated. It converts them to and from the protocol buffer wire format.
 * Parsing runs through InternalMergeFrom, which assigns each known tag to its property and stores
 * the rest as unknown fields. InternalWriteTo writes the non-empty fields in field-number order,
 * and CalculateSize predicts the exact byte count of that output. Empty strings and a null
 * Timestamp count as unset, so they are not written and do not overwrite anything on merge.
 */
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace Lorlemex.Signature.Storage.Proto {

  /// <summary>
  /// Information about the report
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ReportInformation : pb::IMessage<ReportInformation>
      , pb::IBufferMessage
  {
    /// <summary>
    /// Its factory returns an instance with every string empty and no Timestamp, which parsing then
    /// fills.
    /// </summary>
    private static readonly pb::MessageParser<ReportInformation> _parser = new pb::MessageParser<ReportInformation>(() => new ReportInformation());
    /// <summary>
    /// Null until a tag other than 10 through 90 in steps of 8 is read; it then holds those raw
    /// fields so that writing keeps them.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pb::MessageParser<ReportInformation> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public static pbr::MessageDescriptor Descriptor {
      // Position 1 in the file descriptor's message list, so it must match the order in which that
      // descriptor declares its messages.
      get { return global::Lorlemex.Signature.Storage.Proto.ProjectReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ReportInformation() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ReportInformation(ReportInformation other) : this() {
      // The ten strings are immutable and are shared by reference; only the Timestamp, a mutable
      // message, needs cloning.
      customerName_ = other.customerName_;
      customerEmail_ = other.customerEmail_;
      businessDevelopmentManagerName_ = other.businessDevelopmentManagerName_;
      businessDevelopmentManagerEmail_ = other.businessDevelopmentManagerEmail_;
      analysisLabName_ = other.analysisLabName_;
      analysisLabEmail_ = other.analysisLabEmail_;
      performedBy_ = other.performedBy_;
      reviewer_ = other.reviewer_;
      comment_ = other.comment_;
      reportComment_ = other.reportComment_;
      // Cloning keeps the copy's Timestamp independent, so changing its seconds through one
      // instance does not affect the other; a null stays null.
      analysisReportGenerated_ = other.analysisReportGenerated_ != null ? other.analysisReportGenerated_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public ReportInformation Clone() {
      return new ReportInformation(this);
    }

    /// <summary>Field number for the "CustomerName" field.</summary>
    public const int CustomerNameFieldNumber = 1;
    /// <summary>
    /// Every string field starts as the empty string, which stands for unset: it is skipped when
    /// writing, adds nothing to the hash and does not overwrite when merged.
    /// </summary>
    private string customerName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string CustomerName {
      get { return customerName_; }
      set {
        // Null throws ArgumentNullException, as in every string setter here, so the Length checks
        // elsewhere never meet a null.
        customerName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "CustomerEmail" field.</summary>
    public const int CustomerEmailFieldNumber = 2;
    private string customerEmail_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string CustomerEmail {
      get { return customerEmail_; }
      set {
        customerEmail_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "BusinessDevelopmentManagerName" field.</summary>
    public const int BusinessDevelopmentManagerNameFieldNumber = 3;
    private string businessDevelopmentManagerName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string BusinessDevelopmentManagerName {
      get { return businessDevelopmentManagerName_; }
      set {
        businessDevelopmentManagerName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "BusinessDevelopmentManagerEmail" field.</summary>
    public const int BusinessDevelopmentManagerEmailFieldNumber = 4;
    private string businessDevelopmentManagerEmail_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string BusinessDevelopmentManagerEmail {
      get { return businessDevelopmentManagerEmail_; }
      set {
        businessDevelopmentManagerEmail_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "AnalysisLabName" field.</summary>
    public const int AnalysisLabNameFieldNumber = 5;
    private string analysisLabName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string AnalysisLabName {
      get { return analysisLabName_; }
      set {
        analysisLabName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "AnalysisLabEmail" field.</summary>
    public const int AnalysisLabEmailFieldNumber = 6;
    private string analysisLabEmail_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string AnalysisLabEmail {
      get { return analysisLabEmail_; }
      set {
        analysisLabEmail_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "PerformedBy" field.</summary>
    public const int PerformedByFieldNumber = 7;
    private string performedBy_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string PerformedBy {
      get { return performedBy_; }
      set {
        performedBy_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "Reviewer" field.</summary>
    public const int ReviewerFieldNumber = 8;
    private string reviewer_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Reviewer {
      get { return reviewer_; }
      set {
        reviewer_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "Comment" field.</summary>
    public const int CommentFieldNumber = 9;
    private string comment_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string Comment {
      get { return comment_; }
      set {
        comment_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ReportComment" field.</summary>
    public const int ReportCommentFieldNumber = 10;
    private string reportComment_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public string ReportComment {
      get { return reportComment_; }
      set {
        reportComment_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "AnalysisReportGenerated" field.</summary>
    public const int AnalysisReportGeneratedFieldNumber = 11;
    /// <summary>
    /// Unlike the strings, this field may be null, and null marks it as absent: it is then not
    /// written, not sized and not hashed.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp analysisReportGenerated_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public global::Google.Protobuf.WellKnownTypes.Timestamp AnalysisReportGenerated {
      get { return analysisReportGenerated_; }
      set {
        // There is no null check, so assigning null clears the field.
        analysisReportGenerated_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override bool Equals(object other) {
      // Any object that is not a ReportInformation, including null, becomes null here and compares
      // unequal.
      return Equals(other as ReportInformation);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public bool Equals(ReportInformation other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Strings compare by ordinal value, so a difference only in case or whitespace makes two
      // reports unequal.
      if (CustomerName != other.CustomerName) return false;
      if (CustomerEmail != other.CustomerEmail) return false;
      if (BusinessDevelopmentManagerName != other.BusinessDevelopmentManagerName) return false;
      if (BusinessDevelopmentManagerEmail != other.BusinessDevelopmentManagerEmail) return false;
      if (AnalysisLabName != other.AnalysisLabName) return false;
      if (AnalysisLabEmail != other.AnalysisLabEmail) return false;
      if (PerformedBy != other.PerformedBy) return false;
      if (Reviewer != other.Reviewer) return false;
      if (Comment != other.Comment) return false;
      if (ReportComment != other.ReportComment) return false;
      // object.Equals treats two nulls as equal and a single null as unequal, and otherwise uses
      // Timestamp's own value comparison of seconds and nanoseconds.
      if (!object.Equals(AnalysisReportGenerated, other.AnalysisReportGenerated)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override int GetHashCode() {
      int hash = 1;
      // Empty strings and a null Timestamp are skipped and the rest are combined with XOR, so
      // field order has no effect and a report with nothing set hashes to 1.
      if (CustomerName.Length != 0) hash ^= CustomerName.GetHashCode();
      if (CustomerEmail.Length != 0) hash ^= CustomerEmail.GetHashCode();
      if (BusinessDevelopmentManagerName.Length != 0) hash ^= BusinessDevelopmentManagerName.GetHashCode();
      if (BusinessDevelopmentManagerEmail.Length != 0) hash ^= BusinessDevelopmentManagerEmail.GetHashCode();
      if (AnalysisLabName.Length != 0) hash ^= AnalysisLabName.GetHashCode();
      if (AnalysisLabEmail.Length != 0) hash ^= AnalysisLabEmail.GetHashCode();
      if (PerformedBy.Length != 0) hash ^= PerformedBy.GetHashCode();
      if (Reviewer.Length != 0) hash ^= Reviewer.GetHashCode();
      if (Comment.Length != 0) hash ^= Comment.GetHashCode();
      if (ReportComment.Length != 0) hash ^= ReportComment.GetHashCode();
      if (analysisReportGenerated_ != null) hash ^= AnalysisReportGenerated.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public override string ToString() {
      // Renders the report as JSON text, which the debugger also shows through the attribute on
      // the class.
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
      // Each tag is the field number times eight plus wire type 2 for length-delimited data:
      // CustomerName is field 1 and tag 10, CustomerEmail is tag 18, and so on up to ReportComment
      // at field 10 with tag 82 and AnalysisReportGenerated at field 11 with tag 90. Empty strings
      // are skipped, so a reader sees the same default.
      if (CustomerName.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(CustomerName);
      }
      if (CustomerEmail.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(CustomerEmail);
      }
      if (BusinessDevelopmentManagerName.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(BusinessDevelopmentManagerName);
      }
      if (BusinessDevelopmentManagerEmail.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(BusinessDevelopmentManagerEmail);
      }
      if (AnalysisLabName.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(AnalysisLabName);
      }
      if (AnalysisLabEmail.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(AnalysisLabEmail);
      }
      if (PerformedBy.Length != 0) {
        output.WriteRawTag(58);
        output.WriteString(PerformedBy);
      }
      if (Reviewer.Length != 0) {
        output.WriteRawTag(66);
        output.WriteString(Reviewer);
      }
      if (Comment.Length != 0) {
        output.WriteRawTag(74);
        output.WriteString(Comment);
      }
      if (ReportComment.Length != 0) {
        output.WriteRawTag(82);
        output.WriteString(ReportComment);
      }
      if (analysisReportGenerated_ != null) {
        // The Timestamp is written as a nested message with a length prefix; a non-null Timestamp
        // with all-zero values is still written, unlike an empty string.
        output.WriteRawTag(90);
        output.WriteMessage(AnalysisReportGenerated);
      }
      if (_unknownFields != null) {
        // Unknown fields go after all the known ones, so the known fields keep field-number order
        // in the output.
        _unknownFields.WriteTo(ref output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public int CalculateSize() {
      // The result is used for buffer sizes and length prefixes, so every condition here has to
      // match what InternalWriteTo emits.
      int size = 0;
      if (CustomerName.Length != 0) {
        // Each tag below 128 takes one byte, and ComputeStringSize adds the length prefix and the
        // UTF-8 bytes, so a CustomerName of "abc" gives 1 + 1 + 3 = 5 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(CustomerName);
      }
      if (CustomerEmail.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(CustomerEmail);
      }
      if (BusinessDevelopmentManagerName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(BusinessDevelopmentManagerName);
      }
      if (BusinessDevelopmentManagerEmail.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(BusinessDevelopmentManagerEmail);
      }
      if (AnalysisLabName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(AnalysisLabName);
      }
      if (AnalysisLabEmail.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(AnalysisLabEmail);
      }
      if (PerformedBy.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PerformedBy);
      }
      if (Reviewer.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Reviewer);
      }
      if (Comment.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Comment);
      }
      if (ReportComment.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ReportComment);
      }
      if (analysisReportGenerated_ != null) {
        // One tag byte plus the length prefix and the Timestamp's own size: seconds 1 with nanos 0
        // encodes in 2 bytes, so this adds 1 + 1 + 2 = 4.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(AnalysisReportGenerated);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(ReportInformation other) {
      // A null source is ignored rather than raising.
      if (other == null) {
        return;
      }
      // A non-empty source value wins and an empty one leaves the current value, so merging a
      // report with CustomerName "abc" and an empty CustomerEmail into one that has both set
      // changes only the name.
      if (other.CustomerName.Length != 0) {
        CustomerName = other.CustomerName;
      }
      if (other.CustomerEmail.Length != 0) {
        CustomerEmail = other.CustomerEmail;
      }
      if (other.BusinessDevelopmentManagerName.Length != 0) {
        BusinessDevelopmentManagerName = other.BusinessDevelopmentManagerName;
      }
      if (other.BusinessDevelopmentManagerEmail.Length != 0) {
        BusinessDevelopmentManagerEmail = other.BusinessDevelopmentManagerEmail;
      }
      if (other.AnalysisLabName.Length != 0) {
        AnalysisLabName = other.AnalysisLabName;
      }
      if (other.AnalysisLabEmail.Length != 0) {
        AnalysisLabEmail = other.AnalysisLabEmail;
      }
      if (other.PerformedBy.Length != 0) {
        PerformedBy = other.PerformedBy;
      }
      if (other.Reviewer.Length != 0) {
        Reviewer = other.Reviewer;
      }
      if (other.Comment.Length != 0) {
        Comment = other.Comment;
      }
      if (other.ReportComment.Length != 0) {
        ReportComment = other.ReportComment;
      }
      if (other.analysisReportGenerated_ != null) {
        // A missing Timestamp is created first so the merge has a target; an existing one is
        // merged into rather than replaced, so its seconds or nanos stay where the source's are
        // zero.
        if (analysisReportGenerated_ == null) {
          AnalysisReportGenerated = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        AnalysisReportGenerated.MergeFrom(other.AnalysisReportGenerated);
      }
      // Unknown fields from both sides are combined rather than one set replacing the other.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    public void MergeFrom(pb::CodedInputStream input) {
      // Fields read from the stream are merged into this instance, so existing values stay unless
      // the input carries a field that overwrites them.
      input.ReadRawMessage(this);
    }

    /// <summary>
    /// Internal implementation of the 'MergeFrom' method that takes a ParseContext instead of a CodedInputStream.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute, global::System.CodeDom.Compiler.GeneratedCode("protoc", null)]
    void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which stops the loop; each pass reads one
      // field, and a string tag that occurs again overwrites the earlier value.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Tags outside the eleven known ones are kept so that a later write reproduces them.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
            break;
          case 10: {
            CustomerName = input.ReadString();
            break;
          }
          case 18: {
            CustomerEmail = input.ReadString();
            break;
          }
          case 26: {
            BusinessDevelopmentManagerName = input.ReadString();
            break;
          }
          case 34: {
            BusinessDevelopmentManagerEmail = input.ReadString();
            break;
          }
          case 42: {
            AnalysisLabName = input.ReadString();
            break;
          }
          case 50: {
            AnalysisLabEmail = input.ReadString();
            break;
          }
          case 58: {
            PerformedBy = input.ReadString();
            break;
          }
          case 66: {
            Reviewer = input.ReadString();
            break;
          }
          case 74: {
            Comment = input.ReadString();
            break;
          }
          case 82: {
            ReportComment = input.ReadString();
            break;
          }
          case 90: {
            // A Timestamp is created only when none exists; if tag 90 occurs twice, or this
            // instance already had one, the input is merged into it rather than replacing it.
            if (analysisReportGenerated_ == null) {
              AnalysisReportGenerated = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            // ReadMessage reads the length prefix and then the nested Timestamp fields within that
            // many bytes.
            input.ReadMessage(AnalysisReportGenerated);
            break;
          }
        }
      }
    }
  }
}

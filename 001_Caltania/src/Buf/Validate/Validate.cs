#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Buf.Validate {

  /// <summary>
  /// KnownRegex contains some well-known patterns.
  /// </summary>
  public enum KnownRegex {
    /// <summary>
    /// UNSPECIFIED is not a valid option, and must not be used.
    /// </summary>
    [pbr::OriginalName("KNOWN_REGEX_UNSPECIFIED")] Unspecified = 0,
    /// <summary>
    /// HTTP header name as defined by RFC 7230.
    /// </summary>
    [pbr::OriginalName("KNOWN_REGEX_HTTP_HEADER_NAME")] HttpHeaderName = 1,
    /// <summary>
    /// HTTP header value as defined by RFC 7230.
    /// </summary>
    [pbr::OriginalName("KNOWN_REGEX_HTTP_HEADER_VALUE")] HttpHeaderValue = 2,
  }

  /// <summary>
  /// Specifies how `FieldRules.ignore` behaves, depending on the field's value, and
  /// whether the field tracks presence.
  /// </summary>
  public enum Ignore {
    /// <summary>
    /// Ignore rules if the field tracks presence and is unset. Otherwise, this is
    /// treated as `IGNORE_NEVER`.
    /// </summary>
    [pbr::OriginalName("IGNORE_UNSPECIFIED")] Unspecified = 0,
    /// <summary>
    /// Ignore rules if the field is unset, or if it is set to the zero value.
    /// 
    /// The zero value depends on the field type:
    /// - For strings, the zero value is the empty string.
    /// - For bytes, the zero value is empty bytes.
    /// - For bool, the zero value is false.
    /// - For numeric types, the zero value is zero.
    /// - For enums, the zero value is the first defined enum value.
    /// - For repeated fields, the zero value is an empty list.
    /// - For map fields, the zero value is an empty map.
    /// - For message fields, absence of the message (typically a null-value) is considered zero value.
    /// 
    /// For fields that track presence (e.g. adding the `optional` keyword), this
    /// is the same behavior as `IGNORE_UNSPECIFIED`.
    /// </summary>
    [pbr::OriginalName("IGNORE_IF_ZERO_VALUE")] IfZeroValue = 1,
    /// <summary>
    /// Always ignore rules, including the `required` rule.
    /// 
    /// This is useful for ignoring the rules of a referenced message, or to
    /// temporarily ignore rules during development.
    /// 
    ///   message MyMessage {
    ///     // The field's rules will always be ignored, including any validation's
    ///     // on value's fields.
    ///     MyOtherMessage value = 1 [(buf.validate.field).ignore = IGNORE_ALWAYS];
    ///   }
    /// </summary>
    [pbr::OriginalName("IGNORE_ALWAYS")] Always = 3,
  }

}

#endregion Designer generated code

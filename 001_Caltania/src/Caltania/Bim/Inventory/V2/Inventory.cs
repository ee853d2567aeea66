/*
 * Declares the enums used by inventory data, for the host a model comes from, whether a section
 * was collected, where a parameter value comes from, how a code was found and what a wall is for.
 * It also declares IInventorySection, a shared interface for section messages. Enum numbers are
 * what gets serialized and OriginalName is what protobuf JSON uses.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Caltania.Bim.Inventory.V2 {

  /// <summary>
  /// Ifc is listed as a host value next to Revit, Renga and Nanocad, so inventory data from an IFC
  /// file is tagged the same way as data from the other hosts.
  /// </summary>
  public enum HostKind {
    [pbr::OriginalName("HOST_KIND_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("HOST_KIND_REVIT")] Revit = 1,
    [pbr::OriginalName("HOST_KIND_RENGA")] Renga = 2,
    [pbr::OriginalName("HOST_KIND_NANOCAD")] Nanocad = 3,
    [pbr::OriginalName("HOST_KIND_IFC")] Ifc = 4,
  }

  public enum SectionStatus {
    [pbr::OriginalName("SECTION_STATUS_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("SECTION_STATUS_COLLECTED")] Collected = 1,
    [pbr::OriginalName("SECTION_STATUS_NOT_COLLECTED")] NotCollected = 2,
  }

  /// <summary>
  /// Instance and Type are separate values, so a reader can tell which of the two a parameter value
  /// came from.
  /// </summary>
  public enum ParameterSource {
    [pbr::OriginalName("PARAMETER_SOURCE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("PARAMETER_SOURCE_INSTANCE")] Instance = 1,
    [pbr::OriginalName("PARAMETER_SOURCE_TYPE")] Type = 2,
  }

  /// <summary>
  /// Bureau, Whole and Phrase are the three sources listed, numbered 1 to 3.
  /// </summary>
  public enum CodeSource {
    [pbr::OriginalName("CODE_SOURCE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("CODE_SOURCE_BUREAU")] Bureau = 1,
    [pbr::OriginalName("CODE_SOURCE_WHOLE")] Whole = 2,
    [pbr::OriginalName("CODE_SOURCE_PHRASE")] Phrase = 3,
  }

  public enum WallFunction {
    [pbr::OriginalName("WALL_FUNCTION_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("WALL_FUNCTION_INTERIOR")] Interior = 1,
    [pbr::OriginalName("WALL_FUNCTION_EXTERIOR")] Exterior = 2,
    [pbr::OriginalName("WALL_FUNCTION_FOUNDATION")] Foundation = 3,
    [pbr::OriginalName("WALL_FUNCTION_RETAINING")] Retaining = 4,
    [pbr::OriginalName("WALL_FUNCTION_SOFFIT")] Soffit = 5,
    [pbr::OriginalName("WALL_FUNCTION_CORE_SHAFT")] CoreShaft = 6,
  }

  /// <summary>
  /// Because every implementer is also a pb::IMessage, code can read or replace the State of any
  /// section through this one interface without knowing the concrete message type.
  /// </summary>
  public interface IInventorySection : pb::IMessage {
    global::Caltania.Bim.Inventory.V2.SectionState State { get; set; }
  }
}

#endregion Designer generated code

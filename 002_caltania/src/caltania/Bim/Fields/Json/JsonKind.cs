using System;
using System.Collections.Generic;
using Caltania.Foundation;

namespace Caltania.Bim.Fields.Json;

/// <summary>
///   <para>JSON 值的种类。</para>
/// </summary>
public enum JsonKind
{
	/// <summary>
	///   <para>空值。</para>
	/// </summary>
	Null,
	/// <summary>
	///   <para>布尔。</para>
	/// </summary>
	Boolean,
	/// <summary>
	///   <para>数。</para>
	/// </summary>
	Number,
	/// <summary>
	///   <para>文本。</para>
	/// </summary>
	Text,
	/// <summary>
	///   <para>列。</para>
	/// </summary>
	List,
	/// <summary>
	///   <para>按名取值的一组。</para>
	/// </summary>
	Map
}

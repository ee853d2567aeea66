/*
 * Base type for all parsed pattern tree nodes; it declares no members.
 */
#nullable enable
namespace App.Xml
{
	internal abstract class PatternNode
	{
	}
}

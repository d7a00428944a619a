// Stand-in for the obfuscator marker attributes (Obfuscar and Beebyte) the game puts on its methods.
// They carry no data and nothing reads them at run time.
using System;

namespace Obfuscar
{
	[AttributeUsage(AttributeTargets.All)]
	public sealed class ObfuscateAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class ObfuscateParameterNamesAttribute : Attribute
	{
	}
}

namespace Beebyte.Obfuscator
{
	[AttributeUsage(AttributeTargets.All)]
	public sealed class ObfuscateLiteralsAttribute : Attribute
	{
	}
}

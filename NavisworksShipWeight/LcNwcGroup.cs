/*
 * Mirrors a 4-byte native C++ class whose Assign forwards two pointers and whose Destroy forwards
 * one, each to a Module1 function.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size=4)]
internal struct LcNwcGroup
{
	[SpecialName]
	public unsafe static void Assign(LcNwcGroup* _wcgroup, LcNwcGroup* _in_wcgroup)
	{
		Module1.of(_wcgroup, _in_wcgroup);
	}

	[SpecialName]
	public unsafe static void Destroy(LcNwcGroup* _wcgroup)
	{
		Module1.os(_wcgroup);
	}
}

/*
 * Mirrors a 4-byte native C++ class; Assign and Destroy only forward their pointer arguments to
 * Module1 functions.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size=4)]
internal struct LcNwcNode
{
	[SpecialName]
	public unsafe static void Assign(LcNwcNode* _wcnode, LcNwcNode* _in_wcnode)
	{
		Module1.ks(_wcnode, _in_wcnode);
	}

	[SpecialName]
	public unsafe static void Destroy(LcNwcNode* _wcnode)
	{
		Module1.od(_wcnode);
	}
}

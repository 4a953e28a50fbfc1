/*
 * Mirrors a 4-byte native C++ class: Assign passes a destination and a source pointer, and Destroy
 * passes one pointer, straight to Module1 functions.
 */
using Microsoft.VisualC;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
[NativeCppClass, MiscellaneousBits(64), DebugInfoInPDB, StructLayout(LayoutKind.Sequential, Size=4)]
internal struct LcNwcGeometry
{
	[SpecialName]
	public unsafe static void Assign(LcNwcGeometry* _wcgeometry, LcNwcGeometry* _in_wcgeometry)
	{
		Module1.oh(_wcgeometry, _in_wcgeometry);
	}

	[SpecialName]
	public unsafe static void Destroy(LcNwcGeometry* _wcgeometry)
	{
		Module1.oq(_wcgeometry);
	}
}

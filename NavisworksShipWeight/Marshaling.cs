/// <summary>
/// Gives three native handle types, each a single 8-byte value, the same pair of reference calls.
/// CopyHandle reads the source's 64-bit handle, asks LiNwcNodeCreateRef for a new reference to it
/// and writes that into the target, so both handles must later be released. ReleaseHandle passes
/// the stored handle to LiNwcNodeDestroy, and group and geometry handles go through these node
/// calls too. In WriteScene, MakeGroup copies each group's handle into SceneGroups, and the caller
/// releases the returned one.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
[System.Runtime.CompilerServices.NativeCppClass]
unsafe struct NwcNode
{

  private System.Int64 handle;
  public static unsafe void CopyHandle(NwcNode* target, NwcNode* source)
  {
    // Size = 8 lets a struct pointer be read directly as its Int64 handle.
    LcNwcNode__Handle* sourceHandle = (LcNwcNode__Handle*)*(System.Int64*)source;
    *(System.Int64*)target = (System.Int64)Module1.LiNwcNodeCreateRef(sourceHandle);
  }
  public static unsafe void ReleaseHandle(NwcNode* target)
  {
    Module1.LiNwcNodeDestroy(*(System.Int64*)target);
  }
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
[System.Runtime.CompilerServices.NativeCppClass]
unsafe struct NwcGeometry
{

  private System.Int64 handle;
  public static unsafe void CopyHandle(NwcGeometry* target, NwcGeometry* source)
  {
    LcNwcNode__Handle* sourceHandle = (LcNwcNode__Handle*)*(System.Int64*)source;
    *(System.Int64*)target = (System.Int64)Module1.LiNwcNodeCreateRef(sourceHandle);
  }
  public static unsafe void ReleaseHandle(NwcGeometry* target)
  {
    Module1.LiNwcNodeDestroy(*(System.Int64*)target);
  }
}
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 8)]
[System.Runtime.CompilerServices.NativeCppClass]
unsafe struct NwcGroup
{

  private System.Int64 handle;
  public static unsafe void CopyHandle(NwcGroup* target, NwcGroup* source)
  {
    LcNwcNode__Handle* sourceHandle = (LcNwcNode__Handle*)*(System.Int64*)source;
    *(System.Int64*)target = (System.Int64)Module1.LiNwcNodeCreateRef(sourceHandle);
  }
  public static unsafe void ReleaseHandle(NwcGroup* target)
  {
    Module1.LiNwcNodeDestroy(*(System.Int64*)target);
  }
}

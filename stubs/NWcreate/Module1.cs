// Stand-in for the host's native scene-writing library, not the host's library: a plain managed
// replacement with only the calls the generator makes. A handle is a number naming one reference
// on a node; it is never dereferenced. A copy is a new reference on the same node, a destroy
// releases one.
using System.Collections.Generic;

internal struct LcNwcNode__Handle
{
}

internal struct LcNwcGroup__Handle
{
}

internal static unsafe class Module1
{
    private class Node
    {
        public int References;
    }

    private static readonly Dictionary<long, Node> handles = new Dictionary<long, Node>();
    private static long lastHandle = 0;

    private static long NewHandle(Node node)
    {
        node.References++;
        handles.Add(++lastHandle, node);
        return lastHandle;
    }

    public static LcNwcNode__Handle* LiNwcNodeCreateRef(LcNwcNode__Handle* node)
    {
        return (LcNwcNode__Handle*)NewHandle(handles[(long)node]);
    }

    public static void LiNwcNodeDestroy(long node)
    {
        handles[node].References--;
        handles.Remove(node);
    }

    /// <summary>
    /// The assignment of the 4-byte node objects (LcNwcNode, LcNwcGroup, LcNwcGeometry), which hold
    /// their handle: the target lets go of its own node and takes a new reference on the source's.
    /// </summary>
    private static void Assign(int* target, int* source)
    {
        Destroy(target);
        if (*source != 0)
            *target = (int)LiNwcNodeCreateRef((LcNwcNode__Handle*)*source);
    }

    private static void Destroy(int* target)
    {
        if (*target != 0)
            LiNwcNodeDestroy(*target);
        *target = 0;
    }

    public static void ks(LcNwcNode* target, LcNwcNode* source)
    {
        Assign((int*)target, (int*)source);
    }

    public static void od(LcNwcNode* target)
    {
        Destroy((int*)target);
    }

    public static void of(LcNwcGroup* target, LcNwcGroup* source)
    {
        Assign((int*)target, (int*)source);
    }

    public static void os(LcNwcGroup* target)
    {
        Destroy((int*)target);
    }

    public static void oh(LcNwcGeometry* target, LcNwcGeometry* source)
    {
        Assign((int*)target, (int*)source);
    }

    public static void oq(LcNwcGeometry* target)
    {
        Destroy((int*)target);
    }
}

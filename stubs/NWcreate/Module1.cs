// Stand-in for the host's native scene-writing library, not the host's library: a plain managed
// replacement with only the calls the generator makes. A handle is a number naming one reference
// on a node; it is never dereferenced. A copy is a new reference on the same node, a destroy
// releases one. It keeps the groups and geometry it is given and writes them as readable text, one
// line a node, not in the host's scene format.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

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
        public bool Group;
        public string Name = "";
        public string Shape = "";
        public List<Node> Children = new List<Node>();
    }

    private static readonly Dictionary<long, Node> handles = new Dictionary<long, Node>();
    private static long lastHandle = 0;

    private static long NewHandle(Node node)
    {
        node.References++;
        handles.Add(++lastHandle, node);
        return lastHandle;
    }

    public static LcNwcGroup__Handle* LiNwcGroupCreate()
    {
        return (LcNwcGroup__Handle*)NewHandle(new Node { Group = true });
    }

    public static LcNwcNode__Handle* LiNwcGeometryCreate()
    {
        return (LcNwcNode__Handle*)NewHandle(new Node());
    }

    public static void LiNwcNodeSetName(LcNwcNode__Handle* node, string name)
    {
        handles[(long)node].Name = name;
    }

    public static void LiNwcGroupAddNode(LcNwcGroup__Handle* group, LcNwcNode__Handle* node)
    {
        handles[(long)group].Children.Add(handles[(long)node]);
    }

    public static void LiNwcGeometrySphere(LcNwcNode__Handle* geometry, double x, double y, double z, double radius)
    {
        AddShape(geometry, "sphere", x, y, z, "radius", radius);
    }

    public static void LiNwcGeometryBox(LcNwcNode__Handle* geometry, double x1, double y1, double z1, double x2, double y2, double z2)
    {
        AddShape(geometry, "box", x1, y1, z1, x2, y2, z2);
    }

    public static void LiNwcGeometryColor(LcNwcNode__Handle* geometry, double r, double g, double b, double a)
    {
        AddShape(geometry, "colour", r, g, b, a);
    }

    private static void AddShape(LcNwcNode__Handle* geometry, params object[] words)
    {
        foreach (object word in words)
            handles[(long)geometry].Shape += " " + string.Format(CultureInfo.InvariantCulture, "{0}", word);
    }

    /// <summary>
    /// The scene below root as text: a first line that says what it is, then one line a node,
    /// children indented under their group.
    /// </summary>
    public static void LiNwcSceneWrite(LcNwcGroup__Handle* root, string file)
    {
        StringBuilder text = new StringBuilder("NWcreate stand-in scene: readable text, not the host's scene format\n");
        Write(handles[(long)root], 0, text);
        File.WriteAllText(file, text.ToString());
    }

    private static void Write(Node node, int level, StringBuilder text)
    {
        text.Append(' ', 2 * level).Append(node.Group ? "group \"" : "geometry \"").Append(node.Name).Append('"').Append(node.Shape).Append('\n');
        foreach (Node child in node.Children)
            Write(child, level + 1, text);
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

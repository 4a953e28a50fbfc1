using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Collections;
using System.Windows.Forms;
using NavisworksShipWeight;

internal sealed class ShipWeightModel
{
    static Hashtable SceneGroups;
    public static List<SWItem> items = null;

    ShipWeightModel()
    {
    }

    /// <summary>
    /// Returns one formatted string per column, in column order, with null values passed to the
    /// formatter as "".
    /// </summary>
    static public string[] GetValues(SqlDataReader dr)
    {
        int i;
        object value;

        String[] values = new String[dr.FieldCount];


        for (i = 0; i < dr.FieldCount; i++)
        {
            value = dr.GetValue(i);

            if (value == null)
                value = "";

            values[i] = FieldFormat.FormatValue(dr.GetName(i), value.ToString());

        }
        return values;
    }

    /// <summary>
    /// Writes the scene: a group for each node of the tree, in its parent's group, and each item as a
    /// geometry in the group of its weight group, or of the root when its group is not in the tree: a
    /// sphere at its CG and, with DisplayExtensions, a box over its extents.
    /// </summary>
    public static unsafe void WriteScene(TreeNode tree, string file)
    {
        SceneGroups = new Hashtable();
        long root = MakeGroup(tree, 0);
        foreach (SWItem item in items)
        {
            TreeNodeSceneGroupMapping mapping = (TreeNodeSceneGroupMapping)(SceneGroups[item.WgtGrp()] ?? SceneGroups[tree.Name]);
            double[] min = { item.LcgMin(), item.TcgMin(), item.VcgMin() };
            double[] max = { item.LcgMax(), item.TcgMax(), item.VcgMax() };
            FRGBA color = item.GetColor(mapping.node);
            long geometry = (long)Module1.LiNwcGeometryCreate();
            Module1.LiNwcNodeSetName((LcNwcNode__Handle*)geometry, item.Description());
            Module1.LiNwcGeometrySphere((LcNwcNode__Handle*)geometry, item.Lcg(), item.Tcg(), item.Vcg(), item.Radius(min, max));
            if (Database.DisplayExtensions && item.CoincidingPoints(min, max))
            {
                Module1.LiNwcGeometryBox((LcNwcNode__Handle*)geometry, min[0], min[1], min[2], max[0], max[1], max[2]);
            }
            Module1.LiNwcGeometryColor((LcNwcNode__Handle*)geometry, color.R, color.G, color.B, color.A);
            Module1.LiNwcGroupAddNode(mapping.sceneGroup, (LcNwcNode__Handle*)geometry);
            NwcGeometry.ReleaseHandle((NwcGeometry*)&geometry);
        }
        Module1.LiNwcSceneWrite((LcNwcGroup__Handle*)root, file);
        foreach (TreeNodeSceneGroupMapping mapping in SceneGroups.Values)
        {
            long group = (long)mapping.sceneGroup;
            NwcGroup.ReleaseHandle((NwcGroup*)&group);
        }
        NwcGroup.ReleaseHandle((NwcGroup*)&root);
    }

    /// <summary>
    /// The group of node, named with its text, in the parent group (none for 0), and below it those
    /// of its children. SceneGroups keeps a reference on each group under the node's Name.
    /// </summary>
    static unsafe long MakeGroup(TreeNode node, long parent)
    {
        long group = (long)Module1.LiNwcGroupCreate();
        Module1.LiNwcNodeSetName((LcNwcNode__Handle*)group, node.Text);
        if (parent != 0)
        {
            Module1.LiNwcGroupAddNode((LcNwcGroup__Handle*)parent, (LcNwcNode__Handle*)group);
        }
        long kept;
        NwcGroup.CopyHandle((NwcGroup*)&kept, (NwcGroup*)&group);
        SceneGroups[node.Name] = new TreeNodeSceneGroupMapping(node, (LcNwcGroup__Handle*)kept);
        foreach (TreeNode child in node.Nodes)
        {
            long childGroup = MakeGroup(child, group);
            NwcGroup.ReleaseHandle((NwcGroup*)&childGroup);
        }
        return group;
    }

    /// <summary>
    /// The workbook's first row gives the headers, each further row one item, until an empty row:
    /// one with no cells or with only empty ones, such as a formatted row below the table.
    /// An item row gets the header row's length, with "" for the empty cells at its end.
    /// </summary>
    public static void ReadExcelFile(string file)
    {
        ExcelReader reader = new ExcelReader();
        reader.ReadExcelFile(file);
        List<string> headers = reader.GetNextRow();
        SWItem.SetHeaders(headers);
        items = new List<SWItem>();
        List<string> row = reader.GetNextRow();
        while (row.Exists(cell => cell != ""))
        {
            while (row.Count < headers.Count)
                row.Add("");
            items.Add(new SWItem(row));
            row = reader.GetNextRow();
        }
        reader.Close();
    }
}

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Collections;
using NavisworksShipWeight;

internal sealed class ShipWeightModel
{
    static Hashtable Hie;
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
        object ob;

        String[] sa = new String[dr.FieldCount];
        int vcount = 0;


        for (i = 0; i < dr.FieldCount; i++)
        {
            ob = dr.GetValue(i);

            if (ob == null)
                ob = "";

            sa[vcount++] = FieldFormat.FormatValue(dr.GetName(i), ob.ToString());

        }
        return sa;
    }

    /// <summary>
    /// The workbook's first row gives the headers, each further row one item, until an empty row.
    /// </summary>
    public static void ReadExcelFile(string file)
    {
        ExcelReader reader = new ExcelReader();
        reader.ReadExcelFile(file);
        SWItem.SetHeaders(reader.GetNextRow());
        items = new List<SWItem>();
        List<string> row = reader.GetNextRow();
        while (row.Count > 0)
        {
            items.Add(new SWItem(row));
            row = reader.GetNextRow();
        }
    }
}

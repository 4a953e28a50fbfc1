using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Collections;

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
    static private string[] GetValues(SqlDataReader dr)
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
}

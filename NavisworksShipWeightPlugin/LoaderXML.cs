/*
 * Writes a temporary XML settings file with the .swgr extension from the connection and display
 * values held in Global, and derives a matching .nwc path from its name. MakeFile first requires
 * non-empty server, database, project and user values and a non-null wdb name. It then picks an
 * unused file name in the temp folder and writes one element per setting through AddElement, with
 * MakePhaseFilter building the phase condition. If logging is valid, a successful run ends by
 * copying the finished file's text into the log.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Text.RegularExpressions;
using System.IO;
using System.Collections.Generic;

namespace NavisworksShipWeightPlugin
{
    static class LoaderXML
    {
        public static bool MakeFile()
        {
            if (Global.Server == "")
                return false;

            if (Global.Database == "")
                return false;

            if (Global.Project == "")
                return false;

            if (Global.User == "")
                return false;

            string wdb = ShipWeightDatabase.GetWdb();
            if (wdb == null)
                return false;

            // Matches the characters Windows forbids in file names, so the database and project
            // names can form part of the temp file name.
            Regex regex = new Regex(@"[\\/:*?""<>|]");
            string projectName = regex.Replace(Global.Project, "");
            string baseName = string.Format("{0}{1}_{2}", Path.GetTempPath(), regex.Replace(Global.Database, ""), projectName);
            // Carriage returns and line feeds in the joined path become underscores, so a
            // multi-line project name still yields one file name.
            baseName = baseName.Replace('\r', '_');
            baseName = baseName.Replace('\n', '_');
            string filename = string.Format("{0}.swgr", baseName);

            // Numbering starts at 2, so if Db_Proj.swgr exists the next tries are Db_Proj_2.swgr,
            // then Db_Proj_3.swgr, until a free name is found.
            int i = 2;
            while (File.Exists(filename))
                filename = string.Format("{0}_{1}.swgr", baseName, (i++));

            // Both paths are stored before any element is written, so they hold the new names even
            // when a later step makes MakeFile return false.
            Global.File = filename;

            Global.NavisworksFile = Global.File.Replace(".swgr", ".nwc");

            XmlWriterSettings xmlSettings = new XmlWriterSettings { Indent = true, IndentChars = "\t" };
            XmlWriter writer = XmlWriter.Create(filename, xmlSettings);

            writer.WriteStartDocument();

            writer.WriteStartElement("ShipWeight");
            // AddElement has already closed the writer when it returns false, so every failure
            // exits at once and leaves a partly written file.
            if (!AddElement(writer, "Server", Global.Server))
                return false;

            if (!AddElement(writer, "Database", Global.Database))
                return false;

            if (!AddElement(writer, "Project", Global.Project))
                return false;

            if (!AddElement(writer, "User", Global.User))
                return false;

            if (!AddElement(writer, "DatabasePrefix", Global.DatabasePrefix))
                return false;

            if (!AddElement(writer, "WdbDatabase", wdb))
                return false;

            if (!AddElement(writer, "CGRadius", Global.CGRadius))
                return false;

            if (!AddElement(writer, "CGAlpha", Global.CGAlpha))
                return false;

            // Filter, PhaseCode and PhaseFilter are written only when their switches are on, so a
            // reader must treat them as optional.
            if (Global.FilterEnabled)
                if (!AddElement(writer, "Filter", Global.Filter))
                    return false;

            if (Global.PhaseCodeFilterEnabled)
            {
                // The same code name becomes the column name inside each term of PhaseFilter.
                if (!AddElement(writer, "PhaseCode", Global.CodeNames[Global.PhaseCode]))
                    return false;

                if (!AddElement(writer, "PhaseFilter", MakePhaseFilter()))
                    return false;
            }

            if (!AddElement(writer, "AutomaticColoringByWeight", Global.AutomaticColoringByWeight))
                return false;

            if (!AddElement(writer, "DisplayExtensions", Global.DisplayExtensions))
                return false;

            if (!AddElement(writer, "CGSizeByWeight", Global.CGSizeByWeight))
                return false;

            if (!AddElement(writer, "MinItemWeight", Global.MinItemWeight))
                return false;

            if (!AddElement(writer, "MaxItemWeight", Global.MaxItemWeight))
                return false;

            if (!AddElement(writer, "WeightOfShip", Global.WeightOfShip))
                return false;

            if (!AddElement(writer, "LengthOfShip", Global.LengthOfShip))
                return false;

            // The stored value is divided by 1000 before writing, so 500 is written as 0.5.
            if (!AddElement(writer, "MinRadius", Global.MinRadius / 1000d))
                return false;

            // The flag is always written, but SystemID is only added when the flag is true.
            if (!AddElement(writer, "FilterBySystemID", Global.FilterBySystemID))
                return false;
            if (Global.FilterBySystemID)
            {
                if (!AddElement(writer, "SystemID", Global.SystemID))
                    return false;
            }

            if (Global.ValidLogFile)
            {
                if(!AddElement(writer, "LogFile", Global.LogFile))
                    return false;
            }

            if (!AddElement(writer, "NavisworksFile", Global.NavisworksFile))
                return false;

            writer.WriteFullEndElement();
            writer.WriteEndDocument();
            writer.Flush();
            writer.Close();

            if (Global.ValidLogFile)
            {
                // The file is read back only after Close, so the log receives the complete written
                // document.
                StreamReader reader = new StreamReader(filename);
                Global.AppendLog(reader);
                Global.AppendLog("");
            }

            return true;
        }

        /// <summary>
        /// A null value writes nothing, closes the writer and makes the whole file fail. Any other
        /// value is written with ToString().
        /// </summary>
        private static bool AddElement(XmlWriter writer, string name, object value)
        {
            if (value == null)
            {
                writer.Close();
                return false;
            }
            writer.WriteStartElement(name);
            writer.WriteString(value.ToString());
            writer.WriteEndElement();
            return true;
        }

        /// <summary>
        /// Joins the phases into one OR condition. With code name C and phases A and B'x, the
        /// result is (C='A' OR C='B''x'). An empty list gives an empty string, which AddElement
        /// still writes as an empty element.
        /// </summary>
        private static string MakePhaseFilter()
        {
            StringBuilder filter = new StringBuilder("");
            List<string> Phases = ShipWeightDatabase.GetPhases();

            for (int i = 0; i < Phases.Count; i++)
            {
                if (i == 0)
                    filter.Append("(");

                // Each single quote is doubled so that a phase value cannot end its quoted literal
                // early.
                filter.Append(string.Format("{0}='{1}'", Global.CodeNames[Global.PhaseCode], Phases[i].Replace("'", "''")));
                if (i < Phases.Count - 1)
                    filter.Append(" OR ");
                if (i == Phases.Count - 1)
                    filter.Append(")");
            }

            return filter.ToString();
        }
    }
}

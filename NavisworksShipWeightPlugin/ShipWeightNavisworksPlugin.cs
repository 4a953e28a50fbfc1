using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Navisworks.Api.Plugins;

namespace NavisworksShipWeightPlugin
{
    /// <summary>
    /// The plug-in that the viewer runs. Its parameters are Name=Value pairs for the fields of
    /// Global of those names. It asks for the SQL server, writes the settings file, runs the
    /// generator on it and adds the scene that the generator writes to the open document.
    /// </summary>
    [Plugin("ShipWeightNavisworksPlugin", "TZSW")]
    public class ShipWeightNavisworksPlugin : AddInPlugin
    {
        public override int Execute(params string[] parameters)
        {
            foreach (string parameter in parameters)
            {
                string[] pair = parameter.Split(new[] { '=' }, 2);
                FieldInfo field = typeof(Global).GetField(pair[0]);
                field.SetValue(null, Convert.ChangeType(pair[1], field.FieldType, CultureInfo.InvariantCulture));
            }

            string server;
            if (!Display.GetServerFromUser("", out server))
                return 0;
            Global.Server = server;

            if (Global.PhaseCodeFilterEnabled)
                Global.CodeNames = ShipWeightDatabase.GetCodeNames();

            if (!LoaderXML.MakeFile())
            {
                string missing = string.Join(", ", new[] { "Database", "Project", "User" }.Where(name => (string)typeof(Global).GetField(name).GetValue(null) == ""));
                Display.DisplayError("No settings file was written. Missing: " + (missing != "" ? missing : "the project's weight database (its WDB variable)"));
                return 0;
            }

            // The generator stands beside the plug-in's dll.
            string generator = Path.Combine(Path.GetDirectoryName(typeof(ShipWeightNavisworksPlugin).Assembly.Location), "ShipWeightNavisworksFileGenerator.exe");
            Process.Start(generator, "\"" + Global.File + "\"").WaitForExit();
            if (!File.Exists(Global.NavisworksFile))
            {
                Display.DisplayError("The generator wrote no scene file " + Global.NavisworksFile);
                return 0;
            }
            Autodesk.Navisworks.Api.Application.ActiveDocument.AppendFile(Global.NavisworksFile);
            return 0;
        }
    }
}

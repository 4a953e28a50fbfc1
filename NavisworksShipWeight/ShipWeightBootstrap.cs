using System;
using System.IO;
using System.Windows.Forms;

namespace NavisworksShipWeight
{
    /// <summary>
    /// The generator's start. Its argument is a .swgr settings file, as the plug-in writes it, or a
    /// .xlsx workbook of items; a workbook keeps the default settings (CGRadius 50 and CGAlpha 100, as
    /// the plug-in writes them), all its items go under one root group named after it, and its scene
    /// is written beside it.
    /// </summary>
    public class ShipWeightBootstrap
    {
        [STAThread]
        public static void Main(string[] args)
        {
            TreeNode tree;
            Util.Init();
            if (Path.GetExtension(args[0]).ToUpper() == ".XLSX")
            {
                Database.CGRadius = 50;
                Database.CGAlpha = 100;
                ShipWeightModel.ReadExcelFile(args[0]);
                tree = new TreeNode(Path.GetFileNameWithoutExtension(args[0]));
                tree.ForeColor = System.Drawing.Color.White;
                Util.NavisworksFile = Path.ChangeExtension(args[0], ".nwc");
            }
            else
            {
                XMLReader.ReadXML(args[0]);
                tree = Database.BuildWgtGrpTree();
                Database.MakeWeightHierarchy();
            }
            ShipWeightModel.WriteScene(tree, Util.NavisworksFile);
            if (Util.ValidLogFile)
            {
                File.AppendAllText(Util.LogFile, Util.Log.log.Text);
            }
        }
    }
}

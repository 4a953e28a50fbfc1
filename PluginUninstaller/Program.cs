/*
 * Deletes plugin folders listed under a current-user registry key, then removes the registry value
 * of each folder it deletes. UninstallPlugins picks values named "folder…" whose paths end in the
 * plugin folder name or "en-US", and passes each path to DeletePluginFolder. That method deletes
 * the known plugin files, then removes the folder.
 */
using Microsoft.Win32;
using System;
using System.IO;

namespace PluginUninstaller
{
    class Program
    {
        static void Main(string[] args)
        {
            UninstallPlugins();
        }

        private static void UninstallPlugins()
        {
            // The key is opened writable because values are deleted below, and a missing key means
            // there is nothing to uninstall.
            RegistryKey navisworksPluginRegKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\TelriZo\\ShipWeight\\Visualizer\\NavisworksPluginFolders", true);
            if (navisworksPluginRegKey == null) return;
            // The names are copied first, so deleting values inside the loop does not disturb the
            // iteration.
            string[] AllValueNames = navisworksPluginRegKey.GetValueNames();
            foreach (string valueName in AllValueNames)
            {
                if (valueName.StartsWith("folder"))
                {
                    string folder = navisworksPluginRegKey.GetValue(valueName).ToString();
                    if (folder.EndsWith("NavisworksShipWeightPlugin") || folder.EndsWith("en-US"))
                    {
                        try
                        {
                            DeletePluginFolder(folder);
                        }
                        catch (IOException)
                        {
                            // A folder that still holds other files stays, and so does its value.
                            continue;
                        }
                        // This runs only after the deletion succeeds or the folder is already
                        // gone; any exception other than IOException ends the run.
                        navisworksPluginRegKey.DeleteValue(valueName);
                    }
                }
            }
           
        }


        private static void DeletePluginFolder(string pluginFolder)
        {
            DirectoryInfo directory = new DirectoryInfo(pluginFolder);
            // A folder that is already gone has nothing left to delete.
            if (!directory.Exists) return;
            // The language subfolder goes first, so that the folder itself can go.
            foreach (DirectoryInfo language in directory.EnumerateDirectories("en-US"))
                DeletePluginFolder(language.FullName);
            foreach (FileInfo f in directory.EnumerateFiles())
            {
                // These comparisons ignore case, but the dll check matches the exact name.
                string up = f.Name.ToUpperInvariant();
                if (f.Name == "NavisworksShipWeightPlugin.dll") f.Delete();
                else if (up == "SHIPWEIGHTNAVISWORKSPLUGIN.XAML")  f.Delete();
                else if (up == "GEOM.PNG")  f.Delete();
                else if (up.StartsWith("MSVCP"))  f.Delete();
                else if (up.StartsWith("VCRUNTIME")) f.Delete();
                else if (up.StartsWith("SHIPWEIGHTNAVIS"))  f.Delete();
            }
            // This delete is not recursive, so any file left above keeps the folder non-empty and
            // throws IOException.
            directory.Delete();
        }

    }
}

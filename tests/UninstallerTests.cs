/*
 * Tests the uninstaller by recording temp folder paths as values under a per-user registry key,
 * running the program's non-public static Main through reflection, then checking which folders and
 * files are gone and which values remain. Each test instance builds under its own random temp
 * root, and Dispose removes both the key tree and that root after the test.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

public class UninstallerTests : IDisposable
{
    const string KeyName = "SOFTWARE\\TelriZo\\ShipWeight\\Visualizer\\NavisworksPluginFolders";
    readonly string root = Path.Combine(Path.GetTempPath(), "uninstall" + Guid.NewGuid().ToString("N"));

    static void RunUninstaller()
    {
        MethodInfo main = typeof(PluginUninstaller.Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
        try
        {
            main.Invoke(null, new object[] { new string[0] });
        }
        catch (TargetInvocationException e)
        {
            // Rethrows the uninstaller's own exception so a failure shows its real type and
            // message instead of the reflection wrapper.
            throw e.InnerException;
        }
    }

    string MakePluginFolder(string name, params string[] files)
    {
        string folder = Path.Combine(root, name);
        Directory.CreateDirectory(folder);
        // Files are empty because only their names are checked.
        foreach (string file in files) File.WriteAllText(Path.Combine(folder, file), "");
        return folder;
    }

    [Fact]
    public void RemovesRecordedPluginFoldersAndTheirValues()
    {
        string plugin = MakePluginFolder("NavisworksShipWeightPlugin", "NavisworksShipWeightPlugin.dll", "ShipWeightNavisworksPlugin.xaml",
            "geom.png", "msvcp140.dll", "vcruntime140.dll", "ShipWeightNavisworksFileGenerator.exe");
        string language = MakePluginFolder(Path.Combine("NavisworksShipWeightPlugin", "en-US"), "NavisworksShipWeightPlugin.dll");
        string other = MakePluginFolder("Other", "NavisworksShipWeightPlugin.dll");
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName))
        {
            key.SetValue("folderPlugin", plugin);
            key.SetValue("folderLanguage", language);
            key.SetValue("folderOther", other);
            // This path never exists on disk, yet the test expects its value to be removed.
            key.SetValue("folderGone", Path.Combine(root, "Gone", "NavisworksShipWeightPlugin"));
            // Points at the same folder as folderPlugin, but the expected names below keep this
            // value.
            key.SetValue("install", plugin);
        }

        RunUninstaller();

        Assert.False(Directory.Exists(plugin));
        Assert.False(Directory.Exists(language));
        // Same file name, but in a folder not named like the plugin: the file and its value both
        // stay.
        Assert.True(File.Exists(Path.Combine(other, "NavisworksShipWeightPlugin.dll")));
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName))
        {
            string[] names = key.GetValueNames();
            // Ordinal sort makes the comparison independent of the order the registry returns
            // names.
            Array.Sort(names, StringComparer.Ordinal);
            Assert.Equal(new[] { "folderOther", "install" }, names);
        }
    }

    [Fact]
    public void FolderWithAnUnknownFileStaysWithItsValueAndTheOthersGo()
    {
        string plugin = MakePluginFolder("NavisworksShipWeightPlugin", "NavisworksShipWeightPlugin.dll", "notes.txt");
        string language = MakePluginFolder("en-US", "NavisworksShipWeightPlugin.dll");
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyName))
        {
            key.SetValue("folderPlugin", plugin);
            key.SetValue("folderLanguage", language);
        }

        RunUninstaller();

        Assert.False(Directory.Exists(language));
        // The unknown file keeps the folder and its value, while the known file beside it is still
        // deleted.
        Assert.True(File.Exists(Path.Combine(plugin, "notes.txt")));
        Assert.False(File.Exists(Path.Combine(plugin, "NavisworksShipWeightPlugin.dll")));
        using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyName))
            Assert.Equal(new[] { "folderPlugin" }, key.GetValueNames());
    }

    public void Dispose()
    {
        // False keeps this from throwing when a test never created the key.
        Registry.CurrentUser.DeleteSubKeyTree(KeyName, false);
        if (Directory.Exists(root)) Directory.Delete(root, true);
    }
}

/*
 * Tests the Navisworks plug-in side: the command, the settings writer LoaderXML.MakeFile and the
 * dialog helpers. The constructor deletes leftover SW_P? settings and scene files from the
 * temporary folder and resets the static Global settings. Modal forms are answered through
 * Dialogs. MakeFile writes into the temporary folder and sets Global.File and
 * Global.NavisworksFile, which the asserts then read. One test passes that file to the generator's
 * XMLReader to show that both sides agree on every setting.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NavisworksShipWeightPlugin;
using Xunit;

/// <summary>
/// The plug-in against the sample databases of stubs/sqlserver. Its settings files go to the
/// temporary folder as SW_P1*.swgr and SW_P2*.swgr; these tests remove those.
/// </summary>
public class PluginTests : IDisposable
{
    public PluginTests()
    {
        // Cleanup also runs at the start, so files left by an earlier run cannot shift the
        // numbered names that a test expects.
        Dispose();
        Global.Server = "localhost";
        Global.Database = "SW";
        Global.Project = "P2";
        Global.User = "anna";
        Global.DatabasePrefix = "";
        Global.FilterEnabled = false;
        Global.PhaseCodeFilterEnabled = false;
        Global.ValidLogFile = false;
    }

    public void Dispose()
    {
        // Only files whose names start with SW_P and end in .swgr or .nwc are deleted; other
        // temporary files are left alone.
        foreach (string file in Directory.GetFiles(Path.GetTempPath(), "SW_P?*.*").Where(f => f.EndsWith(".swgr") || f.EndsWith(".nwc")))
            File.Delete(file);
    }

    static void AnswerServer(UserServer dialog, string server)
    {
        // This fills in the server box and then clicks the form's accept button, as a user
        // confirming would.
        dialog.ServerName.Text = server;
        dialog.AcceptButton.PerformClick();
    }

    [Fact]
    public void CommandWritesTheSettingsRunsTheGeneratorAndAddsItsScene()
    {
        // The generator, another process, shows two message boxes: while it runs, Return presses OK.
        bool running = true;
        // The generator runs as another process, so the Dialogs timer cannot see its boxes; this
        // thread checks every half second whether it is running and, if so, sends Return with
        // xdotool.
        var pressOk = new Thread(() =>
        {
            while (running)
            {
                Thread.Sleep(500);
                Process.Start("sh", "-c \"pgrep -f '[S]hipWeightNavisworksFileGenerator.exe' >/dev/null && xdotool key Return\"").WaitForExit();
            }
        });
        pressOk.Start();
        try
        {
            Dialogs.Answer(form => AnswerServer((UserServer)form, "localhost"),
                () => new ShipWeightNavisworksPlugin().Execute("Database=SW", "Project=P1", "User=anna", "CGAlpha=50"));
        }
        finally
        {
            // The thread is stopped and joined before the asserts so that no key press reaches a
            // later test; DoEvents then handles any pending messages.
            running = false;
            pressOk.Join();
            Application.DoEvents();
        }

        Assert.Equal(Path.Combine(Path.GetTempPath(), "SW_P1.nwc"), Autodesk.Navisworks.Api.Application.ActiveDocument.Files.Last());
        Assert.Contains("<CGAlpha>50</CGAlpha>", File.ReadAllText(Global.File));
        // CGAlpha=50 is expected to appear as alpha 0.5, while the scene test's settings with
        // CGAlpha 100 give 1.
        Assert.Contains("      geometry \"Shell plating\" sphere 10 0 2 radius 0.5 box 0 -5 0 20 5 4 colour 1 1 1 0.5\n", File.ReadAllText(Global.NavisworksFile));
    }

    [Fact]
    public void ClosingTheServerDialogEndsTheCommandWithNothingWritten()
    {
        int added = Autodesk.Navisworks.Api.Application.ActiveDocument.Files.Count;

        // Closing the server form instead of accepting it is expected to end the command after one
        // dialog, with no P2 settings file and no file added.
        Dialogs.Answer(form => form.Close(), () => new ShipWeightNavisworksPlugin().Execute("Project=P2"));

        Assert.Equal(1, Dialogs.Shown);
        Assert.Empty(Directory.GetFiles(Path.GetTempPath(), "SW_P2*.swgr"));
        Assert.Equal(added, Autodesk.Navisworks.Api.Application.ActiveDocument.Files.Count);
    }

    [Fact]
    public void ServerDialogAsksAgainUntilTheServerOpens()
    {
        string server = null;
        bool found = false;
        // The first answer, "localhost,1", is expected not to open, so the dialog appears again
        // and "localhost" succeeds. Shown is read inside the answer, after the current form has
        // been counted.
        Dialogs.Answer(form => AnswerServer((UserServer)form, Dialogs.Shown == 1 ? "localhost,1" : "localhost"),
            () => found = Display.GetServerFromUser("", out server));

        Assert.True(found);
        Assert.Equal("localhost", server);
        Assert.Equal(2, Dialogs.Shown);
    }

    [Fact]
    public void ErrorDialogShowsItsText()
    {
        string shown = null;
        DialogResult result = DialogResult.None;
        // The text is read before the accept button is pressed, since the form closes after the
        // click.
        Dialogs.Answer(form => { shown = ((ErrorBox)form).error_text.Text; form.AcceptButton.PerformClick(); },
            () => result = Display.DisplayError("No weight database"));

        Assert.Equal("No weight database", shown);
        Assert.Equal(DialogResult.OK, result);
    }

    [Fact]
    public void SettingsFileIsReadBackByTheGenerator()
    {
        Global.Project = "P1";
        Global.FilterEnabled = true;
        Global.Filter = "Weight > 10";
        Global.PhaseCodeFilterEnabled = true;
        Global.CodeNames = ShipWeightDatabase.GetCodeNames();
        // PhaseCode 1 picks an entry from the code names read from the database, expected to be
        // Zone with its own filter. MinRadius 250 is expected to come back as 0.25, a thousandth
        // of it.
        Global.PhaseCode = 1;
        Global.MinRadius = 250;

        Assert.True(LoaderXML.MakeFile());
        XMLReader.ReadXML(Global.File);

        Assert.Equal(new object[] { "localhost", "SW", "P1", "anna", "", "WDB", "Weight > 10", "Zone", "(Zone='Aft' OR Zone='Mid')", Global.NavisworksFile },
            new object[] { Database.SWServer, Database.SWDatabase, Database.SWProject, Database.SWUser, Database.SWDatabasePrefix,
                Database.WDBDatabase, Database.Filter, Database.PhaseCode, Database.PhaseFilter, NavisworksShipWeight.Util.NavisworksFile });
        Assert.Equal(new[] { Global.CGRadius, Global.CGAlpha, Global.MinItemWeight, Global.MaxItemWeight, Global.WeightOfShip, Global.LengthOfShip, 0.25 },
            new[] { Database.CGRadius, Database.CGAlpha, Database.MinItemWeight, Database.MaxItemWeight, Database.WeightOfShip, Database.LengthOfShip, Database.MinRadius });
        Assert.Equal(Path.Combine(Path.GetTempPath(), "SW_P1.nwc"), Global.NavisworksFile);
    }

    [Fact]
    public void FileNamesAreCleanedAndNumberedWithTheirSceneFile()
    {
        Assert.True(LoaderXML.MakeFile());
        Assert.True(LoaderXML.MakeFile());
        // Each call with the same settings takes the next free name. The third call is expected to
        // give _3 for both files, and the file from the second call stays on disk.
        Assert.True(LoaderXML.MakeFile());

        Assert.Equal(Path.Combine(Path.GetTempPath(), "SW_P2_3.swgr"), Global.File);
        Assert.Equal(Path.Combine(Path.GetTempPath(), "SW_P2_3.nwc"), Global.NavisworksFile);
        Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), "SW_P2_2.swgr")));

        // The "/" is dropped from the project name, so "P3/24" gives SW_P324.
        Global.Project = "P3/24";
        Assert.True(LoaderXML.MakeFile());
        Assert.Equal(Path.Combine(Path.GetTempPath(), "SW_P324.swgr"), Global.File);
    }

    [Fact]
    public void EachEmptyRequiredSettingOrNoWeightDatabaseFails()
    {
        // Each required setting is blanked in turn and then put back, so only one is empty
        // whenever MakeFile is expected to fail; the setting's name serves as the assert message.
        foreach (string setting in new[] { "Server", "Database", "Project", "User" })
        {
            var field = typeof(Global).GetField(setting);
            object value = field.GetValue(null);
            field.SetValue(null, "");
            Assert.False(LoaderXML.MakeFile(), setting);
            field.SetValue(null, value);
        }
        // P9 is expected to fail because it has no weight database.
        Global.Project = "P9";
        Assert.False(LoaderXML.MakeFile());
    }

    [Fact]
    public void FilterOnlyWithFilterEnabledAndTheLogCopyWithALogFile()
    {
        string log = Path.GetTempFileName();
        // Filter is set, but FilterEnabled is still false from the constructor, so no Filter
        // element is expected. The log file is expected to hold the settings text plus one
        // newline.
        Global.Filter = "Weight > 10";
        Global.ValidLogFile = true;
        Global.LogFile = log;

        Assert.True(LoaderXML.MakeFile());

        string settings = File.ReadAllText(Global.File);
        Assert.DoesNotContain("<Filter>", settings);
        Assert.Equal(settings + Environment.NewLine, File.ReadAllText(log));
        Assert.Contains("<LogFile>" + log + "</LogFile>", settings);
        File.Delete(log);
    }

    [Fact]
    public void ListControlShowsTheDropDownItemsName()
    {
        var list = new ComboBox();
        list.Items.Add(new DropDownItem("Phase", null));

        // GetItemText falls back to ToString when no display member is set, so the name shown
        // comes from DropDownItem.ToString.
        Assert.Equal("Phase", list.GetItemText(list.Items[0]));
    }
}

/*
 * Tests the generator end to end against the sample project. The constructor resets the
 * process-wide static state of Database, Util and FieldFormat, and each instance writes its files
 * into a temporary folder of its own. A test then either starts ShipWeightBootstrap.Main on a
 * settings file or workbook, or calls the settings reader, tree builder or item loader directly.
 * It checks the resulting static fields, tree nodes, item values and log text. Modal forms raised
 * by the code are answered through Dialogs, whose Shown count some tests assert; all of this rests
 * on the assembly-wide setting that keeps tests from running in parallel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Microsoft.Win32;
using NavisworksShipWeight;
using Xunit;
using Color = System.Drawing.Color;

/// <summary>
/// The generator against the sample databases of stubs/sqlserver (project P1 of user anna).
/// </summary>
public class GeneratorTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own folder and written
    /// settings, scene and workbook files never collide; Dispose deletes it with its contents.
    /// </summary>
    readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "generator" + Guid.NewGuid().ToString("N"))).FullName;

    public GeneratorTests()
    {
        // The reset runs before the connection values are set, since earlier tests may have left
        // filters, a log file or one project's variables behind.
        ForgetProject();
        // These match the values SampleSettings writes, so tests that call Database directly query
        // the same project as tests that start from a settings file.
        Database.SWServer = "localhost";
        Database.SWDatabase = "SW";
        Database.SWProject = "P1";
        Database.SWUser = "anna";
        Database.SWDatabasePrefix = "SW";
        Database.WDBDatabase = "WDB";
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// A new log window, no filters, no log file, and FieldFormat, which keeps the first project's
    /// variables and units for the process, as at the start.
    /// </summary>
    internal static void ForgetProject()
    {
        Util.Init();
        Util.ValidLogFile = false;
        Database.Filter = "";
        Database.PhaseFilter = "";
        Database.FilterBySystemID = false;
        // These caches are private static fields that nothing public clears, so reflection sets
        // them back to null; this lets a later test, such as the P2 one, get its own titles
        // instead of the first project's.
        foreach (var field in new[] { "_variables", "_titles" })
            typeof(FieldFormat).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // The multipliers go back to 1.0 and the units to metres and kilograms, so a metric
        // project's values appear unscaled, as in "1500.0 kg".
        foreach (var field in new[] { "extMult", "wgtMult" })
            typeof(FieldFormat).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1.0);
        FieldFormat.extUnit = " m";
        FieldFormat.wgtUnit = " kg";
    }

    /// <summary>
    /// The settings file, written anew, with the elements in the order that the plug-in writes them.
    /// </summary>
    string Settings(params string[] elements)
    {
        // The name is fixed, so each call overwrites the previous settings file in this test's
        // folder.
        string path = Path.Combine(folder, "settings.swgr");
        // Each element string is written as given, so it must already be valid, escaped XML, as
        // with the &gt; in the filter test.
        File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<ShipWeight>\n\t" + string.Join("\n\t", elements) + "\n</ShipWeight>\n");
        return path;
    }

    internal static string SampleSettings(string folder, params string[] more)
    {
        // The name is built from the prefix SW and project P1; the scene test later reads
        // SW_P1.nwc from the same folder.
        string path = Path.Combine(folder, "SW_P1.swgr");
        // Any extra elements go in just before NavisworksFile, which stays the last element.
        File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<ShipWeight>" +
            "<Server>localhost</Server><Database>SW</Database><Project>P1</Project><User>anna</User>" +
            "<DatabasePrefix>SW</DatabasePrefix><WdbDatabase>WDB</WdbDatabase><CGRadius>50</CGRadius><CGAlpha>100</CGAlpha>" +
            "<AutomaticColoringByWeight>False</AutomaticColoringByWeight><DisplayExtensions>True</DisplayExtensions>" +
            "<CGSizeByWeight>False</CGSizeByWeight><MinItemWeight>0</MinItemWeight><MaxItemWeight>16000</MaxItemWeight>" +
            "<WeightOfShip>30000</WeightOfShip><LengthOfShip>100</LengthOfShip><MinRadius>0.1</MinRadius>" +
            "<FilterBySystemID>False</FilterBySystemID>" + string.Concat(more) +
            "<NavisworksFile>" + Path.Combine(folder, "SW_P1.nwc") + "</NavisworksFile></ShipWeight>");
        return path;
    }

    static string Normalised(string text)
    {
        // The expected log text is written with \n only, so CRLF pairs are turned into LF before
        // any multi-line Contains check.
        return text.Replace("\r\n", "\n");
    }

    static string[] Descriptions()
    {
        // The descriptions are sorted so the asserts do not depend on the order in which rows come
        // back.
        return ShipWeightModel.items.Select(i => i.Description()).OrderBy(d => d).ToArray();
    }

    static string[] Names(TreeNode node)
    {
        // This returns the Name of each child, which is the group code, not the "code - title"
        // text; it keeps tree order.
        return node.Nodes.Cast<TreeNode>().Select(n => n.Name).ToArray();
    }

    [Fact]
    public void StartOnSettingsFileLogsTheTreeAndTheItemQueryAndReadsTheItems()
    {
        // Main on a .swgr path reads the settings, builds the tree and loads the items; the test
        // expects exactly two modal forms, both closed by ClickOk.
        Dialogs.ClickOk(() => ShipWeightBootstrap.Main(new[] { SampleSettings(folder) }));

        Assert.Equal(2, Dialogs.Shown);
        string log = Normalised(Util.Log.log.Text);
        // The tree is logged one code per line, indented four spaces for each level below SHIP.
        Assert.Contains("SHIP\n    1\n        11\n        12\n    2\n        21\n        22\n", log);
        // The query still names NoOff, which the headers test expects to see titled Count once the
        // project's variables are applied.
        Assert.Contains("(Full command): SELECT ProjectID, WgtGrp, ItemNo, Description, RegUser, RegDate, NoOff, Factor, Length, Width, UnitWeight, Weight, VCG, LCG, TCG, VCG_min, VCG_max, LCG_min, LCG_max, TCG_min, TCG_max, [Phase], [Zone] FROM dbo.ITEM WHERE ProjectID='P1'", log);
        Assert.Equal(new[] { "Fuel pipe", "Main engine", "Shell plating", "Web frames" }, Descriptions());
        Assert.Equal(4, Database.RecordCount);
    }

    [Fact]
    public void SettingsAreReadWithDefaultsForBadNumbers()
    {
        // A point is read as the decimal mark where the culture's is a comma.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Under de-DE, both "40.5" and "120,5" are expected to read as 40.5 and 120.5, so either
        // mark works here as the decimal mark.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // "&gt;" is the escaped ">" and is expected back as "Weight > 10"; P'1 checks that a quote
        // in the project name survives unchanged.
        XMLReader.ReadXML(Settings("<Server>sql01</Server>", "<Database>SW</Database>", "<Project>P'1</Project>", "<User>anna</User>",
            "<DatabasePrefix>SW</DatabasePrefix>", "<WdbDatabase>WDB</WdbDatabase>", "<CGRadius>40.5</CGRadius>", "<CGAlpha>80</CGAlpha>",
            "<Filter>Weight &gt; 10</Filter>", "<PhaseCode>Phase</PhaseCode>", "<PhaseFilter>(Phase='A')</PhaseFilter>",
            "<AutomaticColoringByWeight>True</AutomaticColoringByWeight>", "<DisplayExtensions>False</DisplayExtensions>",
            "<CGSizeByWeight>true</CGSizeByWeight>", "<MinItemWeight>-20000</MinItemWeight>", "<MaxItemWeight>lots</MaxItemWeight>",
            "<WeightOfShip>heavy</WeightOfShip>", "<LengthOfShip>120,5</LengthOfShip>", "<MinRadius>0.25</MinRadius>",
            "<FilterBySystemID>True</FilterBySystemID>", "<SystemID>SWBS</SystemID>", "<LogFile>/tmp/sw.log</LogFile>",
            "<NavisworksFile>/tmp/SW_P1.nwc</NavisworksFile>"));
        CultureInfo.CurrentCulture = culture;

        Assert.Equal(new object[] { "sql01", "SW", "P'1", "anna", "SW", "WDB", "Weight > 10", "Phase", "(Phase='A')", "SWBS" },
            new object[] { Database.SWServer, Database.SWDatabase, Database.SWProject, Database.SWUser, Database.SWDatabasePrefix,
                Database.WDBDatabase, Database.Filter, Database.PhaseCode, Database.PhaseFilter, Database.SystemID });
        // "lots" and "heavy" fall back to 16000 and 30000. MaxItemWeightAbsolute is expected as
        // 20000, the size of MinItemWeight -20000, which is larger than 16000.
        Assert.Equal(new double[] { 40.5, 80, -20000, 16000, 20000, 30000, 120.5, 0.25 }, new[] { Database.CGRadius, Database.CGAlpha,
            Database.MinItemWeight, Database.MaxItemWeight, Database.MaxItemWeightAbsolute, Database.WeightOfShip, Database.LengthOfShip, Database.MinRadius });
        // Both "True" and "true" are expected to read as true.
        Assert.Equal(new[] { true, false, true, true }, new[] { Database.AutomaticColoringByWeight, Database.DisplayExtensions,
            Database.CGSizeByWeight, Database.FilterBySystemID });
        // Reading a LogFile element alone is expected to set ValidLogFile again, after
        // ForgetProject cleared it.
        Assert.True(Util.ValidLogFile);
        Assert.Equal("/tmp/sw.log", Util.LogFile);
        Assert.Equal("/tmp/SW_P1.nwc", Util.NavisworksFile);
    }

    [Fact]
    public void EmptyElementReadsAsEmptyAndLeavesTheNextElement()
    {
        // Both spellings of an empty element are tried; a reader that took <X/> as an opening tag
        // could otherwise swallow the next element's text.
        foreach (string empty in new[] { "<DatabasePrefix/>", "<DatabasePrefix></DatabasePrefix>" })
        {
            // The field is cleared first, so the WDB assert shows that the element after the empty
            // one was read in this pass.
            Database.WDBDatabase = null;
            XMLReader.ReadXML(Settings(empty, "<WdbDatabase>WDB</WdbDatabase>"));

            Assert.Equal("", Database.SWDatabasePrefix);
            Assert.Equal("WDB", Database.WDBDatabase);
        }
    }

    [Fact]
    public void BadSettingsFileShowsItsErrorInsteadOfThrowing()
    {
        // CGRadius cannot be read and sits between two good elements.
        string path = Settings("<Server>sql02</Server>", "<CGRadius>wide</CGRadius>", "<Database>Other</Database>");

        Dialogs.ClickOk(() => XMLReader.ReadXML(path));

        // The test expects one error box and reading to stop at the bad element: Server, before
        // it, is set, while Database, after it, keeps the constructor's SW.
        Assert.Equal(1, Dialogs.Shown);
        Assert.Equal("sql02", Database.SWServer);
        Assert.Equal("SW", Database.SWDatabase);
    }

    [Fact]
    public void TreeFollowsThePostRowsWhateverTheirOrder()
    {
        TreeNode root = null;
        // The build runs under ClickOk so that any message box it raises is closed rather than
        // blocking the test.
        Dialogs.ClickOk(() => root = Database.BuildWgtGrpTree());

        Assert.Equal("SHIP - Ship", root.Text);
        // Children are expected in code order whatever order the rows arrive in.
        Assert.Equal(new[] { "1", "2" }, Names(root));
        Assert.Equal(new[] { "11", "12" }, Names(root.Nodes["1"]));
        Assert.Equal("12 - Frames", root.Nodes["1"].Nodes["12"].Text);
        Assert.Equal(new[] { "21", "22" }, Names(root.Nodes["2"]));
    }

    [Fact]
    public void SavedColourColoursItsGroupAndIsInheritedBelow()
    {
        // This is a temporary HKCU subkey, picked by setting the database prefix to its last
        // segment; the value name is the group code and its data is a colour name.
        const string colours = "SOFTWARE\\TelriZo\\ShipWeight\\Visualizer\\Colors\\ColourTrial";
        Database.SWDatabasePrefix = "ColourTrial";
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(colours))
            key.SetValue("1", "Red");
        TreeNode root = null;
        try
        {
            Dialogs.ClickOk(() => root = Database.BuildWgtGrpTree());
        }
        finally
        {
            // The key is deleted in finally, so a failing build still leaves no colour behind for
            // later runs.
            Registry.CurrentUser.DeleteSubKeyTree(colours);
        }

        // Group 1 takes Red and its child 12 inherits it; the root and the uncoloured branch 2
        // stay White.
        Assert.Equal(Color.Red, root.Nodes["1"].ForeColor);
        Assert.Equal(Color.Red, root.Nodes["1"].Nodes["12"].ForeColor);
        Assert.Equal(Color.White, root.ForeColor);
        Assert.Equal(Color.White, root.Nodes["2"].Nodes["21"].ForeColor);
    }

    [Fact]
    public void FilterBySystemIdLimitsTheRows()
    {
        Database.FilterBySystemID = true;
        Database.SystemID = "SWBS";
        TreeNode root = null;
        Dialogs.ClickOk(() => root = Database.BuildWgtGrpTree());

        // With the system ID filter on, the tree comes from other rows, whose root is A with the
        // single child A1.
        Assert.Equal("A - Ship by SWBS", root.Text);
        Assert.Equal(new[] { "A1" }, Names(root));

        // No row at all: an empty root, under which the scene puts every item.
        Database.SystemID = "ESWBS";
        Dialogs.ClickOk(() => root = Database.BuildWgtGrpTree());

        // An unknown system ID gives no rows; the root then has an empty Name and no children.
        Assert.Equal("", root.Name);
        Assert.Empty(root.Nodes);
    }

    [Fact]
    public void ItemsAreTitledAndFormattedByTheProjectsVariables()
    {
        // This loads P1's items and fills SWItem.headers, where NoOff is titled Count and Phase
        // gets a description from the project's variables.
        Database.MakeWeightHierarchy();

        Assert.Equal(new[] { "ProjectID", "WgtGrp", "ItemNo", "Description", "RegUser", "RegDate", "Count", "Factor", "Length", "Width",
            "UnitWeight", "Weight", "VCG", "LCG", "TCG", "VCG_min", "VCG_max", "LCG_min", "LCG_max", "TCG_min", "TCG_max",
            "Phase - Build phase", "Zone" }, SWItem.headers);
        // values holds display strings that are already formatted with units; index 6 is Count and
        // index 21 is Phase.
        SWItem shell = ShipWeightModel.items.Single(i => i.Description() == "Shell plating");
        // The user's own ItemWeightDecimals (1) comes before the one for all users (3).
        Assert.Equal(new[] { "1", "1500.0 kg", "10.00 m", "2.00 m", "-5.0 m", "A" }, new[] { shell.values[6], shell.values[SWItem.weightIndex],
            shell.values[SWItem.lcgIndex], shell.values[SWItem.vcgIndex], shell.values[SWItem.tcgMinIndex], shell.values[21] });
        Assert.Equal("11", shell.WgtGrp());
        // The accessors return plain doubles, so Weight() is 1500 even though the text reads
        // "1500.0 kg".
        Assert.Equal(new double[] { 1500, 10, 0, 2, 0, 20, -5, 5, 0, 4 }, new[] { shell.Weight(), shell.Lcg(), shell.Tcg(), shell.Vcg(),
            shell.LcgMin(), shell.LcgMax(), shell.TcgMin(), shell.TcgMax(), shell.VcgMin(), shell.VcgMax() });
        SWItem pipe = ShipWeightModel.items.Single(i => i.Description() == "Fuel pipe");
        // The pipe's minimum and maximum are expected to equal its centre: 40.5 for both LCG
        // values, 1.25 for TCG_min and 6 for VCG_max.
        Assert.Equal(new double[] { 40.5, 40.5, 1.25, 6 }, new[] { pipe.LcgMin(), pipe.LcgMax(), pipe.TcgMin(), pipe.VcgMax() });
    }

    [Fact]
    public void ProjectWithUnitOneGetsUsUnits()
    {
        // P2 is expected to use US units. Its display text and its double accessors carry the same
        // converted numbers, 4409 lbs and 49.2 ft.
        Database.SWProject = "P2";
        Database.MakeWeightHierarchy();

        SWItem deck = ShipWeightModel.items.Single(i => i.Description() == "Deck plating");
        Assert.Equal("4409 lbs", deck.values[SWItem.weightIndex]);
        Assert.Equal("49.2 ft", deck.values[SWItem.lcgIndex]);
        Assert.Equal(4409, deck.Weight());
        Assert.Equal(49.2, deck.Lcg());
        // The Phase header takes P2's own title, which works only because ForgetProject cleared
        // the titles cached for P1.
        Assert.Equal("Phase - Phase", SWItem.headers.Last());
    }

    [Fact]
    public void FilterAndPhaseFilterLimitTheItems()
    {
        Database.Filter = "Weight < 5000";
        // Both filters apply together. The phase filter uses "a" while Shell plating's phase shows
        // as "A", so the match here does not depend on case.
        Database.PhaseFilter = "(Phase='a')";
        Database.MakeWeightHierarchy();

        Assert.Equal(new[] { "Shell plating" }, Descriptions());
    }

    [Fact]
    public void StartOnWorkbookReadsItsRowsAsItems()
    {
        string workbook = Path.Combine(folder, "items.xlsx");
        // The headers use other names, such as Name, Mass, CGX, XMIN, MINY, ZCG_MIN and SFI, which
        // the asserts expect to map to description, weight, centres, extents and group.
        Workbook(workbook,
            new object[] { "Name", "Mass", "CGX", "CGY", "CGZ", "XMIN", "XMAX", "MINY", "MAXY", "ZCG_MIN", "ZCG_MAX", "SFI" },
            new object[] { "Pump", 250, 12.5, 1, 2, 12, 13, 0.5, 1.5, 1.5, 2.5, "21" },
            new object[] { "Tank", 4000, 30, 0, 3, 25, 35, -4, 4, 0, 6, "22" });

        // No dialog helper wraps this call, so a workbook start must raise no modal form or the
        // test would hang.
        ShipWeightBootstrap.Main(new[] { workbook });

        Assert.Equal(new[] { "Pump", "Tank" }, Descriptions());
        // items[0] is expected to be the first data row, Pump.
        SWItem pump = ShipWeightModel.items[0];
        Assert.Equal(new double[] { 250, 12.5, 1, 2, 12, 13, 0.5, 1.5, 1.5, 2.5 }, new[] { pump.Weight(), pump.Lcg(), pump.Tcg(), pump.Vcg(),
            pump.LcgMin(), pump.LcgMax(), pump.TcgMin(), pump.TcgMax(), pump.VcgMin(), pump.VcgMax() });
        Assert.Equal("21", pump.WgtGrp());
    }

    [Fact]
    public void EmptyWorkbookCellsReadAsEmptyUnderTheirOwnHeaders()
    {
        string workbook = Path.Combine(folder, "gaps.xlsx");
        // Pipe's row stops after VCG with one empty-string cell. The last row has only empty cells
        // without values and is expected to give no item.
        Workbook(workbook,
            new object[] { "WgtGrp", "Description", "Weight", "LCG", "TCG", "VCG", "LCG_min", "LCG_max", "TCG_min", "TCG_max", "VCG_min", "VCG_max" },
            new object[] { "21", "Crane", 250, 60, null, 12, 58, 62, -1, 1, 10, 14 },
            new object[] { "22", "Fuel pipe", 40, 30, 2, 3, "" },
            new object[] { "", "", "", "", "", "", "", "", "", "", "", "" });

        ShipWeightBootstrap.Main(new[] { workbook });

        Assert.Equal(new[] { "Crane", "Fuel pipe" }, Descriptions());
        SWItem crane = ShipWeightModel.items[0], pipe = ShipWeightModel.items[1];
        // The crane's missing TCG cell is expected as -100 while its own extents stay as written;
        // the pipe's missing extents are expected to equal its centres 30, 2 and 3.
        Assert.Equal(new double[] { 60, -100, 12, 58, 62, -1, 1, 10, 14 }, new[] { crane.Lcg(), crane.Tcg(), crane.Vcg(),
            crane.LcgMin(), crane.LcgMax(), crane.TcgMin(), crane.TcgMax(), crane.VcgMin(), crane.VcgMax() });
        Assert.Equal(new double[] { 30, 30, 2, 2, 3, 3 }, new[] { pipe.LcgMin(), pipe.LcgMax(), pipe.TcgMin(), pipe.TcgMax(), pipe.VcgMin(), pipe.VcgMax() });
    }

    /// <summary>
    /// A workbook of one sheet, text in the shared string table as Excel keeps it; a null cell is
    /// left out, as a spreadsheet program leaves out an empty one, and a "" cell has no value, as
    /// it writes a formatted empty one.
    /// </summary>
    internal static void Workbook(string path, params object[][] rows)
    {
        // The workbook part and shared string table are made first and the rows are filled in
        // next; the sheet entry is added last, once the worksheet part has a relationship id.
        using (SpreadsheetDocument document = SpreadsheetDocument.Create(path, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook))
        {
            WorkbookPart book = document.AddWorkbookPart();
            book.Workbook = new Workbook();
            var strings = book.AddNewPart<SharedStringTablePart>();
            strings.SharedStringTable = new SharedStringTable();
            var data = new SheetData();
            for (int r = 0; r < rows.Length; r++)
            {
                var row = new Row();
                for (int c = 0; c < rows[r].Length; c++)
                {
                    if (rows[r][c] == null)
                        continue;
                    // A reference is one letter plus a 1-based row, so only 26 columns fit; for
                    // example c = 2 and r = 1 give "C2".
                    var cell = new Cell { CellReference = (char)('A' + c) + (r + 1).ToString() };
                    // Non-empty text is appended to the shared table, and the cell stores its
                    // index; if two strings are already there, the third gets CellValue "2".
                    if (rows[r][c] is string && (string)rows[r][c] != "")
                    {
                        strings.SharedStringTable.AppendChild(new SharedStringItem(new Text((string)rows[r][c])));
                        cell.DataType = CellValues.SharedString;
                        cell.CellValue = new CellValue((strings.SharedStringTable.ChildElements.Count - 1).ToString());
                    }
                    else if (!(rows[r][c] is string))
                        cell.CellValue = new CellValue(Convert.ToString(rows[r][c], CultureInfo.InvariantCulture));
                    row.AppendChild(cell);
                }
                data.AppendChild(row);
            }
            WorksheetPart sheet = book.AddNewPart<WorksheetPart>();
            sheet.Worksheet = new Worksheet(data);
            // The single sheet, Items with SheetId 1, points at the worksheet part through that
            // part's relationship id.
            book.Workbook.AppendChild(new Sheets(new Sheet { Id = book.GetIdOfPart(sheet), SheetId = 1, Name = "Items" }));
        }
    }
}

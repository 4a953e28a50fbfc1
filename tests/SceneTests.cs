/*
 * Tests how the generator writes its scene file and works out each item's sphere radius, colour
 * and box. The constructor resets shared state through GeneratorTests.ForgetProject, then sets the
 * headers and display settings directly. Items can therefore be built from plain string arrays in
 * header order, with no database. Two tests still start Main, on a settings file or a workbook,
 * and compare the written scene text line by line.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NavisworksShipWeight;
using Xunit;

public class SceneTests : IDisposable
{
    readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "scene" + Guid.NewGuid().ToString("N"))).FullName;

    public SceneTests()
    {
        GeneratorTests.ForgetProject();
        // These headers fix where each value sits in an Item(...) array: group, description and
        // weight, then the three centres and six extents.
        SWItem.SetHeaders(new List<string> { "WgtGrp", "Description", "Weight", "LCG", "TCG", "VCG", "LCG_min", "LCG_max", "TCG_min", "TCG_max", "VCG_min", "VCG_max" });
        Database.CGSizeByWeight = false;
        Database.AutomaticColoringByWeight = false;
        Database.DisplayExtensions = true;
        Database.CGRadius = 50;
        Database.CGAlpha = 80;
        // CGRadius 50 is what gives the 0.5 radius in the expected scene lines, and CGAlpha 80
        // gives alpha 0.8.
        Database.MinRadius = 0.1;
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    static SWItem Item(params string[] values)
    {
        return new SWItem(values);
    }

    [Fact]
    public void StartOnSettingsFileWritesEachItemUnderItsWeightGroupAndTheLogFile()
    {
        string log = Path.Combine(folder, "sw.log");
        string settings = GeneratorTests.SampleSettings(folder, "<LogFile>" + log + "</LogFile>");

        Dialogs.ClickOk(() => ShipWeightBootstrap.Main(new[] { settings }));

        // Each level is indented two more spaces. Items with extents on all three axes get a box,
        // while Fuel pipe gets none; alpha is 1 from the file's CGAlpha of 100.
        Assert.Equal("NWcreate stand-in scene: readable text, not the host's scene format\n" +
            "group \"SHIP - Ship\"\n" +
            "  group \"1 - Hull\"\n" +
            "    group \"11 - Shell\"\n" +
            "      geometry \"Shell plating\" sphere 10 0 2 radius 0.5 box 0 -5 0 20 5 4 colour 1 1 1 1\n" +
            "    group \"12 - Frames\"\n" +
            "      geometry \"Web frames\" sphere 30 0 3 radius 0.5 box 25 -4 1 35 4 5 colour 1 1 1 1\n" +
            "  group \"2 - Machinery\"\n" +
            "    group \"21 - Main engine\"\n" +
            "      geometry \"Main engine\" sphere 15 0 2.5 radius 0.5 box 12 -2 1 18 2 4 colour 1 1 1 1\n" +
            "    group \"22 - Piping\"\n" +
            "      geometry \"Fuel pipe\" sphere 40.5 1.25 6 radius 0.5 colour 1 1 1 1\n", File.ReadAllText(Path.Combine(folder, "SW_P1.nwc")));
        // The log file is expected to hold exactly the log window's text.
        Assert.Equal(Util.Log.log.Text, File.ReadAllText(log));
        Assert.Contains("(Full command): SELECT", File.ReadAllText(log));
    }

    [Fact]
    public void StartOnWorkbookWritesItsItemsUnderOneRootBesideIt()
    {
        string workbook = Path.Combine(folder, "deck.xlsx");
        GeneratorTests.Workbook(workbook, new object[] { "Name", "Weight", "X", "Y", "Z", "WGTGRP" }, new object[] { "Pump", 250, 12.5, 1, 2, "21" });
        // These zeros are expected to be replaced on a workbook start, since the line still shows
        // radius 0.5 and alpha 1; the root is named after the file without its extension.
        Database.CGRadius = 0;
        Database.CGAlpha = 0;

        ShipWeightBootstrap.Main(new[] { workbook });

        Assert.Equal(new[] { "group \"deck\"", "  geometry \"Pump\" sphere 12.5 1 2 radius 0.5 colour 1 1 1 1" },
            File.ReadAllLines(Path.Combine(folder, "deck.nwc")).Skip(1));
    }

    [Fact]
    public void RadiusGrowsWithWeightOrIsCutToHalfTheSmallestExtent()
    {
        double[] centre = { 0, 0, 0 };
        Database.CGSizeByWeight = true;
        Database.CGRadius = 10;
        Database.LengthOfShip = 100;
        Database.WeightOfShip = 100000;
        Database.MinRadius = 0.01;
        // With weight scaling on, weight 100 gives 0.15 and weight 10 gives 0.1, both above
        // MinRadius 0.01.
        Assert.Equal(0.15, Item("1", "", "100").Radius(centre, centre), 10);
        Assert.Equal(0.1, Item("1", "", "10").Radius(centre, centre), 10);

        Database.CGSizeByWeight = false;
        Database.CGRadius = 50;
        // Without scaling, CGRadius 50 gives 0.5. An extent of 0.4 on X caps the radius at half of
        // that, 0.2, and MinRadius 0.3 then lifts it back to 0.3.
        Assert.Equal(0.5, Item("1", "", "1000").Radius(centre, centre), 10);
        Assert.Equal(0.2, Item("1", "", "1000").Radius(new double[] { 0, 0, 0 }, new double[] { 0.4, 3, 3 }), 10);
        Database.MinRadius = 0.3;
        Assert.Equal(0.3, Item("1", "", "1000").Radius(new double[] { 0, 0, 0 }, new double[] { 0.4, 3, 3 }), 10);
    }

    [Fact]
    public void ColourIsTheWeightsHueWhiteWhenNegativeOrElseTheGroups()
    {
        var group = new TreeNode { ForeColor = Color.Red };
        Database.AutomaticColoringByWeight = true;
        Database.MaxItemWeight = 16000;
        // 8000 of MaxItemWeight 16000 is expected to give (1/3, 1, 0) with CGAlpha 80 as alpha
        // 0.8. A weight above the maximum stays pure red, and a negative weight is white.
        FRGBA half = Item("1", "", "8000").GetColor(group);
        Assert.Equal(new[] { 1 / 3.0, 1, 0, 0.8 }, new[] { half.R, half.G, half.B, half.A }, new Tolerance());
        FRGBA heavy = Item("1", "", "20000").GetColor(group);
        Assert.Equal(new[] { 1.0, 0, 0 }, new[] { heavy.R, heavy.G, heavy.B });
        FRGBA negative = Item("1", "", "-5").GetColor(group);
        Assert.Equal(new[] { 1.0, 1, 1, 0.8 }, new[] { negative.R, negative.G, negative.B, negative.A });

        Database.AutomaticColoringByWeight = false;
        // With automatic colouring off, the group's ForeColor is used, so Blue becomes (0, 0, 1).
        FRGBA own = Item("1", "", "8000").GetColor(new TreeNode { ForeColor = Color.Blue });
        Assert.Equal(new[] { 0.0, 0, 1, 0.8 }, new[] { own.R, own.G, own.B, own.A });
    }

    [Fact]
    public void BoxNeedsExtentsOnAllThreeAxesAndDisplayExtensions()
    {
        var root = new TreeNode("Root") { Name = "R", ForeColor = Color.White };
        root.Nodes.Add(new TreeNode("Group") { Name = "G", ForeColor = Color.Red });
        // Flat has VCG_min equal to VCG_max, so it has no height; Lost names a group that is not
        // in the tree.
        ShipWeightModel.items = new List<SWItem> {
            Item("G", "Full", "1", "5", "0", "1", "4", "6", "-1", "1", "0", "2"),
            Item("G", "Flat", "1", "5", "0", "1", "4", "6", "-1", "1", "1", "1"),
            Item("Elsewhere", "Lost", "1", "5", "0", "1", "4", "6", "-1", "1", "0", "2") };
        string file = Path.Combine(folder, "box.nwc");

        ShipWeightModel.WriteScene(root, file);
        // Full gets a box and Flat only a sphere. Lost is expected directly under the root, in the
        // root's white.
        Assert.Equal(new[] { "group \"Root\"", "  group \"Group\"",
            "    geometry \"Full\" sphere 5 0 1 radius 0.5 box 4 -1 0 6 1 2 colour 1 0 0 0.8",
            "    geometry \"Flat\" sphere 5 0 1 radius 0.5 colour 1 0 0 0.8",
            "  geometry \"Lost\" sphere 5 0 1 radius 0.5 box 4 -1 0 6 1 2 colour 1 1 1 0.8" }, File.ReadAllLines(file).Skip(1));

        Database.DisplayExtensions = false;
        ShipWeightModel.WriteScene(root, file);
        // With DisplayExtensions off, no item gets a box even when it has extents on all three
        // axes.
        Assert.DoesNotContain(" box ", File.ReadAllText(file));
    }

    class Tolerance : IEqualityComparer<double>
    {
        /// <summary>
        /// Doubles within 1e-9 count as equal, so 1/3 matches the computed red value.
        /// </summary>
        public bool Equals(double a, double b) { return Math.Abs(a - b) < 1e-9; }
        /// <summary>
        /// A constant hash code sends every pair on to Equals.
        /// </summary>
        public int GetHashCode(double a) { return 0; }
    }
}

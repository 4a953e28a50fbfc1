/*
 * Reads a weight list's header row, works out which columns hold weight, centre of gravity (CG)
 * coordinates, their min/max extents, weight group and description, and then lets each row
 * (SWItem) turn its text cells into numbers with fixed fallbacks. Util parses numbers written with
 * either a comma or a dot decimal, converts HSV hues to RGBA for colouring by weight, and spreads
 * colours through a TreeView. LogForm is a topmost text window that log lines are appended to.
 * SWItem.SetHeaders must run before any SWItem accessor, and Util.Init before Util.Log is used.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

namespace NavisworksShipWeight
{
	/// <summary>
	/// Static holder for unit tables and import column positions; the private constructor means it
	/// is never instantiated.
	/// </summary>
	sealed class ShipWeight{
		public static double magicValue = 321987789.654456139465;
	    /// <summary>
	    /// SW_SI and SW_US are indexes into the unit name and conversion arrays below, and SW_Unit
	    /// selects which entry applies.
	    /// </summary>
	    public static int SW_SI = 0;
	    public static int SW_US = 1;
	    public static int SW_Unit = SW_SI;
	    public static string[] WeightUnit = {"kg","lbs"};
	    public static string[] LengthUnit = {"m","ft"};
	    /// <summary>
	    /// Multiplying kilograms by entry 1 gives pounds; 1 / 0.45359237 is about 2.2046 lbs per
	    /// kg.
	    /// </summary>
	    public static double[] WeightConversion = { 1.0, 1/0.45359237}; // kg -> lbs
	    /// <summary>
	    /// The f suffix makes this a float literal, so the stored factor carries float precision
	    /// (about 3.28084 ft per m) even though the array is double.
	    /// </summary>
	    public static double[] LengthConversion = { 1.0, 3.280839895f}; // m -> ft
		static ShipWeight(){
			
		}

		private ShipWeight(){
		}

	    // import fields
	    public static int id_ord;
	    public static int WgtGrp_ord;
	    public static int Item_No_ord;
	    public static int desc_ord;
	    public static int weight_ord;
	    public static int LCG_ord;
	    public static int TCG_ord;
	    public static int VCG_ord;
	    public static int LCG_min_ord;
	    public static int LCG_max_ord;
	    public static int TCG_min_ord;
	    public static int TCG_max_ord;
	    public static int VCG_min_ord;
	    public static int VCG_max_ord;
	}

    /// <summary>
    /// Topmost window with a single multiline text box that fills it; Util.Init creates and shows
    /// one instance as Util.Log.
    /// </summary>
    public class LogForm:Form
	{
		public TextBox log;
		
		public LogForm()
		{
			InitializeComponent();
		}
		
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>	
		private System.ComponentModel.Container components = null;	
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}		
		/// <summary>
		/// Appends one line, then Refresh repaints the box at once instead of waiting for the next
		/// paint message.
		/// </summary>
		public void Add(string s){
			log.AppendText(s + Environment.NewLine);
			log.Refresh();
		}

		/// <summary>
		/// Builds the text box docked to fill the form with both scroll bars; the form's client
		/// height is set larger than the box's initial size, but Fill docking resizes the box
		/// anyway.
		/// </summary>
		private void InitializeComponent()
		{
			this.log = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// log
			// 
			this.log.Dock = System.Windows.Forms.DockStyle.Fill;
			this.log.Location = new System.Drawing.Point(0, 0);
			this.log.Multiline = true;
			this.log.Name = "log";
			this.log.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.log.Size = new System.Drawing.Size(846, 827);
			this.log.TabIndex = 0;
			this.log.Font = new System.Drawing.Font("Arial",8.25f);
			// 
			// LogForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(846, 1400);
			this.Controls.Add(this.log);
			this.Name = "LogForm";
			this.Text = "LogForm";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.LogForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		private void LogForm_Load(object sender, EventArgs e)
		{
		}
	}	

    /// <summary>
    /// Colour with byte channels, 0 to 255 each.
    /// </summary>
    class FRGB {
        public byte R,G,B; 

        public FRGB(byte r, byte g, byte b){
            R=r; G=g; B=b;
        }
    }

    /// <summary>
    /// Hue as whole degrees plus saturation and value, the same inputs Util.ConvertHSVToFRGBA
    /// takes.
    /// </summary>
    class HSV {
        public uint H;
        public double S,V; 
        public HSV(uint h, double s, double v){
            H = h; 
            S = s; V = v;
        }
    }


    /// <summary>
    /// Colour with double channels; the values built in this file lie in 0..1, with alpha taken
    /// from Database.CGAlpha / 100.
    /// </summary>
    class FRGBA {
        public double R,G,B,A; 
        public FRGBA(double r, double g, double b, double a){
            R = r; G = g; B = b; A = a;
        }
    }

    sealed partial class Util {
		/// <summary>
		/// Copy of the installed UI culture's number format with '.' as decimal separator, filled
		/// in by Init.
		/// </summary>
		private static System.Globalization.NumberFormatInfo ni;
        public static LogForm Log;
        public static double TotalWeight = 0.0;

        /// <summary>
        /// Upper end of the hue range used when colouring by weight; 200 degrees sits in the blue
        /// sector of ConvertHSVToFRGBA, while 0 is red.
        /// </summary>
        public static double MaxHue = 2.0 * 100.0; // red (+=blue)
        public static bool CGSizeByWeight;
        public static bool AutomaticColoringByWeight;
		public static string TreeText;
		
        private Util (){
        }
        /// <summary>
        /// Walks every descendant. A child whose Tag is "Clear" takes the incoming colour; any
        /// other child keeps its own ForeColor and hands that colour on to its own children. A
        /// child is tagged "Clear" when its colour name equals its parent's. The cast to string
        /// throws if a Tag holds a non-string object, while a null Tag counts as not "Clear".
        /// </summary>
        public static void ColorChildren(TreeNode node, Color newColor){
            foreach( TreeNode child in node.Nodes ){
                // check if item in node already has been colored
                if ((string)child.Tag!="Clear"){
                    Color color = node.ForeColor;
                    if (child.ForeColor.Name == color.Name){
                        child.Tag = "Clear";
                    }
                    // Overwriting newColor here makes this child's own colour the one that is
                    // applied and passed down its branch.
                    newColor = child.ForeColor;
                }
                child.ForeColor = newColor;
                ColorChildren(child,newColor);
            }
        }
        /// <summary>
        /// Resets every descendant to clearColor and tags it "Clear", so that a later ColorChildren
        /// pass recolours the whole subtree from the top.
        /// </summary>
        public static void ClearColors(TreeNode node, Color clearColor){
            foreach( TreeNode child in node.Nodes ){
                child.ForeColor = clearColor;
                child.Tag = "Clear";
                ClearColors(child,clearColor);
            }
        }

        /// <summary>
        /// Must run before anything writes to Util.Log, since Log stays null until here.
        /// </summary>
        public static void Init(){
            Log = new LogForm();
            Log.Show();
			System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InstalledUICulture;
			ni = (System.Globalization.NumberFormatInfo)ci.NumberFormat.Clone();
		    ni.NumberDecimalSeparator = ".";
		}
		
		/// <summary>
		/// replaces ',' with '.' in c strings for Norwegian keyboards
		/// </summary>
		/// <param name="s">The string to convert</param>
		/// <returns>the converted string</returns>
		public static string CommaToDot(string s){
			// A value such as "12,5" becomes "12.5". Commas used as thousands separators are
			// changed too, so "1,234.5" becomes "1.234.5".
			return s.Replace(',','.');
		}
		/// <summary>
		/// Standard HSV to RGB conversion for hues 0..359. Worked example: H=200, S=1, V=1 gives
		/// Chroma 1; 200/60 = 3.333, mod 2 = 1.333, minus 1 = 0.333, so Intermediate = 1 - 0.333 =
		/// 0.667. That falls in the 180..240 sector, giving (0, 0.667, 1). A hue of 360 or more
		/// matches no sector and yields the grey V - Chroma on all channels.
		/// </summary>
		public static FRGBA ConvertHSVToFRGBA(uint H, double S, double V){
			int sectorAngle=60; int sectorsPerCycle=2;
			
			double Chroma = V * S;
			// The decimal arithmetic keeps the fractional part of H/60 before the modulo.
			// Intermediate peaks at Chroma halfway through each 60-degree sector and drops to 0 at
			// the sector edges.
			double Intermediate = Chroma * (1.0 - Math.Abs((double)(((decimal)H/(decimal)sectorAngle) % sectorsPerCycle) - 1.0));
			double ColorAdjust = V - Chroma;
			double dr = 0.0 ;double dg = 0.0; double db = 0.0;
			if (H >=0 && H < 60) {
				dr = Chroma; dg = Intermediate; db = 0.0;
			}else if (H >=60 && H < 120) {
				dr = Intermediate; dg = Chroma; db = 0.0;
			}else if (H >=120 && H < 180) {
				dr = 0.0; dg = Chroma; db = Intermediate;
			}else if (H >=180 && H < 240) {
				dr = 0.0; dg = Intermediate; db = Chroma;
			}else if (H >= 240 && H < 300){
				dr = Intermediate; dg = 0.0; db = Chroma;
			} else if (H >=300 && H < 360){
				dr = Chroma; dg = 0.0; db = Intermediate;
			}
			double fr = dr + ColorAdjust;
			double fg = dg + ColorAdjust;
			double fb = db + ColorAdjust;
			// Alpha does not depend on the hue; it comes from the percentage in Database.CGAlpha.
			double fa = Database.CGAlpha / 100.0;
			FRGBA rgba = new FRGBA(fr, fg, fb, fa);
			return rgba;

		}
	
	    /// <summary>
	    /// Returns true roughly once in 400 calls: Next(400) yields 0..399 and only 7 counts. A new
	    /// Random is created on every call.
	    /// </summary>
	    public static bool DisplayInfo()
	    {
            bool ret;
	        Random rnd = null;
            rnd = new Random();
            int rndtall = rnd.Next(400);
	        if (rndtall==7)
	        {
	            ret = true;
	        }else{
	            ret = false;
	        }
	        return ret;
	    }

	    /// <summary>
	    /// Null input returns the default. Otherwise commas become dots and the text is parsed with
	    /// the invariant culture and NumberStyles.Any, so "3,75" gives 3.75. Any text that fails to
	    /// parse returns the default.
	    /// </summary>
	    public static double ConvertToDouble(string s, double @default)
		{
			if ((s==null)){
	            return @default; // fail gracefully 
			}
			string tmp = Util.CommaToDot(s);
	        double result=0.0;
            if (!double.TryParse(tmp,NumberStyles.Any,CultureInfo.InvariantCulture, out result))
	        {
	            return @default;
	        }
	        else
	        {
	            return result;
	        }

		}

    }
    /// <summary>
    /// One row of the weight list, held as text cells. Column positions are static and shared by
    /// all rows, found once from the header row by SetHeaders. An index of -1 means no matching
    /// column was found.
    /// </summary>
    class SWItem {
        private static int NumID = 0;
        /// <summary>
        /// Tolerance for CoincidingValues and IsZero: values within 0.001 of each other count as
        /// equal.
        /// </summary>
        private static double eps = 0.001;

        /// <summary>
        /// One flag per header column, set once a column has been claimed by a search, so that no
        /// two fields map to the same column.
        /// </summary>
        private static bool[] taken;

        public static int projectIDIndex = -1;
        public static int wgtGrpIndex = -1;
        public static int itemNoIndex = -1;
        public static int descriptionIndex = -1;
        public static int weightIndex = -1;
        public static int lcgIndex = -1;
        public static int tcgIndex = -1;
        public static int vcgIndex = -1;
        public static int lcgMinIndex = -1;
        public static int tcgMinIndex = -1;
        public static int vcgMinIndex = -1;
        public static int lcgMaxIndex = -1;
        public static int tcgMaxIndex = -1;
        public static int vcgMaxIndex = -1;

        /// <summary>
        /// Tries the candidates in priority order. For each one it scans the headers left to right
        /// and compares against the upper-cased header, taking the first exact match not yet
        /// claimed. The first candidate that matches anything decides the result; -1 means none
        /// matched. Matching is exact after upper-casing, so "lcg" matches "LCG" but " LCG" with a
        /// space does not.
        /// </summary>
        private static int GetIndex(List<string> cand)
        {
            int index = -1;
            for (int i = 0; i < cand.Count; i++)
            {
                for (int j = 0; j < headers.Count; j++)
                {
                    if (cand[i] == headers[j].ToUpper() && !taken[j])
                    {
                        index = j;
                        taken[index] = true;
                        break;
                    }

                }
                if (index != -1)
                {
                    break;
                }
            }
            return index;
        }

        private static void SetLCGIndex()
        {
            List<string> search = null;
            search = new List<string>();
            search.Add("LCG");
            search.Add("XCG");
            search.Add("CGX");
            // The bare letter is the last resort, so a header named "x" is used only if no fuller
            // LCG name is present.
            search.Add("X");
            lcgIndex = GetIndex(search);
        }

        private static void SetTCGIndex()
        {
            List<string> search = null;
            search = new List<string>();
            search.Add("TCG");
            search.Add("YCG");
            search.Add("CGY");
            search.Add("Y");
            tcgIndex = GetIndex(search);
        }

        private static void SetVCGIndex()
        {
            List<string> search = null;
            search = new List<string>();
            search.Add("VCG");
            search.Add("ZCG");
            search.Add("CGZ");
            search.Add("Z");
            vcgIndex = GetIndex(search);
        }

        private static void SetLCGMinIndex()
        {
            List<string> search = null;
            search = new List<string>();
            search.Add("LCG_MIN");
            search.Add("LCGMIN");
            search.Add("MINLCG");
            search.Add("XCG_MIN");
            search.Add("XCGMIN");
            search.Add("MINXCG");
            search.Add("CGX_MIN");
            search.Add("CGXMIN");
            search.Add("MINCGX");
            search.Add("XMIN");
            search.Add("MINX");
            lcgMinIndex = GetIndex(search);
        }

        private static void SetTCGMinIndex()
        {
            List<string> search = null;
            search = new List<string>();
            search.Add("TCG_MIN");
            search.Add("TCGMIN");
            search.Add("MINTCG");
            search.Add("YCG_MIN");
            search.Add("YCGMIN");
            search.Add("MINYCG");
            search.Add("CGY_MIN");
            search.Add("CGYMIN");
            search.Add("MINCGY");
            search.Add("YMIN");
            search.Add("MINY");
            tcgMinIndex = GetIndex(search);
        }

        private static void SetVCGMinIndex()
        {
            List<string> search = null;
            search = new List<string>();
            search.Add("VCG_MIN");
            search.Add("VCGMIN");
            search.Add("MINVCG");
            search.Add("ZCG_MIN");
            search.Add("ZCGMIN");
            search.Add("MINZCG");
            search.Add("CGZ_MIN");
            search.Add("CGZMIN");
            search.Add("MINCGZ");
            search.Add("ZMIN");
            search.Add("MINZ");
            vcgMinIndex = GetIndex(search);
        }

        private static void SetLCGMaxIndex()
        {
            List<string> search = null;
            search = new List<string>();
            search.Add("LCG_MAX");
            search.Add("LCGMAX");
            search.Add("MAXLCG");
            search.Add("XCG_MAX");
            search.Add("XCGMAX");
            search.Add("MAXXCG");
            search.Add("CGX_MAX");
            search.Add("CGXMAX");
            search.Add("MAXCGX");
            search.Add("XMAX");
            search.Add("MAXX");
            lcgMaxIndex = GetIndex(search);
        }
        private static void SetTCGMaxIndex()
        {
            List<string> search = null;
            search = new List<string>();
            search.Add("TCG_MAX");
            search.Add("TCGMAX");
            search.Add("MAXTCG");
            search.Add("YCG_MAX");
            search.Add("YCGMAX");
            search.Add("MAXYCG");
            search.Add("CGY_MAX");
            search.Add("CGYMAX");
            search.Add("MAXCGY");
            search.Add("YMAX");
            search.Add("MAXY");
            tcgMaxIndex = GetIndex(search);
        }

        private static void SetVCGMaxIndex()
        {
            List<string> search = null;
            search = new List<string>();
            search.Add("VCG_MAX");
            search.Add("VCGMAX");
            search.Add("MAXVCG");
            search.Add("ZCG_MAX");
            search.Add("ZCGMAX");
            search.Add("MAXZCG");
            search.Add("CGZ_MAX");
            search.Add("CGZMAX");
            search.Add("MAXCGZ");
            search.Add("ZMAX");
            search.Add("MAXZ");
            vcgMaxIndex = GetIndex(search);
        }

        private static void SetWeightIndex()
        {
            List<string> search = null;
            search = new List<string>();
            search.Add("WEIGHT");
            search.Add("UNITWEIGHT");
            search.Add("MASS");
            search.Add("UNITMASS");
			search.Add("KG");
			search.Add("TONNES");
			search.Add("TONNE");
			search.Add("TONN");
			search.Add("TON");
            weightIndex = GetIndex(search);
        }

        private static void SetDescriptionIndex()
        {
            List<string> search = null;
            search = new List<string>();
            search.Add("DESCRIPTION");
            search.Add("DESC.");
            search.Add("DESC");
            search.Add("DES.");
            search.Add("DES");
            search.Add("NAME");
            // "ID" comes last, so an ID column is used as the description only when no description
            // or name column exists.
            search.Add("ID");
            descriptionIndex = GetIndex(search);
        }

        private static void SetWgtGrpIndex()
        {
            List<string> search = null;
            search = new List<string>();
            search.Add("WGTGRP");
            search.Add("WEIGHTGROUP");
            search.Add("SFI");
            search.Add("SWBS");
            search.Add("GROUP");
            search.Add("GRP.");
            search.Add("GRP");
            wgtGrpIndex= GetIndex(search);
        }

        /// <summary>
        /// Removes a trailing FieldFormat.wgtUnit suffix, if present, before the cell is parsed;
        /// any other text passes through unchanged.
        /// </summary>
        private static string StripWgtUnit(string value)
        {
            string ret;
            if (value.EndsWith(FieldFormat.wgtUnit))
            {
                ret = value.Substring(0, value.Length - FieldFormat.wgtUnit.Length);
            }
            else
            {
                ret = value;
            }
            return ret;
        }

        private static string StripExtUnit(string value)
        {
            string ret;
            if (value.EndsWith(FieldFormat.extUnit))
            {
                ret = value.Substring(0, value.Length - FieldFormat.extUnit.Length);
            }
            else
            {
                ret = value;
            }
            return ret;
        }

        /// <summary>
        /// Header row shared by all items; the indexes below point into it and into each item's
        /// values.
        /// </summary>
        public static List<string> headers = null;

        /// <summary>
        /// Resets the taken flags and runs the searches in a fixed order, and that order decides
        /// who wins a shared header. The centre columns claim their headers before the min and max
        /// searches, and weight claims a header before description or group. Reordering these calls
        /// can move a column to a different field.
        /// </summary>
        public static void SetHeaders(List<string> _headers)
        {
            headers = _headers;
            taken = new bool[headers.Count];
            SetLCGIndex();
            SetTCGIndex();
            SetVCGIndex();
            SetLCGMinIndex();
            SetTCGMinIndex();
            SetVCGMinIndex();
            SetLCGMaxIndex();
            SetTCGMaxIndex();
            SetVCGMaxIndex();
            SetWeightIndex();
            SetDescriptionIndex();
            SetWgtGrpIndex();
        }


        /// <param name="maxDec">max number of decimals, not yet implemented</param>
        private string SetMaxDecimals(string value, int maxDec)
        {
            string ret = value;
            return ret;
        }

        /// <summary>
        /// Cells of this row, read through the static column indexes; a row shorter than an index
        /// would throw when read.
        /// </summary>
        public List<string> values;
        private bool CoincidingPoints(double[] p1, double[] p2, double maxDelta)
        {
            bool ret;
            if (CoincidingValues(p1[0], p2[0], maxDelta))
            {
                ret=false;
            }else if (CoincidingValues(p1[1], p2[1], maxDelta))
            {
                ret = false;
            }
            else if (CoincidingValues(p1[2], p2[2], maxDelta))
            {
                ret = false;
            }
            else
            {
                ret = true;
            }
            return ret;
        }
        public bool CoincidingPoints(double[] p1, double[] p2)
        {
            bool ret = CoincidingPoints(p1, p2, eps);
            return ret;
        }

        /// <summary>
        /// True when the values differ by at most maxDelta; with eps, 2.0004 and 2.0 count as
        /// equal.
        /// </summary>
        private bool CoincidingValues(double f1, double f2, double maxDelta)
        {
            bool ret;
            if ((Math.Abs(f2 - f1) > maxDelta))
            {
                ret = false;
            }
            else
            {
                ret = true;
            }
            return ret;
        }
        private bool CoincidingValues(double f1, double f2)
        {
            bool ret = CoincidingValues(f1, f2, eps);
            return ret;
        }

        private bool IsZero(double value)
        {
            bool ret = CoincidingValues(value, 0.0);
            return ret;
        }


        public static double totalWeight = 0.0;
        public static double avgWeight = 0.0;

        /// <summary>
        /// Radius of the CG marker. In size-by-weight mode it scales with the item's share of ship
        /// weight times ship length, with a floor of 0.1. Otherwise it starts from
        /// Database.CGRadius / 100 and is capped at half the smallest axis extent between p1 and
        /// p2. Either way the result is never below Database.MinRadius.
        /// </summary>
        public double Radius(double[] p1, double[] p2)
        {
            double ret, temp, r, r2;
            if (Database.CGSizeByWeight)
            {
                // Example: CGRadius 50, weight 2000, ship length 100, ship weight 1,000,000 gives
                // 0.15*50*2000*100/1e6 = 1.5.
                r = 0.15 * Database.CGRadius * Weight() * Database.LengthOfShip / Database.WeightOfShip;
                if (r < 0.1)
                {
                    r = 0.1;
                }
            }
            else
            {
                // Example: CGRadius 50 gives r = 0.5. With p1=(0,0,0) and p2=(2,0.6,3) the
                // smallest extent is 0.6, so r becomes min(0.5, 0.3) = 0.3.
                r = Database.CGRadius / 100.0;
                r2 = double.MaxValue;
                temp = Math.Abs(p2[0] - p1[0]);
                if (temp < r2)
                {
                    r2 = temp;
                }
                temp = Math.Abs(p2[1] - p1[1]);
                if (temp < r2)
                {
                    r2 = temp;
                }
                temp = Math.Abs(p2[2] - p1[2]);
                if (temp < r2)
                {
                    r2 = temp;
                }
                // A zero extent on any axis skips the cap entirely, so a flat box keeps the full
                // CGRadius / 100.
                if (!IsZero(r2))
                {
                    r = Math.Min(r, r2 / 2.0);
                }
            }
            ret = Math.Max(r, Database.MinRadius);
            return ret;
        }

        /// <summary>
        /// The array is copied into a new list, so later changes to the array do not reach the
        /// item.
        /// </summary>
        public SWItem(string[] _values)
        {
            values = new List<string>(_values);
        }

        /// <summary>
        /// Keeps the caller's list itself, so changes made through either reference are seen by
        /// both.
        /// </summary>
        public SWItem(List<string> _values)
        {
            values = _values;
        }

        public SWItem()
        {
            values = new List<string>();
        }
        /// <summary>
        /// When colouring by weight, the item's weight picks a hue: heavier items move toward red
        /// and lighter ones toward blue. Otherwise the tree node's text colour is scaled to 0..1.
        /// Alpha comes from Database.CGAlpha in both cases.
        /// </summary>
        public FRGBA GetColor(TreeNode node)
        {
            FRGBA f = null;
            double fr, fg, fb, fa;
            if (Database.AutomaticColoringByWeight)
            {
                double w = Weight();
                // Negative weights are drawn white instead of being mapped to a hue.
                if (w < 0)
                {
                    return new FRGBA(1, 1, 1, Database.CGAlpha / 100.0);
                }
                double h, h2;
                // Example: weight 500 with MaxItemWeight 1000 gives h = 100 and hue = 200 - 100 =
                // 100 (green). Weights at or above the maximum are clamped, so they get hue 0
                // (red).
                h = w / Database.MaxItemWeight * Util.MaxHue;
                h2 = Math.Min(h, Util.MaxHue);
                double hue;
                hue = Util.MaxHue - h2;
                // hue lies in 0..200 here, so rounding and the uint cast keep it inside the
                // sectors that ConvertHSVToFRGBA handles.
                f = Util.ConvertHSVToFRGBA((uint)Math.Round(hue), 1.0, 1.0);
                fr = f.R;
                fg = f.G;
                fb = f.B;
                fa = f.A;

            }
            else
            {
                fr = node.ForeColor.R / 255.0;
                fg = node.ForeColor.G / 255.0;
                fb = node.ForeColor.B / 255.0;
                fa = Database.CGAlpha / 100.0;

            }
            FRGBA ret = new FRGBA(fr, fg, fb, fa);
            return ret;
        }

        public string Description()
        {
            string ret;
            if (descriptionIndex == -1)
            {
                ret = "";
            }
            else
            {
                ret = values[descriptionIndex];
            }
            return ret;
        }

        /// <summary>
        /// Rows with no group column are all placed in the group "Temp".
        /// </summary>
        public string WgtGrp()
        {
            string ret;
            if (wgtGrpIndex == -1)
            {
                ret = "Temp";
            }
            else
            {
                ret = values[wgtGrpIndex];
            }
            return ret;
        }

        /// <summary>
        /// Without a weight column the weight is 0. Otherwise the unit suffix is stripped and the
        /// text goes to Util.GetNum with 0.0 as its second argument.
        /// </summary>
        public double Weight()
        {
            double ret;
            if (weightIndex == -1)
            {
                ret = 0.0;
            }
            else
            {
                ret = Util.GetNum(StripWgtUnit(values[weightIndex]), 0.0);
            }
            return ret;
        }

        /// <summary>
        /// -100.0 is returned when there is no LCG column, and is passed to Util.GetNum as the
        /// second argument; Tcg and Vcg follow the same pattern.
        /// </summary>
        public double Lcg()
        {
            double ret;
            if (lcgIndex == -1)
            {
                ret = -100.0;
            }
            else
            {
                ret = Util.GetNum(StripExtUnit(values[lcgIndex]), -100.0);
            }
            return ret;
        }

        public double Tcg()
        {
            double ret;
            if (tcgIndex == -1)
            {
                ret = -100.0;
            }
            else
            {
                ret = Util.GetNum(StripExtUnit(values[tcgIndex]), -100.0);
            }
            return ret;
        }

        public double Vcg()
        {
            double ret;
            if (vcgIndex == -1)
            {
                ret = -100.0;
            }
            else
            {
                ret = Util.GetNum(StripExtUnit(values[vcgIndex]), -100.0);
            }
            return ret;
        }

        /// <summary>
        /// The min and max accessors fall back to the matching centre value, so a row without
        /// extents gives min = max = centre, a single point.
        /// </summary>
        public double LcgMin()
        {
            double ret;
            if (lcgMinIndex == -1)
            {
                ret = Lcg();
            }
            else
            {
                ret = Util.GetNum(StripExtUnit(values[lcgMinIndex]), Lcg());
            }
            return ret;
        }

        public double TcgMin()
        {
            double ret;
            if (tcgMinIndex == -1)
            {
                ret = Tcg();
            }
            else
            {
                ret = Util.GetNum(StripExtUnit(values[tcgMinIndex]), Tcg());
            }
            return ret;
        }
        public double VcgMin()
        {
            double ret;
            if (vcgMinIndex == -1)
            {
                ret = Vcg();
            }
            else
            {
                ret = Util.GetNum(StripExtUnit(values[vcgMinIndex]), Vcg());
            }
            return ret;
        }

        public double LcgMax()
        {
            double ret;
            if (lcgMaxIndex == -1)
            {
                ret = Lcg();
            }
            else
            {
                ret = Util.GetNum(StripExtUnit(values[lcgMaxIndex]), Lcg());
            }
            return ret;
        }

        public double TcgMax()
        {
            double ret;
            if (tcgMaxIndex == -1)
            {
                ret = Tcg();
            }
            else
            {
                ret = Util.GetNum(StripExtUnit(values[tcgMaxIndex]), Tcg());
            }
            return ret;
        }

        public double VcgMax()
        {
            double ret;
            if (vcgMaxIndex == -1)
            {
                ret = Vcg();
            }
            else
            {
                ret = Util.GetNum(StripExtUnit(values[vcgMaxIndex]), Vcg());
            }
            return ret; 
        }

    }
}

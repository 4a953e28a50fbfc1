/*
 * Maps the columns of a tabular weight list onto the fields a weight item needs, and reads typed
 * values out of each row. SetHeaders stores the header row in static state, and each Set...Index
 * method searches it for accepted names and records the column it claims. These indices are shared
 * by every SWItem, so SetHeaders must run before any accessor is used. Each SWItem holds one row
 * of strings. Its accessors find their column, strip a unit suffix and convert the text through
 * Util.GetNum, with a fallback when the column is absent. GetColor turns an item's weight, or its
 * tree node's colour, into an RGBA value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DocumentFormat.OpenXml.Spreadsheet;
using NavisworksShipWeight;
namespace ShipWeightNavisworksFileGenerator
{
	partial class SWItem
	{
		/// <summary>
		/// Tolerance used by the Coinciding and IsZero helpers. Values within 0.001 of each other
		/// count as equal.
		/// </summary>
		private static double eps = 1E-3;
		private static int NumID = 0;
		/// <summary>
		/// Column positions into headers and values. The value -1 means no header matched, and each
		/// accessor then returns its own fallback.
		/// </summary>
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
		public static double totalWeight = 0.0;
		public static double avgWeight = 0.0;
		/// <summary>
		/// One flag per header column. A column claimed by one field cannot be claimed again by a
		/// later field.
		/// </summary>
		private static bool[] taken;
		public static List<string> headers;
		public List<string> values;


		/// <summary>
		/// Candidate order takes priority over column order, because the outer loop runs over
		/// candidates. For headers ["X","LCG"], SetLCGIndex picks column 1, since "LCG" comes first
		/// in its list. Headers are upper-cased before the exact comparison, so "lcg" matches but
		/// "LCG (m)" does not.
		/// </summary>
		private static int GetIndex(List<string> cand)
		{
			int idx = -1;
			for (int j = 0; j < cand.Count; j++)
			{
				for (int k = 0; k < headers.Count; k++)
				{
					if (cand[j] == headers[k].ToUpper() && !taken[k])
					{
						idx = k;
						taken[k] = true;
						return idx;
					}
				}
			}
			return idx;
		}
		private static void SetLCGIndex()
		{
			List<string> lstCand = new List<string>();
			lstCand.Add("LCG");
			lstCand.Add("XCG");
			lstCand.Add("CGX");
			lstCand.Add("X");
			lcgIndex = GetIndex(lstCand);
		}
		private static void SetTCGIndex()
		{
			List<string> lstCand = new List<string>();
			lstCand.Add("TCG");
			lstCand.Add("YCG");
			lstCand.Add("CGY");
			lstCand.Add("Y");
			tcgIndex = GetIndex(lstCand);
		}
		private static void SetVCGIndex()
		{
			List<string> lstCand = new List<string>();
			lstCand.Add("VCG");
			lstCand.Add("ZCG");
			lstCand.Add("CGZ");
			lstCand.Add("Z");
			vcgIndex = GetIndex(lstCand);
		}
		private static void SetLCGMinIndex()
		{
			List<string> lstCand = new List<string>();
			lstCand.Add("LCG_MIN");
			lstCand.Add("LCGMIN");
			lstCand.Add("MINLCG");
			lstCand.Add("XCG_MIN");
			lstCand.Add("XCGMIN");
			lstCand.Add("MINXCG");
			lstCand.Add("CGX_MIN");
			lstCand.Add("CGXMIN");
			lstCand.Add("MINCGX");
			lstCand.Add("XMIN");
			lstCand.Add("MINX");
			lcgMinIndex = GetIndex(lstCand);
		}
		private static void SetTCGMinIndex()
		{
			List<string> lstCand = new List<string>();
			lstCand.Add("TCG_MIN");
			lstCand.Add("TCGMIN");
			lstCand.Add("MINTCG");
			lstCand.Add("YCG_MIN");
			lstCand.Add("YCGMIN");
			lstCand.Add("MINYCG");
			lstCand.Add("CGY_MIN");
			lstCand.Add("CGYMIN");
			lstCand.Add("MINCGY");
			lstCand.Add("YMIN");
			lstCand.Add("MINY");
			tcgMinIndex = GetIndex(lstCand);
		}
		private static void SetVCGMinIndex()
		{
			List<string> lstCand = new List<string>();
			lstCand.Add("VCG_MIN");
			lstCand.Add("VCGMIN");
			lstCand.Add("MINVCG");
			lstCand.Add("ZCG_MIN");
			lstCand.Add("ZCGMIN");
			lstCand.Add("MINZCG");
			lstCand.Add("CGZ_MIN");
			lstCand.Add("CGZMIN");
			lstCand.Add("MINCGZ");
			lstCand.Add("ZMIN");
			lstCand.Add("MINZ");
			vcgMinIndex = GetIndex(lstCand);
		}
		private static void SetLCGMaxIndex()
		{
			List<string> lstCand = new List<string>();
			lstCand.Add("LCG_MAX");
			lstCand.Add("LCGMAX");
			lstCand.Add("MAXLCG");
			lstCand.Add("XCG_MAX");
			lstCand.Add("XCGMAX");
			lstCand.Add("MAXXCG");
			lstCand.Add("CGX_MAX");
			lstCand.Add("CGXMAX");
			lstCand.Add("MAXCGX");
			lstCand.Add("XMAX");
			lstCand.Add("MAXX");
			lcgMaxIndex = GetIndex(lstCand);
		}
		private static void SetTCGMaxIndex()
		{
			List<string> lstCand = new List<string>();
			lstCand.Add("TCG_MAX");
			lstCand.Add("TCGMAX");
			lstCand.Add("MAXTCG");
			lstCand.Add("YCG_MAX");
			lstCand.Add("YCGMAX");
			lstCand.Add("MAXYCG");
			lstCand.Add("CGY_MAX");
			lstCand.Add("CGYMAX");
			lstCand.Add("MAXCGY");
			lstCand.Add("YMAX");
			lstCand.Add("MAXY");
			tcgMaxIndex = GetIndex(lstCand);
		}
		private static void SetVCGMaxIndex()
		{
			List<string> lstCand = new List<string>();
			lstCand.Add("VCG_MAX");
			lstCand.Add("VCGMAX");
			lstCand.Add("MAXVCG");
			lstCand.Add("ZCG_MAX");
			lstCand.Add("ZCGMAX");
			lstCand.Add("MAXZCG");
			lstCand.Add("CGZ_MAX");
			lstCand.Add("CGZMAX");
			lstCand.Add("MAXCGZ");
			lstCand.Add("ZMAX");
			lstCand.Add("MAXZ");
			vcgMaxIndex = GetIndex(lstCand);
		}
		private static void SetWeightIndex()
		{
			List<string> lstCand = new List<string>();
			lstCand.Add("WEIGHT");
			lstCand.Add("UNITWEIGHT");
			lstCand.Add("MASS");
			lstCand.Add("UNITMASS");
			lstCand.Add("KG");
			lstCand.Add("TONNES");
			lstCand.Add("TONNE");
			lstCand.Add("TONN");
			lstCand.Add("TON");
			weightIndex = GetIndex(lstCand);
		}
		private static void SetDescriptionIndex()
		{
			List<string> lstCand = new List<string>();
			lstCand.Add("DESCRIPTION");
			lstCand.Add("DESC.");
			lstCand.Add("DESC");
			lstCand.Add("DES.");
			lstCand.Add("DES");
			lstCand.Add("NAME");
			lstCand.Add("ID");
			descriptionIndex = GetIndex(lstCand);
		}
		private static void SetWgtGrpIndex()
		{
			List<string> lstCand = new List<string>();
			lstCand.Add("WGTGRP");
			lstCand.Add("WEIGHTGROUP");
			lstCand.Add("SFI");
			lstCand.Add("SWBS");
			lstCand.Add("GROUP");
			lstCand.Add("GRP.");
			lstCand.Add("GRP");
			wgtGrpIndex = GetIndex(lstCand);
		}
		/// <summary>
		/// Removes the weight unit only when it appears as a trailing suffix. For example, "12.5"
		/// followed by the unit becomes "12.5", while text with the unit elsewhere is returned
		/// unchanged.
		/// </summary>
		private static string StripWgtUnit(string value)
		{
			if (value.EndsWith(FieldFormat.wgtUnit))
			{
				return value.Substring(0, value.Length - FieldFormat.wgtUnit.Length);
			}
			else
			{
				return value;
			}
		}
		private static string StripExtUnit(string value)
		{
			if (value.EndsWith(FieldFormat.extUnit))
			{
				return value.Substring(0, value.Length - FieldFormat.extUnit.Length);
			}
			else
			{
				return value;
			}
		}
		public static void SetHeaders(List<string> _headers)
		{
			headers = _headers;
			// A new taken array clears all earlier claims, so calling SetHeaders again remaps
			// every field from scratch.
			taken = new bool[headers.Count];
			// The order of these calls decides conflicts. The centre fields claim "X", "Y" and "Z"
			// before anything else. Description runs before WgtGrp, so it keeps "ID" and "NAME" if
			// both fields could match a column.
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
		private string SetMaxDecimals(string value, int maxDec)
		{
			return value;
		}
		/// <summary>
		/// True only when the points differ by more than maxDelta on all three axes.
		/// </summary>
		private unsafe bool CoincidingPoints(double* p1, double* p2, double maxDelta)
		{
			for (int i = 0; i < 3; i++)
			{
				if (CoincidingValues(p1[i], p2[i], maxDelta))
				{
					return false;
				}
			}
			return true;
		}
		private unsafe bool CoincidingPoints(double* p1, double* p2)
		{
			return CoincidingPoints(p1, p2, eps);
		}
		/// <summary>
		/// The comparison is inclusive, so a difference of exactly maxDelta still counts as
		/// coinciding.
		/// </summary>
		private bool CoincidingValues(double f1, double f2, double maxDelta)
		{
			if (Math.Abs(f2 - f1) > maxDelta)
			{
				return false;
			}
			return true;
		}
		private bool CoincidingValues(double f1, double f2)
		{
			double maxDelta = eps;
			if (Math.Abs(f2 - f1) > maxDelta)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// Returns true for any value from -0.001 to 0.001, inclusive.
		/// </summary>
		private bool IsZero(double value)
		{
			double maxDelta = eps;
			if (Math.Abs(0.0 - value) > maxDelta)
			{
				return false;
			}
			return true;
		}
		public SWItem(string[] _values)
		{
			values = new List<string>(_values);
		}
		/// <summary>
		/// Stores the caller's list itself rather than a copy, so later changes to that list show
		/// in this item.
		/// </summary>
		public SWItem(List<string> _values)
		{
			values = _values;
		}
		public SWItem()
		{
			values = new List<string>();
		}
		public FRGBA GetColor(TreeNode node)
		{
			double r;
			double g;
			double b;
			double a;
			// In weight mode, a negative weight gives white at the user alpha. Otherwise the hue
			// scales with weight relative to Database.MaxItemWeight.
			if (Database.AutomaticColoringByWeight)
			{
				double nWeight = Weight();
				if ((nWeight < 0.0))
				{
					return (new FRGBA(1.0, 1.0, 1.0, (double)Database.CGAlpha / 100.0));
				}
				else
				{
					double nPart, nWhole, hue;
					// Heavier items get a lower hue. A weight of half MaxItemWeight gives hue
					// MaxHue/2. A weight at or above MaxItemWeight is clamped, so nPart becomes 0.
					// A weight of zero gives the full MaxHue.
					nWhole = nWeight / Database.MaxItemWeight;
					hue = (double)Util.MaxHue * nWhole;
					nWhole = Math.Min(hue, (double)Util.MaxHue);
					nPart = (double)Util.MaxHue - nWhole;
					// In this branch the alpha comes from the converted colour, not from
					// Database.CGAlpha.
					FRGBA rgba = Util.ConvertHSVToFRGBA((uint)Math.Round(nPart), 1.0, 1.0);
					r = rgba.R;
					g = rgba.G;
					b = rgba.B;
					a = rgba.A;
				}
			}
			else
			{
				// Node colour channels run from 0 to 255, so dividing by 255 scales them to 0–1.
				// CGAlpha is a percentage, so dividing by 100 does the same.
				r = (double)node.ForeColor.R / 255.0;
				g = (double)node.ForeColor.G / 255.0;
				b = (double)node.ForeColor.B / 255.0;
				a = (double)Database.CGAlpha / 100.0;
			}
			return new FRGBA(r, g, b, a);
		}
		public string Description()
		{
			if (descriptionIndex == -1)
			{
				return "";
			}
			// The row must hold at least descriptionIndex + 1 values. A shorter row throws from
			// the list indexer, and this holds for every accessor below.
			return values[descriptionIndex];
		}
		public string WgtGrp()
		{
			if (wgtGrpIndex == -1)
			{
				// Items with no group column are all reported under the group "Temp".
				return "Temp";
			}
			return values[wgtGrpIndex];
		}
		public double Weight()
		{
			if (weightIndex == -1)
			{
				return 0.0;
			}
			return Util.GetNum(StripWgtUnit(values[weightIndex]), 0.0);
		}
		public double Lcg()
		{
			if (lcgIndex == -1)
			{
				// -100.0 is returned when no column matched, and it is also passed to Util.GetNum
				// alongside the cell text. Tcg and Vcg follow the same pattern.
				return -100.0;
			}
			return Util.GetNum(StripExtUnit(values[lcgIndex]), -100.0);
		}
		public double Tcg()
		{
			if (tcgIndex == -1)
			{
				return -100.0;
			}
			return Util.GetNum(StripExtUnit(values[tcgIndex]), -100.0);
		}
		public double Vcg()
		{
			if (vcgIndex == -1)
			{
				return -100.0;
			}
			return Util.GetNum(StripExtUnit(values[vcgIndex]), -100.0);
		}
		/// <summary>
		/// If there is no min or max column, each extent accessor returns the centre value instead.
		/// An item without extents then collapses to its centre point on that axis.
		/// </summary>
		public double LcgMin()
		{
			if (lcgMinIndex == -1)
			{
				return Lcg();
			}
			return Util.GetNum(StripExtUnit(values[lcgMinIndex]), Lcg());
		}
		public double TcgMin()
		{
			if (tcgMinIndex == -1)
			{
				return Tcg();
			}
			return Util.GetNum(StripExtUnit(values[tcgMinIndex]), Tcg());
		}
		public double VcgMin()
		{
			if (vcgMinIndex == -1)
			{
				return Vcg();
			}
			return Util.GetNum(StripExtUnit(values[vcgMinIndex]), Vcg());
		}
		public double LcgMax()
		{
			if (lcgMaxIndex == -1)
			{
				return Lcg();
			}
			return Util.GetNum(StripExtUnit(values[lcgMaxIndex]), Lcg());
		}
		public double TcgMax()
		{
			if (tcgMaxIndex == -1)
			{
				return Tcg();
			}
			return Util.GetNum(StripExtUnit(values[tcgMaxIndex]), Tcg());
		}
		public double VcgMax()
		{
			if (vcgMaxIndex == -1)
			{
				return Vcg();
			}
			return Util.GetNum(StripExtUnit(values[vcgMaxIndex]), Vcg());
		}
	}
}

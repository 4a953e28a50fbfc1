/*
 * Turns raw item field values into display strings. Numeric fields are parsed and converted to
 * feet and pounds when the project variable Unit is "1". They are then rounded to per-field
 * decimals from the project variables, zero-padded and given a unit suffix; other fields pass
 * through unchanged. Variables and titles are read from Database on first use and cached in static
 * fields, and SetMultipliers runs once right after the variables load, so unit settings are fixed
 * from then on. Every successful WEIGHT format adds to Util.TotalWeight again.
 */
using System.Collections.Generic;

using System;
using System.Globalization;
using System.Windows.Forms;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using NavisworksShipWeight;

internal sealed class FieldFormat
{
	private static Dictionary<string, string> _variables = null;

	private static Dictionary<string, string> _titles = null;

	/// <summary>
	/// Feet per metre and, below, pounds per kilogram; SetMultipliers copies these into extMult and
	/// wgtMult.
	/// </summary>
	private static double DFeet = 3.280839895013;

	private static double DLb = 2.2046226218487;

	/// <summary>
	/// Scale factors for lengths and weights; 1.0 keeps database values as they are.
	/// </summary>
	private static double extMult = 1.0;

	private static double wgtMult = 1.0;

	private static string SIextUnit = " m";

	private static string SIwgtUnit = " kg";

	private static string USextUnit = " ft";

	private static string USwgtUnit = " lbs";

	private static bool SIUnits = true;

	/// <summary>
	/// Unit suffixes start as metres and kilograms and switch to feet and pounds in SetMultipliers.
	/// </summary>
	public static string extUnit = SIextUnit;

	public static string wgtUnit = SIwgtUnit;

	private FieldFormat()
	{
	}

	/// <summary>
	/// Pads s with trailing zeros until it has numDec digits after the point. Without a point, one
	/// is added first: "12" with 2 gives "12.00". Otherwise the width is point + 1 + numDec: "12.5"
	/// with 3 gives "12.500". A string with more decimals, or numDec 0 without a point, comes back
	/// unchanged.
	/// </summary>
	private static string ZeroPad(string s, int numDec)
	{
		int point = s.IndexOf(".");
		if (point == -1 && numDec > 0)
		{
			s += ".";
			s = s.PadRight(s.Length + numDec, '0');
			return s;
		}
		if (point == s.Length - numDec - 1)
		{
			return s;
		}
		int width = s.Length + numDec - (s.Length - point - 1);
		s = s.PadRight(width, '0');
		return s;
	}

	/// <summary>
	/// Parses value and, if it is a number, returns it scaled, rounded and padded, with unit
	/// appended. Otherwise it returns value as given, apart from commas turned into dots. A
	/// decimals string that is not an integer means 3 decimals. numericalValue receives the
	/// unscaled number. Example: "2,5" with decimals "2", the pound factor and " lbs" gives
	/// 5.5115..., which is rounded to "5.51 lbs".
	/// </summary>
	private static string SWFormat(string value, string decimals, double multiplier, string unit, ref double numericalValue, ref bool validNumber)
	{
		int numDec = 3;
		int parsedDecimals = 3;
		validNumber = false;
		if (int.TryParse(decimals, out parsedDecimals))
		{
			numDec = parsedDecimals;
		}
		value = Util.CommaToDot(value);
		double number = 0.0;
		if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out number))
		{
			validNumber = true;
			numericalValue = number;
			number = Math.Round(number * multiplier, numDec);
			// ToString follows the current culture, so a decimal comma is turned into a dot again
			// before padding.
			value = ZeroPad(Util.CommaToDot(number.ToString()), numDec) + unit;
		}
		return value;
	}

	/// <summary>
	/// Switches to feet and pounds only when Unit is exactly "1". Any other value, a missing key or
	/// unloaded variables leaves the metric defaults.
	/// </summary>
	private static void SetMultipliers()
	{
		string text = null;
		if (_variables == null)
		{
			return;
		}
		if (_variables.ContainsKey("Unit"))
		{
			text = _variables["Unit"];
			if (text == "1")
			{
				extMult = DFeet;
				wgtMult = DLb;
				extUnit = USextUnit;
				wgtUnit = USwgtUnit;
				SIUnits = false;
			}
		}
	}

	/// <summary>
	/// Returns non-numeric fields unchanged without touching the database. For numeric fields,
	/// names match case-insensitively and each has its own decimals key. NOOFF, FACTOR, LENGTH and
	/// WIDTH keep their raw scale and get no unit, the weights use the weight factor, and VCG, LCG,
	/// TCG and their min/max use the length factor. A field whose decimals key is missing drops to
	/// the last branch.
	/// </summary>
	public static string FormatValue(string fieldName, string value)
	{
		string result;
		string text2 = null;
		double num3;
		num3 = 0.0;
		if (!IsNumericField(fieldName))
		{
			result = value;
			return result;
		}
		if (_variables == null)
		{
			_variables = Database.GetVariables();
			SetMultipliers();
		}
		bool validNumber = false;
		if (fieldName.ToUpper() == "NOOFF" && _variables.ContainsKey("Qty1Decimals"))
		{
			result = SWFormat(value, _variables["Qty1Decimals"], 1.0, "", ref num3, ref validNumber);
		}
		else if (fieldName.ToUpper() == "FACTOR" && _variables.ContainsKey("Qty2Decimals"))
		{
			result = SWFormat(value, _variables["Qty2Decimals"], 1.0, "", ref num3, ref validNumber);
		}
		else if (fieldName.ToUpper() == "LENGTH" && _variables.ContainsKey("Qty3Decimals"))
		{
			result = SWFormat(value, _variables["Qty3Decimals"], 1.0, "", ref num3, ref validNumber);
		}
		else if (fieldName.ToUpper() == "WIDTH" && _variables.ContainsKey("Qty4Decimals"))
		{
			result = SWFormat(value, _variables["Qty4Decimals"], 1.0, "", ref num3, ref validNumber);
		}
		else if (fieldName.ToUpper() == "UNITWEIGHT" && _variables.ContainsKey("Qty5Decimals"))
		{
			result = SWFormat(value, _variables["Qty5Decimals"], wgtMult, wgtUnit, ref num3, ref validNumber);
		}
		else if (fieldName.ToUpper() == "WEIGHT" && _variables.ContainsKey("ItemWeightDecimals"))
		{
			text2 = SWFormat(value, _variables["ItemWeightDecimals"], wgtMult, wgtUnit, ref num3, ref validNumber);
			if (validNumber)
			{
				// Only this branch adds to the total, and it adds the unscaled value, so a WEIGHT
				// without ItemWeightDecimals adds nothing.
				Util.TotalWeight += num3;
			}
			result = text2;
		}
		else if (fieldName.ToUpper() == "VCG" && _variables.ContainsKey("ItemVCGDecimals"))
		{
			result = SWFormat(value, _variables["ItemVCGDecimals"], extMult, extUnit, ref num3, ref validNumber);
		}
		else if (fieldName.ToUpper() == "LCG" && _variables.ContainsKey("ItemLCGDecimals"))
		{
			result = SWFormat(value, _variables["ItemLCGDecimals"], extMult, extUnit, ref num3, ref validNumber);
		}
		else if (fieldName.ToUpper() == "TCG" && _variables.ContainsKey("ItemTCGDecimals"))
		{
			result = SWFormat(value, _variables["ItemTCGDecimals"], extMult, extUnit, ref num3, ref validNumber);
		}
		else if (fieldName.ToUpper() == "VCG_MIN" && _variables.ContainsKey("ItemVCGMinDecimals"))
		{
			result = SWFormat(value, _variables["ItemVCGMinDecimals"], extMult, extUnit, ref num3, ref validNumber);
		}
		else if (fieldName.ToUpper() == "VCG_MAX" && _variables.ContainsKey("ItemVCGMaxDecimals"))
		{
			result = SWFormat(value, _variables["ItemVCGMaxDecimals"], extMult, extUnit, ref num3, ref validNumber);
		}
		else if (fieldName.ToUpper() == "LCG_MIN" && _variables.ContainsKey("ItemLCGMinDecimals"))
		{
			result = SWFormat(value, _variables["ItemLCGMinDecimals"], extMult, extUnit, ref num3, ref validNumber);
		}
		else if (fieldName.ToUpper() == "LCG_MAX" && _variables.ContainsKey("ItemLCGMaxDecimals"))
		{
			result = SWFormat(value, _variables["ItemLCGMaxDecimals"], extMult, extUnit, ref num3, ref validNumber);
		}
		else if (fieldName.ToUpper() == "TCG_MIN" && _variables.ContainsKey("ItemTCGMinDecimals"))
		{
			result = SWFormat(value, _variables["ItemTCGMinDecimals"], extMult, extUnit, ref num3, ref validNumber);
		}
		else if (fieldName.ToUpper() == "TCG_MAX" && _variables.ContainsKey("ItemTCGMaxDecimals"))
		{
			result = SWFormat(value, _variables["ItemTCGMaxDecimals"], extMult, extUnit, ref num3, ref validNumber);
		}
		else
		{
			// Fallback: 12 decimals, no scaling and a " @" suffix, so "1.5" becomes
			// "1.500000000000 @".
			result = SWFormat(value, "12", 1.0, " @", ref num3, ref validNumber);
		}
		return result;
	}

	/// <summary>
	/// True for the same fifteen names, in any letter case, that FormatValue and FieldTitle handle;
	/// every other name is false.
	/// </summary>
	public static bool IsNumericField(string fieldName)
	{
		bool result;
		if (fieldName.ToUpper() == "NOOFF")
		{
			result = true;
		}
		else if (fieldName.ToUpper() == "FACTOR")
		{
			result = true;
		}
		else if (fieldName.ToUpper() == "LENGTH")
		{
			result = true;
		}
		else if (fieldName.ToUpper() == "WIDTH")
		{
			result = true;
		}
		else if (fieldName.ToUpper() == "UNITWEIGHT")
		{
			result = true;
		}
		else if (fieldName.ToUpper() == "WEIGHT")
		{
			result = true;
		}
		else if (fieldName.ToUpper() == "VCG")
		{
			result = true;
		}
		else if (fieldName.ToUpper() == "LCG")
		{
			result = true;
		}
		else if (fieldName.ToUpper() == "TCG")
		{
			result = true;
		}
		else if (fieldName.ToUpper() == "VCG_MIN")
		{
			result = true;
		}
		else if (fieldName.ToUpper() == "VCG_MAX")
		{
			result = true;
		}
		else if (fieldName.ToUpper() == "LCG_MIN")
		{
			result = true;
		}
		else if (fieldName.ToUpper() == "LCG_MAX")
		{
			result = true;
		}
		else if (fieldName.ToUpper() == "TCG_MIN")
		{
			result = true;
		}
		else if (fieldName.ToUpper() == "TCG_MAX")
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Returns the project's title for one of the fifteen numeric fields when its key exists, or
	/// else fieldName unchanged. The first call loads the titles from the database, even for names
	/// that need none.
	/// </summary>
	public static string FieldTitle(string fieldName)
	{
		if (_titles == null)
		{
			_titles = Database.GetTitles();
		}
		string result;
		if (fieldName.ToUpper() == "NOOFF" && _titles.ContainsKey("Qty1Title"))
		{
			result = _titles["Qty1Title"];
		}
		else if (fieldName.ToUpper() == "FACTOR" && _titles.ContainsKey("Qty2Title"))
		{
			result = _titles["Qty2Title"];
		}
		else if (fieldName.ToUpper() == "LENGTH" && _titles.ContainsKey("Qty3Title"))
		{
			result = _titles["Qty3Title"];
		}
		else if (fieldName.ToUpper() == "WIDTH" && _titles.ContainsKey("Qty4Title"))
		{
			result = _titles["Qty4Title"];
		}
		else if (fieldName.ToUpper() == "UNITWEIGHT" && _titles.ContainsKey("Qty5Title"))
		{
			result = _titles["Qty5Title"];
		}
		else if (fieldName.ToUpper() == "WEIGHT" && _titles.ContainsKey("WeightTitle"))
		{
			result = _titles["WeightTitle"];
		}
		else if (fieldName.ToUpper() == "VCG" && _titles.ContainsKey("VCGTitle"))
		{
			result = _titles["VCGTitle"];
		}
		else if (fieldName.ToUpper() == "LCG" && _titles.ContainsKey("LCGTitle"))
		{
			result = _titles["LCGTitle"];
		}
		else if (fieldName.ToUpper() == "TCG" && _titles.ContainsKey("TCGTitle"))
		{
			result = _titles["TCGTitle"];
		}
		else if (fieldName.ToUpper() == "VCG_MIN" && _titles.ContainsKey("VCGMinTitle"))
		{
			result = _titles["VCGMinTitle"];
		}
		else if (fieldName.ToUpper() == "VCG_MAX" && _titles.ContainsKey("VCGMaxTitle"))
		{
			result = _titles["VCGMaxTitle"];
		}
		else if (fieldName.ToUpper() == "LCG_MIN" && _titles.ContainsKey("LCGMinTitle"))
		{
			result = _titles["LCGMinTitle"];
		}
		else if (fieldName.ToUpper() == "LCG_MAX" && _titles.ContainsKey("LCGMaxTitle"))
		{
			result = _titles["LCGMaxTitle"];
		}
		else if (fieldName.ToUpper() == "TCG_MIN" && _titles.ContainsKey("TCGMinTitle"))
		{
			result = _titles["TCGMinTitle"];
		}
		else if (fieldName.ToUpper() == "TCG_MAX" && _titles.ContainsKey("TCGMaxTitle"))
		{
			result = _titles["TCGMaxTitle"];
		}
		else
		{
			result = fieldName;
		}
		return result;
	}
}

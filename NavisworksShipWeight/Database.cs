using System.Collections.Generic;
using System.Text;
using System;
using System.Drawing;
using System.Windows.Forms;

using System.Data.SqlClient;
using System.Collections;
using Microsoft.Win32;
using NavisworksShipWeight;

internal sealed class Database
{
	public static string SWServer;

	public static string SWDatabase;

	public static string SWProject;

	public static string SWUser;

	public static string SWDatabasePrefix;

	public static string WDBDatabase;

	public static string Filter = "";

	public static string PhaseCode = "";

	public static string PhaseFilter = "";

	public static int RecordCount = 0;

	public static bool AutomaticColoringByWeight = false;

	public static double CGRadius;

	public static double CGAlpha;

	public static bool CGSizeByWeight = false;

	public static bool DisplayExtensions = true;

	public static double MinItemWeight = 1.0;

	public static double MaxItemWeight = 1.0;

	public static double MaxItemWeightAbsolute = 1.0;

	public static double WeightOfShip = 1.0;

	public static double LengthOfShip = 1.0;

	public static double MinRadius = 0.1;

	public static bool FilterBySystemID = false;

	public static string SystemID = "";

	private Database()
		: base()
	{
	}

	private static void Makeheaders(SqlDataReader dr, Dictionary<string, string> codeTitles)
	{
		string name;
		SWItem.headers = new List<string>();
		int i = 0;
		while (i < dr.FieldCount)
		{
			name = dr.GetName(i);
			if (codeTitles.ContainsKey(name) && (codeTitles[name] != ""))
			{
				name = name + " - " + codeTitles[name];
			}
			else
			{
				name = FieldFormat.FieldTitle(name);
			}
			SWItem.headers.Add(name);
			Util.Log.Add(SWItem.headers[i]);
			i++;
		}
	}

	private static TreeNode BuildTree(ArrayList parsingList)
	{
		TreeNode treeNode = null;
		TreeNode treeNode2 = null;
		int i = 0;
		StringBuilder stringBuilder = new StringBuilder();
		i = 0;
		while (i < parsingList.Count)
		{
			treeNode = (TreeNode)parsingList[i];
			if (treeNode.Tag == null || ((string)treeNode.Tag) == "")
			{
				treeNode2 = treeNode;
			}
			else
			{
				stringBuilder.Append((string)treeNode.Tag);
				stringBuilder.Append(Environment.NewLine);
				int num = BinarySearchParsingList((string)treeNode.Tag, parsingList);
				if (num >= 0)
				{
					TreeNode treeNode3 = (TreeNode)parsingList[num];
					treeNode.Tag = "Clear";
					treeNode3.Nodes.Add(treeNode);
				}
			}
			i++;
		}

		if (treeNode2 != null)
		{
			Util.TreeText = "";
			PrintWgtTree(treeNode2, 0);
			Util.Log.Add(Util.TreeText);
		}
		return treeNode2 ?? new TreeNode();
	}

	private static int BinarySearchParsingList(string value, ArrayList parsingList)
	{
		int num = 0;
		TreeNode treeNode = null;
		num = 0;
		int num2 = parsingList.Count - 1;
		while (num < num2)
		{
			int num3 = (num + num2) / 2;
			treeNode = (TreeNode)parsingList[num3];
			if (string.Compare(treeNode.Name, value) < 0)
			{
				num = num3 + 1;
			}
			else
			{
				num2 = num3;
			}
		}
		treeNode = (TreeNode)parsingList[num];
		return (num < parsingList.Count) && (treeNode.Name == value) ? num : (-1);
	}

	private static void PrintWgtTree(TreeNode node, int level)
	{
		IEnumerator enumerator = null;
		int i = 0;
		for (i = 0; i < level; i++)
		{
			Util.TreeText = Util.TreeText + " ";
		}
		Util.TreeText = Util.TreeText + node.Name;
		Util.TreeText = Util.TreeText + Environment.NewLine;
		level += 4;
		enumerator = node.Nodes.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				TreeNode node2 = (TreeNode)enumerator.Current;
				PrintWgtTree(node2, level);
			}
		}
		finally
		{
			IDisposable disposable = enumerator as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
	}

	private static string GetItemSqlCommand(ref Dictionary<string, string> codeTitles)
	{
		StringBuilder stringBuilder = new StringBuilder();
		SqlDataReader sqlDataReader = null;
		string usingconstring = null;
		codeTitles = new Dictionary<string, string>();

		Util.Log.Add("Database::GetItemSqlCommand: 1");
		usingconstring = "Database=" + SWDatabase + ";Server=" + SWServer + ";Integrated Security=SSPI";
		Util.Log.Add("Database::GetItemSqlCommand: 2");
		SqlConnection connection = new SqlConnection(usingconstring);
		string text = "SELECT Count(*) FROM dbo.CodeType WHERE ProjectID=@ProjectID";
		Util.Log.Add("Database::GetItemSqlCommand: 3: " + text);
		SqlCommand sqlCommand = new SqlCommand(text, connection);
		sqlCommand.Parameters.AddWithValue("@ProjectID", SWProject ?? "");
		Util.Log.Add("Database::GetItemSqlCommand: 3.1");
		connection.Open();
		Util.Log.Add("Database::GetItemSqlCommand: 3.2");
		int codeCount = (int)sqlCommand.ExecuteScalar();
		Util.Log.Add("Database::GetItemSqlCommand: 3.3");
		connection.Close();
		Util.Log.Add("Database::GetItemSqlCommand: 4");
		SqlConnection connection2 = new SqlConnection(usingconstring);
		text = "SELECT CodeType, Title FROM dbo.CodeType where ProjectID=@ProjectID";
		Util.Log.Add("Database::GetItemSqlCommand: 4.1: " + text);
		SqlCommand sqlCommand2 = new SqlCommand(text, connection2);
		sqlCommand2.Parameters.AddWithValue("@ProjectID", SWProject ?? "");
		Util.Log.Add("Database::GetItemSqlCommand: 4.2: " + text);
		connection2.Open();
		Util.Log.Add("Database::GetItemSqlCommand: 5");
		stringBuilder = new StringBuilder();
		stringBuilder.Append("SELECT ProjectID, WgtGrp, ItemNo, Description, RegUser, RegDate, NoOff, Factor, Length, Width, UnitWeight, Weight, VCG, LCG, TCG, VCG_min, VCG_max, LCG_min, LCG_max, TCG_min, TCG_max");
		Util.Log.Add("Database::GetItemSqlCommand: 6: " + stringBuilder.ToString());
		sqlDataReader = sqlCommand2.ExecuteReader();
		Util.Log.Add("Database::GetItemSqlCommand: 7");
		if (sqlDataReader.HasRows)
		{
			Util.Log.Add("Database::GetItemSqlCommand: 8: codeCount: " + codeCount);
			int ordinal = sqlDataReader.GetOrdinal("CodeType");
			int ordinal2 = sqlDataReader.GetOrdinal("Title");
			while (sqlDataReader.Read())
			{
				stringBuilder.Append(", ");
				string text2 = sqlDataReader.GetString(ordinal);
				Util.Log.Add("Database::GetItemSqlCommand: 9");
				object value = sqlDataReader.GetValue(ordinal2);
				Util.Log.Add("Database::GetItemSqlCommand: 10: " + value.ToString());
				string value2;
				if (value == DBNull.Value)
				{
					Util.Log.Add("Database::GetItemSqlCommand: 10");
					value2 = "";
				}
				else
				{
					value2 = sqlDataReader.GetString(ordinal2);
				}
				Util.Log.Add("Database::GetItemSqlCommand codename: " + text2);
				stringBuilder.Append("[");
				stringBuilder.Append(text2.Replace("]", "]]"));
				stringBuilder.Append("]");
				codeTitles.Add(text2, value2);
			}
		}
		Util.Log.Add("Database::GetItemSqlCommand 9: " + stringBuilder.ToString());
		sqlDataReader.Close();
		connection2.Close();
		stringBuilder.Append(string.Format(" FROM dbo.ITEM WHERE ProjectID='{0}'", (SWProject ?? "").Replace("'", "''")));
		if (Filter != "")
		{
			stringBuilder.Append(string.Format(" AND {0}", Filter));
		}
		if (PhaseFilter != "")
		{
			stringBuilder.Append(string.Format(" AND {0}", PhaseFilter));
		}
		Util.Log.Add("Database::GetItemSqlCommand (Full command): " + stringBuilder.ToString());
		return stringBuilder.ToString();
	}
	
	private static SqlConnection GetConnection()
	{
		string usingconstring = null;
		usingconstring = "Database=" + SWDatabase + ";Server=" + SWServer + ";Integrated Security=SSPI";
		SqlConnection sqlConnection = new SqlConnection(usingconstring);
		return sqlConnection;
	}

	public static void MakeWeightHierarchy()
	{
		Dictionary<string, string> codeTitles = null;
		string text = GetItemSqlCommand(ref codeTitles);
		SqlConnection connection = GetConnection();
		SqlCommand sqlCommand = new SqlCommand(text, connection);
		connection.Open();
		SqlDataReader sqlDataReader = sqlCommand.ExecuteReader();
		Makeheaders(sqlDataReader, codeTitles);
		SWItem.SetHeaders(SWItem.headers);
		ShipWeightModel.items = new List<SWItem>();
		while (sqlDataReader.Read())
		{
			ShipWeightModel.items.Add(new SWItem(ShipWeightModel.GetValues(sqlDataReader)));
		}
		RecordCount = ShipWeightModel.items.Count;
		sqlDataReader.Close();
		connection.Close();
	}

	public static TreeNode BuildWgtGrpTree()
	{
		SqlDataReader sqlDataReader = null;
		TreeNode treeNode3;
		TreeNode treeNode = null;
		SqlCommand sqlCommand;
		string usingconstring = null;
		int ordinal;
		SqlConnection connection;
		connection = null;
		sqlCommand = null;
		sqlDataReader = null;
		ArrayList array;
		treeNode = null;
		treeNode3 = null;
		usingconstring = string.Format("Database={0};Server={1};Integrated Security=SSPI;Connect Timeout=300", WDBDatabase, SWServer);
		new Dummy("BuildWgtGrpTree:ConnectionString: " + usingconstring);
		connection = new SqlConnection(usingconstring);
		if (FilterBySystemID)
		{
			sqlCommand = new SqlCommand("SELECT * FROM dbo.POST WHERE SystemID=@SystemID");
			sqlCommand.Parameters.AddWithValue("@SystemID", SystemID ?? "");
		}
		else
		{
			sqlCommand = new SqlCommand("SELECT * FROM dbo.POST");
		}
		new Dummy("BuildWgtGrpTree:SqlCommand: " + sqlCommand.CommandText);
		sqlCommand.Connection = connection;
		connection.Open();
		sqlDataReader = sqlCommand.ExecuteReader();
		ordinal = sqlDataReader.GetOrdinal("sPostID");
		int ordinal2 = sqlDataReader.GetOrdinal("sPostName");
		int ordinal3 = sqlDataReader.GetOrdinal("sPostOver");
		array = new ArrayList();
		while (sqlDataReader.Read())
		{
			if (sqlDataReader.IsDBNull(ordinal))
			{
				continue;
			}
			treeNode = new TreeNode();
			treeNode.Name = sqlDataReader.GetString(ordinal);
			treeNode.Text = string.Format("{0} - {1}", sqlDataReader.GetString(ordinal), sqlDataReader.GetString(ordinal2));
			string text;
			if (sqlDataReader.IsDBNull(ordinal3))
			{
				text = "";
			}
			else
			{
				text = sqlDataReader.GetString(ordinal3);
			}
			treeNode.Tag = text;
			array.Add(treeNode);
		}
		sqlDataReader.Close();
		connection.Close();
		array.Sort(new TagComparer());
		treeNode3 = BuildTree(array);
		Color white = Color.White;
		treeNode3.ForeColor = white;
		var foreColor = treeNode3.ForeColor;
		treeNode3.Tag = foreColor;
		var foreColor2 = treeNode3.ForeColor;
		Util.ClearColors(treeNode3, foreColor2);
		Settings.Load(treeNode3);
		return treeNode3;
	}

	public static Dictionary<string, string> GetVariables()
	{
		SqlDataReader sqlDataReader = null;
		Dictionary<string, string> dictionary = null;
		SqlConnection sqlConnection;
		SqlCommand sqlCommand;
		string text = null;

		Dictionary<string, string> result;
		
		sqlConnection = null;
		sqlCommand = null;
		sqlDataReader = null;
		text = null;
		string text3;
		string text4 = null;
		string text5;
		string text6 = null;
		string text7;
		text7 = null;
		text5 = null;
		dictionary = new Dictionary<string, string>();
		text = "SELECT sKey, sValue FROM dbo.Variables where ProjectID=@ProjectID and sRegUser=@RegUser";
		sqlConnection = GetConnection();
		sqlCommand = new SqlCommand(text, sqlConnection);
		sqlCommand.Parameters.AddWithValue("@ProjectID", SWProject ?? "");
		sqlCommand.Parameters.AddWithValue("@RegUser", SWUser ?? "");
		sqlConnection.Open();
		sqlDataReader = sqlCommand.ExecuteReader();
		if (sqlDataReader.HasRows)
		{
			int ordinal = sqlDataReader.GetOrdinal("sKey");
			int ordinal2 = sqlDataReader.GetOrdinal("sValue");
			while (sqlDataReader.Read())
			{
				text4 = sqlDataReader.GetString(ordinal);
				text6 = sqlDataReader.GetString(ordinal2);
				if (!dictionary.ContainsKey(text4))
				{
					dictionary.Add(text4, text6);
				}
			}
		}
		sqlDataReader.Close();
		text = "SELECT sKey, sValue FROM dbo.Variables where ProjectID=@ProjectID and sRegUser=''";
		sqlCommand = new SqlCommand(text, sqlConnection);
		sqlCommand.Parameters.AddWithValue("@ProjectID", SWProject ?? "");
		sqlDataReader = sqlCommand.ExecuteReader();
		if (sqlDataReader.HasRows)
		{
			int ordinal3 = sqlDataReader.GetOrdinal("sKey");
			int ordinal4 = sqlDataReader.GetOrdinal("sValue");
			while (sqlDataReader.Read())
			{
				text3 = sqlDataReader.GetString(ordinal3);
				text5 = sqlDataReader.GetString(ordinal4);
				if (!dictionary.ContainsKey(text3))
				{
					dictionary.Add(text3, text5);
				}
			}
		}
		sqlConnection.Close();
		result = dictionary;
		
		return result;
	}

	public static Dictionary<string, string> GetTitles()
	{
		System.Data.SqlClient.SqlDataReader sqlDataReader = null;
		SqlConnection sqlConnection;
		Dictionary<string, string> dictionary = null;
		string key;
		string text;
		
		Dictionary<string,string> result;
		string text2 = null;
		SqlCommand sqlCommand;
		sqlConnection = null;
		sqlCommand = null;
		sqlDataReader = null;
		key = null;
		text = null;
		dictionary = new Dictionary<string, string>();
		text2 = "SELECT sKey, sValue FROM dbo.Variables where ProjectID=@ProjectID AND sKey like '%title%'";
		sqlConnection = GetConnection();
		sqlCommand = new SqlCommand(text2, sqlConnection);
		sqlCommand.Parameters.AddWithValue("@ProjectID", SWProject ?? "");
		sqlConnection.Open();
		sqlDataReader = sqlCommand.ExecuteReader();
		if (sqlDataReader.HasRows)
		{
			int ordinal = sqlDataReader.GetOrdinal("sKey");
			int ordinal2 = sqlDataReader.GetOrdinal("sValue");
			while (sqlDataReader.Read())
			{
				key = sqlDataReader.GetString(ordinal);
				text = sqlDataReader.GetString(ordinal2);
				if (!dictionary.ContainsKey(key))
				{
					dictionary.Add(key, text);
				}
			}
		}
		sqlDataReader.Close();
		sqlConnection.Close();
		result = dictionary;
		return result;
	}
}

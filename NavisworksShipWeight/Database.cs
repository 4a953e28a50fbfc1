/*
 * Loads project data from SQL Server over Windows integrated security, using the public static
 * fields as its settings, so callers must set the server, database names and project first.
 * MakeWeightHierarchy gets its query text from GetItemSqlCommand, then fills the SWItem headers
 * and ShipWeightModel.items from one reader. BuildWgtGrpTree reads dbo.POST rows from a second
 * database on the same server, sorts them by ID, links children to parents by binary search and
 * hands the tree to Settings.Load for colors. GetVariables and GetTitles return key/value settings
 * that FieldFormat loads once and caches.
 */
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

	/// <summary>
	/// SQL condition appended after AND to the item query exactly as written; empty adds nothing.
	/// PhaseFilter is appended the same way after it.
	/// </summary>
	public static string Filter = "";

	public static string PhaseCode = "";

	public static string PhaseFilter = "";

	/// <summary>
	/// Set to the number of items loaded by the last MakeWeightHierarchy call.
	/// </summary>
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
	{
	}

	/// <summary>
	/// Gives SWItem.headers one label per reader column, in column order. A column listed in
	/// codeTitles with a non-empty title becomes "name - title", so Zone titled Fire zone gives
	/// "Zone - Fire zone". Any other column goes through FieldFormat.FieldTitle, whose first call
	/// queries dbo.Variables.
	/// </summary>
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

	/// <summary>
	/// Links the nodes of parsingList, which must be sorted by Name, into a tree and returns the
	/// root. A node with a null or empty Tag is the root, and if there are several the last one
	/// wins. Any other node is added under the node whose Name equals its Tag, or left out when
	/// none matches. With no root, an empty TreeNode is returned.
	/// </summary>
	private static TreeNode BuildTree(ArrayList parsingList)
	{
		TreeNode treeNode = null;
		TreeNode root = null;
		int i = 0;
		while (i < parsingList.Count)
		{
			treeNode = (TreeNode)parsingList[i];
			if (treeNode.Tag == null || ((string)treeNode.Tag) == "")
			{
				root = treeNode;
			}
			else
			{
				int parentIndex = BinarySearchParsingList((string)treeNode.Tag, parsingList);
				if (parentIndex >= 0)
				{
					TreeNode parent = (TreeNode)parsingList[parentIndex];
					// "Clear" is the marker Settings.LoadNodeColor also gives nodes that inherit
					// their parent's color. Lookups use Name, so overwriting Tag here does not
					// disturb later searches.
					treeNode.Tag = "Clear";
					parent.Nodes.Add(treeNode);
				}
			}
			i++;
		}

		if (root != null)
		{
			Util.TreeText = "";
			PrintWgtTree(root, 0);
			Util.Log.Add(Util.TreeText);
		}
		return root ?? new TreeNode();
	}

	/// <summary>
	/// Lower-bound search: the loop narrows to the first node whose Name is not less than value,
	/// and only that node is tested for equality. Take Names 10, 20, 30 and value 20: middle 1 is
	/// not less, so high=1; middle 0 is less, so low=1; the match returns 1. With 25, low becomes 2
	/// and 30 differs, so the result is -1. string.Compare and TagComparer both compare
	/// culture-sensitively, so the search agrees with the sort.
	/// </summary>
	private static int BinarySearchParsingList(string value, ArrayList parsingList)
	{
		int low = 0;
		TreeNode treeNode = null;
		int high = parsingList.Count - 1;
		while (low < high)
		{
			int middle = (low + high) / 2;
			treeNode = (TreeNode)parsingList[middle];
			if (string.Compare(treeNode.Name, value) < 0)
			{
				low = middle + 1;
			}
			else
			{
				high = middle;
			}
		}
		treeNode = (TreeNode)parsingList[low];
		return (low < parsingList.Count) && (treeNode.Name == value) ? low : (-1);
	}

	/// <summary>
	/// Appends the subtree depth-first to Util.TreeText, one name per line, indented by level
	/// spaces. Each level adds four, so the children of a root at 0 sit at 4.
	/// </summary>
	private static void PrintWgtTree(TreeNode node, int level)
	{
		int i = 0;
		for (i = 0; i < level; i++)
		{
			Util.TreeText = Util.TreeText + " ";
		}
		Util.TreeText = Util.TreeText + node.Name;
		Util.TreeText = Util.TreeText + Environment.NewLine;
		level += 4;
		foreach (TreeNode child in node.Nodes)
		{
			PrintWgtTree(child, level);
		}
	}

	/// <summary>
	/// Returns SELECT text with the fixed item columns followed by one column per dbo.CodeType row,
	/// which is the order Makeheaders later sees. It also refills codeTitles with each code type's
	/// title, turning null titles into empty strings. The count query's result only reaches the
	/// log. The text carries no parameters, so the project ID is inlined and the filters are
	/// appended as written.
	/// </summary>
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
			int codeTypeOrdinal = sqlDataReader.GetOrdinal("CodeType");
			int titleOrdinal = sqlDataReader.GetOrdinal("Title");
			while (sqlDataReader.Read())
			{
				stringBuilder.Append(", ");
				string codeType = sqlDataReader.GetString(codeTypeOrdinal);
				Util.Log.Add("Database::GetItemSqlCommand: 9");
				object value = sqlDataReader.GetValue(titleOrdinal);
				Util.Log.Add("Database::GetItemSqlCommand: 10: " + value.ToString());
				string title;
				if (value == DBNull.Value)
				{
					Util.Log.Add("Database::GetItemSqlCommand: 10");
					title = "";
				}
				else
				{
					title = sqlDataReader.GetString(titleOrdinal);
				}
				Util.Log.Add("Database::GetItemSqlCommand codename: " + codeType);
				stringBuilder.Append("[");
				// Brackets quote the code type as a column name, with any closing bracket doubled:
				// A]B becomes [A]]B]. If a CodeType is returned twice, codeTitles.Add throws.
				stringBuilder.Append(codeType.Replace("]", "]]"));
				stringBuilder.Append("]");
				codeTitles.Add(codeType, title);
			}
		}
		Util.Log.Add("Database::GetItemSqlCommand 9: " + stringBuilder.ToString());
		sqlDataReader.Close();
		connection2.Close();
		// The project ID is a literal here because the text runs later without parameters. Each
		// single quote is doubled, so AB'C becomes 'AB''C'.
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
		return new SqlConnection("Database=" + SWDatabase + ";Server=" + SWServer + ";Integrated Security=SSPI");
	}

	/// <summary>
	/// Replaces ShipWeightModel.items with every row the item query returns and sets RecordCount.
	/// Headers are built from the reader's column names and passed to SWItem.SetHeaders before the
	/// first row is read.
	/// </summary>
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

	/// <summary>
	/// Builds the node tree from dbo.POST in WDBDatabase, with a 300-second connect timeout. Each
	/// node's Name is sPostID and its Text is "ID - name". Its Tag holds the sPostOver parent ID,
	/// or empty for the root, until BuildTree links it.
	/// </summary>
	public static TreeNode BuildWgtGrpTree()
	{
		SqlDataReader sqlDataReader = null;
		TreeNode root;
		TreeNode treeNode = null;
		SqlCommand sqlCommand;
		string usingconstring = null;
		int idOrdinal;
		SqlConnection connection;
		ArrayList nodes;
		usingconstring = string.Format("Database={0};Server={1};Integrated Security=SSPI;Connect Timeout=300", WDBDatabase, SWServer);
		// Shows the connection string in a modal message box; loading waits until the box is
		// closed.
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
		idOrdinal = sqlDataReader.GetOrdinal("sPostID");
		int nameOrdinal = sqlDataReader.GetOrdinal("sPostName");
		int parentOrdinal = sqlDataReader.GetOrdinal("sPostOver");
		nodes = new ArrayList();
		while (sqlDataReader.Read())
		{
			// Rows without an ID could not be named or found as parents, so they are skipped.
			if (sqlDataReader.IsDBNull(idOrdinal))
			{
				continue;
			}
			treeNode = new TreeNode();
			treeNode.Name = sqlDataReader.GetString(idOrdinal);
			treeNode.Text = string.Format("{0} - {1}", sqlDataReader.GetString(idOrdinal), sqlDataReader.GetString(nameOrdinal));
			string parentID;
			if (sqlDataReader.IsDBNull(parentOrdinal))
			{
				parentID = "";
			}
			else
			{
				parentID = sqlDataReader.GetString(parentOrdinal);
			}
			treeNode.Tag = parentID;
			nodes.Add(treeNode);
		}
		sqlDataReader.Close();
		connection.Close();
		// BuildTree's binary parent search needs the list sorted by Name.
		nodes.Sort(new TagComparer());
		root = BuildTree(nodes);
		root.ForeColor = Color.White;
		root.Tag = root.ForeColor;
		Util.ClearColors(root, root.ForeColor);
		Settings.Load(root);
		return root;
	}

	/// <summary>
	/// Returns the project's dbo.Variables settings, with user rows taking precedence over shared
	/// ones. The current user's rows are read first, and a shared row (empty sRegUser) is added
	/// only if its key is still absent: a user Unit=1 with a shared Unit=0 yields 1. Within one
	/// query, the first row per key wins.
	/// </summary>
	public static Dictionary<string, string> GetVariables()
	{
		SqlDataReader sqlDataReader = null;
		Dictionary<string, string> dictionary = null;
		SqlConnection sqlConnection;
		SqlCommand sqlCommand;
		string text = null;

		string key;
		string value;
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
			int keyOrdinal = sqlDataReader.GetOrdinal("sKey");
			int valueOrdinal = sqlDataReader.GetOrdinal("sValue");
			while (sqlDataReader.Read())
			{
				key = sqlDataReader.GetString(keyOrdinal);
				value = sqlDataReader.GetString(valueOrdinal);
				if (!dictionary.ContainsKey(key))
				{
					dictionary.Add(key, value);
				}
			}
		}
		sqlDataReader.Close();
		// The first reader was closed above because this command reuses the same open connection.
		text = "SELECT sKey, sValue FROM dbo.Variables where ProjectID=@ProjectID and sRegUser=''";
		sqlCommand = new SqlCommand(text, sqlConnection);
		sqlCommand.Parameters.AddWithValue("@ProjectID", SWProject ?? "");
		sqlDataReader = sqlCommand.ExecuteReader();
		if (sqlDataReader.HasRows)
		{
			int keyOrdinal = sqlDataReader.GetOrdinal("sKey");
			int valueOrdinal = sqlDataReader.GetOrdinal("sValue");
			while (sqlDataReader.Read())
			{
				key = sqlDataReader.GetString(keyOrdinal);
				value = sqlDataReader.GetString(valueOrdinal);
				if (!dictionary.ContainsKey(key))
				{
					dictionary.Add(key, value);
				}
			}
		}
		sqlConnection.Close();
		return dictionary;
	}

	/// <summary>
	/// Returns the project's dbo.Variables rows whose key contains "title", for any user, with the
	/// first row per key winning. FieldFormat.FieldTitle reads keys such as Qty1Title from it.
	/// </summary>
	public static Dictionary<string, string> GetTitles()
	{
		System.Data.SqlClient.SqlDataReader sqlDataReader = null;
		SqlConnection sqlConnection;
		Dictionary<string, string> dictionary = null;
		string key;
		string value;
		string text = null;
		SqlCommand sqlCommand;
		dictionary = new Dictionary<string, string>();
		text = "SELECT sKey, sValue FROM dbo.Variables where ProjectID=@ProjectID AND sKey like '%title%'";
		sqlConnection = GetConnection();
		sqlCommand = new SqlCommand(text, sqlConnection);
		sqlCommand.Parameters.AddWithValue("@ProjectID", SWProject ?? "");
		sqlConnection.Open();
		sqlDataReader = sqlCommand.ExecuteReader();
		if (sqlDataReader.HasRows)
		{
			int keyOrdinal = sqlDataReader.GetOrdinal("sKey");
			int valueOrdinal = sqlDataReader.GetOrdinal("sValue");
			while (sqlDataReader.Read())
			{
				key = sqlDataReader.GetString(keyOrdinal);
				value = sqlDataReader.GetString(valueOrdinal);
				if (!dictionary.ContainsKey(key))
				{
					dictionary.Add(key, value);
				}
			}
		}
		sqlDataReader.Close();
		sqlConnection.Close();
		return dictionary;
	}
}

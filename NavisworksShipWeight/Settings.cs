/*
 * Colors a node tree from current-user registry values under a subkey named by
 * Database.SWDatabasePrefix, where each value name is a node Name and its data is a color name.
 * Load rereads the values into Colors, creating the subkey if it is absent, then walks the tree
 * from the root.
 */
using System.Collections.Generic;

using System;
using System.Drawing;
using System.Windows.Forms;


using Microsoft.Win32;
using System.Collections;
using NavisworksShipWeight;

internal sealed class Settings
{
	public static Hashtable Colors;

	private Settings()
	{
	}

	/// <summary>
	/// A listed node gets its color, with the color name as its Tag. An unlisted root is white. Any
	/// other node copies its parent's already-set color and is tagged "Clear".
	/// </summary>
	private static void LoadNodeColor(TreeNode node, RegistryKey rk)
	{
		if (Colors.ContainsKey(node.Name))
		{
			node.ForeColor = Color.FromName((string)Colors[node.Name]);
			node.Tag = node.ForeColor.Name;
		}
		else if (node.Parent == null)
		{
			node.ForeColor = Color.White;
			node.Tag = node.ForeColor.Name;
		}
		else
		{
			node.ForeColor = node.Parent.ForeColor;
			node.Tag = "Clear";
		}
		foreach (TreeNode child in node.Nodes)
		{
			LoadNodeColor(child, rk);
		}
	}

	public static void Load(TreeNode node)
	{
		string name;
		RegistryKey rk = null;
		string[] valueNames;
		Colors = new Hashtable();
		rk = Registry.CurrentUser.CreateSubKey(string.Format("SOFTWARE\\TelriZo\\ShipWeight\\Visualizer\\Colors\\{0}", Database.SWDatabasePrefix));           
		Util.Log.Add("Settings::Load: SWDatabasePrefix: " + Database.SWDatabasePrefix);
		if (rk == null)
		{
			return;
		}
		valueNames = rk.GetValueNames();
		for (int i = 0; i < valueNames.Length; i++)
		{
			name = valueNames[i];
			Util.Log.Add("Settings::Load: ColorName: " + name);
			if (!Colors.ContainsKey(name))
			{
				Colors.Add(name, rk.GetValue(name));
			}
		}
		LoadNodeColor(node, rk);
		rk.Close();
	}
}

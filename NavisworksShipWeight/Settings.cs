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
		: base()
	{
	}

	private static void LoadNodeColor(TreeNode node, RegistryKey rk)
	{
		IEnumerator enumerator = null;
		Color foreColor;
		TreeNode node2 = null;
		if (Colors.ContainsKey(node.Name))
		{
			var color = Color.FromName((string)Colors[node.Name]);
			node.ForeColor = color;
			var name = node.ForeColor.Name;
			node.Tag = name;
		}
		else if (node.Parent == null)
		{
			Color white = Color.White;
			node.ForeColor = white;
			var name = node.ForeColor.Name;
			node.Tag = name;
		}
		else
		{
			foreColor = node.Parent.ForeColor;
			node.ForeColor = foreColor;
			node.Tag = "Clear";
		}
		enumerator = node.Nodes.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				node2 = (TreeNode)enumerator.Current;
				LoadNodeColor(node2, rk);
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

	public static void Load(TreeNode node)
	{
		string name;
		RegistryKey rk = null;
		string[] valueNames;
		string[] array = null;
		valueNames = null;
		name = null;
		Colors = new Hashtable();
		rk = Registry.CurrentUser.CreateSubKey(string.Format("SOFTWARE\\TelriZo\\ShipWeight\\Visualizer\\Colors\\{0}", Database.SWDatabasePrefix));           
		Util.Log.Add("Settings::Load: SWDatabasePrefix: " + Database.SWDatabasePrefix);
		if (rk == null)
		{
			return;
		}
		array = rk.GetValueNames();
		valueNames = array;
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

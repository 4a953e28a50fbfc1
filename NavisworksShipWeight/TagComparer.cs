/*
 * Orders TreeNodes by Name, with null names first and String.CompareTo otherwise, giving
 * Database.BuildWgtGrpTree the order its binary parent search needs.
 */
using System.Collections;
using System.Collections.Generic;

using System;
using System.Windows.Forms;

public class TagComparer : IComparer
{
	public virtual int Compare(object x, object y)
	{
		int num;
		string xName = ((TreeNode)x).Name;
		string yName = ((TreeNode)y).Name;
		if (xName == null)
		{
			if (yName == null)
			{
				num = 0;
			}
			else
			{
				num = -1;
			}
		}
		else if (yName == null)
		{
			num = 1;
		}
		else
		{
			num = xName.CompareTo(yName);
		}
		return num;
	}
}

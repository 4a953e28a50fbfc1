using System.Collections;
using System.Collections.Generic;

using System;
using System.Windows.Forms;

public class TagComparer : IComparer
{
	public virtual int Compare(object z, object w)
	{
		int num;
		string text2;
		string y = null;
		text2 = null;
		y = ((TreeNode)z).Name;
		text2 = ((TreeNode)w).Name;
		if (y == null)
		{
			if (text2 == null)
			{
				num = 0;
			}
			else
			{
				num = -1;
			}
		}
		else if (text2 == null)
		{
			num = 1;
		}
		else
		{
			num = y.CompareTo(text2);
		}
		return num;
	}
}

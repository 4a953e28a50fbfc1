using System.Collections;
using System.Collections.Generic;

using System;
using System.Windows.Forms;

public class TagComparer : IComparer
{
	public virtual int Compare(object x, object y)
	{
		int result;
		string xName = ((TreeNode)x).Name;
		string yName = ((TreeNode)y).Name;
		if (xName == null)
		{
			if (yName == null)
			{
				result = 0;
			}
			else
			{
				result = -1;
			}
		}
		else if (yName == null)
		{
			result = 1;
		}
		else
		{
			result = xName.CompareTo(yName);
		}
		return result;
	}
}

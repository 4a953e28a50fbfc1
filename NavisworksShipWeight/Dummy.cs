using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

/// <summary>
/// Invisible, zero-opacity form used only as the owner of a message box showing msg. The
/// constructor returns only after the box is closed.
/// </summary>
public class Dummy	: System.Windows.Forms.Form
{
	/// <summary>
	/// Required designer variable.
	/// </summary>
	private System.ComponentModel.Container components = null;

	public Dummy(string msg)
	{
		bool success = false;

		try
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			//show the form
			this.Show();
			this.Focus();
			this.BringToFront();

			this.TopMost = true;
			MessageBox.Show(this, msg, "");
			success = true;
		}
		finally
		{
			// If showing failed, the form is disposed rather than left open.
			if (!success)
			{
				base.Dispose(true);
			}
		}
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	private void DisposeComponents()
	{
		if ( components != null )
		components.Dispose();
	}

	#region Windows Form Designer generated code
	/// <summary>
	///  Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.SuspendLayout();
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.ClientSize = new System.Drawing.Size(116, 0);
		this.Name = "Dummy";
		this.Opacity = 0;
		this.ShowIcon = false;
		this.ShowInTaskbar = false;
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = "Dummy";
		this.Load += new System.EventHandler(this.Dummy_Load);
		this.ResumeLayout(false);

	}
	#endregion

	private void Dummy_Load(object sender, System.EventArgs e)
	{

	}

	[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
	protected override void Dispose(bool disposing)
	{
		if( disposing )
		{
			try
			{
				DisposeComponents();
 			}
			finally
			{
				base.Dispose( disposing );
			}
		}
		else
		{
			base.Dispose(false);
		}
	}
}

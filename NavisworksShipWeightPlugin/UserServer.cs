using System;
using System.Windows.Forms;

namespace NavisworksShipWeightPlugin
{
    /// <summary>
    /// Asks for the SQL server. Only the Connect button sets Tag to true; closing the dialog any
    /// other way leaves Tag as it was.
    /// </summary>
    public class UserServer : Form
    {
        public Label error_label;
        public TextBox ServerName;
        private Label serverLabel;
        private Button connect;

        public UserServer()
        {
            InitializeComponent();
        }

        private void connect_Click(object sender, EventArgs e)
        {
            // The button has no DialogResult, so closing returns the same result either way; only
            // Tag tells Connect apart.
            this.Tag = true;
            this.Close();
        }

        private void InitializeComponent()
        {
            this.error_label = new System.Windows.Forms.Label();
            this.serverLabel = new System.Windows.Forms.Label();
            this.ServerName = new System.Windows.Forms.TextBox();
            this.connect = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // error_label
            // 
            this.error_label.ForeColor = System.Drawing.Color.Red;
            this.error_label.Location = new System.Drawing.Point(12, 9);
            this.error_label.Name = "error_label";
            this.error_label.Size = new System.Drawing.Size(360, 20);
            // 
            // serverLabel
            // 
            this.serverLabel.Location = new System.Drawing.Point(12, 38);
            this.serverLabel.Name = "serverLabel";
            this.serverLabel.Size = new System.Drawing.Size(70, 20);
            this.serverLabel.Text = "SQL server:";
            // 
            // ServerName
            // 
            this.ServerName.Location = new System.Drawing.Point(88, 35);
            this.ServerName.Name = "ServerName";
            this.ServerName.Size = new System.Drawing.Size(284, 20);
            this.ServerName.TabIndex = 0;
            // 
            // connect
            // 
            this.connect.Location = new System.Drawing.Point(297, 66);
            this.connect.Name = "connect";
            this.connect.Size = new System.Drawing.Size(75, 23);
            this.connect.TabIndex = 1;
            this.connect.Text = "Connect";
            this.connect.Click += new System.EventHandler(this.connect_Click);
            // 
            // UserServer
            // 
            this.AcceptButton = this.connect;
            this.ClientSize = new System.Drawing.Size(384, 101);
            this.Controls.Add(this.error_label);
            this.Controls.Add(this.serverLabel);
            this.Controls.Add(this.ServerName);
            this.Controls.Add(this.connect);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "UserServer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ShipWeight";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

using System.Windows.Forms;

namespace NavisworksShipWeightPlugin
{
    /// <summary>
    /// Shows an error in error_text until OK is pressed.
    /// </summary>
    public class ErrorBox : Form
    {
        /// <summary>
        /// Public so callers can set and read the message; ReadOnly keeps the user from editing it.
        /// </summary>
        public TextBox error_text;
        private Button ok;

        public ErrorBox()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.error_text = new System.Windows.Forms.TextBox();
            this.ok = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // error_text
            // 
            this.error_text.Location = new System.Drawing.Point(12, 12);
            this.error_text.Multiline = true;
            this.error_text.Name = "error_text";
            this.error_text.ReadOnly = true;
            this.error_text.Size = new System.Drawing.Size(360, 80);
            this.error_text.TabIndex = 1;
            // 
            // ok
            // 
            this.ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ok.Location = new System.Drawing.Point(297, 102);
            this.ok.Name = "ok";
            this.ok.Size = new System.Drawing.Size(75, 23);
            this.ok.TabIndex = 0;
            this.ok.Text = "OK";
            // 
            // ErrorBox
            // 
            this.AcceptButton = this.ok;
            this.ClientSize = new System.Drawing.Size(384, 137);
            this.Controls.Add(this.error_text);
            this.Controls.Add(this.ok);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ErrorBox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ShipWeight";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

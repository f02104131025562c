namespace LicensingManagerApp
{
    partial class ManageSettingDlg
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label_DataHostAddress = new System.Windows.Forms.Label();
            this.textBox_DataHostAddress = new System.Windows.Forms.TextBox();
            this.Btn_OK = new System.Windows.Forms.Button();
            this.Btn_Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label_DataHostAddress
            // 
            this.label_DataHostAddress.AutoSize = true;
            this.label_DataHostAddress.Location = new System.Drawing.Point(12, 15);
            this.label_DataHostAddress.Name = "label_DataHostAddress";
            this.label_DataHostAddress.Size = new System.Drawing.Size(120, 13);
            this.label_DataHostAddress.TabIndex = 0;
            this.label_DataHostAddress.Text = "License server address";
            // 
            // textBox_DataHostAddress
            // 
            this.textBox_DataHostAddress.Location = new System.Drawing.Point(12, 35);
            this.textBox_DataHostAddress.Name = "textBox_DataHostAddress";
            this.textBox_DataHostAddress.Size = new System.Drawing.Size(300, 20);
            this.textBox_DataHostAddress.TabIndex = 1;
            // 
            // Btn_OK
            // 
            this.Btn_OK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Btn_OK.Location = new System.Drawing.Point(156, 70);
            this.Btn_OK.Name = "Btn_OK";
            this.Btn_OK.Size = new System.Drawing.Size(75, 25);
            this.Btn_OK.TabIndex = 2;
            this.Btn_OK.Text = "OK";
            this.Btn_OK.UseVisualStyleBackColor = true;
            // 
            // Btn_Cancel
            // 
            this.Btn_Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Btn_Cancel.Location = new System.Drawing.Point(237, 70);
            this.Btn_Cancel.Name = "Btn_Cancel";
            this.Btn_Cancel.Size = new System.Drawing.Size(75, 25);
            this.Btn_Cancel.TabIndex = 3;
            this.Btn_Cancel.Text = "Cancel";
            this.Btn_Cancel.UseVisualStyleBackColor = true;
            // 
            // ManageSettingDlg
            // 
            this.AcceptButton = this.Btn_OK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Btn_Cancel;
            this.ClientSize = new System.Drawing.Size(324, 107);
            this.Controls.Add(this.Btn_Cancel);
            this.Controls.Add(this.Btn_OK);
            this.Controls.Add(this.textBox_DataHostAddress);
            this.Controls.Add(this.label_DataHostAddress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ManageSettingDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Options";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label label_DataHostAddress;
        private System.Windows.Forms.TextBox textBox_DataHostAddress;
        private System.Windows.Forms.Button Btn_OK;
        private System.Windows.Forms.Button Btn_Cancel;
    }
}

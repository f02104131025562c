namespace LicensingManagerApp
{
    partial class LicenseRemoteForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LicenseRemoteForm));
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.textBox_Client_HostAddress = new System.Windows.Forms.TextBox();
            this.label_Client_Addres = new System.Windows.Forms.Label();
            this.BTN_getPing = new System.Windows.Forms.Button();
            this.BTN_getNonce = new System.Windows.Forms.Button();
            this.BTN_SymmetryFind = new System.Windows.Forms.Button();
            this.BTN_getLicenseEntireResource = new System.Windows.Forms.Button();
            this.BTN_getCheck = new System.Windows.Forms.Button();
            this.groupBox_ActiveLicenses = new System.Windows.Forms.GroupBox();
            this.dataGridView_ActiveLicenses = new System.Windows.Forms.DataGridView();
            this.Btn_License_Detail = new System.Windows.Forms.Button();
            this.Btn_License_Deactivate = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox_LicenseMessage = new System.Windows.Forms.GroupBox();
            this.label_License_Status_Message = new System.Windows.Forms.Label();
            this.tabControl_Activation = new System.Windows.Forms.TabControl();
            this.tabPage_Internet = new System.Windows.Forms.TabPage();
            this.Btn_Internet_License_Active = new System.Windows.Forms.Button();
            this.label_Internet_LicenseKey = new System.Windows.Forms.Label();
            this.maskedTextBox_Internet_LicenseKey = new System.Windows.Forms.MaskedTextBox();
            this.tabPage_Manual = new System.Windows.Forms.TabPage();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.Btn_LicenseFile_License_Active = new System.Windows.Forms.Button();
            this.Btn_LicenseFile_Browse = new System.Windows.Forms.Button();
            this.textBox_LicenseFile_Filename = new System.Windows.Forms.TextBox();
            this.label_LicenseFile_Filename = new System.Windows.Forms.Label();
            this.Btn_Manual_License_Active = new System.Windows.Forms.Button();
            this.maskedTextBox_Manual_ActiveCode = new System.Windows.Forms.MaskedTextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.Btn_Manual_RequestCode_Generate = new System.Windows.Forms.Button();
            this.maskedTextBox_Manual_RequestCode = new System.Windows.Forms.MaskedTextBox();
            this.label_Manual_RequestCode = new System.Windows.Forms.Label();
            this.maskedTextBox_Manual_LicenseKey = new System.Windows.Forms.MaskedTextBox();
            this.label_Manual_LicenseKey = new System.Windows.Forms.Label();
            this.label_NewLicense_Title = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.bindingSource_ActiveLicenses = new System.Windows.Forms.BindingSource(this.components);
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ColumnLicenseKey = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnProduct = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnExpires = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableLayoutPanel4.SuspendLayout();
            this.groupBox_ActiveLicenses.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_ActiveLicenses)).BeginInit();
            this.groupBox_LicenseMessage.SuspendLayout();
            this.tabControl_Activation.SuspendLayout();
            this.tabPage_Internet.SuspendLayout();
            this.tabPage_Manual.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource_ActiveLicenses)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.ColumnCount = 7;
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 54F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
            this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 14.28571F));
            this.tableLayoutPanel4.Controls.Add(this.textBox_Client_HostAddress, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.label_Client_Addres, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.BTN_getPing, 1, 1);
            this.tableLayoutPanel4.Controls.Add(this.BTN_getNonce, 2, 1);
            this.tableLayoutPanel4.Controls.Add(this.BTN_SymmetryFind, 4, 0);
            this.tableLayoutPanel4.Controls.Add(this.BTN_getLicenseEntireResource, 3, 1);
            this.tableLayoutPanel4.Controls.Add(this.BTN_getCheck, 4, 1);
            this.tableLayoutPanel4.Location = new System.Drawing.Point(12, 29);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 2;
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel4.Size = new System.Drawing.Size(609, 53);
            this.tableLayoutPanel4.TabIndex = 2;
            // 
            // textBox_Client_HostAddress
            // 
            this.textBox_Client_HostAddress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel4.SetColumnSpan(this.textBox_Client_HostAddress, 3);
            this.textBox_Client_HostAddress.Location = new System.Drawing.Point(57, 3);
            this.textBox_Client_HostAddress.Name = "textBox_Client_HostAddress";
            this.textBox_Client_HostAddress.Size = new System.Drawing.Size(270, 20);
            this.textBox_Client_HostAddress.TabIndex = 1;
            // 
            // label_Client_Addres
            // 
            this.label_Client_Addres.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label_Client_Addres.Location = new System.Drawing.Point(3, 0);
            this.label_Client_Addres.Name = "label_Client_Addres";
            this.label_Client_Addres.Size = new System.Drawing.Size(48, 26);
            this.label_Client_Addres.TabIndex = 0;
            this.label_Client_Addres.Text = "Address";
            this.label_Client_Addres.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // BTN_getPing
            // 
            this.BTN_getPing.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.BTN_getPing.Location = new System.Drawing.Point(57, 29);
            this.BTN_getPing.Name = "BTN_getPing";
            this.BTN_getPing.Size = new System.Drawing.Size(86, 21);
            this.BTN_getPing.TabIndex = 2;
            this.BTN_getPing.Text = "getPing";
            this.BTN_getPing.UseVisualStyleBackColor = true;
            // 
            // BTN_getNonce
            // 
            this.BTN_getNonce.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.BTN_getNonce.Location = new System.Drawing.Point(149, 29);
            this.BTN_getNonce.Name = "BTN_getNonce";
            this.BTN_getNonce.Size = new System.Drawing.Size(86, 21);
            this.BTN_getNonce.TabIndex = 0;
            this.BTN_getNonce.Text = "getNonce";
            this.BTN_getNonce.UseVisualStyleBackColor = true;
            // 
            // BTN_SymmetryFind
            // 
            this.BTN_SymmetryFind.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.BTN_SymmetryFind.Location = new System.Drawing.Point(333, 3);
            this.BTN_SymmetryFind.Name = "BTN_SymmetryFind";
            this.BTN_SymmetryFind.Size = new System.Drawing.Size(86, 20);
            this.BTN_SymmetryFind.TabIndex = 2;
            this.BTN_SymmetryFind.Text = "Find";
            this.BTN_SymmetryFind.UseVisualStyleBackColor = true;
            // 
            // BTN_getLicenseEntireResource
            // 
            this.BTN_getLicenseEntireResource.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.BTN_getLicenseEntireResource.Location = new System.Drawing.Point(241, 29);
            this.BTN_getLicenseEntireResource.Name = "BTN_getLicenseEntireResource";
            this.BTN_getLicenseEntireResource.Size = new System.Drawing.Size(86, 21);
            this.BTN_getLicenseEntireResource.TabIndex = 3;
            this.BTN_getLicenseEntireResource.Text = "Entire Resource";
            this.BTN_getLicenseEntireResource.UseVisualStyleBackColor = true;
            // 
            // BTN_getCheck
            // 
            this.BTN_getCheck.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.BTN_getCheck.Location = new System.Drawing.Point(333, 29);
            this.BTN_getCheck.Name = "BTN_getCheck";
            this.BTN_getCheck.Size = new System.Drawing.Size(86, 21);
            this.BTN_getCheck.TabIndex = 4;
            this.BTN_getCheck.Text = "Check";
            this.BTN_getCheck.UseVisualStyleBackColor = true;
            // 
            // groupBox_ActiveLicenses
            // 
            this.groupBox_ActiveLicenses.Controls.Add(this.dataGridView_ActiveLicenses);
            this.groupBox_ActiveLicenses.Controls.Add(this.Btn_License_Detail);
            this.groupBox_ActiveLicenses.Controls.Add(this.Btn_License_Deactivate);
            this.groupBox_ActiveLicenses.Controls.Add(this.label1);
            this.groupBox_ActiveLicenses.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox_ActiveLicenses.ForeColor = System.Drawing.SystemColors.ControlText;
            this.groupBox_ActiveLicenses.Location = new System.Drawing.Point(12, 88);
            this.groupBox_ActiveLicenses.Name = "groupBox_ActiveLicenses";
            this.groupBox_ActiveLicenses.Size = new System.Drawing.Size(609, 163);
            this.groupBox_ActiveLicenses.TabIndex = 8;
            this.groupBox_ActiveLicenses.TabStop = false;
            this.groupBox_ActiveLicenses.Text = "Active Licenses";
            // 
            // dataGridView_ActiveLicenses
            // 
            this.dataGridView_ActiveLicenses.AutoGenerateColumns = false;
            this.dataGridView_ActiveLicenses.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView_ActiveLicenses.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnLicenseKey,
            this.ColumnProduct,
            this.ColumnExpires,
            this.ColumnStatus});
            this.dataGridView_ActiveLicenses.DataSource = this.bindingSource_ActiveLicenses;
            this.dataGridView_ActiveLicenses.Location = new System.Drawing.Point(12, 23);
            this.dataGridView_ActiveLicenses.Name = "dataGridView_ActiveLicenses";
            this.dataGridView_ActiveLicenses.RowHeadersVisible = false;
            this.dataGridView_ActiveLicenses.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView_ActiveLicenses.Size = new System.Drawing.Size(585, 87);
            this.dataGridView_ActiveLicenses.TabIndex = 9;
            // 
            // Btn_License_Detail
            // 
            this.Btn_License_Detail.AutoSize = true;
            this.Btn_License_Detail.Location = new System.Drawing.Point(379, 123);
            this.Btn_License_Detail.Name = "Btn_License_Detail";
            this.Btn_License_Detail.Size = new System.Drawing.Size(100, 31);
            this.Btn_License_Detail.TabIndex = 8;
            this.Btn_License_Detail.Text = "Detail";
            this.Btn_License_Detail.UseVisualStyleBackColor = true;
            // 
            // Btn_License_Deactivate
            // 
            this.Btn_License_Deactivate.AutoSize = true;
            this.Btn_License_Deactivate.Location = new System.Drawing.Point(487, 123);
            this.Btn_License_Deactivate.Name = "Btn_License_Deactivate";
            this.Btn_License_Deactivate.Size = new System.Drawing.Size(100, 31);
            this.Btn_License_Deactivate.TabIndex = 7;
            this.Btn_License_Deactivate.Text = "Remove";
            this.Btn_License_Deactivate.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.SystemColors.ControlText;
            this.label1.Location = new System.Drawing.Point(17, 116);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(570, 2);
            this.label1.TabIndex = 6;
            // 
            // groupBox_LicenseMessage
            // 
            this.groupBox_LicenseMessage.Controls.Add(this.label_License_Status_Message);
            this.groupBox_LicenseMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox_LicenseMessage.Location = new System.Drawing.Point(12, 257);
            this.groupBox_LicenseMessage.Name = "groupBox_LicenseMessage";
            this.groupBox_LicenseMessage.Size = new System.Drawing.Size(609, 69);
            this.groupBox_LicenseMessage.TabIndex = 11;
            this.groupBox_LicenseMessage.TabStop = false;
            this.groupBox_LicenseMessage.Text = "This software is licensed to";
            // 
            // label_License_Status_Message
            // 
            this.label_License_Status_Message.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label_License_Status_Message.Location = new System.Drawing.Point(9, 20);
            this.label_License_Status_Message.Name = "label_License_Status_Message";
            this.label_License_Status_Message.Size = new System.Drawing.Size(588, 40);
            this.label_License_Status_Message.TabIndex = 0;
            this.label_License_Status_Message.Text = "No activated license. This software is expired by 3/30/2023.";
            // 
            // tabControl_Activation
            // 
            this.tabControl_Activation.Controls.Add(this.tabPage_Internet);
            this.tabControl_Activation.Controls.Add(this.tabPage_Manual);
            this.tabControl_Activation.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl_Activation.Location = new System.Drawing.Point(12, 379);
            this.tabControl_Activation.Name = "tabControl_Activation";
            this.tabControl_Activation.SelectedIndex = 0;
            this.tabControl_Activation.Size = new System.Drawing.Size(602, 305);
            this.tabControl_Activation.TabIndex = 13;
            // 
            // tabPage_Internet
            // 
            this.tabPage_Internet.Controls.Add(this.Btn_Internet_License_Active);
            this.tabPage_Internet.Controls.Add(this.label_Internet_LicenseKey);
            this.tabPage_Internet.Controls.Add(this.maskedTextBox_Internet_LicenseKey);
            this.tabPage_Internet.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPage_Internet.Location = new System.Drawing.Point(4, 25);
            this.tabPage_Internet.Name = "tabPage_Internet";
            this.tabPage_Internet.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Internet.Size = new System.Drawing.Size(594, 276);
            this.tabPage_Internet.TabIndex = 0;
            this.tabPage_Internet.Text = "Internet Activation";
            this.tabPage_Internet.UseVisualStyleBackColor = true;
            // 
            // Btn_Internet_License_Active
            // 
            this.Btn_Internet_License_Active.AutoSize = true;
            this.Btn_Internet_License_Active.Location = new System.Drawing.Point(204, 52);
            this.Btn_Internet_License_Active.Name = "Btn_Internet_License_Active";
            this.Btn_Internet_License_Active.Size = new System.Drawing.Size(160, 27);
            this.Btn_Internet_License_Active.TabIndex = 2;
            this.Btn_Internet_License_Active.Text = "Activate License";
            this.Btn_Internet_License_Active.UseVisualStyleBackColor = true;
            // 
            // label_Internet_LicenseKey
            // 
            this.label_Internet_LicenseKey.AutoSize = true;
            this.label_Internet_LicenseKey.Location = new System.Drawing.Point(19, 24);
            this.label_Internet_LicenseKey.Name = "label_Internet_LicenseKey";
            this.label_Internet_LicenseKey.Size = new System.Drawing.Size(73, 15);
            this.label_Internet_LicenseKey.TabIndex = 1;
            this.label_Internet_LicenseKey.Text = "License Key";
            // 
            // maskedTextBox_Internet_LicenseKey
            // 
            this.maskedTextBox_Internet_LicenseKey.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.maskedTextBox_Internet_LicenseKey.Location = new System.Drawing.Point(110, 20);
            this.maskedTextBox_Internet_LicenseKey.Mask = "AAAAA-AAAAA-AAAAA-AAAAA-AAAAA";
            this.maskedTextBox_Internet_LicenseKey.Name = "maskedTextBox_Internet_LicenseKey";
            this.maskedTextBox_Internet_LicenseKey.Size = new System.Drawing.Size(256, 23);
            this.maskedTextBox_Internet_LicenseKey.TabIndex = 0;
            this.maskedTextBox_Internet_LicenseKey.Text = "A31F8F1407145DFB212B2365D";
            // 
            // tabPage_Manual
            // 
            this.tabPage_Manual.Controls.Add(this.label5);
            this.tabPage_Manual.Controls.Add(this.label4);
            this.tabPage_Manual.Controls.Add(this.Btn_LicenseFile_License_Active);
            this.tabPage_Manual.Controls.Add(this.Btn_LicenseFile_Browse);
            this.tabPage_Manual.Controls.Add(this.textBox_LicenseFile_Filename);
            this.tabPage_Manual.Controls.Add(this.label_LicenseFile_Filename);
            this.tabPage_Manual.Controls.Add(this.Btn_Manual_License_Active);
            this.tabPage_Manual.Controls.Add(this.maskedTextBox_Manual_ActiveCode);
            this.tabPage_Manual.Controls.Add(this.label3);
            this.tabPage_Manual.Controls.Add(this.Btn_Manual_RequestCode_Generate);
            this.tabPage_Manual.Controls.Add(this.maskedTextBox_Manual_RequestCode);
            this.tabPage_Manual.Controls.Add(this.label_Manual_RequestCode);
            this.tabPage_Manual.Controls.Add(this.maskedTextBox_Manual_LicenseKey);
            this.tabPage_Manual.Controls.Add(this.label_Manual_LicenseKey);
            this.tabPage_Manual.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabPage_Manual.Location = new System.Drawing.Point(4, 25);
            this.tabPage_Manual.Name = "tabPage_Manual";
            this.tabPage_Manual.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage_Manual.Size = new System.Drawing.Size(594, 276);
            this.tabPage_Manual.TabIndex = 1;
            this.tabPage_Manual.Text = "Manual Activation";
            this.tabPage_Manual.UseVisualStyleBackColor = true;
            // 
            // label5
            // 
            this.label5.BackColor = System.Drawing.SystemColors.ControlText;
            this.label5.Location = new System.Drawing.Point(12, 154);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(570, 2);
            this.label5.TabIndex = 13;
            // 
            // label4
            // 
            this.label4.BackColor = System.Drawing.SystemColors.ControlText;
            this.label4.Location = new System.Drawing.Point(12, 93);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(570, 2);
            this.label4.TabIndex = 12;
            // 
            // Btn_LicenseFile_License_Active
            // 
            this.Btn_LicenseFile_License_Active.AutoSize = true;
            this.Btn_LicenseFile_License_Active.Location = new System.Drawing.Point(417, 235);
            this.Btn_LicenseFile_License_Active.Name = "Btn_LicenseFile_License_Active";
            this.Btn_LicenseFile_License_Active.Size = new System.Drawing.Size(160, 27);
            this.Btn_LicenseFile_License_Active.TabIndex = 11;
            this.Btn_LicenseFile_License_Active.Text = "Activate License";
            this.Btn_LicenseFile_License_Active.UseVisualStyleBackColor = true;
            // 
            // Btn_LicenseFile_Browse
            // 
            this.Btn_LicenseFile_Browse.AutoSize = true;
            this.Btn_LicenseFile_Browse.Location = new System.Drawing.Point(125, 174);
            this.Btn_LicenseFile_Browse.Name = "Btn_LicenseFile_Browse";
            this.Btn_LicenseFile_Browse.Size = new System.Drawing.Size(125, 27);
            this.Btn_LicenseFile_Browse.TabIndex = 10;
            this.Btn_LicenseFile_Browse.Text = "Browse...";
            this.Btn_LicenseFile_Browse.UseVisualStyleBackColor = true;
            // 
            // textBox_LicenseFile_Filename
            // 
            this.textBox_LicenseFile_Filename.Location = new System.Drawing.Point(15, 206);
            this.textBox_LicenseFile_Filename.Name = "textBox_LicenseFile_Filename";
            this.textBox_LicenseFile_Filename.Size = new System.Drawing.Size(569, 21);
            this.textBox_LicenseFile_Filename.TabIndex = 9;
            // 
            // label_LicenseFile_Filename
            // 
            this.label_LicenseFile_Filename.AutoSize = true;
            this.label_LicenseFile_Filename.Location = new System.Drawing.Point(11, 179);
            this.label_LicenseFile_Filename.Name = "label_LicenseFile_Filename";
            this.label_LicenseFile_Filename.Size = new System.Drawing.Size(73, 15);
            this.label_LicenseFile_Filename.TabIndex = 8;
            this.label_LicenseFile_Filename.Text = "License File";
            // 
            // Btn_Manual_License_Active
            // 
            this.Btn_Manual_License_Active.AutoSize = true;
            this.Btn_Manual_License_Active.Location = new System.Drawing.Point(417, 111);
            this.Btn_Manual_License_Active.Name = "Btn_Manual_License_Active";
            this.Btn_Manual_License_Active.Size = new System.Drawing.Size(160, 27);
            this.Btn_Manual_License_Active.TabIndex = 7;
            this.Btn_Manual_License_Active.Text = "Activate License";
            this.Btn_Manual_License_Active.UseVisualStyleBackColor = true;
            // 
            // maskedTextBox_Manual_ActiveCode
            // 
            this.maskedTextBox_Manual_ActiveCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.maskedTextBox_Manual_ActiveCode.Location = new System.Drawing.Point(125, 111);
            this.maskedTextBox_Manual_ActiveCode.Mask = "AAAAA-AAAAA-AAAAA-AAAAA-AAAAA";
            this.maskedTextBox_Manual_ActiveCode.Name = "maskedTextBox_Manual_ActiveCode";
            this.maskedTextBox_Manual_ActiveCode.Size = new System.Drawing.Size(286, 23);
            this.maskedTextBox_Manual_ActiveCode.TabIndex = 6;
            this.maskedTextBox_Manual_ActiveCode.Text = "AKKDAIAIDI9AKAKCCASDACEFG";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 117);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(90, 15);
            this.label3.TabIndex = 5;
            this.label3.Text = "Activation Code";
            // 
            // Btn_Manual_RequestCode_Generate
            // 
            this.Btn_Manual_RequestCode_Generate.Location = new System.Drawing.Point(417, 50);
            this.Btn_Manual_RequestCode_Generate.Name = "Btn_Manual_RequestCode_Generate";
            this.Btn_Manual_RequestCode_Generate.Size = new System.Drawing.Size(160, 28);
            this.Btn_Manual_RequestCode_Generate.TabIndex = 4;
            this.Btn_Manual_RequestCode_Generate.Text = "Generate Code";
            this.Btn_Manual_RequestCode_Generate.UseVisualStyleBackColor = true;
            // 
            // maskedTextBox_Manual_RequestCode
            // 
            this.maskedTextBox_Manual_RequestCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.maskedTextBox_Manual_RequestCode.Location = new System.Drawing.Point(125, 52);
            this.maskedTextBox_Manual_RequestCode.Mask = "AAAAA-AAAAA-AAAAA-AAAAA-AAAAA";
            this.maskedTextBox_Manual_RequestCode.Name = "maskedTextBox_Manual_RequestCode";
            this.maskedTextBox_Manual_RequestCode.Size = new System.Drawing.Size(286, 23);
            this.maskedTextBox_Manual_RequestCode.TabIndex = 3;
            this.maskedTextBox_Manual_RequestCode.Text = "AKKDAIAIDI9AKAKCCASDACEFG";
            // 
            // label_Manual_RequestCode
            // 
            this.label_Manual_RequestCode.AutoSize = true;
            this.label_Manual_RequestCode.Location = new System.Drawing.Point(12, 55);
            this.label_Manual_RequestCode.Name = "label_Manual_RequestCode";
            this.label_Manual_RequestCode.Size = new System.Drawing.Size(85, 15);
            this.label_Manual_RequestCode.TabIndex = 2;
            this.label_Manual_RequestCode.Text = "Request Code";
            // 
            // maskedTextBox_Manual_LicenseKey
            // 
            this.maskedTextBox_Manual_LicenseKey.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.maskedTextBox_Manual_LicenseKey.Location = new System.Drawing.Point(125, 15);
            this.maskedTextBox_Manual_LicenseKey.Mask = "AAAAA-AAAAA-AAAAA-AAAAA-AAAAA";
            this.maskedTextBox_Manual_LicenseKey.Name = "maskedTextBox_Manual_LicenseKey";
            this.maskedTextBox_Manual_LicenseKey.Size = new System.Drawing.Size(286, 23);
            this.maskedTextBox_Manual_LicenseKey.TabIndex = 1;
            this.maskedTextBox_Manual_LicenseKey.Text = "A31F8F1407145DFB212B2365D";
            // 
            // label_Manual_LicenseKey
            // 
            this.label_Manual_LicenseKey.AutoSize = true;
            this.label_Manual_LicenseKey.Location = new System.Drawing.Point(12, 19);
            this.label_Manual_LicenseKey.Name = "label_Manual_LicenseKey";
            this.label_Manual_LicenseKey.Size = new System.Drawing.Size(73, 15);
            this.label_Manual_LicenseKey.TabIndex = 0;
            this.label_Manual_LicenseKey.Text = "License Key";
            // 
            // label_NewLicense_Title
            // 
            this.label_NewLicense_Title.AutoSize = true;
            this.label_NewLicense_Title.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_NewLicense_Title.Location = new System.Drawing.Point(9, 344);
            this.label_NewLicense_Title.Name = "label_NewLicense_Title";
            this.label_NewLicense_Title.Size = new System.Drawing.Size(88, 17);
            this.label_NewLicense_Title.TabIndex = 15;
            this.label_NewLicense_Title.Text = "New License";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.SystemColors.ControlText;
            this.label2.Location = new System.Drawing.Point(13, 370);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(605, 2);
            this.label2.TabIndex = 16;
            this.label2.Text = "label2";
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(633, 24);
            this.menuStrip1.TabIndex = 17;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(93, 22);
            this.exitToolStripMenuItem.Text = "Exit";
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.aboutToolStripMenuItem.Text = "About";
            // 
            // ColumnLicenseKey
            // 
            this.ColumnLicenseKey.DataPropertyName = "LicenseKey";
            this.ColumnLicenseKey.HeaderText = "License Key";
            this.ColumnLicenseKey.Name = "ColumnLicenseKey";
            this.ColumnLicenseKey.ReadOnly = true;
            this.ColumnLicenseKey.Width = 210;
            // 
            // ColumnProduct
            // 
            this.ColumnProduct.DataPropertyName = "Product";
            this.ColumnProduct.HeaderText = "Product";
            this.ColumnProduct.Name = "ColumnProduct";
            this.ColumnProduct.ReadOnly = true;
            this.ColumnProduct.Width = 200;
            // 
            // ColumnExpires
            // 
            this.ColumnExpires.DataPropertyName = "ExpireDate";
            this.ColumnExpires.HeaderText = "Expires";
            this.ColumnExpires.Name = "ColumnExpires";
            this.ColumnExpires.ReadOnly = true;
            this.ColumnExpires.Width = 80;
            // 
            // ColumnStatus
            // 
            this.ColumnStatus.DataPropertyName = "LicenseStatus";
            this.ColumnStatus.HeaderText = "Status";
            this.ColumnStatus.Name = "ColumnStatus";
            this.ColumnStatus.ReadOnly = true;
            this.ColumnStatus.Width = 80;
            // 
            // LicenseRemoteForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(633, 693);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label_NewLicense_Title);
            this.Controls.Add(this.tabControl_Activation);
            this.Controls.Add(this.groupBox_LicenseMessage);
            this.Controls.Add(this.groupBox_ActiveLicenses);
            this.Controls.Add(this.tableLayoutPanel4);
            this.Controls.Add(this.menuStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "LicenseRemoteForm";
            this.Text = "MELDETEC Licensing Remote Manager";
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.groupBox_ActiveLicenses.ResumeLayout(false);
            this.groupBox_ActiveLicenses.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView_ActiveLicenses)).EndInit();
            this.groupBox_LicenseMessage.ResumeLayout(false);
            this.tabControl_Activation.ResumeLayout(false);
            this.tabPage_Internet.ResumeLayout(false);
            this.tabPage_Internet.PerformLayout();
            this.tabPage_Manual.ResumeLayout(false);
            this.tabPage_Manual.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource_ActiveLicenses)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.Button BTN_getLicenseEntireResource;
        private System.Windows.Forms.Button BTN_getNonce;
        private System.Windows.Forms.TextBox textBox_Client_HostAddress;
        private System.Windows.Forms.Button BTN_getPing;
        private System.Windows.Forms.Label label_Client_Addres;
        private System.Windows.Forms.Button BTN_SymmetryFind;
        private System.Windows.Forms.Button BTN_getCheck;
        private System.Windows.Forms.GroupBox groupBox_ActiveLicenses;
        private System.Windows.Forms.DataGridView dataGridView_ActiveLicenses;
        private System.Windows.Forms.Button Btn_License_Detail;
        private System.Windows.Forms.Button Btn_License_Deactivate;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox groupBox_LicenseMessage;
        private System.Windows.Forms.Label label_License_Status_Message;
        private System.Windows.Forms.TabControl tabControl_Activation;
        private System.Windows.Forms.TabPage tabPage_Internet;
        private System.Windows.Forms.Button Btn_Internet_License_Active;
        private System.Windows.Forms.Label label_Internet_LicenseKey;
        private System.Windows.Forms.MaskedTextBox maskedTextBox_Internet_LicenseKey;
        private System.Windows.Forms.TabPage tabPage_Manual;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button Btn_LicenseFile_License_Active;
        private System.Windows.Forms.Button Btn_LicenseFile_Browse;
        private System.Windows.Forms.TextBox textBox_LicenseFile_Filename;
        private System.Windows.Forms.Label label_LicenseFile_Filename;
        private System.Windows.Forms.Button Btn_Manual_License_Active;
        private System.Windows.Forms.MaskedTextBox maskedTextBox_Manual_ActiveCode;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button Btn_Manual_RequestCode_Generate;
        private System.Windows.Forms.MaskedTextBox maskedTextBox_Manual_RequestCode;
        private System.Windows.Forms.Label label_Manual_RequestCode;
        private System.Windows.Forms.MaskedTextBox maskedTextBox_Manual_LicenseKey;
        private System.Windows.Forms.Label label_Manual_LicenseKey;
        private System.Windows.Forms.Label label_NewLicense_Title;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.BindingSource bindingSource_ActiveLicenses;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnLicenseKey;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnProduct;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnExpires;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnStatus;
    }
}

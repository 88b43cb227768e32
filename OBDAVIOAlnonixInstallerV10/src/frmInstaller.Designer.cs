namespace OBDAVIO.AlnonixInstaller.V10
{
    partial class frmInstaller
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.pnlTerms = new System.Windows.Forms.Panel();
            this.txtTerms = new System.Windows.Forms.TextBox();
            this.chkAccept = new System.Windows.Forms.CheckBox();
            this.pnlConnection = new System.Windows.Forms.Panel();
            this.lblDataSource = new System.Windows.Forms.Label();
            this.cboDataSource = new System.Windows.Forms.ComboBox();
            this.lblNoDataSource = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblDynamicsFolder = new System.Windows.Forms.Label();
            this.txtDynamicsFolder = new System.Windows.Forms.TextBox();
            this.pnlSystemDatabase = new System.Windows.Forms.Panel();
            this.lblSystemDatabase = new System.Windows.Forms.Label();
            this.cboSystemDatabase = new System.Windows.Forms.ComboBox();
            this.pnlRegistration = new System.Windows.Forms.Panel();
            this.lblCompanyName = new System.Windows.Forms.Label();
            this.txtCompanyName = new System.Windows.Forms.TextBox();
            this.lblUsers = new System.Windows.Forms.Label();
            this.numUsers = new System.Windows.Forms.NumericUpDown();
            this.lblKeys = new System.Windows.Forms.Label();
            this.txtKey1 = new System.Windows.Forms.TextBox();
            this.txtKey2 = new System.Windows.Forms.TextBox();
            this.txtKey3 = new System.Windows.Forms.TextBox();
            this.txtKey4 = new System.Windows.Forms.TextBox();
            this.txtKey5 = new System.Windows.Forms.TextBox();
            this.pnlCompany = new System.Windows.Forms.Panel();
            this.lblCompany = new System.Windows.Forms.Label();
            this.cboCompany = new System.Windows.Forms.ComboBox();
            this.lblModules = new System.Windows.Forms.Label();
            this.clbModules = new System.Windows.Forms.CheckedListBox();
            this.pnlProgress = new System.Windows.Forms.Panel();
            this.lblModule = new System.Windows.Forms.Label();
            this.lblAction = new System.Windows.Forms.Label();
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.lblModulesCompleted = new System.Windows.Forms.Label();
            this.btnBack = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.bgwWork = new System.ComponentModel.BackgroundWorker();
            this.pnlTerms.SuspendLayout();
            this.pnlConnection.SuspendLayout();
            this.pnlSystemDatabase.SuspendLayout();
            this.pnlRegistration.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUsers)).BeginInit();
            this.pnlCompany.SuspendLayout();
            this.pnlProgress.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.lblTitle.Location = new System.Drawing.Point(12, 12);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(536, 25);
            this.lblTitle.TabIndex = 0;
            // 
            // pnlTerms
            // 
            this.pnlTerms.Controls.Add(this.txtTerms);
            this.pnlTerms.Controls.Add(this.chkAccept);
            this.pnlTerms.Location = new System.Drawing.Point(12, 45);
            this.pnlTerms.Name = "pnlTerms";
            this.pnlTerms.Size = new System.Drawing.Size(536, 300);
            this.pnlTerms.TabIndex = 1;
            this.pnlTerms.Tag = "Licence terms";
            // 
            // txtTerms
            // 
            this.txtTerms.Location = new System.Drawing.Point(0, 0);
            this.txtTerms.Multiline = true;
            this.txtTerms.Name = "txtTerms";
            this.txtTerms.ReadOnly = true;
            this.txtTerms.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtTerms.Size = new System.Drawing.Size(536, 265);
            this.txtTerms.TabIndex = 0;
            this.txtTerms.TabStop = false;
            this.txtTerms.Text = "Alnonix is licensed, not sold. You may install it into the Microsoft Dynamics GP companies and for the number of users that your registration keys cover, and use it only under the terms of your Alnonix licence agreement.\r\n\r\nAlnonix changes the SQL Server databases of Dynamics GP: back up the system database and each company database before you install, update or remove it.\r\n\r\nAlnonix is provided as is, with no warranty beyond those of your licence agreement.";
            // 
            // chkAccept
            // 
            this.chkAccept.Location = new System.Drawing.Point(0, 272);
            this.chkAccept.Name = "chkAccept";
            this.chkAccept.Size = new System.Drawing.Size(536, 24);
            this.chkAccept.TabIndex = 1;
            this.chkAccept.Text = "I accept the licence terms";
            this.chkAccept.CheckedChanged += new System.EventHandler(this.chkAccept_CheckedChanged);
            // 
            // pnlConnection
            // 
            this.pnlConnection.Controls.Add(this.lblDataSource);
            this.pnlConnection.Controls.Add(this.cboDataSource);
            this.pnlConnection.Controls.Add(this.lblNoDataSource);
            this.pnlConnection.Controls.Add(this.lblPassword);
            this.pnlConnection.Controls.Add(this.txtPassword);
            this.pnlConnection.Controls.Add(this.lblDynamicsFolder);
            this.pnlConnection.Controls.Add(this.txtDynamicsFolder);
            this.pnlConnection.Location = new System.Drawing.Point(12, 45);
            this.pnlConnection.Name = "pnlConnection";
            this.pnlConnection.Size = new System.Drawing.Size(536, 300);
            this.pnlConnection.TabIndex = 2;
            this.pnlConnection.Tag = "Connect to SQL Server";
            // 
            // lblDataSource
            // 
            this.lblDataSource.Location = new System.Drawing.Point(0, 3);
            this.lblDataSource.Name = "lblDataSource";
            this.lblDataSource.Size = new System.Drawing.Size(190, 20);
            this.lblDataSource.TabIndex = 0;
            this.lblDataSource.Text = "SQL Server ODBC data source:";
            // 
            // cboDataSource
            // 
            this.cboDataSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboDataSource.Location = new System.Drawing.Point(200, 0);
            this.cboDataSource.Name = "cboDataSource";
            this.cboDataSource.Size = new System.Drawing.Size(336, 21);
            this.cboDataSource.TabIndex = 1;
            // 
            // lblNoDataSource
            // 
            this.lblNoDataSource.ForeColor = System.Drawing.Color.Red;
            this.lblNoDataSource.Location = new System.Drawing.Point(200, 26);
            this.lblNoDataSource.Name = "lblNoDataSource";
            this.lblNoDataSource.Size = new System.Drawing.Size(336, 20);
            this.lblNoDataSource.TabIndex = 2;
            this.lblNoDataSource.Text = "No SQL Server ODBC data source was found.";
            this.lblNoDataSource.Visible = false;
            // 
            // lblPassword
            // 
            this.lblPassword.Location = new System.Drawing.Point(0, 58);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(190, 20);
            this.lblPassword.TabIndex = 3;
            this.lblPassword.Text = "sa password:";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(200, 55);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(336, 20);
            this.txtPassword.TabIndex = 4;
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // lblDynamicsFolder
            // 
            this.lblDynamicsFolder.Location = new System.Drawing.Point(0, 93);
            this.lblDynamicsFolder.Name = "lblDynamicsFolder";
            this.lblDynamicsFolder.Size = new System.Drawing.Size(190, 20);
            this.lblDynamicsFolder.TabIndex = 5;
            this.lblDynamicsFolder.Text = "Dynamics GP folder:";
            // 
            // txtDynamicsFolder
            // 
            this.txtDynamicsFolder.Location = new System.Drawing.Point(200, 90);
            this.txtDynamicsFolder.Name = "txtDynamicsFolder";
            this.txtDynamicsFolder.Size = new System.Drawing.Size(336, 20);
            this.txtDynamicsFolder.TabIndex = 6;
            // 
            // pnlSystemDatabase
            // 
            this.pnlSystemDatabase.Controls.Add(this.lblSystemDatabase);
            this.pnlSystemDatabase.Controls.Add(this.cboSystemDatabase);
            this.pnlSystemDatabase.Location = new System.Drawing.Point(12, 45);
            this.pnlSystemDatabase.Name = "pnlSystemDatabase";
            this.pnlSystemDatabase.Size = new System.Drawing.Size(536, 300);
            this.pnlSystemDatabase.TabIndex = 3;
            this.pnlSystemDatabase.Tag = "Dynamics GP system database";
            // 
            // lblSystemDatabase
            // 
            this.lblSystemDatabase.Location = new System.Drawing.Point(0, 3);
            this.lblSystemDatabase.Name = "lblSystemDatabase";
            this.lblSystemDatabase.Size = new System.Drawing.Size(190, 20);
            this.lblSystemDatabase.TabIndex = 0;
            this.lblSystemDatabase.Text = "System database:";
            // 
            // cboSystemDatabase
            // 
            this.cboSystemDatabase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboSystemDatabase.Location = new System.Drawing.Point(200, 0);
            this.cboSystemDatabase.Name = "cboSystemDatabase";
            this.cboSystemDatabase.Size = new System.Drawing.Size(336, 21);
            this.cboSystemDatabase.TabIndex = 1;
            // 
            // pnlRegistration
            // 
            this.pnlRegistration.Controls.Add(this.lblCompanyName);
            this.pnlRegistration.Controls.Add(this.txtCompanyName);
            this.pnlRegistration.Controls.Add(this.lblUsers);
            this.pnlRegistration.Controls.Add(this.numUsers);
            this.pnlRegistration.Controls.Add(this.lblKeys);
            this.pnlRegistration.Controls.Add(this.txtKey1);
            this.pnlRegistration.Controls.Add(this.txtKey2);
            this.pnlRegistration.Controls.Add(this.txtKey3);
            this.pnlRegistration.Controls.Add(this.txtKey4);
            this.pnlRegistration.Controls.Add(this.txtKey5);
            this.pnlRegistration.Location = new System.Drawing.Point(12, 45);
            this.pnlRegistration.Name = "pnlRegistration";
            this.pnlRegistration.Size = new System.Drawing.Size(536, 300);
            this.pnlRegistration.TabIndex = 4;
            this.pnlRegistration.Tag = "Registration";
            // 
            // lblCompanyName
            // 
            this.lblCompanyName.Location = new System.Drawing.Point(0, 3);
            this.lblCompanyName.Name = "lblCompanyName";
            this.lblCompanyName.Size = new System.Drawing.Size(190, 20);
            this.lblCompanyName.TabIndex = 0;
            this.lblCompanyName.Text = "Registered company name:";
            // 
            // txtCompanyName
            // 
            this.txtCompanyName.Location = new System.Drawing.Point(200, 0);
            this.txtCompanyName.Name = "txtCompanyName";
            this.txtCompanyName.Size = new System.Drawing.Size(336, 20);
            this.txtCompanyName.TabIndex = 1;
            // 
            // lblUsers
            // 
            this.lblUsers.Location = new System.Drawing.Point(0, 33);
            this.lblUsers.Name = "lblUsers";
            this.lblUsers.Size = new System.Drawing.Size(190, 20);
            this.lblUsers.TabIndex = 2;
            this.lblUsers.Text = "Number of users:";
            // 
            // numUsers
            // 
            this.numUsers.Location = new System.Drawing.Point(200, 30);
            this.numUsers.Maximum = new decimal(new int[] { 32767, 0, 0, 0 });
            this.numUsers.Name = "numUsers";
            this.numUsers.Size = new System.Drawing.Size(80, 20);
            this.numUsers.TabIndex = 3;
            // 
            // lblKeys
            // 
            this.lblKeys.Location = new System.Drawing.Point(0, 63);
            this.lblKeys.Name = "lblKeys";
            this.lblKeys.Size = new System.Drawing.Size(190, 20);
            this.lblKeys.TabIndex = 4;
            this.lblKeys.Text = "Registration keys 1 to 5:";
            // 
            // txtKey1
            // 
            this.txtKey1.Location = new System.Drawing.Point(200, 60);
            this.txtKey1.Name = "txtKey1";
            this.txtKey1.Size = new System.Drawing.Size(336, 20);
            this.txtKey1.TabIndex = 5;
            // 
            // txtKey2
            // 
            this.txtKey2.Location = new System.Drawing.Point(200, 86);
            this.txtKey2.Name = "txtKey2";
            this.txtKey2.Size = new System.Drawing.Size(336, 20);
            this.txtKey2.TabIndex = 6;
            // 
            // txtKey3
            // 
            this.txtKey3.Location = new System.Drawing.Point(200, 112);
            this.txtKey3.Name = "txtKey3";
            this.txtKey3.Size = new System.Drawing.Size(336, 20);
            this.txtKey3.TabIndex = 7;
            // 
            // txtKey4
            // 
            this.txtKey4.Location = new System.Drawing.Point(200, 138);
            this.txtKey4.Name = "txtKey4";
            this.txtKey4.Size = new System.Drawing.Size(336, 20);
            this.txtKey4.TabIndex = 8;
            // 
            // txtKey5
            // 
            this.txtKey5.Location = new System.Drawing.Point(200, 164);
            this.txtKey5.Name = "txtKey5";
            this.txtKey5.Size = new System.Drawing.Size(336, 20);
            this.txtKey5.TabIndex = 9;
            // 
            // pnlCompany
            // 
            this.pnlCompany.Controls.Add(this.lblCompany);
            this.pnlCompany.Controls.Add(this.cboCompany);
            this.pnlCompany.Controls.Add(this.lblModules);
            this.pnlCompany.Controls.Add(this.clbModules);
            this.pnlCompany.Location = new System.Drawing.Point(12, 45);
            this.pnlCompany.Name = "pnlCompany";
            this.pnlCompany.Size = new System.Drawing.Size(536, 300);
            this.pnlCompany.TabIndex = 5;
            this.pnlCompany.Tag = "Company and modules";
            // 
            // lblCompany
            // 
            this.lblCompany.Location = new System.Drawing.Point(0, 3);
            this.lblCompany.Name = "lblCompany";
            this.lblCompany.Size = new System.Drawing.Size(190, 20);
            this.lblCompany.TabIndex = 0;
            this.lblCompany.Text = "Company:";
            // 
            // cboCompany
            // 
            this.cboCompany.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboCompany.Location = new System.Drawing.Point(200, 0);
            this.cboCompany.Name = "cboCompany";
            this.cboCompany.Size = new System.Drawing.Size(336, 21);
            this.cboCompany.TabIndex = 1;
            this.cboCompany.SelectionChangeCommitted += new System.EventHandler(this.cboCompany_SelectionChangeCommitted);
            // 
            // lblModules
            // 
            this.lblModules.Location = new System.Drawing.Point(0, 33);
            this.lblModules.Name = "lblModules";
            this.lblModules.Size = new System.Drawing.Size(190, 20);
            this.lblModules.TabIndex = 2;
            this.lblModules.Text = "Modules:";
            // 
            // clbModules
            // 
            this.clbModules.CheckOnClick = true;
            this.clbModules.Location = new System.Drawing.Point(200, 30);
            this.clbModules.Name = "clbModules";
            this.clbModules.Size = new System.Drawing.Size(336, 259);
            this.clbModules.TabIndex = 3;
            this.clbModules.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.clbModules_ItemCheck);
            // 
            // pnlProgress
            // 
            this.pnlProgress.Controls.Add(this.lblModule);
            this.pnlProgress.Controls.Add(this.lblAction);
            this.pnlProgress.Controls.Add(this.pbProgress);
            this.pnlProgress.Controls.Add(this.lblModulesCompleted);
            this.pnlProgress.Location = new System.Drawing.Point(12, 45);
            this.pnlProgress.Name = "pnlProgress";
            this.pnlProgress.Size = new System.Drawing.Size(536, 300);
            this.pnlProgress.TabIndex = 6;
            this.pnlProgress.Tag = "Progress";
            // 
            // lblModule
            // 
            this.lblModule.Location = new System.Drawing.Point(0, 3);
            this.lblModule.Name = "lblModule";
            this.lblModule.Size = new System.Drawing.Size(536, 20);
            this.lblModule.TabIndex = 0;
            // 
            // lblAction
            // 
            this.lblAction.Location = new System.Drawing.Point(0, 30);
            this.lblAction.Name = "lblAction";
            this.lblAction.Size = new System.Drawing.Size(536, 40);
            this.lblAction.TabIndex = 1;
            // 
            // pbProgress
            // 
            this.pbProgress.Location = new System.Drawing.Point(0, 80);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(536, 23);
            this.pbProgress.TabIndex = 2;
            // 
            // lblModulesCompleted
            // 
            this.lblModulesCompleted.Location = new System.Drawing.Point(0, 113);
            this.lblModulesCompleted.Name = "lblModulesCompleted";
            this.lblModulesCompleted.Size = new System.Drawing.Size(536, 20);
            this.lblModulesCompleted.TabIndex = 3;
            // 
            // btnBack
            // 
            this.btnBack.Location = new System.Drawing.Point(292, 360);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(75, 23);
            this.btnBack.TabIndex = 7;
            this.btnBack.Text = "< Back";
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(373, 360);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 23);
            this.btnNext.TabIndex = 8;
            this.btnNext.Text = "Next >";
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(473, 360);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // bgwWork
            // 
            this.bgwWork.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwWork_DoWork);
            this.bgwWork.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwWork_RunWorkerCompleted);
            // 
            // frmInstaller
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 395);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.pnlTerms);
            this.Controls.Add(this.pnlConnection);
            this.Controls.Add(this.pnlSystemDatabase);
            this.Controls.Add(this.pnlRegistration);
            this.Controls.Add(this.pnlCompany);
            this.Controls.Add(this.pnlProgress);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "frmInstaller";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Alnonix Installer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmInstaller_FormClosing);
            this.pnlTerms.ResumeLayout(false);
            this.pnlTerms.PerformLayout();
            this.pnlConnection.ResumeLayout(false);
            this.pnlConnection.PerformLayout();
            this.pnlSystemDatabase.ResumeLayout(false);
            this.pnlRegistration.ResumeLayout(false);
            this.pnlRegistration.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUsers)).EndInit();
            this.pnlCompany.ResumeLayout(false);
            this.pnlProgress.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Panel pnlTerms;
        private System.Windows.Forms.TextBox txtTerms;
        private System.Windows.Forms.CheckBox chkAccept;
        private System.Windows.Forms.Panel pnlConnection;
        private System.Windows.Forms.Label lblDataSource;
        private System.Windows.Forms.ComboBox cboDataSource;
        private System.Windows.Forms.Label lblNoDataSource;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Label lblDynamicsFolder;
        private System.Windows.Forms.TextBox txtDynamicsFolder;
        private System.Windows.Forms.Panel pnlSystemDatabase;
        private System.Windows.Forms.Label lblSystemDatabase;
        private System.Windows.Forms.ComboBox cboSystemDatabase;
        private System.Windows.Forms.Panel pnlRegistration;
        private System.Windows.Forms.Label lblCompanyName;
        private System.Windows.Forms.TextBox txtCompanyName;
        private System.Windows.Forms.Label lblUsers;
        private System.Windows.Forms.NumericUpDown numUsers;
        private System.Windows.Forms.Label lblKeys;
        private System.Windows.Forms.TextBox txtKey1;
        private System.Windows.Forms.TextBox txtKey2;
        private System.Windows.Forms.TextBox txtKey3;
        private System.Windows.Forms.TextBox txtKey4;
        private System.Windows.Forms.TextBox txtKey5;
        private System.Windows.Forms.Panel pnlCompany;
        private System.Windows.Forms.Label lblCompany;
        private System.Windows.Forms.ComboBox cboCompany;
        private System.Windows.Forms.Label lblModules;
        private System.Windows.Forms.CheckedListBox clbModules;
        private System.Windows.Forms.Panel pnlProgress;
        private System.Windows.Forms.Label lblModule;
        private System.Windows.Forms.Label lblAction;
        private System.Windows.Forms.ProgressBar pbProgress;
        private System.Windows.Forms.Label lblModulesCompleted;
        private System.Windows.Forms.Button btnBack;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnCancel;
        private System.ComponentModel.BackgroundWorker bgwWork;
    }
}

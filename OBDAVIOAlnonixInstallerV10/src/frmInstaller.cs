/*
 * A step-by-step installer window that walks from licence terms through SQL connection, system
 * database, registration, and company and modules, to a progress step, with one panel shown at a
 * time. Next dispatches on the current panel to a NextFrom method that pushes the entered values
 * into the Installer and DataAccess classes, then records the current step on a stack so Back can
 * return to it. Long operations go through RunWork on a BackgroundWorker, while Installer events
 * update the progress panel through BeginInvoke. When the work ends, versions and the chosen
 * company's module list are read again. The form subscribes to Installer events when built,
 * unsubscribes on closing, and will not close while work runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using OBDAVIO.AlnonixInstaller.V10.Properties;

namespace OBDAVIO.AlnonixInstaller.V10
{
    /// <summary>
    /// The installer's window: its steps as panels, with Back, Next and Cancel
    /// </summary>
    public partial class frmInstaller : Form
    {
        /// <summary>
        /// Steps Back returns to; GoTo pushes and btnBack_Click pops, while ShowStep alone never
        /// pushes.
        /// </summary>
        private Stack<Panel> _previousSteps = new Stack<Panel>();
        private Panel _currentStep = null;
        /// <summary>
        /// Set by RunWork and read in bgwWork_RunWorkerCompleted to decide where to land after the
        /// work.
        /// </summary>
        private Panel _stepBeforeWork = null;
        private Panel _stepAfterWork = null;
        /// <summary>
        /// While true, clbModules_ItemCheck ignores check changes, so changes made by code are not
        /// handled as user clicks.
        /// </summary>
        private bool _settingModules = false;
        /// <summary>
        /// Counted on the UI thread inside BeginInvoke delegates; reset by RunWork and by the
        /// recreate event.
        /// </summary>
        private int _modulesCompleted = 0;

        public frmInstaller()
        {
            InitializeComponent();

            // These handlers stay attached until frmInstaller_FormClosing removes them.
            Installer.OnSubModuleStart += Installer_OnSubModuleStart;
            Installer.OnCurrentActionChange += Installer_OnCurrentActionChange;
            Installer.OnSubModuleEnd += Installer_OnSubModuleEnd;
            Installer.OnModuleEnd += Installer_OnModuleEnd;
            Installer.OnRecreateProcessForUpdate += Installer_OnRecreateProcessForUpdate;

            string[] DataSources = Installer.GetSQLODBCDrivers();
            // Null means no SQL Server ODBC data source; the red notice is shown and the list
            // stays empty.
            if (DataSources == null)
            {
                lblNoDataSource.Visible = true;
            }
            else
            {
                cboDataSource.Items.AddRange(DataSources);
                cboDataSource.SelectedIndex = 0;
            }
            txtDynamicsFolder.Text = Installer.GetInstallPath();

            // Terms are skipped once shown in an earlier run; the first step is never pushed, so
            // Back starts disabled.
            ShowStep(Installer.TermsDisplayedYet() ? pnlConnection : pnlTerms);
        }

        #region Steps

        private void ShowStep(Panel Step)
        {
            // All panels share one location, so exactly the given step is made visible.
            foreach (Panel Each in new Panel[] { pnlTerms, pnlConnection, pnlSystemDatabase, pnlRegistration, pnlCompany, pnlProgress })
            {
                Each.Visible = (Each == Step);
            }
            _currentStep = Step;
            lblTitle.Text = Step.Tag.ToString();
            // On the progress step all three buttons are disabled, so the user can't move or
            // cancel during work; on the terms step Next waits for acceptance.
            btnBack.Enabled = Step != pnlProgress && _previousSteps.Count > 0;
            btnNext.Enabled = Step != pnlProgress && (Step != pnlTerms || chkAccept.Checked);
            btnCancel.Enabled = Step != pnlProgress;
        }

        private void GoTo(Panel Step)
        {
            // Pushing before showing lets Back return to the step being left.
            _previousSteps.Push(_currentStep);
            ShowStep(Step);
        }

        private void NextFromConnection()
        {
            // The settings are stored before the test so later Installer and DataAccess calls use
            // them.
            Installer.SqlPassword = txtPassword.Text;
            Installer.DynamicsInstallationDirectory = txtDynamicsFolder.Text;
            Installer.InstallStructurePath = Application.StartupPath;

            // If the test or the database read throws, btnNext_Click shows the error and the step
            // does not change.
            DataAccess.TestODBC(cboDataSource.Text, txtPassword.Text);
            cboSystemDatabase.DataSource = DataAccess.GetSystemDatabases();
            GoTo(pnlSystemDatabase);
        }

        private void NextFromSystemDatabase()
        {
            DataAccess.SystemDB = cboSystemDatabase.Text;
            // The installer's version is passed as Major.Minor.Build, leaving out the revision.
            Version InstallerVersion = Assembly.GetExecutingAssembly().GetName().Version;
            Installer.GetVersions(String.Format("{0}.{1}.{2}", InstallerVersion.Major, InstallerVersion.Minor, InstallerVersion.Build));

            // An installation newer than this installer stops here, leaving the user on this step.
            if (Installer.ExtendedInstalledVersion > Installer.ExtendedInstallerVersion)
            {
                MessageBox.Show(String.Format("Alnonix {0} is installed, which is newer than this installer ({1}).", Installer.InstalledVersion, Installer.InstallVersion),
                    Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            // Internal installations skip the registration step.
            if (Installer.InternalInstallation)
            {
                GoToUpdateOrCompany();
                return;
            }

            // An existing installation fills the registration fields from its stored values; five
            // keys are read.
            if (!Installer.NewInstall)
            {
                txtCompanyName.Text = Installer.RegistrationCompanyName;
                numUsers.Value = Installer.RegistrationNumberOfUsers;
                txtKey1.Text = Installer.EncryptedRegistrationKeys[0];
                txtKey2.Text = Installer.EncryptedRegistrationKeys[1];
                txtKey3.Text = Installer.EncryptedRegistrationKeys[2];
                txtKey4.Text = Installer.EncryptedRegistrationKeys[3];
                txtKey5.Text = Installer.EncryptedRegistrationKeys[4];
            }
            GoTo(pnlRegistration);
        }

        private void NextFromRegistration()
        {
            Installer.RegistrationCompanyName = txtCompanyName.Text.Trim();
            Installer.RegistrationNumberOfUsers = (int)numUsers.Value;
            Installer.EncryptedRegistrationKeys = new string[] { txtKey1.Text.Trim(), txtKey2.Text.Trim(), txtKey3.Text.Trim(), txtKey4.Text.Trim(), txtKey5.Text.Trim() };
            // NoRegKeys is true only when all five trimmed keys are empty; then no decryption
            // happens and the steps go on without keys.
            Installer.NoRegKeys = Array.TrueForAll(Installer.EncryptedRegistrationKeys, Key => Key.Length == 0);

            if (!Installer.NoRegKeys)
            {
                // A key error shows a warning and keeps the user on the registration step.
                Installer.KeyError Error = Installer.DecryptKeys();
                if (Error != Installer.KeyError.None)
                {
                    MessageBox.Show(KeyErrorMessage(Error), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                Installer.UpdateRegistrationKeys();
            }
            GoToUpdateOrCompany();
        }

        private static string KeyErrorMessage(Installer.KeyError Error)
        {
            switch (Error)
            {
                case Installer.KeyError.All:
                    return "The registered company name or number of users doesn't match the registration keys.";
                case Installer.KeyError.VersionNumberMissing:
                    return "The version number couldn't be found in registration key 4.";
                case Installer.KeyError.MinorVersionNumberMissing:
                    return "The minor version number couldn't be found in registration key 5.";
            }
            // Any other error name has "Key" removed, so an error named Key3 would read
            // "Registration key 3 is not valid."
            return String.Format("Registration key {0} is not valid.", Error.ToString().Replace("Key", ""));
        }

        /// <summary>
        /// Updates an older installation first, then goes on to the company and its modules
        /// </summary>
        private void GoToUpdateOrCompany()
        {
            // Only an existing installation older than this installer is updated; otherwise the
            // company step follows directly.
            if (!Installer.NewInstall && Installer.ExtendedInstalledVersion < Installer.ExtendedInstallerVersion)
            {
                if (!Installer.IsWithinUpgradePath(Settings.Default.EarliestUpgradeVersion))
                {
                    MessageBox.Show(String.Format("Alnonix {0} can't be updated by this installer: update it to {1} or later first.", Installer.InstalledVersion, Settings.Default.EarliestUpgradeVersion),
                        Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    return;
                }

                string[] Versions = UpgradeVersions();
                // Integer division keeps the part of the extended version above 10000, so 20105
                // against 30001 gives 2 against 3 and counts as a major upgrade.
                bool MajorUpgrade = Installer.ExtendedInstalledVersion / 10000 < Installer.ExtendedInstallerVersion / 10000;
                // Modules are set before RunWork, which sizes the progress bar from
                // Installer.AlnonixModules.
                Installer.SetModules(Modules());
                // On success the completion handler moves to pnlCompany and, with no company
                // selected, loads the companies.
                RunWork(delegate { Installer.Update(MajorUpgrade, Installer.GetCompaniesWhereAlnonixInstalled(), Versions); }, pnlCompany);
                return;
            }

            LoadCompanies();
            GoTo(pnlCompany);
        }

        /// <summary>
        /// The folders of Modules\Upgrade named X.Y.Z above the installed version and up to the installer's, in order
        /// </summary>
        private static string[] UpgradeVersions()
        {
            List<string> Versions = new List<string>();
            // Upgrade folders sit under the installer's own startup folder.
            DirectoryInfo Upgrade = new DirectoryInfo(Installer.InstallStructurePath + @"\Modules\Upgrade");
            if (Upgrade.Exists)
            {
                foreach (DirectoryInfo Folder in Upgrade.GetDirectories())
                {
                    // Folders not named as three dot-separated parts of one or two digits are
                    // skipped.
                    if (!Regex.IsMatch(Folder.Name, @"^\d{1,2}\.\d{1,2}\.\d{1,2}$"))
                        continue;

                    int Version = Convert.ToInt32(Installer.ExtendVersion(Folder.Name.Split('.')));
                    // The range leaves out the installed version and includes the installer's own.
                    if (Version > Installer.ExtendedInstalledVersion && Version <= Installer.ExtendedInstallerVersion)
                        Versions.Add(Folder.Name);
                }
            }
            // Sorting is needed because GetDirectories returns folders in no set order.
            return Installer.SortUpgradeVersions(Versions.ToArray());
        }

        private static string[] Modules()
        {
            string[] Out = new string[Settings.Default.Modules.Count];
            Settings.Default.Modules.CopyTo(Out, 0);
            return Out;
        }

        private void LoadCompanies()
        {
            // Companies are listed by CMPNYNAM, while SelectedValue gives the INTERID column.
            DataTable Companies = DataAccess.RetrieveCompanies();
            cboCompany.DisplayMember = "CMPNYNAM";
            cboCompany.ValueMember = "INTERID";
            cboCompany.DataSource = Companies;
            // Index -1 undoes any automatic first selection, so the user must choose a company;
            // the old module list is cleared with it.
            cboCompany.SelectedIndex = -1;
            clbModules.Items.Clear();
        }

        /// <summary>
        /// Reads the chosen company's modules and lists them, ticked when they are to be on
        /// </summary>
        private void SelectCompany()
        {
            // The trimmed INTERID of the chosen company becomes the install target before its
            // modules are read.
            string Company = cboCompany.SelectedValue.ToString().Trim();
            Installer.InstallToCompany = Company;
            Installer.SetModules(Modules());
            Installer.SetModulesCurrentState(Company);

            // The guard covers the refill; the list is filled in Installer.AlnonixModules order,
            // so clbModules_ItemCheck can map a list index to a module.
            _settingModules = true;
            clbModules.Items.Clear();
            foreach (AlnonixModule Module in Installer.AlnonixModules)
            {
                clbModules.Items.Add(Module.ModuleName, Module.FinallyOn);
            }
            _settingModules = false;
        }

        private void NextFromCompany()
        {
            // AlnonixModules is null until a company's modules have been read.
            if (cboCompany.SelectedIndex < 0 || Installer.AlnonixModules == null)
            {
                MessageBox.Show("Choose a company.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            string Company = Installer.InstallToCompany;

            // With nothing changed on an existing company, the only offer is to recreate its
            // database objects; declining stays on the step.
            if (!Installer.NewInstallToSelectedCompany && !Installer.HasSomethingChangedThatNeedsUpdating())
            {
                if (Ask(String.Format("Nothing has changed. Recreate the Alnonix procedures, triggers and ZDPs of {0}?", Company)))
                {
                    // Before and after steps are both pnlCompany, so the completion handler does
                    // not push a step.
                    RunWork(delegate { Installer.DropAllProcedures(); Installer.CreateZDPsTriggerProcs(); DataAccess.BindAndGrant(DataAccess.SystemDB); DataAccess.BindAndGrant(Company); }, pnlCompany);
                }
                return;
            }

            // Something changed, so with every module off some were on
            if (!Installer.NewInstallToSelectedCompany && Array.TrueForAll(Installer.AlnonixModules, Module => !Module.FinallyOn))
            {
                if (Ask(String.Format("Every module is off. Remove Alnonix from {0}?", Company)))
                {
                    RunWork(delegate { Installer.RemoveCompany(); }, pnlCompany);
                }
                return;
            }

            // Switching installed modules off needs confirmation; declining leaves everything as
            // it is.
            if (Installer.AnyModulesBeenSwitchedOff() && !Ask(String.Format("Some installed modules will be switched off in {0}. Go on?", Company)))
                return;

            RunWork(Installer.Install, pnlCompany);
        }

        private bool Ask(string Question)
        {
            return MessageBox.Show(Question, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        private void ShowError(Exception Error)
        {
            // The message and stack trace go to the event log before the user sees the message.
            Installer.WriteEventLogError(String.Format("{0}{1} Stack: {2}", Error.Message, Environment.NewLine, Error.StackTrace));
            MessageBox.Show(Error.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #endregion

        #region Progress

        /// <summary>
        /// Runs the work off the UI thread on the progress step, then shows the step after it, or the step it started from when it failed
        /// </summary>
        private void RunWork(MethodInvoker Work, Panel StepAfterWork)
        {
            // The progress step is shown with ShowStep, not GoTo, so it never enters the Back
            // stack.
            _stepBeforeWork = _currentStep;
            _stepAfterWork = StepAfterWork;

            _modulesCompleted = 0;
            lblModule.Text = "";
            lblAction.Text = "";
            lblModulesCompleted.Text = "";
            pbProgress.Value = 0;
            // Ten units per module plus twenty more; six modules give a maximum of 80.
            pbProgress.Maximum = 10 * (Installer.AlnonixModules.Length + 2);
            // Reset so the completion message reflects only this run.
            Installer.ErrorEncountered = false;

            ShowStep(pnlProgress);
            // The work runs on a worker thread, so it must not touch controls; Installer events
            // reach the UI through BeginInvoke, and an exception arrives as e.Error.
            bgwWork.RunWorkerAsync(Work);
        }

        private void bgwWork_DoWork(object sender, DoWorkEventArgs e)
        {
            ((MethodInvoker)e.Argument)();
        }

        private void bgwWork_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
                ShowError(e.Error);
            else if (Installer.ErrorEncountered)
                MessageBox.Show("Completed with errors, see the AlmeNix event log.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            else
                MessageBox.Show("Done.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);

            // The starting step is shown again first; only a clean run with a different target
            // moves on, pushing the starting step so Back returns to it.
            ShowStep(_stepBeforeWork);
            if (e.Error == null && !Installer.ErrorEncountered && _stepAfterWork != _stepBeforeWork)
                GoTo(_stepAfterWork);
            try
            {
                // Versions and the module list are read again so the checklist matches the
                // databases after the work.
                Installer.GetVersions(Installer.InstallVersion);
                if (cboCompany.SelectedIndex >= 0)
                    SelectCompany();
                else
                    LoadCompanies();
            }
            catch (Exception Error)
            {
                ShowError(Error);
            }
        }

        private void Installer_OnSubModuleStart(string ModuleName, string Company)
        {
            BeginInvoke((MethodInvoker)delegate { lblModule.Text = String.Format("{0} - {1}", ModuleName, Company); });
        }

        private void Installer_OnCurrentActionChange(string Action)
        {
            BeginInvoke((MethodInvoker)delegate { lblAction.Text = Action; });
        }

        private void Installer_OnSubModuleEnd(int SubModulesComplete)
        {
            // The value is capped at Maximum, which a ProgressBar requires: with maximum 80 and
            // value 78, adding 5 gives 80.
            BeginInvoke((MethodInvoker)delegate { pbProgress.Value = Math.Min(pbProgress.Maximum, pbProgress.Value + SubModulesComplete); });
        }

        private void Installer_OnModuleEnd(object sender, EventArgs e)
        {
            BeginInvoke((MethodInvoker)delegate { lblModulesCompleted.Text = String.Format("Modules completed: {0}", ++_modulesCompleted); });
        }

        /// <summary>
        /// Starts the progress display over when the Installer begins recreating objects.
        /// </summary>
        private void Installer_OnRecreateProcessForUpdate(object sender, EventArgs e)
        {
            BeginInvoke((MethodInvoker)delegate
            {
                _modulesCompleted = 0;
                pbProgress.Value = 0;
                lblModulesCompleted.Text = "";
                lblModule.Text = "Recreating procedures, triggers and ZDPs";
            });
        }

        #endregion

        #region Events

        private void btnNext_Click(object sender, EventArgs e)
        {
            try
            {
                if (_currentStep == pnlTerms)
                {
                    // Records that the terms were read, so the next run starts at the connection
                    // step.
                    Installer.UpdateTermsRead();
                    GoTo(pnlConnection);
                }
                else if (_currentStep == pnlConnection)
                    NextFromConnection();
                else if (_currentStep == pnlSystemDatabase)
                    NextFromSystemDatabase();
                else if (_currentStep == pnlRegistration)
                    NextFromRegistration();
                else if (_currentStep == pnlCompany)
                    NextFromCompany();
            }
            catch (Exception Error)
            {
                // Any failure in a step leaves the user on that step.
                ShowError(Error);
            }
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            // ShowStep rather than GoTo, so the popped step is not pushed again.
            if (_previousSteps.Count > 0)
                ShowStep(_previousSteps.Pop());
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void frmInstaller_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is refused while work runs, including from the window's close box.
            e.Cancel = bgwWork.IsBusy;
            if (e.Cancel)
                return;

            // Removing the handlers stops the Installer events from holding and calling a closed
            // form.
            Installer.OnSubModuleStart -= Installer_OnSubModuleStart;
            Installer.OnCurrentActionChange -= Installer_OnCurrentActionChange;
            Installer.OnSubModuleEnd -= Installer_OnSubModuleEnd;
            Installer.OnModuleEnd -= Installer_OnModuleEnd;
            Installer.OnRecreateProcessForUpdate -= Installer_OnRecreateProcessForUpdate;
        }

        private void chkAccept_CheckedChanged(object sender, EventArgs e)
        {
            btnNext.Enabled = chkAccept.Checked;
        }

        private void cboCompany_SelectionChangeCommitted(object sender, EventArgs e)
        {
            try
            {
                // SelectionChangeCommitted fires only on a user's choice, not when code changes
                // the selection.
                SelectCompany();
            }
            catch (Exception Error)
            {
                ShowError(Error);
            }
        }

        private void clbModules_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (_settingModules)
                return;

            AlnonixModule Module = Installer.AlnonixModules[e.Index];
            bool On = (e.NewValue == CheckState.Checked);
            // Setting NewValue back to CurrentValue cancels the tick of a module the keys don't
            // cover.
            if (On && !Module.Registered)
            {
                e.NewValue = e.CurrentValue;
                MessageBox.Show(String.Format("{0} can't be installed: the registration keys don't include it.", Module.ModuleName), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            Installer.SetFinalState(Module.ModuleID, On);
            // Other module IDs come from CheckDependancies when switching on and from DependantOn
            // when switching off, and each gets the same state; null means none.
            int[] Others = On ? Installer.CheckDependancies(Module.ModuleID, null) : Installer.DependantOn(Module.ModuleID, null);
            if (Others == null)
                return;

            // SetItemChecked raises ItemCheck again, so the guard stops those changes from being
            // handled as clicks.
            _settingModules = true;
            foreach (int Other in Others)
            {
                // Module IDs are matched to list indexes through Installer.AlnonixModules, whose
                // order the list mirrors.
                for (int i = 0; i < Installer.AlnonixModules.Length; i++)
                {
                    if (Installer.AlnonixModules[i].ModuleID == Other)
                    {
                        Installer.SetFinalState(Other, On);
                        clbModules.SetItemChecked(i, On);
                    }
                }
            }
            _settingModules = false;
        }

        #endregion
    }
}

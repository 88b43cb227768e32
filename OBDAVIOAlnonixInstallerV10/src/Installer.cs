/*
 * Installs and upgrades numbered database modules. It decodes registration keys, decides for each
 * module whether it is registered, and keeps each module's loaded and chosen on/off state in the
 * shared static fields. It then runs the SQL script folders under InstallStructurePath against the
 * system database and the chosen companies through DataAccess. The calls build on one another:
 * GetVersions loads the company name, user count and keys that DecryptKeys needs, DecryptKeys must
 * run before SetModules so IsModuleRegistered can read the decoded keys, and
 * SetModulesCurrentState needs the array SetModules builds. Install and Update both end in
 * CompleteInstall, which copies dictionary files when the registry shows a change, binds defaults,
 * grants permissions and writes the registration details back. Progress goes out only through the
 * static events, and every step is written to a dedicated event log.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Odbc;
using System.Collections;
using Microsoft.Win32;
using System.Diagnostics;

namespace OBDAVIO.AlnonixInstaller.V10
{    
    /// <summary>
    /// Main Backend code container for installer
    /// </summary>
    internal static class Installer
    {        
        /// <summary>
        /// Raised when work on one module begins in one database. The second argument is the
        /// database or company name, prefixed with the upgrade version during updates, for example
        /// "V10.2.0 COMP1".
        /// </summary>
        internal delegate void SubModuleStartHandler(string ModuleName, string Company);
        internal static event SubModuleStartHandler OnSubModuleStart;

        /// <summary>
        /// The argument is the number of progress steps finished by this raise, not a running
        /// total. InstallEntity raises 1 per call. Skip paths raise the number of steps they
        /// bypass: 5 in InstallDynamics and InstallCompany for their five InstallEntity calls, or 8
        /// in Update for a module skipped in both databases during a major upgrade.
        /// </summary>
        internal delegate void SubModuleEndEventHandler(int SubModulesComplete);
        internal static event SubModuleEndEventHandler OnSubModuleEnd;

        /// <summary>
        /// Carries short status text, often the full path of the script file being run.
        /// </summary>
        internal delegate void CurrentActionHandler(string Text);
        internal static event CurrentActionHandler OnCurrentActionChange;

        /// <summary>
        /// Raised with null sender and arguments whenever one unit of work ends, skipped modules
        /// included, so listeners can count finished units.
        /// </summary>
        internal static event System.EventHandler OnModuleEnd;

        /// <summary>
        /// Raised once by Update, just before a major upgrade starts recreating procedures,
        /// triggers and zDP procedures for every company.
        /// </summary>
        internal static event System.EventHandler OnRecreateProcessForUpdate;

        /// <summary>
        /// Set by WriteEventLog on every error entry and reset only at the start of Install and
        /// Update. After either call it tells whether anything during that run was logged as an
        /// error; errors logged earlier, for example by DecryptKeys, are wiped by the reset.
        /// </summary>
        internal static bool ErrorEncountered = false;

        /// <summary>
        /// Folder that files from the "Copy to eEntrprs" module folder are copied into. It is also
        /// compared with, and stored as, the AppPath registry value.
        /// </summary>
        internal static String DynamicsInstallationDirectory = "";
        /// <summary>
        /// When true, SetModules marks every module registered and CompleteInstall leaves the
        /// stored registration details untouched.
        /// </summary>
        internal static bool InternalInstallation = false;
        /// <summary>
        /// Root folder of the installer's own files; every script path is built beneath its Modules
        /// subfolder.
        /// </summary>
        internal static string InstallStructurePath = "";

        /// <summary>
        /// Dotted versions such as "10.2.7". InstallVersion comes from the caller of GetVersions,
        /// and InstalledVersion comes from DataAccess for an existing install.
        /// </summary>
        internal static string InstallVersion = "";
        internal static string InstalledVersion = "";

        /// <summary>
        /// Both versions are packed by ExtendVersion into one comparable integer, so 10.2.7 becomes
        /// 100207. Both stay 0 on a new install.
        /// </summary>
        internal static int ExtendedInstallerVersion = 0;
        internal static int ExtendedInstalledVersion = 0;
        /// <summary>
        /// Kept in DataAccess, so this class and DataAccess always read the same flag.
        /// </summary>
        internal static bool NewInstall { get { return DataAccess.NewInstall; } set { DataAccess.NewInstall = value; } }
        /// <summary>
        /// While true, IsModuleRegistered reports every module as registered when no company is
        /// chosen or the chosen company is a test company, before any key is read.
        /// </summary>
        internal static bool NoRegKeys = true;

        /// <summary>
        /// Together with the user count these feed GetComp and GetNumber. They must hold the values
        /// the keys were issued for before DecryptKeys runs, or every key decodes differently.
        /// </summary>
        internal static string RegistrationCompanyName = "";
        internal static int RegistrationNumberOfUsers = 0;

        /// <summary>
        /// Five keys, one per position; DecryptKeys decodes key i with line number i + 1.
        /// </summary>
        internal static string[] EncryptedRegistrationKeys = new String[] { "", "", "", "", "" };
        /// <summary>
        /// Filled by DecryptKeys. Entries stay null until then, and IsModuleRegistered treats a
        /// null entry as not registered.
        /// </summary>
        internal static string[] DecryptedRegistrationKeys = new String[5];

        /// <summary>
        /// Set by SetModulesCurrentState when the chosen company has no installed-module rows;
        /// Install then puts module 00 into that company only.
        /// </summary>
        internal static bool NewInstallToSelectedCompany = false;

        /// <summary>
        /// Target company for most database work. SetModulesCurrentState and UpdateCompany
        /// overwrite it, so after Update its value depends on the last of those calls.
        /// </summary>
        internal static string InstallToCompany = "";

        /// <summary>
        /// Null until SetModules runs; every method that loops over it throws
        /// NullReferenceException before then.
        /// </summary>
        internal static AlnonixModule[] AlnonixModules;

        internal static string SqlPassword;

        /// <summary>
        /// Result of DecryptKeys. Key1 to Key5 name the first key whose check digit fails. All
        /// means key 1 does not start with VALID, or key 2 does not start with the GetNumber code.
        /// The last two mean key 4 or key 5 decoded to 20 characters or fewer.
        /// </summary>
        internal enum KeyError
        {
            None,
            All,
            Key1,
            Key2,
            Key3,
            Key4,
            Key5,
            VersionNumberMissing,
            MinorVersionNumberMissing
        }

        /// <summary>
        /// Constructor default
        /// </summary>
        static Installer()
        {
            // Each event gets an empty handler here, so it is never null. The class raises its
            // events by calling them directly, which would throw NullReferenceException if no
            // handler were subscribed.
            OnCurrentActionChange += new CurrentActionHandler(Installer_OnCurrentActionChange);
            OnSubModuleStart += new SubModuleStartHandler(Installer_OnSubModuleStart);
            OnSubModuleEnd += new SubModuleEndEventHandler(Installer_OnSubModuleEnd);
            OnModuleEnd += new EventHandler(Installer_OnModuleEnd);
            OnRecreateProcessForUpdate += new EventHandler(Installer_OnRecreateProcessForUpdate);

            // Starts each run with an empty log. Because this runs in the static constructor, an
            // exception from creating or clearing the log surfaces as TypeInitializationException
            // on the first use of Installer.
            ClearEventLog();
            WriteEventLogNoError("Installation Starting");
        }

        /// <summary>
        /// Returns true if any module that was initially on has been switched off
        /// </summary>
        /// <returns></returns>
        internal static bool AnyModulesBeenSwitchedOff()
        {
            // Compares the state loaded by SetModulesCurrentState (InitiallyOn) with the user's
            // choice (FinallyOn). A module turned on in this session does not count.
            for (int i = 0; i < AlnonixModules.Length; i++)
            {
                if (!AlnonixModules[i].FinallyOn  && AlnonixModules[i].InitiallyOn)
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Returns the ids of the modules that the designated module is dependant on
        /// </summary>
        /// <param name="ModuleID"></param>
        /// <param name="IgnoreCheckedModules"></param>
        /// <returns></returns>
        internal static int[] CheckDependancies(int ModuleID, ArrayList IgnoreCheckedModules)
        {
            // Collects the direct dependencies and, recursively, theirs. The result can hold
            // duplicates, and it is null rather than empty when nothing is found. A nested call
            // that finds nothing therefore returns null, AddRange throws on it, and the empty
            // catch swallows that, so the branch adds nothing more.
            ArrayList Dependancies = new ArrayList();

            for (int l = 0; l < AlnonixModules.Length; l++)
            {
                if (ModuleID == AlnonixModules[l].ModuleID)
                {
                    if (AlnonixModules[l].Dependancies != null)
                    {
                        for (int i = 0; i < AlnonixModules[l].Dependancies.Length; i++)
                        {
                            if (IgnoreCheckedModules == null)
                            {
                                IgnoreCheckedModules = new ArrayList();
                            }
                            try
                            {
                                Dependancies.Add(AlnonixModules[l].Dependancies[i]);

                                // Found means not yet visited: recursion into a dependency is
                                // skipped when its ID is already in IgnoreCheckedModules. Only the
                                // current ModuleID is added to that list, and this stops cycles.
                                // If 1 depends on 2 and 2 depends on 1, CheckDependancies(1) adds
                                // 2, marks 1, recurses into 2, adds 1, sees 1 marked and stops,
                                // returning {2, 1}.
                                Boolean Found = true;
                                for (int n = 0; n < IgnoreCheckedModules.Count; n++)
                                {
                                    if ((int)IgnoreCheckedModules[n] == AlnonixModules[l].Dependancies[i])
                                    {
                                        Found = false;
                                        break;
                                    }
                                }
                                IgnoreCheckedModules.Add(ModuleID);

                                if (Found)
                                {
                                    Dependancies.AddRange(CheckDependancies(AlnonixModules[l].Dependancies[i], IgnoreCheckedModules));
                                }
                            }
                            catch (Exception e) { }
                        }
                    }
                }
            }

            // Callers must check for null, because an empty result is returned as null.
            return (Dependancies.Count <= 0) ? null : (int[])Dependancies.ToArray(typeof(int));
        }

        /// <summary>
        /// Creates the source together with a log of the same name, so entries go to their own log
        /// rather than to Application.
        /// </summary>
        private static void CheckEventSource()
        {
            if (!EventLog.SourceExists("AlmeNix"))
            {
                EventLog.CreateEventSource("AlmeNix", "AlmeNix");
            }
        }

        /// <summary>
        /// Called once from the static constructor; Clear removes the entries of earlier runs.
        /// </summary>
        private static void ClearEventLog()
        {
            CheckEventSource();

            if (EventLog.Exists("AlmeNix"))
            {
                EventLog oEventLog = new EventLog("AlmeNix");

                try
                {
                    // Caps the log at 10240 KB (10 MB) and lets it overwrite old entries once
                    // full, so writes during a long install do not fail on a full log.
                    oEventLog.MaximumKilobytes = 10240;
                    oEventLog.ModifyOverflowPolicy(OverflowAction.OverwriteAsNeeded, 7);
                }
                catch (NotSupportedException e)
                {
                    // Mono's event logs have no size or overflow policy
                }
                try
                {
                    oEventLog.Clear();
                }
                finally
                {
                    // Disposes the log object whether or not Clear succeeded; an exception from
                    // Clear still propagates.
                    if (oEventLog != null) { oEventLog.Dispose(); oEventLog = null; }
                }
            }
        }

        

        /// <summary>
        /// Performs shared code between Updates and Installs
        /// </summary>
        /// <param name="UpdatedCompanies">Companies updated, if being called in update and null for install</param>
        private static void CompleteInstall(String[] UpdatedCompanies)
        {
            // Opens one progress unit, which the OnSubModuleEnd(1) and OnModuleEnd at the end of
            // this method close.
            OnSubModuleStart("System Procedures", "Dynamics and Company");

            // Copies only when the dictionary file's size or date, or the application path,
            // differs from what the registry recorded. After the copy, SetRegistryDictionaryInfo
            // stores the new values, so the next run with the same files skips it.
            if (DicChangeOrInstallLocChange())
            {
                WriteEventLogNoError("Dictionary changes or location found when comparing registry - copying to install directory");
                DirectoryInfo CopyToe = new DirectoryInfo(InstallStructurePath + "\\Modules\\Copy to eEntrprs");
                if (CopyToe.Exists)
                {
                    FileInfo[] files = CopyToe.GetFiles();
                    for (int i = 0; i < files.Length; i++)
                    {
                        // Source-control metadata (.scc) and hidden files are not copied.
                        if (files[i].Extension != ".scc" && (files[i].Attributes & FileAttributes.Hidden) == 0)
                        {
                            try
                            {
                                // GetAttributes throws when the target does not exist yet; that
                                // case is only logged as information, and the copy below still
                                // creates the file. Replace collapses the doubled backslash
                                // produced when DynamicsInstallationDirectory already ends with
                                // one.
                                FileAttributes attributes = File.GetAttributes((DynamicsInstallationDirectory + @"\" + files[i].Name).Replace(@"\\", @"\"));
                                if ((attributes & FileAttributes.ReadOnly) != 0)
                                {
                                    // Clears only the read-only bit, so that CopyTo with overwrite
                                    // can replace the file. Subtraction equals removing the flag
                                    // here because the bit is known to be set.
                                    attributes = (FileAttributes)(attributes - FileAttributes.ReadOnly);
                                    File.SetAttributes((DynamicsInstallationDirectory + @"\" + files[i].Name).Replace(@"\\", @"\"), attributes);
                                }
                            }
                            catch (Exception e)
                            {
                                WriteEventLogNoError(String.Format("Error setting attributes: {0} ", e.Message));
                            }
                            // Overwrites any existing file. A failure here is not caught: it
                            // leaves CompleteInstall and skips the grant and registration steps.
                            files[i].CopyTo((DynamicsInstallationDirectory + @"\" + files[i].Name).Replace(@"\\", @"\"), true);

                            // Write the dictionary changes to the registry
                            if (files[i].Name.ToUpper() == "ALNONIX.CNK")
                            {
                                // The registry records the size and time of the copy source, which
                                // is the same file DicChangeOrInstallLocChange measures on the
                                // next run.
                                SetRegistryDictionaryInfo(files[i].Length, files[i].LastWriteTime);
                            }
                        }
                    }
                }
            }

            OnCurrentActionChange("Binding defaults and Granting permissions to Dynamics tables");
            WriteEventLogNoError("Bind Defaults and Granting permissions to Dynamics tables");
            // Runs for the system database first, then either for each updated company on an
            // update or for InstallToCompany alone on an install.
            DataAccess.BindAndGrant(DataAccess.SystemDB);

            if (UpdatedCompanies != null)
            {
                for (int i = 0; i < UpdatedCompanies.Length; i++)
                {
                    WriteEventLogNoError(string.Format("Bind Defaults and Granting permissions to {0} tables", UpdatedCompanies[i]));
                    OnCurrentActionChange(string.Format("Binding defaults and Granting permissions to {0} tables", UpdatedCompanies[i]));
                    DataAccess.BindAndGrant(UpdatedCompanies[i]);
                }
            }
            else
            {
                WriteEventLogNoError(string.Format("Bind Defaults and Granting permissions to {0} tables", InstallToCompany));
                OnCurrentActionChange(string.Format("Binding defaults and Granting permissions to {0} tables", InstallToCompany));
                DataAccess.BindAndGrant(InstallToCompany);
            }

            // Expects InstallVersion as major.minor.build with each part fitting a 16-bit integer.
            // A shorter or larger value makes the conversion below throw, and the catch logs that
            // as an error.
            String[] Versions = InstallVersion.Split(new Char[] { '.' });

            // Internal installations keep whatever registration details the database already
            // holds.
            if (!InternalInstallation)
            {
                try
                {
                    OnCurrentActionChange("Updating Registration details");
                    DataAccess.UpdateRegistrationKeys(RegistrationCompanyName, RegistrationNumberOfUsers, EncryptedRegistrationKeys[0], EncryptedRegistrationKeys[1], EncryptedRegistrationKeys[2],
                                                        EncryptedRegistrationKeys[3], EncryptedRegistrationKeys[4], Convert.ToInt16(Versions[0]), Convert.ToInt16(Versions[1]), Convert.ToInt16(Versions[2]));
                }
                catch (Exception e)
                {
                    WriteEventLogError(String.Format("Error encountered updating registration key entries and installed build: {0}", e.Message));
                }
            }

            OnCurrentActionChange("Install Complete");
            OnSubModuleEnd(1);
            // Closes the unit opened at the top of this method.
            OnModuleEnd(null, null);
        }

        /// <summary>
        /// Reruns only the procedure, trigger and zDP scripts, because InstallModule with
        /// MajUpgrade true skips tables and data. It covers module 00 and then each module ever
        /// installed in the current company, into both the system database and InstallToCompany.
        /// SetModulesCurrentState must have loaded EverInstalled first.
        /// </summary>
        internal static void CreateZDPsTriggerProcs()
        {            
            // install module 0 first
            InstallModule("00", true);

            for (int i = 0; i < AlnonixModules.Length; i++)
            {
                if (AlnonixModules[i].EverInstalled)
                {
                    InstallModule(AlnonixModules[i].ModuleID.ToString("00"), true);
                }
            }
        }

        /// <summary>
        /// Decodes one key into capital letters and checks its final check digit. Each step reads
        /// either a two-digit number, taken as the value itself, or one capital letter, taken as
        /// its offset from A. It XORs that value with the step counter (starting at 1), MagicNumber
        /// and LineNumber, then appends the letter at that offset from A. Reading stops before the
        /// last character, which is the check digit.
        /// </summary>
        private static String DecryptKey(String KeyToDecrypt, int MagicNumber, int LineNumber)
        {
            String result = "";
            int TempNumber = 0;
            int pos = 0;
            int Counter = 1;

            Char[] chars = KeyToDecrypt.ToCharArray();
            // Got to minus 2 as the last char is the checkdigit which we arnt interested in at the moment.
            while (pos <= chars.Length - 2)
            {
                // Anything outside A-Z starts a two-digit number, so int.Parse throws on other
                // characters. Nothing here catches it, so the exception reaches the caller of
                // DecryptKeys.
                if (chars[pos] < 65 || chars[pos] > 90)
                {
                    // This char is between 0-9 so take next two chards to make up number and translate from there.
                    TempNumber = int.Parse(KeyToDecrypt.Substring(pos, 2)) ^ Counter ^ MagicNumber ^ LineNumber;
                    pos = pos + 2;
                }
                else
                {
                    // This char is a letter so just convert into numeric no need to take next number.
                    TempNumber = chars[pos] - 65 ^ (ushort)(Counter ^ MagicNumber ^ LineNumber);
                    pos = pos + 1;
                }
                Counter = Counter + 1;

                result += ((char)(TempNumber + 65)).ToString();
            }

            // Check digit: the character codes of every character except the last are summed, and
            // the last decimal digit of that sum must equal the key's last character. For "AB1",
            // 65 + 66 = 131 ends in 1, so the key passes; "AB7" would make the method return "!".
            TempNumber = 0;
            for (int i = 0; i < chars.Length - 1; i++)
            {
                TempNumber += chars[i];
            }
            if (TempNumber.ToString().Substring(TempNumber.ToString().Length - 1, 1) != KeyToDecrypt.Substring(KeyToDecrypt.Length - 1, 1))
            {
                // DecryptKeys tests for exactly this value to detect a failed check.
                result = "!";
            }

            return result;
        }

        /// <summary>
        /// Decodes all five keys, then checks the identity prefixes and strips them, leaving
        /// DecryptedRegistrationKeys in the form IsModuleRegistered reads. It logs and returns a
        /// KeyError at the first failure, and later keys are then not processed.
        /// </summary>
        internal static KeyError DecryptKeys()
        {
            WriteEventLogNoError("Decrypting Keys");
            // The magic number depends only on the registration company name and user count, so it
            // must be computed from the same values the keys were issued for.
            int MagicNumber = GetComp();
            // Stops at the first key whose check digit fails; later entries keep whatever they
            // held before.
            for (int i = 0; i < 5; i++)
            {
                DecryptedRegistrationKeys[i] = DecryptKey(EncryptedRegistrationKeys[i], MagicNumber, (i + 1));
                if (DecryptedRegistrationKeys[i] == "!")
                {
                    switch (i)
                    {
                        case 0:
                            return KeyError.Key1;
                        case 1:
                            return KeyError.Key2;
                        case 2:
                            return KeyError.Key3;
                        case 3:
                            return KeyError.Key4;
                        case 4:
                            return KeyError.Key5;
                    }
                }
            }

            // Both prefix checks need at least five decoded characters; a shorter key makes
            // Substring throw.
            if (DecryptedRegistrationKeys[0].Substring(0, 5) != "VALID")
            {
                WriteEventLogError("Problem: Company Name or Number of users doesnt match encrypted keys - !VALID");
                return KeyError.All;
            }
            else
            {
                if (DecryptedRegistrationKeys[1].Substring(0, 5) != GetNumber())
                {
                    WriteEventLogError("Problem: Company Name or Number of users doesnt match encrypted keys - !VALID");
                    return KeyError.All;
                }

                // Replace removes every occurrence, not just the prefix. What remains of keys 1
                // and 2 holds the per-module T flags that IsModuleRegistered indexes by ModuleID /
                // 5.
                DecryptedRegistrationKeys[0] = DecryptedRegistrationKeys[0].Replace("VALID", "");
                DecryptedRegistrationKeys[1] = DecryptedRegistrationKeys[1].Replace(GetNumber(), "");
                // Key 3 drops its first six characters only when it is longer than 20. Keys 4 and
                // 5 must be longer than 20, and each loses its first three characters.
                if (DecryptedRegistrationKeys[2].Length > 20)
                {
                    DecryptedRegistrationKeys[2] = DecryptedRegistrationKeys[2].Substring(6);
                }

                if (DecryptedRegistrationKeys[3].Length <= 20)
                {
                    WriteEventLogError("Problem: Version number couldn't be located in Key4");
                    return KeyError.VersionNumberMissing;
                }
                DecryptedRegistrationKeys[3] = DecryptedRegistrationKeys[3].Substring(3);

                if (DecryptedRegistrationKeys[4].Length <= 20)
                {
                    WriteEventLogError("Problem: Minor version number couldn't be located in Key5");
                    return KeyError.MinorVersionNumberMissing;
                }
                DecryptedRegistrationKeys[4] = DecryptedRegistrationKeys[4].Substring(3);
            }
            WriteEventLogNoError("Keys Validated Sucessfully");
            return KeyError.None;
        }

        /// <summary>
        /// Returns the ids of the modules that are dependant on the designated module
        /// </summary>
        /// <param name="ModuleID"></param>
        /// <param name="IgnoreCheckedModules"></param>
        /// <returns></returns>
        internal static int[] DependantOn(int ModuleID, ArrayList IgnoreCheckedModules)
        {
            // Finds the modules that list ModuleID among their dependencies, then recursively the
            // modules that depend on those. Unlike CheckDependancies it returns an empty array,
            // never null, when nothing depends on ModuleID. The result can contain duplicates.
            ArrayList DepandantModules = new ArrayList();

            for (int l = 0; l < AlnonixModules.Length; l++)
            {
                if (AlnonixModules[l].Dependancies != null)
                {
                    for (int i = 0; i < AlnonixModules[l].Dependancies.Length; i++)
                    {
                        if (IgnoreCheckedModules == null)
                            IgnoreCheckedModules = new ArrayList();

                        if (AlnonixModules[l].Dependancies[i] == ModuleID)
                        {
                            DepandantModules.Add(AlnonixModules[l].ModuleID);

                            // Recursion into the dependent module is skipped once ModuleID is
                            // already in IgnoreCheckedModules, which collects every dependent
                            // visited. With 1 depending on 2 and 2 depending on 1, DependantOn(1)
                            // adds 2, marks 2, recurses and adds 1, then finds 2 marked and stops:
                            // the result is {2, 1}.
                            Boolean Found = true;
                            for (int n = 0; n < IgnoreCheckedModules.Count; n++)
                            {
                                if ((int)IgnoreCheckedModules[n] == AlnonixModules[l].Dependancies[i])
                                {
                                    Found = false;
                                    break;
                                }
                            }
                            IgnoreCheckedModules.Add(AlnonixModules[l].ModuleID);

                            try
                            {
                                if (Found)
                                {
                                    DepandantModules.AddRange(DependantOn(AlnonixModules[l].ModuleID, IgnoreCheckedModules));
                                }
                            }
                            catch (Exception e) { }
                        }
                    }
                }
            }

            return (DepandantModules == null) ? null : (int[])DepandantModules.ToArray(typeof(int));
        }

        /// <summary>
        /// Returns true if the dictionary has changed since the last recorded time.
        /// </summary>
        /// <returns></returns>
        internal static bool DicChangeOrInstallLocChange()
        {
            // OpenSubKey returns null when the key is missing, and each GetValue below then
            // throws. The empty catches keep the defaults 0, MinValue and "", so a machine with no
            // record reports a change whenever the dictionary file exists.
            RegistryKey AlnonixRegKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Trinity\\Alnonix", true);

            Int64 StoredDicSize = 0;
            try
            {
                // Convert.ToInt32 throws for stored sizes above Int32.MaxValue, which leaves the
                // default of 0.
                StoredDicSize = Convert.ToInt32(AlnonixRegKey.GetValue("AlnonixCNKSize", 0));
            }
            catch (Exception e)
            { }

            DateTime StoredDicDate = DateTime.MinValue;
            try
            {
                StoredDicDate = Convert.ToDateTime(AlnonixRegKey.GetValue("AlnonixCNKDate", DateTime.MinValue));
            }
            catch (Exception e)
            { }
            String StoredAppPath = "";
            try
            {
                StoredAppPath = AlnonixRegKey.GetValue("AppPath", "").ToString();
            }
            catch (System.Exception e)
            { }
            if (AlnonixRegKey != null) AlnonixRegKey.Close();

            // A missing dictionary file means there is nothing to copy, so no change is reported.
            FileInfo DicFile = new FileInfo(InstallStructurePath + @"\modules\Copy to eEntrprs\Alnonix.cnk");

            if (!DicFile.Exists)
            {
                return false;
            }
            if (StoredDicSize != DicFile.Length)
            {
                return true;
            }
            // Dates are compared through their ToString() forms, so differences below one second
            // are ignored.
            if (StoredDicDate.ToString() != DicFile.LastWriteTime.ToString())
            {
                return true;
            }
            if (StoredAppPath != DynamicsInstallationDirectory)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs MajUpgrd.sql against InstallToCompany and then against the system database, each as
        /// one progress unit. A missing file does nothing. A failure in the first run skips the
        /// second and is logged as an error.
        /// </summary>
        internal static void DropAllProcedures()
        {
            FileInfo file = new FileInfo(string.Format(@"{0}\Modules\MajUpgrd.sql", InstallStructurePath));

            if (file.Exists)
            {
                try
                {
                    String Text = File.ReadAllText(file.FullName);

                    OnSubModuleStart("Drop Procedures", InstallToCompany);
                    DataAccess.WriteSQL(Text, InstallToCompany);
                    OnSubModuleEnd(1);

                    OnSubModuleStart("Drop Procedures", DataAccess.SystemDB);
                    DataAccess.WriteSQL(Text, DataAccess.SystemDB);
                    OnSubModuleEnd(1);
                }
                catch (Exception e)
                {
                    WriteEventLogError(String.Format("An error occurred dropping procedures Company:{0} - Exception: {1} Stack:{2}", InstallToCompany, e.Message, e.StackTrace));
                }
            }
        }
        
        /// <summary>
        /// Pads each part to at least two digits and joins them: {"10","2","7"} gives "100207" and
        /// {"9","5","0"} gives "090500". A part above 99 yields three digits and shifts the later
        /// parts, so comparing results as numbers needs every part in 0-99.
        /// </summary>
        internal static string ExtendVersion(string[] Version)
        {
            System.Text.StringBuilder result = new System.Text.StringBuilder();
            for (int i = 0; i < Version.Length; i++)
            {
                int VersionNumber = Convert.ToInt32(Version[i]);
                result.Append(VersionNumber.ToString("00"));
            }

            return result.ToString();
        }
        /// <summary>
        /// Returns the magic number for the key
        /// </summary>
        /// <returns></returns>
        private static int GetComp()
        {
            // Adds each character code of the trimmed name times the trimmed length, then the user
            // count. While the total exceeds 26, it is replaced by the sum of each adjacent digit
            // pair. Example: "AB" with 10 users gives (65 + 66) x 2 + 10 = 272, and the digits
            // 2,7,2 give (2+7) + (7+2) = 18, which is returned.
            int i;
            long Total = 0, Comp = 0;
            char[] Letters = RegistrationCompanyName.Trim().ToCharArray();
            for (i = 0; i < Letters.Length; i++)
                Comp = Comp + ((ushort)Letters[i] * (ushort)(RegistrationCompanyName.Trim().Length));
            Comp = Comp + RegistrationNumberOfUsers;

            while (Comp > 26)
            {
                Total = 0;
                for (i = 0; i < Comp.ToString().Length - 1; i++)
                    Total = Total + Convert.ToInt32(Comp.ToString().Substring(i, 1)) + Convert.ToInt32((Comp.ToString().Substring(i + 1, 1)));
                Comp = Total;
            }

            return (int)Comp;
        }

        /// <summary>
        /// Returns null, after logging an error, when DataAccess throws.
        /// </summary>
        internal static string[] GetCompaniesWhereAlnonixInstalled()
        {
            string[] result = null;
            try
            {
                result = DataAccess.GetCompaniesWithAlnonix();
            }
            catch (Exception e)
            {
                WriteEventLogError(String.Format("Error retrieving a list of companies where Trinity is installed: {0}", e.Message)); 
            }
            return result;
        }

        /// <summary>
        /// Gets the installation path of dynamics from the registry
        /// </summary>
        /// <returns></returns>
        internal static String GetInstallPath()
        {
            // Prefers AppPath under the installer's own registry key and falls back to the AppPath
            // of the second setup key. It returns "" when that fallback key is missing. A fallback
            // key without AppPath makes ToString throw, and the catch also turns that into "".
            try { 
                RegistryKey AlnonixRegKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Trinity\Alnonix");

                if (AlnonixRegKey == null || AlnonixRegKey.GetValue("AppPath") == null)
                {
                    AlnonixRegKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Business Solutions\Great Plains\DEFAULT\SETUP");
                    return (AlnonixRegKey == null) ? "" : AlnonixRegKey.GetValue("AppPath").ToString();
                }
                return AlnonixRegKey.GetValue("AppPath").ToString();
            }catch(Exception e){
                return "";
            }
        }

        /// <summary>
        /// Returns the name of the module using the module Id.  This is the text that will be displayed in the UI
        /// </summary>
        /// <param name="ModuleID"></param>
        /// <returns></returns>
        internal static String GetModuleName(int ModuleID)
        {
            // ID 0 maps to "System" without searching AlnonixModules; InstallEntity uses this for
            // module 00's progress text. Unknown IDs give "NOT FOUND".
            if (ModuleID == 0)
                return "System";

            for (int i = 0; i < AlnonixModules.Length; i++)
            {
                if (ModuleID == AlnonixModules[i].ModuleID)
                {
                    return AlnonixModules[i].ModuleName;
                }
            }

            return "NOT FOUND";
        }

        /// <summary>
        /// Returns the module code.  Not to be used for anything other than observation upon install
        /// </summary>
        /// <returns></returns>
        private static String GetNumber()
        {
            // Sums the ASCII bytes of the untrimmed company name, adds the user count, pads to
            // five digits and maps each digit d to the letter A + d. Example: "AB" with 10 users
            // gives 65 + 66 + 10 = 141, then "00141", then "AABEB". Non-ASCII characters count as
            // "?" (63), and a total above 99999 keeps only its first five digits.
            int Total = 0;

            System.Text.StringBuilder Result = new System.Text.StringBuilder();
            byte[] Characters = System.Text.Encoding.ASCII.GetBytes(RegistrationCompanyName);

            for (int i = 0; i < Characters.Length; i++)
            {
                Total = Total + Characters[i];
            }

            Total = Total + RegistrationNumberOfUsers;
            string StringTotal = Total.ToString("00000");

            for (int i = 0; i < 5; i++)
            {
                Result.Append((char)(65 + Convert.ToInt32(StringTotal.Substring(i, 1))));
            }

            return Result.ToString();
        }
        
        /// <summary>
        /// Returns a list of SQL ODBC drivers on the machine
        /// </summary>
        /// <returns></returns>
        internal static String[] GetSQLODBCDrivers()
        {
            // Lists data source names, not drivers: each value under this key is a data source
            // whose data names its driver. A source is kept when that driver text contains "SQL",
            // case-sensitive. Returns null when the key is missing, has no values, or has no
            // match; only the last case is logged.
            RegistryKey DataSourcesKey = Registry.LocalMachine.OpenSubKey(@"Software\ODBC\ODBC.INI\ODBC Data Sources");
            if (DataSourcesKey == null)
            {
                return null;
            }

            if (DataSourcesKey.ValueCount == 0)
                return null;
            String[] Names = DataSourcesKey.GetValueNames();


            ArrayList Drivers = new ArrayList();
            for (int i = 0; i < DataSourcesKey.ValueCount; i++)
            {
                try
                {
                    // A value whose data is null makes ToString throw, and the empty catch skips
                    // that entry.
                    if (DataSourcesKey.GetValue(Names[i]).ToString().Contains("SQL"))
                    {
                        Drivers.Add(Names[i].ToString());
                    }
                }
                catch (Exception e)
                {
                }
            }

            if (Drivers.Count == 0)
            {
                WriteEventLogError("Problem: No SQL ODBC Drivers could be located in the Registry");
                return null;
            }

            return (String[])Drivers.ToArray(typeof(string));
        }

        internal static void GetVersions(String InstallerVersion)
        {
            // InstallVersion must be set before SetExtendedVersionNumbers reads it. NewInstall is
            // read after GetSQLVersionAndKeys, so whatever that call leaves in DataAccess decides
            // both branches below.
            InstallVersion = InstallerVersion;
            
            DataAccess.GetSQLVersionAndKeys();

            if (!NewInstall)
            {
                // Registration details come from the database only for an existing install; on a
                // new install the static fields keep their current values.
                RegistrationCompanyName = DataAccess.AlnonixCompanyName;
                RegistrationNumberOfUsers = DataAccess.AlnonixNumberOfUsers;
                EncryptedRegistrationKeys = DataAccess.EncryptedAlnonixRegKeys;
                InstalledVersion = DataAccess.AlnonixSQLVersion;
            }
            else
            {
                WriteEventLogNoError("New Installation detected");
            }

            if (!NewInstall)
            {
                SetExtendedVersionNumbers();
            }
            else
            {
                ExtendedInstallerVersion = 0;
                ExtendedInstalledVersion = 0;
            }
        }
        
        /// <summary>
        /// Reads the EverInstalled flag last loaded by SetModulesCurrentState, or the union that
        /// Update writes before its system-database pass. Unknown IDs give false.
        /// </summary>
        internal static Boolean HasModuleEverBeenOn(int ModuleID)
        {
            for (int i = 0; i < AlnonixModules.Length; i++)
            {
                if (AlnonixModules[i].ModuleID == ModuleID)
                {
                    return AlnonixModules[i].EverInstalled;
                }
            }

            return false;
        }
        
        /// <summary>
        /// True when any module's choice differs from the loaded state, in either direction.
        /// </summary>
        internal static Boolean HasSomethingChangedThatNeedsUpdating()
        {
            for (int i = 0; i < AlnonixModules.Length; i++)
            {
                if (AlnonixModules[i].InitiallyOn != AlnonixModules[i].FinallyOn)
                {
                    return true;
                }
            }

            return false;
        }
        internal static void Install()
        {
            // Install order: SQL messages and module 00 for a brand-new install, or module 00 into
            // the company alone when only this company is new. Then come the newly chosen modules,
            // then CompleteInstall, and finally the installed-module table.
            ErrorEncountered = false;
            OnSubModuleStart("SQL Messages", DataAccess.SystemDB);
            if (NewInstall)
            {
                InstallSQLMessages();
                InstallModule("00", false);
                // Cleared only after module 00 is installed, because InstallDynamics installs
                // module 00 into the system database only while NewInstall is still true.
                NewInstall = false;
                DataAccess.NewInstall = false;
                NewInstallToSelectedCompany = false;
            }
            else
            {
                if (NewInstallToSelectedCompany)
                {
                    WriteEventLogNoError("Installing Module 00 To Company only - already installed Dynamics");
                    // Closes the SQL messages unit without work. OnSubModuleEnd(5) stands for the
                    // five system-database steps of module 00 that are not run in this branch.
                    OnSubModuleEnd(1);
                    OnModuleEnd(null, null);
                    OnSubModuleEnd(5);
                    InstallCompany("00", false);
                    NewInstallToSelectedCompany = false;
                    OnModuleEnd(null, null);

                }
                else
                {
                    WriteEventLogNoError("No messages written and no dynamics install - Existing install");
                    // Existing company: closes the messages unit and reports module 00 as
                    // finished, with 10 steps covering its five system-database and five company
                    // steps.
                    OnSubModuleEnd(1);
                    OnModuleEnd(null, null);

                    OnSubModuleEnd(10);
                    OnModuleEnd(null, null);
                }
            }

            for (int i = 0; i < AlnonixModules.Length; i++)
            {
                // A module is installed only when the user turned it on in this session and it was
                // never installed in this company before; every other module just reports its end.
                // A module installed earlier, switched off and now switched back on is therefore
                // not installed again here.
                if (AlnonixModules[i].InitiallyOn == AlnonixModules[i].FinallyOn || !AlnonixModules[i].FinallyOn || AlnonixModules[i].EverInstalled)
                {
                    OnModuleEnd(null, null);
                    continue;
                }

                InstallModule(AlnonixModules[i].ModuleID.ToString("00"), false);
            }

            // With null, CompleteInstall binds and grants for InstallToCompany only.
            CompleteInstall(null);

            OnCurrentActionChange("Updating Installation tables");
            // Passes the whole module array, with its final states, for InstallToCompany.
            DataAccess.UpdateInstallTables(InstallToCompany, AlnonixModules);
        }
        
        /// <summary>
        /// Runs a module's scripts against InstallToCompany. In a major upgrade only procedures,
        /// triggers and zDP procedures rerun, after one extra progress step, for 4 steps in all.
        /// Otherwise tables, procedures, triggers, zDP procedures and data run in that order.
        /// </summary>
        private static void InstallCompany(string ModuleID, bool MajUpgrade)
        {
            if (MajUpgrade)
            {
                OnSubModuleEnd(1);
                InstallEntity(ModuleID, InstallToCompany, InstallType.Procs, null);
                InstallEntity(ModuleID, InstallToCompany, InstallType.Triggers, null);
                InstallEntity(ModuleID, InstallToCompany, InstallType.Zdps, null);
            }
            else
            {
                if (!(ModuleID == "00" && NewInstallToSelectedCompany) &&
                    ModuleID == "M00")
                {
                    // The skip path raises 5 steps, matching the five InstallEntity calls it
                    // replaces.
                    OnSubModuleEnd(5);
                    return;
                }
                InstallEntity(ModuleID, InstallToCompany, InstallType.Tables, null);
                InstallEntity(ModuleID, InstallToCompany, InstallType.Procs, null);
                InstallEntity(ModuleID, InstallToCompany, InstallType.Triggers, null);
                InstallEntity(ModuleID, InstallToCompany, InstallType.Zdps, null);
                InstallEntity(ModuleID, InstallToCompany, InstallType.Data, null);
                OnCurrentActionChange("Updating Installation tables");
            }
        }

        /// <summary>
        /// Same sequence as InstallCompany, but against DataAccess.SystemDB. In normal mode the
        /// system database is skipped, raising 5 steps, for module 00 unless this is a new install,
        /// and for any other module already installed in another company.
        /// </summary>
        private static void InstallDynamics(string ModuleID, bool MajUpgrade)
        {
            if (MajUpgrade)
            {
                OnSubModuleEnd(1);
                InstallEntity(ModuleID, DataAccess.SystemDB, InstallType.Procs, null);
                InstallEntity(ModuleID, DataAccess.SystemDB, InstallType.Triggers, null);
                InstallEntity(ModuleID, DataAccess.SystemDB, InstallType.Zdps, null);
            }
            else
            {
                if (!(ModuleID == "00" && NewInstall) &&
                    (ModuleID == "00" || DataAccess.IsInstalledInOtherCompany(Convert.ToInt16(ModuleID.Replace("M", "")), InstallToCompany)))
                {
                    // Example: "00" with NewInstall true is installed and "00" otherwise is
                    // skipped; "03" is installed only when IsInstalledInOtherCompany(3,
                    // InstallToCompany) is false. Replace("M","") lets IDs written like "M03"
                    // convert as well.
                    if (ModuleID != "00" && DataAccess.IsInstalledInOtherCompany(Convert.ToInt16(ModuleID.Replace("M", "")), InstallToCompany))
                        WriteEventLogNoError(String.Format("Not performing install to DYNAMICS for M{0} - Already installed in another company", ModuleID));
                    OnSubModuleEnd(5);
                    return;
                }
                InstallEntity(ModuleID, DataAccess.SystemDB, InstallType.Tables, null);
                InstallEntity(ModuleID, DataAccess.SystemDB, InstallType.Procs, null);
                InstallEntity(ModuleID, DataAccess.SystemDB, InstallType.Triggers, null);
                InstallEntity(ModuleID, DataAccess.SystemDB, InstallType.Zdps, null);
                InstallEntity(ModuleID, DataAccess.SystemDB, InstallType.Data, null);
            }
        }

        /// <summary>
        /// Selects the script subfolder InstallEntity reads: TCSTables, TCSProcedures,
        /// zDPProcedures, CreateData or TCSTriggers.
        /// </summary>
        private enum InstallType { Tables, Procs, Zdps, Data, Triggers};

        /// <summary>
        /// Runs every script file in one subfolder against Company. With root C:\Setup, module
        /// "03", a company database and Procs, the folder is
        /// C:\Setup\Modules\M03\Company\TCSProcedures. With UpdateVersion "10.2.0" it becomes
        /// C:\Setup\Modules\Upgrade\10.2.0\M03\Company\TCSProcedures.
        /// </summary>
        private static void InstallEntity(String ModuleID, String Company, InstallType InstType, String UpdateVersion)
        {
            String PerformRoot = "";
            String Word = "";
            if (UpdateVersion == null || UpdateVersion.Length == 0)
            {
                PerformRoot = InstallStructurePath + @"\Modules\M";
                Word = "Installing";
            }
            else
            {
                PerformRoot = InstallStructurePath + @"\Modules\Upgrade\" + UpdateVersion + @"\M";
                Word = "Updating";
            }
            if (UpdateVersion == null || UpdateVersion.Length == 0)
            {
                // ModuleID is converted before the try, so a non-numeric ID throws without the
                // closing OnSubModuleEnd.
                OnSubModuleStart(GetModuleName(Convert.ToInt16(ModuleID)), Company);
            }
            else
            {
                OnSubModuleStart(GetModuleName(Convert.ToInt16(ModuleID)), "V" + UpdateVersion + " " + Company);
            }

            try
            {
                String WorkingDirectory = "";
                switch (InstType)
                {
                    case InstallType.Tables:
                        // The system database is recognised by a case-insensitive name match. Its
                        // scripts come from the Dynamics folder, and scripts for any other
                        // database come from the Company folder.
                        WorkingDirectory = PerformRoot + ModuleID + ((Company.ToUpper() == DataAccess.SystemDB.ToUpper()) ? @"\Dynamics" : @"\Company") + @"\TCSTables";
                        WriteEventLogNoError(String.Format("{1} Tables for M{0}", ModuleID, Word));
                        break;
                    case InstallType.Procs:
                        WorkingDirectory = PerformRoot + ModuleID + ((Company.ToUpper() == DataAccess.SystemDB.ToUpper()) ? @"\Dynamics" : @"\Company") + @"\TCSProcedures";
                        WriteEventLogNoError(String.Format("{1} Procedures for M{0}", ModuleID, Word));
                        break;
                    case InstallType.Zdps:
                        WorkingDirectory = PerformRoot + ModuleID + ((Company.ToUpper() == DataAccess.SystemDB.ToUpper()) ? @"\Dynamics" : @"\Company") + @"\zDPProcedures";
                        WriteEventLogNoError(String.Format("{1} Zdp's for M{0}", ModuleID, Word));
                        break;
                    case InstallType.Data:
                        WorkingDirectory = PerformRoot + ModuleID + ((Company.ToUpper() == DataAccess.SystemDB.ToUpper()) ? @"\Dynamics" : @"\Company") + @"\CreateData";
                        WriteEventLogNoError(String.Format("{1} Data for M{0}", ModuleID, Word));
                        break;
                    case InstallType.Triggers:
                        WorkingDirectory = PerformRoot + ModuleID + ((Company.ToUpper() == DataAccess.SystemDB.ToUpper()) ? @"\Dynamics" : @"\Company") + @"\TCSTriggers";
                        WriteEventLogNoError(String.Format("{1} Triggers for M{0}", ModuleID, Word));
                        break;
                }

                DirectoryInfo EntityDirectory = new DirectoryInfo(WorkingDirectory);
                // A missing folder is only logged as information and does not set
                // ErrorEncountered.
                if (EntityDirectory.Exists)
                {
                    // Files run in the order GetFiles returns them; no sorting is done here.
                    FileInfo[] files = EntityDirectory.GetFiles();

                    for (int i = 0; i < files.Length; i++)
                    {
                        try
                        {
                            // Each file is read whole and handed to WriteSQL as one text. A
                            // failing file is logged as an error, and the remaining files still
                            // run.
                            if (files[i].Extension != ".scc" && (files[i].Attributes & FileAttributes.Hidden) == 0)
                            {
                                OnCurrentActionChange(files[i].FullName);
                                WriteEventLogNoError(String.Format("Processing File: {0}", files[i].FullName));
                                StreamReader Source = new StreamReader(files[i].OpenRead());
                                String Text = Source.ReadToEnd();
                                Source.Close();

                                // The system database name written into the scripts, both as a
                                // DYNAMICS. prefix and as [DYNAMICS], is replaced by the
                                // DataAccess.SystemDB name. The match is case-sensitive.
                                Text = Text.Replace("DYNAMICS.", DataAccess.SystemDB.Trim() + ".");
                                Text = Text.Replace("[DYNAMICS]", "[" + DataAccess.SystemDB.Trim() + "]");

                                DataAccess.WriteSQL(Text, Company);
                            }
                        }
                        catch (Exception e)
                        {
                            WriteEventLogError(string.Format("Error installing Module {0} in {1}, file {2}: {3}", ModuleID, Company, files[i].FullName, e.Message));
                        }
                    }
                }
                else
                {
                    WriteEventLogNoError(String.Format("Unable to locate installation directory {0}", WorkingDirectory));
                }
            }
            finally
            {
                // Exactly one progress step per call, even when the folder is missing or files
                // fail.
                OnSubModuleEnd(1);
            }
        }
        /// <summary>
        /// Empty handler subscribed by the static constructor so that raising the event never meets
        /// a null delegate.
        /// </summary>
        private static void Installer_OnCurrentActionChange(string Text)
        {
            ;
        }

        private static void Installer_OnModuleEnd(object sender, EventArgs e)
        {
            ;
        }

        private static void Installer_OnRecreateProcessForUpdate(object sender, EventArgs e)
        {
        }

        private static void Installer_OnSubModuleEnd(int ModulesComplete)
        {
            ;
        }

        private static void Installer_OnSubModuleStart(string ModuleName, string Company)
        {
        }

        /// <summary>
        /// System database first, then InstallToCompany. OnModuleEnd fires once per module even
        /// when either part throws, and the exception still propagates.
        /// </summary>
        private static void InstallModule(String ModuleID, bool MajUpgrade)
        {
            try
            {
                InstallDynamics(ModuleID, MajUpgrade);
                InstallCompany(ModuleID, MajUpgrade);
            }
            finally
            {
                OnModuleEnd(null, null);
            }
        }

        /// <summary>
        /// Runs the message script against MASTER. The file is opened outside the try, so a missing
        /// script throws without the end events. A database failure is logged, and the end events
        /// still fire.
        /// </summary>
        private static void InstallSQLMessages()
        {
            StreamReader Source = new StreamReader(InstallStructurePath + @"\Modules\MSTR\Add Messages.sql");
            String Text = Source.ReadToEnd();
            Source.Close();
            try
            {
                DataAccess.WriteSQL(Text, "MASTER");
            }
            catch (Exception e)
            {
                WriteEventLogError(String.Format("Error writing the SQL messages to MASTER: {0}", e.Message));
            }
            finally
            {
                OnSubModuleEnd(1);
                OnModuleEnd(null, null);
            }
        }

        /// <summary>
        /// Reports the user's final choice, not the loaded state; unknown IDs give false.
        /// </summary>
        internal static Boolean IsModuleOn(int ModuleID)
        {
            for (int i = 0; i < AlnonixModules.Length; i++)
            {
                if (AlnonixModules[i].ModuleID == ModuleID)
                {
                    return AlnonixModules[i].FinallyOn;
                }
            }

            return false;
        }

        internal static Boolean IsModuleRegistered(int ModuleID)
        {
            if (NoRegKeys && (InstallToCompany.Trim().Length == 0 || DataAccess.IsTestCompany(InstallToCompany.Trim())))
            {
                return true;
            }

            // The key is picked by ModuleID mod 5: remainder 1 uses DecryptedRegistrationKeys[0],
            // and so on up to remainder 0, which uses [4]. The flag character sits at ModuleID /
            // 5, minus one for [4], and the module counts as registered only when that character
            // is "T". Example: module 11 checks character 2 of [0], module 10 character 1 of [4],
            // module 100 character 19 of [4]. IDs outside 1-100 give false.
            switch (ModuleID)
            {
                case 1:
                case 6:
                case 11:
                case 16:
                case 21:
                case 26:
                case 31:
                case 36:
                case 41:
                case 46:
                case 51:
                case 56:
                case 61:
                case 66:
                case 71:
                case 76:
                case 81:
                case 86:
                case 91:
                case 96:
                    if (DecryptedRegistrationKeys[0] == null)
                        return false;

                    // A decoded key shorter than the needed position makes Substring throw.
                    if (DecryptedRegistrationKeys[0].Substring(ModuleID / 5, 1) != "T")
                        return false;
                    
                    return true;
                case 2:
                case 7:
                case 12:
                case 17:
                case 22:
                case 27:
                case 32:
                case 37:
                case 42:
                case 47:
                case 52:
                case 57:
                case 62:
                case 67:
                case 72:
                case 77:
                case 82:
                case 87:
                case 92:
                case 97:
                    if (DecryptedRegistrationKeys[1] == null)
                        return false;

                    if (DecryptedRegistrationKeys[1].Substring(ModuleID / 5, 1) != "T")
                        return false;

                    return true;
                case 3:
                case 8:
                case 13:
                case 18:
                case 23:
                case 28:
                case 33:
                case 38:
                case 43:
                case 48:
                case 53:
                case 58:
                case 63:
                case 68:
                case 73:
                case 78:
                case 83:
                case 88:
                case 93:
                case 98:
                    if (DecryptedRegistrationKeys[2] == null)
                        return false;

                    if (DecryptedRegistrationKeys[2].Substring(ModuleID / 5, 1) != "T")
                        return false;
                    
                    return true;
                case 4:
                case 9:
                case 14:
                case 19:
                case 24:
                case 29:
                case 34:
                case 39:
                case 44:
                case 49:
                case 54:
                case 59:
                case 64:
                case 69:
                case 74:
                case 79:
                case 84:
                case 89:
                case 94:
                case 99:
                    if (DecryptedRegistrationKeys[3] == null)
                        return false;

                    if (DecryptedRegistrationKeys[3].Substring(ModuleID / 5, 1) != "T")
                        return false;
                    
                    return true;
                case 5:
                case 10:
                case 15:
                case 20:
                case 25:
                case 30:
                case 35:
                case 40:
                case 45:
                case 50:
                case 55:
                case 60:
                case 65:
                case 70:
                case 75:
                case 80:
                case 85:
                case 90:
                case 95:
                case 100:
                    if (DecryptedRegistrationKeys[4] == null)
                        return false;
                    
                    if (DecryptedRegistrationKeys[4].Substring((ModuleID / 5) - 1, 1) != "T")
                        return false;
                    
                    return true;
            }

            return false;
        }

        internal static Boolean IsWithinUpgradePath(String EarlistUpgradeVersion)
        {
            // Compares the packed earliest supported version with the packed installed one.
            // Earliest "9.5.0" (90500) passes against installed 10.2.7 (100207) and fails against
            // 8.0.0 (80000). On a new install ExtendedInstalledVersion is 0, so any earliest
            // version above 0.0.0 fails.
            if (Convert.ToInt32(ExtendVersion(EarlistUpgradeVersion.Split(new Char[] { '.' }))) > ExtendedInstalledVersion)
            {
                WriteEventLogError("Problem: Current Version not within the upgrade path for this version of the software");
                return false;
            }
            WriteEventLogNoError("Current version is within upgrade path");
            return true;
        }

        [Obsolete]
        internal static Boolean RemoveAlternatesFromSelectedCompany()
        {
            // Returns true unless DataAccess throws, in which case the error is logged and false
            // returned.
            try
            {
                WriteEventLogNoError(String.Format("Removing alternates from company {0}", InstallToCompany));
                DataAccess.RemoveAlternatesFromSelectedCompany(InstallToCompany);
                return true;
            }
            catch (Exception e)
            {
                WriteEventLogError(string.Format("An error occurred while removing all alternates from company {0} Exception:{1} stack:{2}", InstallToCompany, e.Message, e.StackTrace));
                return false;
            }
        }

        /// <summary>
        /// Runs Uninstall.sql against InstallToCompany and removes its install record; once no
        /// installation is left, the script also runs against the system database. A missing script
        /// returns true having done nothing, and any failure is logged and returns false.
        /// </summary>
        internal static Boolean RemoveCompany()
        {
            FileInfo file = new FileInfo(string.Format(@"{0}\Modules\Uninstall.sql", InstallStructurePath));

            if (file.Exists)
            {
                try
                {
                    String Text = File.ReadAllText(file.FullName);

                    DataAccess.WriteSQL(Text, InstallToCompany);
                    DataAccess.RemoveInstallRecord(InstallToCompany);

                    if (DataAccess.NumberOfInstallations() == 0)
                        DataAccess.WriteSQL(Text, DataAccess.SystemDB);

                    return true;
                }
                catch (Exception e)
                {
                    WriteEventLogError(string.Format("Error encountered Removing Company: {0} Exception: {1} Stack: {2}", InstallToCompany, e.Message, e.StackTrace));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Packs both versions with ExtendVersion. An empty InstalledVersion splits into one empty
        /// string, which Convert.ToInt32 would reject, so it is replaced by 0.0.0, giving 0.
        /// </summary>
        private static void SetExtendedVersionNumbers()
        {
            String[] instVersion = InstallVersion.Split(new Char[] { '.' });
            String[] instedVersion = InstalledVersion.Split(new Char[] { '.' });

            if (InstalledVersion == "")
                instedVersion = new String[] { "0", "0", "0" };

            ExtendedInstallerVersion = Convert.ToInt32(ExtendVersion(instVersion));
            ExtendedInstalledVersion = Convert.ToInt32(ExtendVersion(instedVersion));

            WriteEventLogNoError(string.Format("Installer version: {0}  Installed Version:{1}", ExtendVersion(instVersion), ExtendVersion(instedVersion)));
        }
        /// <summary>
        /// Sets the user's choice on the first module with that ID; unknown IDs are ignored.
        /// </summary>
        internal static void SetFinalState(int ModuleID, bool Checked)
        {
            for (int i = 0; i < AlnonixModules.Length; i++)
            {
                if (ModuleID == AlnonixModules[i].ModuleID)
                {
                    AlnonixModules[i].FinallyOn = Checked;
                    break;
                }
            }
        }

        /// <summary>
        /// Rebuilds AlnonixModules from the module description strings, all switched off.
        /// Registration is decided once, here. For a non-internal install DecryptKeys must already
        /// have filled DecryptedRegistrationKeys, or null entries make IsModuleRegistered return
        /// false unless the NoRegKeys rule applies. That rule depends on InstallToCompany at the
        /// time of this call.
        /// </summary>
        internal static void SetModules(String[] Modules)
        {
            ArrayList tempAlnonixModules = new ArrayList();
            for (int i = 0; i < Modules.Length; i++)
            {
                AlnonixModule m = new AlnonixModule(Modules[i]);
                m.FinallyOn = false;
                m.InitiallyOn = false;
                if (!InternalInstallation)
                    m.Registered = IsModuleRegistered(m.ModuleID);
                else
                    m.Registered = true;
                tempAlnonixModules.Add(m);
            }

            AlnonixModules = (AlnonixModule[])tempAlnonixModules.ToArray(typeof(AlnonixModule));
        }

        /// <summary>
        /// Points InstallToCompany at Company and loads each module's flags from the
        /// installed-module rows. No rows means a new install to this company and clears all flags.
        /// Otherwise a row matches when its Module text equals ModuleID.ToString(), so "03" would
        /// not match module 3. Modules without a row keep the flags from the previous call, which
        /// matters when Update walks several companies.
        /// </summary>
        internal static void SetModulesCurrentState(String Company)
        {
            InstallToCompany = Company;
            NewInstallToSelectedCompany = false;

            DataTable InstalledModules = DataAccess.GetModulesInstalled(Company);
            if (InstalledModules == null || InstalledModules.Rows.Count == 0)
            {
                NewInstallToSelectedCompany = true;
                WriteEventLogNoError(String.Format("New install to company {0} detected", Company));
                
                for (int i = 0; i < AlnonixModules.Length; i++)
                {
                    AlnonixModules[i].InitiallyOn = false;
                    AlnonixModules[i].FinallyOn = false;
                    AlnonixModules[i].EverInstalled = false;
                }
            }
            else
            {
                WriteEventLogNoError(String.Format("Existing installation to company {0} detected", Company));
                
                for (int i = 0; i < InstalledModules.Rows.Count; i++)
                {
                    for (int j = 0; j < AlnonixModules.Length; j++)
                    {
                        if (InstalledModules.Rows[i]["Module"].ToString().Trim() == AlnonixModules[j].ModuleID.ToString().Trim())
                        {
                            // Initial and final state both start as the stored Installed value;
                            // EverInstalled comes from Previously_Installed.
                            AlnonixModules[j].InitiallyOn = Convert.ToBoolean(InstalledModules.Rows[i]["Installed"]);
                            AlnonixModules[j].FinallyOn = Convert.ToBoolean(InstalledModules.Rows[i]["Installed"]);
                            AlnonixModules[j].EverInstalled = Convert.ToBoolean(InstalledModules.Rows[i]["Previously_Installed"]);

                            //IF installed encrypted keys were modified
                            if (!AlnonixModules[j].Registered && AlnonixModules[j].InitiallyOn && DataAccess.IsTestCompany(Company))
                            {
                                // Only in a test company is an installed but unregistered module
                                // switched off in the user's choice. InitiallyOn stays true, so
                                // AnyModulesBeenSwitchedOff then reports a change.
                                WriteEventLogNoError(String.Format("Encountered module {0} that was installed but no longer registered - switching off in UI", AlnonixModules[j].ModuleName));
                                AlnonixModules[j].FinallyOn = false;
                            }
                        }
                    }
                }

                if (InstalledModules != null) { InstalledModules.Dispose(); InstalledModules = null; }
            }
        }

        /// <summary>
        /// Creates the installer's registry key when missing and stores the application path with
        /// the dictionary file's time and size, the three values DicChangeOrInstallLocChange
        /// compares. Any failure, such as no write access to HKLM, is ignored silently, and the
        /// next run then sees a change again.
        /// </summary>
        internal static void SetRegistryDictionaryInfo(Int64 Size, DateTime Date)
        {
            try
            {
                RegistryKey AlnonixRegKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Trinity\\Alnonix", true);

                if (AlnonixRegKey == null) AlnonixRegKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Trinity\\Alnonix");

                AlnonixRegKey.SetValue("AppPath", DynamicsInstallationDirectory);
                AlnonixRegKey.SetValue("AlnonixCNKDate", Date);
                AlnonixRegKey.SetValue("AlnonixCNKSize", Size);

                AlnonixRegKey.Close();
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Sorts dotted versions numerically: each is packed with ExtendVersion, the integers are
        /// sorted, and six digits are unpacked back into three parts. Example: {"10.2.0", "9.5.1"}
        /// packs to 100200 and 90501, sorts to 90501, 100200, and unpacks through "090501" to
        /// "9.5.1" and "10.2.0". Each version needs exactly three parts of 0-99 for the round trip,
        /// and leading zeros in parts are lost.
        /// </summary>
        internal static String[] SortUpgradeVersions(String[] Versions)
        {
            System.Collections.Generic.List<int> Output = new System.Collections.Generic.List<int>();
            for (int i = 0; i < Versions.Length; i++)
            {
                Output.Add(int.Parse(ExtendVersion(Versions[i].Split(new Char[] { '.' }))));
            }

            Output.Sort();

            System.Collections.Generic.List<String> FinalOutput = new System.Collections.Generic.List<String>();

            for (int i = 0; i < Output.Count; i++)
            {
                String result = int.Parse(Output[i].ToString("000000").Substring(0, 2)).ToString() + "." +
                                 int.Parse(Output[i].ToString("000000").Substring(2, 2)).ToString() + "." +
                                 int.Parse(Output[i].ToString("000000").Substring(4, 2)).ToString();
                FinalOutput.Add(result);
            }

            return FinalOutput.ToArray();
        }

        internal static bool TermsDisplayedYet()
        {
            // A missing key or value, or text that does not convert to a boolean, gives false.
            RegistryKey AlnonixRegKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Trinity\\Alnonix");
            if (AlnonixRegKey == null)
            {
                return false;
            }

            try
            {
                return Convert.ToBoolean(AlnonixRegKey.GetValue("Terms"));
            }
            catch (Exception e)
            {
            }
            return false;
        }
        [Obsolete]
        internal static void TurnOnAllAlternatesForSelectedCompany(bool JustSwitchedOn)
        {
            // With JustSwitchedOn only modules turned on in this session are processed; otherwise
            // every module whose final state is on.
            for (int i = 0; i < AlnonixModules.Length; i++)
            {
                if (JustSwitchedOn)
                {
                    if (!AlnonixModules[i].InitiallyOn && AlnonixModules[i].FinallyOn)
                    {
                        TurnOnAlternate(AlnonixModules[i].ModuleID);
                    }
                }
                else
                {
                    if (AlnonixModules[i].FinallyOn)
                    {
                        TurnOnAlternate(AlnonixModules[i].ModuleID);
                    }
                }
            }
        }
        [Obsolete]
        private static void TurnOnAlternate(int ModuleID)
        {
            // Reads AlternateForms.txt from the module's Dynamics folder line by line. A line
            // starting with R passes type 23 and the number after the R; any other non-empty line
            // passes type 2 and the whole line as the number. Example: "R105" gives (23, 105) and
            // "240" gives (2, 240). A line that is not a number throws, ending this file after
            // earlier lines were applied, and the error is logged.
            FileInfo alternates = new FileInfo(string.Format(@"{0}\Modules\M{1}\Dynamics\AlternateForms\AlternateForms.txt", InstallStructurePath, ModuleID.ToString("00")));
            try
            {
                if (alternates.Exists)
                {
                    WriteEventLogNoError(string.Format("Turning on alternates for module {0} in Company {1}", ModuleID.ToString(), InstallToCompany));
                    
                    StreamReader alternateText = new StreamReader(alternates.OpenRead());

                    while (true)
                    {
                        String Text = alternateText.ReadLine();
                        String TestText = Text;

                        if (Text == null)
                            break;

                        if (TestText.Length > 0)
                        {
                            int Type = 0, Form = 0;
                            
                            if (TestText.Substring(0, 1) != "R")
                            {
                                Type = 2;
                                Form = Convert.ToInt32(TestText);
                            }
                            else
                            {
                                Form = Convert.ToInt32(TestText.Substring(1, TestText.Length - 1));
                                Type = 23;
                            }

                            DataAccess.TurnOnAlternates(Type, Form, InstallToCompany);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WriteEventLogError(string.Format("An error occurred installing alternates - Exception: {0} Stack:{1}", e.Message, e.StackTrace));
            }
        }

        internal static void Update(Boolean MajUpgrade, String[] CompaniesWithAlnonix, String[] UpdatesToPerform)
        {
            // Applies the version folders in array order, so UpdatesToPerform should be ascending,
            // as SortUpgradeVersions returns it. Each version goes to every company and then to
            // the system database. A major upgrade also drops procedures, triggers and zDP
            // procedures after the last version and rebuilds them for every company.
            // CompleteInstall then finishes with all companies.
            ErrorEncountered = false;

            // During a major upgrade all ZDP's, Triggers and procedures must be recreated.  Ensure we have a file containing DROP procedures.
            String Alters = "";
            if (MajUpgrade)
            {
                FileInfo file = new FileInfo(string.Format(@"{0}\Modules\MajUpgrd.sql", InstallStructurePath));

                // Without MajUpgrd.sql a major upgrade returns before touching any database and
                // without raising progress events.
                if (!file.Exists)
                {
                    WriteEventLogError("Unable to locate the MajUpgrd.sql file");
                    return;
                }
                else
                    Alters = File.ReadAllText(file.FullName);
            }

            // Perform updates sequencially
            for (int j = 0; j < UpdatesToPerform.Length; j++)
            {
                // Filled across all companies for this version and copied into AlnonixModules
                // before the system-database pass.
                bool[] EverInstalledInACompany = new bool[AlnonixModules.Length];
                // Locate upgrade files
                DirectoryInfo ins = new DirectoryInfo(string.Format(@"{0}\Modules\Upgrade\{1}", InstallStructurePath, UpdatesToPerform[j]));
                // Each subfolder is one module folder such as M03. A missing version folder makes
                // GetDirectories throw out of Update.
                DirectoryInfo[] modules = ins.GetDirectories();

                // update Companies
                for (int k = 0; k < CompaniesWithAlnonix.Length; k++)
                {
                    // Loading a company also points InstallToCompany at it, and UpdateCompany sets
                    // it again.
                    SetModulesCurrentState(CompaniesWithAlnonix[k]);
                    for (int i = 0; i < AlnonixModules.Length; i++)
                        EverInstalledInACompany[i] |= AlnonixModules[i].EverInstalled;
                    UpdateCompany(CompaniesWithAlnonix[k], modules, UpdatesToPerform[j], MajUpgrade);
                    
                    // drop ZDP's, Procs and Triggers for company
                    if (j == (UpdatesToPerform.Length - 1) && MajUpgrade)
                    {
                        // Drops run only after the last version, so every version's table scripts
                        // have already been applied.
                        OnSubModuleStart("All", CompaniesWithAlnonix[k]);
                        OnCurrentActionChange("Deleting ZDP's Triggers and Stored Procedures");
                        WriteEventLogNoError(String.Format("Deleting ZDPS, Triggers and Procs for company {0}", CompaniesWithAlnonix[k]));
                        DataAccess.WriteSQL(Alters, CompaniesWithAlnonix[k]);
                        OnSubModuleEnd(1);
                        OnModuleEnd(null, null);
                    }
                }
                // the system database holds the tables of every module installed in any company
                for (int i = 0; i < AlnonixModules.Length; i++)
                    AlnonixModules[i].EverInstalled = EverInstalledInACompany[i];
                // The system-database pass follows all companies and uses the union of
                // EverInstalled built above.
                UpdateCompany(DataAccess.SystemDB, modules, UpdatesToPerform[j], MajUpgrade);
                // drop ZDP's, Procs and Triggers for company
                if (j == (UpdatesToPerform.Length - 1) && MajUpgrade)
                {
                    OnSubModuleStart("All", DataAccess.SystemDB);
                    OnCurrentActionChange("Deleting ZDP's Triggers and Stored Procedures");
                    WriteEventLogNoError("Deleting ZDPS, Triggers and Procs for DYNAMICS");
                    DataAccess.WriteSQL(Alters, DataAccess.SystemDB);
                    OnSubModuleEnd(1);
                    OnModuleEnd(null, null);
                }
            }
            if (MajUpgrade)
            {
                // InstallModule in major mode runs procedures, triggers and zDP procedures for
                // module 00 and for each module ever installed in the company, into both the
                // system database and the company. The system database is therefore rebuilt once
                // per company.
                OnRecreateProcessForUpdate(null, null);
                for (int i = 0; i < CompaniesWithAlnonix.Length; i++)
                {
                        SetModulesCurrentState(CompaniesWithAlnonix[i]);
                        InstallModule("00", MajUpgrade);
                        for (int k = 0; k < AlnonixModules.Length; k++)
                        {
                            if (!HasModuleEverBeenOn(AlnonixModules[k].ModuleID))
                            {
                                // A module never installed in this company raises 8 steps, the
                                // four that each database reports in major mode.
                                OnSubModuleEnd(8);
                                OnModuleEnd(null, null);
                                continue;
                            }

                            InstallModule(AlnonixModules[k].ModuleID.ToString("00"), MajUpgrade);
                        }
                }
            }
            // Binding, granting and registration run for every company in CompaniesWithAlnonix, on
            // minor updates as well.
            CompleteInstall(CompaniesWithAlnonix);
        }
        
        private static void UpdateCompany(String Company, DirectoryInfo[] modules, String Version, bool MajorUpgrade)
        {
            // Runs one version's module folders against Company: M00 always, other modules only
            // when HasModuleEverBeenOn is true. Folder names become IDs by removing M, so M07
            // gives "07" and module 7. In major mode only tables run, because Update rebuilds
            // procedures, triggers and zDP procedures afterwards. Otherwise tables, procedures,
            // triggers and zDP procedures run, and a skipped module raises 4 steps.
            InstallToCompany = Company;
            WriteEventLogNoError(String.Format("Performing update to company {0} Version:{1}", Company, Version));
            
            for (int i = 0; i < modules.Length; i++)
            {
                if (MajorUpgrade)
                {
                    // Three steps are raised before the tables step, so a module that runs raises
                    // 4 and a skipped one raises 3.
                    OnSubModuleEnd(3);
                    // install tables first.  Stored procs, triggers could be dependant.
                    if (modules[i].Name == "M00" || (modules[i].Name != "M00" && HasModuleEverBeenOn(Convert.ToUInt16(modules[i].Name.Replace("M", "")))))
                    {
                        InstallEntity(modules[i].Name.Replace("M", ""), Company, InstallType.Tables, Version);
                    }
                    OnModuleEnd(null, null);
                }
                else
                {
                    if (modules[i].Name == "M00" || (modules[i].Name != "M00" && HasModuleEverBeenOn(Convert.ToUInt16(modules[i].Name.Replace("M", "")))))
                    {
                        InstallEntity(modules[i].Name.Replace("M", ""), Company, InstallType.Tables, Version);
                        InstallEntity(modules[i].Name.Replace("M", ""), Company, InstallType.Procs, Version);
                        InstallEntity(modules[i].Name.Replace("M", ""), Company, InstallType.Triggers, Version);
                        InstallEntity(modules[i].Name.Replace("M", ""), Company, InstallType.Zdps, Version);
                        OnModuleEnd(null, null);
                    }
                    else
                    {
                        OnSubModuleEnd(4);
                        OnModuleEnd(null, null);
                    }
                }
            }
        }

        internal static void UpdateRegistrationKeys()
        {
            // Writes the current company name, user count and encrypted keys with version 0.0.0,
            // only for a non-internal existing install. Only OdbcException is caught and logged
            // with its inner message; other exceptions reach the caller.
            if (!InternalInstallation && !DataAccess.NewInstall)
            {
                try
                {
                    DataAccess.UpdateRegistrationKeys(RegistrationCompanyName, RegistrationNumberOfUsers, EncryptedRegistrationKeys[0], EncryptedRegistrationKeys[1],
                                                    EncryptedRegistrationKeys[2], EncryptedRegistrationKeys[3], EncryptedRegistrationKeys[4], 0, 0, 0);
                    WriteEventLogNoError("Registration Keys written away sucessfully");
                }
                catch (OdbcException e)
                {
                    WriteEventLogError(string.Format("{0}{3} Inner Exception: {1}{3} StackTrace:{2}", e.Message,
                        ((e.InnerException == null || e.InnerException.Message.Length == 0) ? "" : e.InnerException.Message), e.StackTrace, Environment.NewLine));
                }
            }
        }

        internal static void UpdateTermsRead()
        {
         
                // Creates the installer's registry key when missing and sets Terms to true, which
                // TermsDisplayedYet reads. Nothing is caught, so a registry failure such as no
                // write access to HKLM reaches the caller.
                RegistryKey AlnonixRegKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Trinity\\Alnonix", true);

                if (AlnonixRegKey == null) AlnonixRegKey = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Trinity\\Alnonix");
                AlnonixRegKey.SetValue("Terms", true);

                AlnonixRegKey.Close();
            
        }

        internal static void WriteEventLog(String Message, Boolean IsError)
        {
            // Checks the source on every write, so logging works even if the log was removed after
            // the static constructor ran.
            CheckEventSource();

            if (!IsError)
            {
                EventLog.WriteEntry("AlmeNix", Message, EventLogEntryType.Information);
            }
            else
            {
                EventLog.WriteEntry("AlmeNix", Message, EventLogEntryType.Error);
                // Every error entry marks the run as failed until Install or Update resets the
                // flag.
                ErrorEncountered = true;
            }
        }

        internal static void WriteEventLogError(String Message)
        {
            // Shorthand for error entries; these set ErrorEncountered.
            WriteEventLog(Message, true);
        }

        internal static void WriteEventLogNoError(String Message)
        {
            // Shorthand for information entries; these never touch ErrorEncountered.
            WriteEventLog(Message, false);
        }
    }
}

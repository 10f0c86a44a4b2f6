/*
 * Two preference models load their values as field initializers, so each new object holds whatever
 * the setting stores contain at construction. `WriteToReg` writes every field back to the same
 * section and key it was read from. Unsigned fields go through `GetAppSettingsInt` and
 * `WriteAppSettings`, and signed ones through `ReadInfInt` and `WriteInfValue`, so each value
 * returns to the store it came from. The last argument of each read is the default used when the
 * setting is absent.
 */
using Rallato.Common;

namespace Rallato.Shared.Nondb.RegModels
{
    /// <summary>
    /// General options, with per-module close-message flags. A changed field takes effect in the
    /// stores only when `WriteToReg` is called.
    /// </summary>
    public class PreferencesGeneralOptionsSetupModel
    {
        #region properties
        /// <summary>
        /// Initializers run at each `new`, so two objects created at different times can hold
        /// different values.
        /// </summary>
        public uint ShowPatAlerts = RegFuncs.GetAppSettingsInt("GENERAL", "ShowPatAlerts", 0);

        public uint Beep = RegFuncs.GetAppSettingsInt("PERIOSETUP", "Beep", 0);

        public uint ShowDentPosFlags = RegFuncs.GetAppSettingsInt("GENERAL", "ShowDentPosFlags", 0);

        public uint RefPrintRemind = RegFuncs.GetAppSettingsInt("GENERAL", "RefPrintRemind", 0);

        public uint OfficeJournal = RegFuncs.GetAppSettingsInt("GENERAL", "OfficeJournal", 0);

        public uint QuickLaunch = RegFuncs.GetAppSettingsInt("GENERAL", "QuickLaunch", 0);

        public uint Launcher = RegFuncs.GetAppSettingsInt("GENERAL", "Launcher", 0);

        public uint UseSimpleSelectPatient = RegFuncs.GetAppSettingsInt("GENERAL", "UseSimpleSelectPatient", 0);

        /// <summary>
        /// This is one of the two general-options values whose default is not zero; the other is
        /// `PayToProvider`.
        /// </summary>
        public uint AutoLaunchSelectPatient = RegFuncs.GetAppSettingsInt("GENERAL", "AutoLaunchSelectPatient", 1);

        /// <summary>
        /// The default comes from a constant on `RallatoInstanceEnforcementFunctions`, not a
        /// literal.
        /// </summary>
        public uint MaxCount = RegFuncs.GetAppSettingsInt("PRESENTER", "MaxCount", RallatoInstanceEnforcementFunctions.DEFAULT_MAX_PRESENTER_COUNT);

        /// <summary>
        /// Signed fields are read with `ReadInfInt` and written with `WriteInfValue`, a different
        /// pair from the unsigned fields.
        /// </summary>
        public int SignonFileRoIDent = RegFuncs.ReadInfInt("GENERAL", "SignonFileRoIDent", 0);
        public int SignonFileAoBDent = RegFuncs.ReadInfInt("GENERAL", "SignonFileAoBDent", 0);

        public int SignonFileRoIMed = RegFuncs.ReadInfInt("GENERAL", "SignonFileRoIMed", 0);
        public int SignonFileAoBMed = RegFuncs.ReadInfInt("GENERAL", "SignonFileAoBMed", 0);

        public int PayToProvider = RegFuncs.ReadInfInt("GENERAL", "PayToProvider", 1);

        public int DentitionAge = RegFuncs.ReadInfInt("GENERAL", "DentitionAge", 10);

        /// <summary>
        /// The same key, `ShowCloseMsg`, is read from five sections; each section has its own field
        /// here.
        /// </summary>
        public uint Chart = RegFuncs.GetAppSettingsInt("Chart", "ShowCloseMsg", 0);
        public uint DocCenter = RegFuncs.GetAppSettingsInt("DocCenter", "ShowCloseMsg", 0);
        public uint Perio = RegFuncs.GetAppSettingsInt("Perio", "ShowCloseMsg", 0);
        public uint Questionnaires = RegFuncs.GetAppSettingsInt("Questionnaires", "ShowCloseMsg", 0);
        public uint TxPlanner = RegFuncs.GetAppSettingsInt("TxPlanner", "ShowCloseMsg", 0);

        #endregion properties

        /// <summary>
        /// Writes every field in one pass, with no change tracking, so unchanged values are written
        /// too. Each section and key pair matches its initializer; renaming one side without the
        /// other splits reads from writes.
        /// </summary>
        public void WriteToReg()
        {
            RegFuncs.WriteAppSettings("GENERAL", "ShowPatAlerts", ShowPatAlerts);

            RegFuncs.WriteAppSettings("PERIOSETUP", "Beep", Beep);

            RegFuncs.WriteAppSettings("GENERAL", "ShowDentPosFlags", ShowDentPosFlags);

            RegFuncs.WriteAppSettings("GENERAL", "RefPrintRemind", RefPrintRemind);

            RegFuncs.WriteAppSettings("GENERAL", "OfficeJournal", OfficeJournal);

            RegFuncs.WriteAppSettings("GENERAL", "QuickLaunch", QuickLaunch);
            RegFuncs.WriteAppSettings("GENERAL", "Launcher", Launcher);

            RegFuncs.WriteAppSettings("GENERAL", "UseSimpleSelectPatient", UseSimpleSelectPatient);
            RegFuncs.WriteAppSettings("GENERAL", "AutoLaunchSelectPatient", AutoLaunchSelectPatient);

            RegFuncs.WriteAppSettings("PRESENTER", "MaxCount", MaxCount);

            RegFuncs.WriteInfValue("GENERAL", "SignonFileRoIDent", SignonFileRoIDent);
            RegFuncs.WriteInfValue("GENERAL", "SignonFileAoBDent", SignonFileAoBDent);

            RegFuncs.WriteInfValue("GENERAL", "SignonFileRoIMed", SignonFileRoIMed);
            RegFuncs.WriteInfValue("GENERAL", "SignonFileAoBMed", SignonFileAoBMed);

            RegFuncs.WriteInfValue("GENERAL", "PayToProvider", PayToProvider);

            RegFuncs.WriteInfValue("GENERAL", "DentitionAge", DentitionAge);

            RegFuncs.WriteAppSettings("Chart", "ShowCloseMsg", Chart);
            RegFuncs.WriteAppSettings("DocCenter", "ShowCloseMsg", DocCenter);
            RegFuncs.WriteAppSettings("Perio", "ShowCloseMsg", Perio);
            RegFuncs.WriteAppSettings("Questionnaires", "ShowCloseMsg", Questionnaires);
            RegFuncs.WriteAppSettings("TxPlanner", "ShowCloseMsg", TxPlanner);

        }
    }

    /// <summary>
    /// Report and printing options, loaded and saved like the general model.
    /// </summary>
    public class PreferencesPrintOptionsModel
    {
        /// <summary>
        /// Offsets are kept as strings and default to empty, so no number is parsed here.
        /// </summary>
        public string LeftOffset = RegFuncs.GetAppSettingsString("REPORT", "LeftOffset", string.Empty);
        public string TopOffset = RegFuncs.GetAppSettingsString("REPORT", "TopOffset", string.Empty);
        public uint Delay = RegFuncs.GetAppSettingsInt("REPORT", "Delay", 0);
        /// <summary>
        /// `PatNoteCnt` and `StmtCount` default to 250 and 25 when the setting is absent.
        /// </summary>
        public uint PatNoteCnt = RegFuncs.GetAppSettingsInt("REPORT", "PatNoteCnt", 250);
        public uint StmtCount = RegFuncs.GetAppSettingsInt("REPORT", "StmtCount", 25);
        public uint IntlToothNum = RegFuncs.GetAppSettingsInt("GENERAL", "IntlToothNum", 0); // =0 PalmerTooth =1  International Tooth
        public uint def_ADAInProcCodeDesc = RegFuncs.GetAppSettingsInt("GENERAL", "def_ADAInProcCodeDesc", 0);  // =0  Code Desc, description ; = 1 Description
        public uint def_ProvInProcCodeDesc = RegFuncs.GetAppSettingsInt("GENERAL", "def_ProvInProcCodeDesc", 0); // =0  Code Desc, description ; = 1 Description

        public int NoInsFlag = RegFuncs.ReadInfInt("REPORT", "NoInsFlag", 0); // 1 - remove insufficient funds
        public int VerifyStatements = RegFuncs.ReadInfInt("REPORT", "VerifyStatements", 0); //  1 - Send the generated Statements to the provider for confirmation.
        public int SendToDocCenter = RegFuncs.ReadInfInt("REPORT", "SendToDocCenter", 0);
        public int LabelType = RegFuncs.ReadInfInt("REPORT", "LabelType", 0); // 0 - Preprinted; !0 - Window Envelopes
        public int LabelSkipPrivacy = RegFuncs.ReadInfInt("REPORT", "LabelSkipPrivacy", 1);

        // Claim Report
        public uint SortClaimByID = RegFuncs.GetAppSettingsInt("REPORT", "SortClaimByID", 0);

        // Pre-Treatment Report
        public uint SortPreTreatByID = RegFuncs.GetAppSettingsInt("REPORT", "SortPreTreatByID", 0);

        // Aging Report
        public uint ProvOnAging = RegFuncs.GetAppSettingsInt("REPORT", "ProvOnAging", 0);

        public uint IncludeZeroBal = RegFuncs.GetAppSettingsInt("REPORT", "IncludeZeroBal", 0);

        /// <summary>
        /// Order of writes differs from field order but does not matter, since each call names its
        /// own section and key.
        /// </summary>
        public void WriteToReg()
        {
            RegFuncs.WriteAppSettings("REPORT", "LeftOffset", LeftOffset);
            RegFuncs.WriteAppSettings("REPORT", "TopOffset", TopOffset);
            RegFuncs.WriteAppSettings("REPORT", "Delay", Delay);

            RegFuncs.WriteAppSettings("REPORT", "PatNoteCnt", PatNoteCnt);

            RegFuncs.WriteAppSettings("REPORT", "StmtCount", StmtCount);

            RegFuncs.WriteAppSettings("GENERAL", "def_ADAInProcCodeDesc", def_ADAInProcCodeDesc);
            RegFuncs.WriteAppSettings("GENERAL", "IntlToothNum", IntlToothNum);
            RegFuncs.WriteAppSettings("GENERAL", "def_ProvInProcCodeDesc", def_ProvInProcCodeDesc);

            RegFuncs.WriteInfValue("REPORT", "NoInsFlag", NoInsFlag);
            RegFuncs.WriteInfValue("REPORT", "VerifyStatements", VerifyStatements);
            RegFuncs.WriteInfValue("REPORT", "SendToDocCenter", SendToDocCenter);
            RegFuncs.WriteInfValue("REPORT", "LabelType", LabelType);
            RegFuncs.WriteInfValue("REPORT", "LabelSkipPrivacy", LabelSkipPrivacy);
            RegFuncs.WriteAppSettings("REPORT", "SortClaimByID", SortClaimByID);
            RegFuncs.WriteAppSettings("REPORT", "SortPreTreatByID", SortPreTreatByID);
            RegFuncs.WriteAppSettings("REPORT", "ProvOnAging", ProvOnAging);
            RegFuncs.WriteAppSettings("REPORT", "IncludeZeroBal", IncludeZeroBal);

        }
    }
}

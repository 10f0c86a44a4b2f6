/*
 * Loads appointment-book display settings when an instance is built and saves them through
 * WriteToReg. Eight values come from the APPTBOOK section. The other twenty-seven are unsigned
 * values from a hover-window section, one per item name such as Name, HomePhone or ApptNotes. All
 * fields are initializers, so reads happen once per construction, and afterwards the fields are
 * only an in-memory copy. WriteToReg writes the same thirty-five keys, the main section first and
 * then the hover section, each with the same section string and name used to read it.
 */
namespace Rallato.Shared.Nondb.RegModels
{
    using Rallato.Shared.Nondb.RegModels;
    using Microsoft.Win32;

    public class PracticeAppointmentSetupModel
    {
        /// <summary>
        /// BBOrientation is the only string field and falls back to an empty string; every numeric
        /// field in this class falls back to 0.
        /// </summary>
        public string BBOrientation = RegFuncs.GetAppSettingsString("APPTBOOK", "BBOrientation", "");
        /// <summary>
        /// The numeric settings are uint fields, so they cannot hold negative values.
        /// </summary>
        public uint BGCOLOR1 = RegFuncs.GetAppSettingsInt("APPTBOOK", "BGCOLOR1", 0);
        public uint BGCOLOR2 = RegFuncs.GetAppSettingsInt("APPTBOOK", "BGCOLOR2", 0);
        public uint DefaultSchedule = RegFuncs.GetAppSettingsInt("APPTBOOK", "DefaultSchedule", 0);
        public uint DefaultStatus = RegFuncs.GetAppSettingsInt("APPTBOOK", "DefaultStatus", 0);
        public uint DefaultType = RegFuncs.GetAppSettingsInt("APPTBOOK", "DefaultType", 0);
        public uint ShowSelectedApptTime = RegFuncs.GetAppSettingsInt("APPTBOOK", "ShowSelectedApptTime", 0);
        public uint ViewTimeAtRight = RegFuncs.GetAppSettingsInt("APPTBOOK", "ViewTimeAtRight", 0);

        /// <summary>
        /// In a C# literal, "\\" is a single backslash, so the section passed here is
        /// APPTBOOK\HOVERWINDOW. To add a hover item, add a field with its key here and a matching
        /// write in WriteToReg.
        /// </summary>
        public uint AcctBalance = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "AcctBalance", 0);
        public uint AddlProvider = RegFuncs.GetAppSettingsInt("APPTBOOK\\\\HOVERWINDOW", "AddlProvider", 0);
        public uint Amount = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "Amount", 0);
        public uint ApptDate = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "ApptDate", 0);
        public uint ApptNotes = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "ApptNotes", 0);
        public uint ApptReason = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "ApptReason", 0);
        public uint ApptStatus = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "ApptStatus", 0);
        public uint ApptTime = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "ApptTime", 0);
        public uint ApptType = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "ApptType", 0);
        public uint AS = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "AS", 0);
        public uint BirthDay = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "BirthDay", 0);
        public uint ChartNumber = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "ChartNumber", 0);
        public uint Delay = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "Delay", 0);
        public uint EMail = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "EMail", 0);
        public uint HomePhone = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "HomePhone", 0);
        public uint InsuranceCarrier = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "InsuranceCarrier", 0);
        public uint InsuranceEligibility = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "InsuranceEligibility", 0);
        public uint MobilePhone = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "MobilePhone", 0);
        /// <summary>
        /// As with every entry in this block, the key is the field name, and WriteToReg must use
        /// the identical section string and key.
        /// </summary>
        public uint Name = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "Name", 0);
        public uint Operatory = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "Operatory", 0);
        public uint PatPict = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "PatPict", 0);
        public uint Provider = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "Provider", 0);
        public uint Referred = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "Referred", 0);
        public uint ScheduleType = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "ScheduleType", 0);
        public uint SSN = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "SSN", 0);
        public uint Staff = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "Staff", 0);
        public uint WorkPhone = RegFuncs.GetAppSettingsInt("APPTBOOK\\HOVERWINDOW", "WorkPhone", 0);
        
        /// <summary>
        /// Writes all thirty-five values whether or not they changed; there is no way to save only
        /// some of them.
        /// </summary>
        public void WriteToReg()
        {
            // This is the only write in this method that passes an explicit value kind; the
            // numeric fields use the call form without one.
            RegFuncs.WriteAppSettings("APPTBOOK", "BBOrientation", BBOrientation, RegistryValueKind.DWord);
            RegFuncs.WriteAppSettings("APPTBOOK", "BGCOLOR1", BGCOLOR1);
            RegFuncs.WriteAppSettings("APPTBOOK", "BGCOLOR2", BGCOLOR2);
            RegFuncs.WriteAppSettings("APPTBOOK", "DefaultSchedule", DefaultSchedule);
            RegFuncs.WriteAppSettings("APPTBOOK", "DefaultStatus", DefaultStatus);
            RegFuncs.WriteAppSettings("APPTBOOK", "DefaultType", DefaultType);
            RegFuncs.WriteAppSettings("APPTBOOK", "ShowSelectedApptTime", ShowSelectedApptTime);
            RegFuncs.WriteAppSettings("APPTBOOK", "ViewTimeAtRight", ViewTimeAtRight);

            // Each hover entry is written under the section string and name its initializer used
            // to read it, so the next instance reads back what is saved here.
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "AcctBalance", AcctBalance);
            RegFuncs.WriteAppSettings("APPTBOOK\\\\HOVERWINDOW", "AddlProvider", AddlProvider);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "Amount", Amount);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "ApptDate", ApptDate);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "ApptNotes", ApptNotes);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "ApptReason", ApptReason);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "ApptStatus", ApptStatus);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "ApptTime", ApptTime);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "ApptType", ApptType);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "AS", AS);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "BirthDay", BirthDay);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "ChartNumber", ChartNumber);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "Delay", Delay);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "EMail", EMail);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "HomePhone", HomePhone);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "InsuranceCarrier", InsuranceCarrier);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "InsuranceEligibility", InsuranceEligibility);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "MobilePhone", MobilePhone);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "Name", Name);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "Operatory", Operatory);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "PatPict", PatPict);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "Provider", Provider);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "Referred", Referred);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "ScheduleType", ScheduleType);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "SSN", SSN);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "Staff", Staff);
            RegFuncs.WriteAppSettings("APPTBOOK\\HOVERWINDOW", "WorkPhone", WorkPhone);
        }
    }
}

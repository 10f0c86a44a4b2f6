/*
 * Keeps four user tab strings each for the day, week and month views of the appointment book,
 * stored in the APPTBOOK app-settings section. Every field initializer performs a read when an
 * instance is constructed, so a new object starts from the values stored at that moment, with an
 * empty string given as the fallback. Edits to the fields stay in memory until WriteToReg writes
 * all twelve back under the keys they were read from.
 */
using System.Web;

namespace Rallato.Shared.Nondb.RegModels
{
    public class AppointmentBookFlipTabSetupModel
    {
        /// <summary>
        /// Each key string equals its field name. Renaming a key here without the same change in
        /// WriteToReg would make reads and writes use different keys.
        /// </summary>
        public string DayUserTab1 = RegFuncs.GetAppSettingsString("APPTBOOK", "DayUserTab1", string.Empty);
        public string DayUserTab2 = RegFuncs.GetAppSettingsString("APPTBOOK", "DayUserTab2", string.Empty);
        public string DayUserTab3 = RegFuncs.GetAppSettingsString("APPTBOOK", "DayUserTab3", string.Empty);
        public string DayUserTab4 = RegFuncs.GetAppSettingsString("APPTBOOK", "DayUserTab4", string.Empty);

        public string WeekUserTab1 = RegFuncs.GetAppSettingsString("APPTBOOK", "WeekUserTab1", string.Empty);
        public string WeekUserTab2 = RegFuncs.GetAppSettingsString("APPTBOOK", "WeekUserTab2", string.Empty);
        public string WeekUserTab3 = RegFuncs.GetAppSettingsString("APPTBOOK", "WeekUserTab3", string.Empty);
        public string WeekUserTab4 = RegFuncs.GetAppSettingsString("APPTBOOK", "WeekUserTab4", string.Empty);
        
        public string MonthUserTab1 = RegFuncs.GetAppSettingsString("APPTBOOK", "MonthUserTab1", string.Empty);
        public string MonthUserTab2 = RegFuncs.GetAppSettingsString("APPTBOOK", "MonthUserTab2", string.Empty);
        public string MonthUserTab3 = RegFuncs.GetAppSettingsString("APPTBOOK", "MonthUserTab3", string.Empty);
        public string MonthUserTab4 = RegFuncs.GetAppSettingsString("APPTBOOK", "MonthUserTab4", string.Empty);

        /// <summary>
        /// Writes every field, changed or not, using the call form that takes no value kind.
        /// </summary>
        public void WriteToReg()
        {
            RegFuncs.WriteAppSettings("APPTBOOK", "DayUserTab1", DayUserTab1);
            RegFuncs.WriteAppSettings("APPTBOOK", "DayUserTab2", DayUserTab2);
            RegFuncs.WriteAppSettings("APPTBOOK", "DayUserTab3", DayUserTab3);
            RegFuncs.WriteAppSettings("APPTBOOK", "DayUserTab4", DayUserTab4);

            RegFuncs.WriteAppSettings("APPTBOOK", "WeekUserTab1", WeekUserTab1);
            RegFuncs.WriteAppSettings("APPTBOOK", "WeekUserTab2", WeekUserTab2);
            RegFuncs.WriteAppSettings("APPTBOOK", "WeekUserTab3", WeekUserTab3);
            RegFuncs.WriteAppSettings("APPTBOOK", "WeekUserTab4", WeekUserTab4);

            RegFuncs.WriteAppSettings("APPTBOOK", "MonthUserTab1", MonthUserTab1);
            RegFuncs.WriteAppSettings("APPTBOOK", "MonthUserTab2", MonthUserTab2);
            RegFuncs.WriteAppSettings("APPTBOOK", "MonthUserTab3", MonthUserTab3);
            RegFuncs.WriteAppSettings("APPTBOOK", "MonthUserTab4", MonthUserTab4);
        }
    }
}

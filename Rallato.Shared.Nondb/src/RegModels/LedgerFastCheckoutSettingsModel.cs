/*
 * Reads five LEDGER app-settings values as unsigned integers when constructed, and writes all five
 * back under the same keys in WriteToReg.
 */
using System.Web;

namespace Rallato.Shared.Nondb.RegModels
{
    public class LedgerFastCheckoutSettingsModel
    {
        /// <summary>
        /// ML_INSCLAIM, ML_GUARPAYMENT and ML_WALKOUT fall back to 1; ML_REMINDERLABEL and
        /// ML_ALWAYS fall back to 0.
        /// </summary>
        public uint ML_INSCLAIM = RegFuncs.GetAppSettingsInt("LEDGER", "ML_INSCLAIM", 1);
        public uint ML_GUARPAYMENT = RegFuncs.GetAppSettingsInt("LEDGER", "ML_GUARPAYMENT", 1);
        public uint ML_WALKOUT = RegFuncs.GetAppSettingsInt("LEDGER", "ML_WALKOUT", 1);
        public uint ML_REMINDERLABEL = RegFuncs.GetAppSettingsInt("LEDGER", "ML_REMINDERLABEL", 0);
        public uint ML_ALWAYS = RegFuncs.GetAppSettingsInt("LEDGER", "ML_ALWAYS", 0);

        public void WriteToReg()
        {
            RegFuncs.WriteAppSettings("LEDGER", "ML_INSCLAIM", ML_INSCLAIM);
            RegFuncs.WriteAppSettings("LEDGER", "ML_GUARPAYMENT", ML_GUARPAYMENT);
            RegFuncs.WriteAppSettings("LEDGER", "ML_WALKOUT", ML_WALKOUT);
            RegFuncs.WriteAppSettings("LEDGER", "ML_REMINDERLABEL", ML_REMINDERLABEL);
            RegFuncs.WriteAppSettings("LEDGER", "ML_ALWAYS", ML_ALWAYS);
        }
    }
}

/*
 * Reads the LEDGER pre-payment settings through the Inf functions at construction and writes them
 * back in the same order in WriteToReg.
 */
using System.Web;

namespace Rallato.Shared.Nondb.RegModels
{
    public class LedgerPrePaymentOptionsSetupModel
    {
        public int ML_PrePayEnabled = RegFuncs.ReadInfInt("LEDGER", "ML_PrePayEnabled", 0);
        public int ML_AllocCreditBalEnabled = RegFuncs.ReadInfInt("LEDGER", "ML_AllocCreditBalEnabled", 0);
        /// <summary>
        /// ML_PrePayProvider is the one string among five ints. It is read with GetInfString and
        /// written with WriteInfString instead of the int pair, so changing its type means changing
        /// both calls.
        /// </summary>
        public string ML_PrePayProvider = RegFuncs.GetInfString("LEDGER", "ML_PrePayProvider", string.Empty);
        public int ML_PrePayAdjCreditID = RegFuncs.ReadInfInt("LEDGER", "ML_PrePayAdjCreditID", 0);
        public int ML_PrePayAdjDebitID = RegFuncs.ReadInfInt("LEDGER", "ML_PrePayAdjDebitID", 0);
        public int ML_PrePayAdjItemizeForBillStmts = RegFuncs.ReadInfInt("LEDGER", "ML_PrePayAdjItemizeForBillStmts", 0);

        public void WriteToReg()
        {
            RegFuncs.WriteInfValue("LEDGER", "ML_PrePayEnabled", ML_PrePayEnabled);
            RegFuncs.WriteInfValue("LEDGER", "ML_AllocCreditBalEnabled", ML_AllocCreditBalEnabled);
            RegFuncs.WriteInfString("LEDGER", "ML_PrePayProvider", ML_PrePayProvider);
            RegFuncs.WriteInfValue("LEDGER", "ML_PrePayAdjCreditID", ML_PrePayAdjCreditID);
            RegFuncs.WriteInfValue("LEDGER", "ML_PrePayAdjDebitID", ML_PrePayAdjDebitID);
            RegFuncs.WriteInfValue("LEDGER", "ML_PrePayAdjItemizeForBillStmts", ML_PrePayAdjItemizeForBillStmts);
        }
    }
}

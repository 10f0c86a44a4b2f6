/*
 * Reads eight LEDGER integers through ReadInfInt when an instance is created and writes them back
 * with WriteInfValue under matching keys. A new object reflects the stored values, and edits are
 * saved only when WriteToReg runs.
 */
namespace Rallato.Shared.Nondb.RegModels
{
    public class LedgerInsurancePaymentSetupModel
    {
        public int NonItemizeAdjProv = RegFuncs.ReadInfInt("LEDGER", "NonItemizeAdjProv", 0);
        /// <summary>
        /// NonItemizePayProv is the only field here with fallback 1; the other seven fall back to
        /// 0.
        /// </summary>
        public int NonItemizePayProv = RegFuncs.ReadInfInt("LEDGER", "NonItemizePayProv", 1);
        public int AutoPostAdjust = RegFuncs.ReadInfInt("LEDGER", "AutoPostAdjust", 0);
        public int ClosePendingClaims = RegFuncs.ReadInfInt("LEDGER", "ClosePendingClaims", 0);
        public int AutoCreateSecClaim = RegFuncs.ReadInfInt("LEDGER", "AutoCreateSecClaim", 0);
        public int AutoAdjEnabled = RegFuncs.ReadInfInt("LEDGER", "AutoAdjEnabled", 0);
        public int DefWriteOffAdjID = RegFuncs.ReadInfInt("LEDGER", "DefWriteOffAdjID", 0);
        public int DefRefundAdjID = RegFuncs.ReadInfInt("LEDGER", "DefRefundAdjID", 0);

        /// <summary>
        /// Each key here must stay identical to its initializer's key so that the next instance
        /// reads back what is saved.
        /// </summary>
        public void WriteToReg()
        {
            RegFuncs.WriteInfValue("LEDGER", "NonItemizeAdjProv", NonItemizeAdjProv);
            RegFuncs.WriteInfValue("LEDGER", "NonItemizePayProv", NonItemizePayProv);
            RegFuncs.WriteInfValue("LEDGER", "AutoPostAdjust", AutoPostAdjust);
            RegFuncs.WriteInfValue("LEDGER", "ClosePendingClaims", ClosePendingClaims);
            RegFuncs.WriteInfValue("LEDGER", "AutoCreateSecClaim", AutoCreateSecClaim);
            RegFuncs.WriteInfValue("LEDGER", "AutoAdjEnabled", AutoAdjEnabled);
            RegFuncs.WriteInfValue("LEDGER", "DefWriteOffAdjID", DefWriteOffAdjID);
            RegFuncs.WriteInfValue("LEDGER", "DefRefundAdjID", DefRefundAdjID);
        }
    }
}

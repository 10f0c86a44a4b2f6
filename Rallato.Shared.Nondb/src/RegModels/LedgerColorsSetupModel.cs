/*
 * Reads ten LEDGER strings through GetInfString when an instance is built, each with an
 * empty-string fallback. WriteToReg writes them back under the same names through WriteInfString.
 * These models use the Inf pair of RegFuncs functions, not the AppSettings pair used by the
 * appointment-book models.
 */
using System.Web;

namespace Rallato.Shared.Nondb.RegModels
{
    public class LedgerColorsSetupModel
    {
        /// <summary>
        /// Each key matches its field name exactly, and the same literal appears again in
        /// WriteToReg, so both places must change together.
        /// </summary>
        public string ML_CBPROC = RegFuncs.GetInfString("LEDGER", "ML_CBPROC", string.Empty);
        public string ML_CBGUARPAY = RegFuncs.GetInfString("LEDGER", "ML_CBGUARPAY", string.Empty);
        public string ML_CBINSPAY = RegFuncs.GetInfString("LEDGER", "ML_CBINSPAY", string.Empty);
        public string ML_CBINSCLM = RegFuncs.GetInfString("LEDGER", "ML_CBINSCLM", string.Empty);
        public string ML_CBDBTADJ = RegFuncs.GetInfString("LEDGER", "ML_CBDBTADJ", string.Empty);
        public string ML_CBCRDTADJ = RegFuncs.GetInfString("LEDGER", "ML_CBCRDTADJ", string.Empty);
        public string ML_CBFINCHRG = RegFuncs.GetInfString("LEDGER", "ML_CBFINCHRG", string.Empty);
        public string ML_CBLATCHRG = RegFuncs.GetInfString("LEDGER", "ML_CBLATCHRG", string.Empty);
        public string ML_CBTRTPLN = RegFuncs.GetInfString("LEDGER", "ML_CBTRTPLN", string.Empty);
        public string ML_CBLEDGER = RegFuncs.GetInfString("LEDGER", "ML_CBLEDGER", string.Empty);

        /// <summary>
        /// Writes all ten values in declaration order, including any the caller left unchanged.
        /// </summary>
        public void WriteToReg()
        {
            RegFuncs.WriteInfString("LEDGER", "ML_CBPROC", ML_CBPROC);
            RegFuncs.WriteInfString("LEDGER", "ML_CBGUARPAY", ML_CBGUARPAY);
            RegFuncs.WriteInfString("LEDGER", "ML_CBINSPAY", ML_CBINSPAY);
            RegFuncs.WriteInfString("LEDGER", "ML_CBINSCLM", ML_CBINSCLM);
            RegFuncs.WriteInfString("LEDGER", "ML_CBDBTADJ", ML_CBDBTADJ);
            RegFuncs.WriteInfString("LEDGER", "ML_CBCRDTADJ", ML_CBCRDTADJ);
            RegFuncs.WriteInfString("LEDGER", "ML_CBFINCHRG", ML_CBFINCHRG);
            RegFuncs.WriteInfString("LEDGER", "ML_CBLATCHRG", ML_CBLATCHRG);
            RegFuncs.WriteInfString("LEDGER", "ML_CBTRTPLN", ML_CBTRTPLN);
            RegFuncs.WriteInfString("LEDGER", "ML_CBLEDGER", ML_CBLEDGER);
        }
    }
}

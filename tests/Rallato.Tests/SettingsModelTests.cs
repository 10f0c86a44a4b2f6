/*
 * Round-trips settings models through their stores: each model fills its fields when constructed,
 * WriteToReg or Write saves them, and a second instance built afterwards must see the saved
 * values. Assigned fields come back unchanged, while fields never assigned show whatever a fresh
 * model reads. AppointmentBookViewModel is keyed by a view number, so views 2 and 3 are stored
 * apart, and deleting a view leaves a trace in Apptbook.log under the stub root.
 */
using System.IO;
using Rallato.Shared.Nondb.RegModels;
using Xunit;

namespace Rallato.Tests
{
    public class SettingsModelTests
    {
        [Fact]
        public void PreferenceModelsSaveAndLoad()
        {
            PreferencesGeneralOptionsSetupModel general = new PreferencesGeneralOptionsSetupModel();
            // A fresh model here reads AutoLaunchSelectPatient as 1 and DentitionAge as 10.
            Assert.Equal(1u, general.AutoLaunchSelectPatient);
            Assert.Equal(10, general.DentitionAge);
            general.ShowPatAlerts = 1; general.Beep = 2; general.MaxCount = 6; general.TxPlanner = 1; general.Chart = 0;
            general.SignonFileRoIDent = 3; general.DentitionAge = 12; general.PayToProvider = 0;
            general.WriteToReg();
            // The second instance reads only from the store, so matching values show WriteToReg
            // persisted them rather than the first object holding them.
            PreferencesGeneralOptionsSetupModel general2 = new PreferencesGeneralOptionsSetupModel();
            // These five fields are unsigned and the next three signed, hence the separate uint
            // and int arrays.
            Assert.Equal(new uint[] { 1, 2, 6, 1, 0 }, new[] { general2.ShowPatAlerts, general2.Beep, general2.MaxCount, general2.TxPlanner, general2.Chart });
            Assert.Equal(new[] { 3, 12, 0 }, new[] { general2.SignonFileRoIDent, general2.DentitionAge, general2.PayToProvider });

            PreferencesPrintOptionsModel print = new PreferencesPrintOptionsModel();
            print.LeftOffset = "0.25"; print.StmtCount = 40; print.IntlToothNum = 1; print.LabelSkipPrivacy = 0; print.IncludeZeroBal = 1;
            print.WriteToReg();
            PreferencesPrintOptionsModel print2 = new PreferencesPrintOptionsModel();
            // LeftOffset is kept as text and returns exactly "0.25", not reformatted as a number.
            Assert.Equal("0.25", print2.LeftOffset);
            Assert.Equal(new uint[] { 40, 1, 1 }, new[] { print2.StmtCount, print2.IntlToothNum, print2.IncludeZeroBal });
            Assert.Equal(0, print2.LabelSkipPrivacy);
        }

        [Fact]
        public void LedgerModelsSaveAndLoad()
        {
            LedgerFastCheckoutSettingsModel checkout = new LedgerFastCheckoutSettingsModel();
            checkout.ML_WALKOUT = 0; checkout.ML_ALWAYS = 1;
            checkout.WriteToReg();
            LedgerFastCheckoutSettingsModel checkout2 = new LedgerFastCheckoutSettingsModel();
            // ML_INSCLAIM is never assigned here yet reads 1, so saving keeps a field's loaded
            // value in place.
            Assert.Equal(new uint[] { 1, 0, 1 }, new[] { checkout2.ML_INSCLAIM, checkout2.ML_WALKOUT, checkout2.ML_ALWAYS });

            LedgerPrePaymentOptionsSetupModel prepay = new LedgerPrePaymentOptionsSetupModel();
            prepay.ML_PrePayEnabled = 1; prepay.ML_PrePayProvider = "DDS1"; prepay.ML_PrePayAdjDebitID = 77;
            prepay.WriteToReg();
            LedgerPrePaymentOptionsSetupModel prepay2 = new LedgerPrePaymentOptionsSetupModel();
            Assert.Equal("DDS1", prepay2.ML_PrePayProvider);
            // The provider code is text, while the enabled flag and adjustment id come back as
            // ints.
            Assert.Equal(new[] { 1, 77 }, new[] { prepay2.ML_PrePayEnabled, prepay2.ML_PrePayAdjDebitID });

            LedgerInsurancePaymentSetupModel insurance = new LedgerInsurancePaymentSetupModel();
            // NonItemizePayProv starts at 1 in a fresh model before being saved as 0.
            Assert.Equal(1, insurance.NonItemizePayProv);
            insurance.NonItemizePayProv = 0; insurance.DefRefundAdjID = 9;
            insurance.WriteToReg();
            LedgerInsurancePaymentSetupModel insurance2 = new LedgerInsurancePaymentSetupModel();
            Assert.Equal(new[] { 0, 9 }, new[] { insurance2.NonItemizePayProv, insurance2.DefRefundAdjID });

            LedgerColorsSetupModel colors = new LedgerColorsSetupModel();
            colors.ML_CBPROC = "255,0,0"; colors.ML_CBLEDGER = "0,0,255";
            colors.WriteToReg();
            LedgerColorsSetupModel colors2 = new LedgerColorsSetupModel();
            // Colors are stored as comma-separated red, green, blue text and read back unchanged.
            Assert.Equal(new[] { "255,0,0", "0,0,255" }, new[] { colors2.ML_CBPROC, colors2.ML_CBLEDGER });
        }

        [Fact]
        public void AppointmentBookModelsSaveAndLoad()
        {
            AppointmentBookFlipTabSetupModel tabs = new AppointmentBookFlipTabSetupModel();
            tabs.DayUserTab1 = "Hygiene"; tabs.MonthUserTab4 = "Ortho";
            tabs.WriteToReg();
            AppointmentBookFlipTabSetupModel tabs2 = new AppointmentBookFlipTabSetupModel();
            // A tab label never written reads as an empty string, not null.
            Assert.Equal(new[] { "Hygiene", "Ortho", "" }, new[] { tabs2.DayUserTab1, tabs2.MonthUserTab4, tabs2.WeekUserTab2 });

            PracticeAppointmentSetupModel setup = new PracticeAppointmentSetupModel();
            setup.BBOrientation = "1"; setup.BGCOLOR1 = 255; setup.AddlProvider = 1; setup.WorkPhone = 1;
            setup.WriteToReg();
            PracticeAppointmentSetupModel setup2 = new PracticeAppointmentSetupModel();
            Assert.Equal("1", setup2.BBOrientation);
            // SSN was not set and reads 0, while BBOrientation is the string "1" and the other
            // flags are uint.
            Assert.Equal(new uint[] { 255, 1, 1, 0 }, new[] { setup2.BGCOLOR1, setup2.AddlProvider, setup2.WorkPhone, setup2.SSN });

            // Views 2 and 3 are written separately, and read2 still has an empty Providers, so one
            // view's values do not spill into another.
            AppointmentBookViewModel view2 = new AppointmentBookViewModel(2) { Operatories = "OP1,OP2", MonthTimeViewStart = 8, SelectDays = "MTWTF" };
            view2.WriteToReg();
            new AppointmentBookViewModel(3) { Operatories = "OP9", Providers = "DDS2" }.WriteToReg();
            AppointmentBookViewModel read2 = new AppointmentBookViewModel(2);
            AppointmentBookViewModel read3 = new AppointmentBookViewModel(3);
            Assert.Equal(new[] { "OP1,OP2", "", "MTWTF" }, new[] { read2.Operatories, read2.Providers, read2.SelectDays });
            Assert.Equal(8u, read2.MonthTimeViewStart);
            Assert.Equal(new[] { "OP9", "DDS2" }, new[] { read3.Operatories, read3.Providers });

            read3.DeleteFromReg();
            // Deleting view 3 writes to Apptbook.log, whose text must end with the view number.
            Assert.EndsWith("3", File.ReadAllText(Path.Combine(SettingsFileTests.StubRoot, "Apptbook.log")).Trim());
        }

        [Fact]
        public void PracticeDefaultsUseRegistryAndOptionsStore()
        {
            // DefaultProvider is empty before anything is saved, and this model saves through
            // Write rather than WriteToReg.
            PracticeDefaultsSetupModel defaults = new PracticeDefaultsSetupModel();
            Assert.Equal(string.Empty, defaults.DefaultProvider);
            defaults.DefaultProvider = "DDS7"; defaults.DefaultOperatory = "OP3"; defaults.DefaultBillingStatement = "Standard";
            defaults.Write();
            PracticeDefaultsSetupModel defaults2 = new PracticeDefaultsSetupModel();
            Assert.Equal(new[] { "DDS7", "OP3", "Standard" }, new[] { defaults2.DefaultProvider, defaults2.DefaultOperatory, defaults2.DefaultBillingStatement });
        }
    }
}

/*
 * Gathers three practice defaults from two stores. The default provider comes through
 * OptionsProvider.Default under OptionKey.DefaultProvider. The default operatory and billing
 * statement come from the General app-settings section. Write saves both stores. WriteToReg alone
 * leaves DefaultProvider unsaved, and WriteToOptions alone leaves the other two unsaved.
 */
using Rallato.Common;
using Microsoft.Win32;
using System;

namespace Rallato.Shared.Nondb.RegModels
{
    public class PracticeDefaultsSetupModel
    {
        public PracticeDefaultsSetupModel()
        {
            DefaultProvider = OptionsProvider.Default.GetOptionValue(OptionKey.DefaultProvider, string.Empty);
            DefaultOperatory = RegFuncs.GetAppSettingsString("General", "def_op", "");
            DefaultBillingStatement = RegFuncs.GetAppSettingsString("General", "def_statement", "");
        }

        public string DefaultProvider { get; set; }
        public string DefaultOperatory { get; set; }
        public string DefaultBillingStatement { get; set; }

        /// <summary>
        /// Runs the settings write first, so if WriteToReg throws, the provider option is not
        /// written.
        /// </summary>
        public void Write()
        {
            WriteToReg();
            WriteToOptions();
        }

        public void WriteToReg()
        {
            // Both values are written explicitly as the String kind, matching the string reads in
            // the constructor.
            RegFuncs.WriteAppSettings("General", "def_op", DefaultOperatory, RegistryValueKind.String);
            RegFuncs.WriteAppSettings("General", "def_statement", DefaultBillingStatement, RegistryValueKind.String);
        }

        public void WriteToOptions()
        {
            OptionsProvider.Default.SetOptionValue(OptionKey.DefaultProvider, DefaultProvider);
        }
    }
}

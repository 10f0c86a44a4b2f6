/*
 * Unit tests for small shared helpers: log level tags and their parsing, date and time formatting
 * and differences, text box corrections, reflection-based instance creation, the imaging install
 * check and the paint code lookup tables. Several helpers read app settings. The region case
 * writes its setting and restores it in a finally block, and the imaging case writes its settings
 * inside isolated domains.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Rallato.Common;
using Rallato.Common.Mouth;
using Rallato.Shared.Nondb;
using Rallato.Shared.Nondb.PaintType;
using Xunit;

namespace Rallato.Tests
{
    public class HelperTests
    {
        [Fact]
        public void LogLevelTags()
        {
            // Each level maps to a one-letter bracket tag; DoNotLog has none.
            Assert.Equal("[N]", EGenericErrorLevel.Instrumentation.GetDelimiterString());
            Assert.Equal("[C]", EGenericErrorLevel.Critical.GetDelimiterString());
            Assert.Equal("[E]", EGenericErrorLevel.Error.GetDelimiterString());
            Assert.Equal("[D]", EGenericErrorLevel.Detail.GetDelimiterString());
            Assert.Equal("[W]", EGenericErrorLevel.Warning.GetDelimiterString());
            Assert.Equal("[T]", EGenericErrorLevel.Trace.GetDelimiterString());
            Assert.Equal("[H]", EGenericErrorLevel.HeaderFooter.GetDelimiterString());
            Assert.Equal(string.Empty, EGenericErrorLevel.DoNotLog.GetDelimiterString());

            // Parsing ignores case and leading blanks and needs no text after the tag. A missing,
            // empty or unknown tag falls back to Detail, while [N] and [T] parse as DoNotLog.
            Assert.Equal(EGenericErrorLevel.Error, "[e] failed".ParseStringForErrorLevel());
            Assert.Equal(EGenericErrorLevel.Warning, "   [W] careful".ParseStringForErrorLevel());
            Assert.Equal(EGenericErrorLevel.Critical, "[C]".ParseStringForErrorLevel());
            Assert.Equal(EGenericErrorLevel.HeaderFooter, "[H] header".ParseStringForErrorLevel());
            Assert.Equal(EGenericErrorLevel.Detail, "no tag".ParseStringForErrorLevel());
            Assert.Equal(EGenericErrorLevel.Detail, "[X] unknown".ParseStringForErrorLevel());
            Assert.Equal(EGenericErrorLevel.Detail, "".ParseStringForErrorLevel());
            Assert.Equal(EGenericErrorLevel.DoNotLog, "[N] perf".ParseStringForErrorLevel());
            Assert.Equal(EGenericErrorLevel.DoNotLog, "[T] trace".ParseStringForErrorLevel());
            // Only these two orderings are asserted: HeaderFooter sorts below Critical, and Trace
            // below DoNotLog.
            Assert.True(EGenericErrorLevel.HeaderFooter < EGenericErrorLevel.Critical && EGenericErrorLevel.Trace < EGenericErrorLevel.DoNotLog);

            // LogEntry writes the tag, a space and the text as one console line. Output is
            // captured here, and the old writer is put back in finally even if the call throws.
            TextWriter old = Console.Out;
            StringWriter sw = new StringWriter();
            Console.SetOut(sw);
            try { EGenericErrorLevel.Error.LogEntry("disk full"); }
            finally { Console.SetOut(old); }
            Assert.Equal("[E] disk full" + Environment.NewLine, sw.ToString());
        }

        [Fact]
        public void DatesToText()
        {
            // The default format follows the thread culture, so en-US is fixed to get month-first
            // order without zero padding.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            DateTime d = new DateTime(2020, 3, 5, 14, 7, 0);
            Assert.Equal("3/5/2020", DateUtilities.DateToString(d));
            Assert.Equal("03/05/2020", DateUtilities.DateToString(d, "MM/dd/yyyy"));
            // Dates outside the supported range give an empty string. The last day before 1800 is
            // out and the first day of 1800 is in; year 5000 is out even with an explicit format.
            Assert.Equal(string.Empty, DateUtilities.DateToString(new DateTime(1799, 12, 31)));
            Assert.Equal("1/1/1800", DateUtilities.DateToString(new DateTime(1800, 1, 1)));
            Assert.Equal(string.Empty, DateUtilities.DateToString(new DateTime(5000, 1, 1), "MM/dd/yyyy"));
            // An ISO input is reformatted as a short date; text that isn't a date comes back
            // unchanged.
            Assert.Equal("3/5/2020", DateUtilities.ConvertTo2DigitDate("2020-03-05"));
            Assert.Equal("not a date", DateUtilities.ConvertTo2DigitDate("not a date"));
            // The ODBC date escape uses unpadded month and day.
            Assert.Equal("{ d '2020-3-5' }", DateUtilities.GetSQLDateString(d));
            Assert.Matches(@"^- \w{3} - \w{3} \d{1,2}, \d{4} -$", DateUtilities.GetSmallDateline());

            // The DutchBelgian region swaps month and day in MM/dd patterns, two-digit years
            // included, but leaves an ISO pattern alone. The finally block restores UnitedStates
            // for later tests.
            RegFuncs.WriteAppSettings("General", "BusinessRuleRegion", (int)EBusinessRuleRegion.DutchBelgian);
            try
            {
                Assert.Equal("05/03/2020", DateUtilities.DateToString(d, "MM/dd/yyyy"));
                Assert.Equal("05/03/20", DateUtilities.DateToString(d, "MM/dd/yy"));
                Assert.Equal("2020-03-05", DateUtilities.DateToString(d, "yyyy-MM-dd"));
            }
            finally
            {
                RegFuncs.WriteAppSettings("General", "BusinessRuleRegion", (int)EBusinessRuleRegion.UnitedStates);
            }
        }

        [Fact]
        public void TimesAndDifferences()
        {
            // Twelve-hour clock with lower-case am/pm and no leading zero on the hour: hour 0
            // reads 12am, hour 12 reads 12pm, and hour 13 reads 1pm.
            Assert.Equal("12:05am", DateUtilities.TimeSpanToString(new TimeSpan(0, 5, 0)));
            Assert.Equal("11:59am", DateUtilities.TimeSpanToString(new TimeSpan(11, 59, 0)));
            Assert.Equal("12:30pm", DateUtilities.TimeSpanToString(new TimeSpan(12, 30, 0)));
            Assert.Equal("1:07pm", DateUtilities.TimeSpanToString(new TimeSpan(13, 7, 0)));

            int years, months, days;
            // Whole years and months are counted first, then leftover days. The second case passes
            // the later date first and still gives 3 years, 3 months and 15 days. In the third,
            // one month reaches the 20th of February, and that February's 28 days leave 8 + 5 = 13
            // days.
            DateUtilities.DateTimeDifference(new DateTime(2020, 1, 31), new DateTime(2020, 3, 1), out years, out months, out days);
            Assert.Equal(new[] { 0, 1, 1 }, new[] { years, months, days });
            DateUtilities.DateTimeDifference(new DateTime(2023, 6, 20), new DateTime(2020, 3, 5), out years, out months, out days);
            Assert.Equal(new[] { 3, 3, 15 }, new[] { years, months, days });
            DateUtilities.DateTimeDifference(new DateTime(2023, 1, 20), new DateTime(2023, 3, 5), out years, out months, out days);
            Assert.Equal(new[] { 0, 1, 13 }, new[] { years, months, days });
        }

        [Fact]
        public void TextBoxCorrections()
        {
            bool changed = false;
            // Both a CRLF pair and a lone CR become LF. The ref flag is set to false when nothing
            // changes, not merely left as it was.
            Assert.Equal("a\nb\nc", TextboxCorrection.FixCrLf("a\r\nb\rc", ref changed));
            Assert.True(changed);
            Assert.Equal("a\nb", TextboxCorrection.FixCrLf("a\nb", ref changed));
            Assert.False(changed);

            // Text longer than the limit is cut to its first 10 characters; text exactly at the
            // limit is unchanged and clears the flag.
            Assert.Equal("1234567890", TextboxCorrection.TruncateText("12345678901", 10, ref changed));
            Assert.True(changed);
            Assert.Equal("1234567890", TextboxCorrection.TruncateText("1234567890", 10, ref changed));
            Assert.False(changed);
        }

        [Fact]
        public void InstanceCreatorFindsTheImplementingType()
        {
            // Looks in the named assembly for a type implementing the interface given by full
            // name, and constructs it with the argument array. It returns null for an interface
            // with no implementer, for arguments no constructor accepts, or for an assembly that
            // isn't found.
            object paths = InstanceCreator.CreateObjectInstance(typeof(IPelneroPaths).ToString(), "Rallato.Shared.Nondb.dll", new object[] { });
            Assert.IsType<RegFuncsInstance>(paths);
            Assert.Null(InstanceCreator.CreateObjectInstance("Rallato.Common.INothing", "Rallato.Shared.Nondb.dll", new object[] { }));
            Assert.Null(InstanceCreator.CreateObjectInstance(typeof(IPelneroPaths).ToString(), "Rallato.Shared.Nondb.dll", new object[] { 1 }));
            Assert.Null(InstanceCreator.CreateObjectInstance(typeof(IPelneroPaths).ToString(), "missing.dll", new object[] { }));
        }

        [Fact]
        public void ImagingModuleNeedsTheSettingAndVersionFour()
        {
            Isolated.Run(() =>
            {
                // A comma decimal separator still reads the stored dotted version.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                // Imaging counts as installed only when GENERAL DXIMAGE is 1 and the stored
                // version is high enough: unset gives false, 3.5 gives false and 4.2 gives true.
                // Each half runs isolated because settings are read once per process. Each half
                // also deletes DXIMAGE so later tests start without it.
                Assert.False(RallatoImageFuncs.ImageInstalled());
                RegFuncs.WriteAppSettings("GENERAL", "DXIMAGE", 1);
                RegFuncs.WriteAppSettings("IMAGE", "VERSION", "3.5");
                Assert.False(RallatoImageFuncs.ImageInstalled());
                Assert.Equal(3.5f, RallatoImageFuncs.ImageGetVersion());
                RegFuncs.DeleteRegistryObject("GENERAL", "DXIMAGE");
            });
            Isolated.Run(() =>
            {
                RegFuncs.WriteAppSettings("GENERAL", "DXIMAGE", 1);
                RegFuncs.WriteAppSettings("IMAGE", "VERSION", "4.2");
                Assert.True(RallatoImageFuncs.ImageInstalled());
                Assert.Equal(4.2f, RallatoImageFuncs.ImageGetVersion());
                RegFuncs.DeleteRegistryObject("GENERAL", "DXIMAGE");
            });
        }

        [Fact]
        public void PaintCodeTables()
        {
            // Each table maps its enum to an int code. A plain int, even one equal to a stored
            // code such as 2 or 52, returns null, so lookups must pass the enum.
            Assert.Equal(2, MODCodes.Instance.Item(EPaint2DSurfMaskFlags.MaskOcclusal));
            Assert.Equal(32768, MODCodes.Instance.Item(EPaint2DSurfMaskFlags.MaskSuppuration));
            Assert.Null(MODCodes.Instance.Item(2));
            Assert.Equal(0, PaintTypeCodes.Instance.Item(EPaintType._PT_NONE));
            Assert.Equal(46, PaintTypeCodes.Instance.Item(EPaintType._PT_BRIDGE_XXDM));
            // The sealant entry maps to its own enum value.
            Assert.Equal((int)EPaintType.kPainttypeDataSealant, PaintTypeCodes.Instance.Item(EPaintType.kPainttypeDataSealant));
            Assert.Equal(1, TeethCodes.Instance.Item(ERallatoToothNumber.kToothNum_1));
            Assert.Equal(52, TeethCodes.Instance.Item(ERallatoToothNumber.kToothNum_52));
            Assert.Null(TeethCodes.Instance.Item(52));
        }
    }
}

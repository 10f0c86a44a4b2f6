/*
 * Maps one numbered appointment-book view onto eight APPTBOOK app-settings keys, each built from a
 * fixed prefix plus the view number. The int constructor stores the number and reads all eight
 * values at once. WriteToReg rebuilds the same keys from the current number and writes the
 * properties back. Deletion goes through a native library call that is given the number, not
 * through the settings functions. An instance made with the parameterless constructor reads
 * nothing, so its strings are null and its number is 0 until they are set.
 */
using System;
using System.Runtime.InteropServices;

namespace Rallato.Shared.Nondb.RegModels
{
    public class AppointmentBookViewModel
    {
        private Int32 _count;

        /// <summary>
        /// Native entry point in ApptbookDLL.dll, called with the cdecl convention and ANSI string
        /// marshaling; its result is returned as a 32-bit int.
        /// </summary>
        [DllImport("ApptbookDLL.dll", CharSet = System.Runtime.InteropServices.CharSet.Ansi,
                   CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.I4)]
        public static extern Int32 APPTBOOK_DeleteApptBookViewWrapper(IntPtr hWnd, Int32 selectedRowNumber);

        public AppointmentBookViewModel() { }

        /// <summary>
        /// For count 3 the keys are ViewInfoOrder3, ViewBegTime3, ViewEndTime3, ViewOp3, ViewProv3,
        /// View3, ViewAmount3 and ViewInfo3. The fallback is the empty string or the 0 given in
        /// each call.
        /// </summary>
        public AppointmentBookViewModel(int count)
        {
            _count = count;
            AppointmentDisplayInfo = RegFuncs.GetAppSettingsString("APPTBOOK", "ViewInfoOrder" + _count.ToString(), string.Empty);
            MonthTimeViewStart = RegFuncs.GetAppSettingsInt("APPTBOOK", "ViewBegTime" + _count.ToString(), 0);
            MonthTimeViewEnd = RegFuncs.GetAppSettingsInt("APPTBOOK", "ViewEndTime" + _count.ToString(), 0);
            Operatories = RegFuncs.GetAppSettingsString("APPTBOOK", "ViewOp" + _count.ToString(), string.Empty);
            Providers = RegFuncs.GetAppSettingsString("APPTBOOK", "ViewProv" + _count.ToString(), string.Empty);
            SelectDays = RegFuncs.GetAppSettingsString("APPTBOOK", "View" + _count.ToString(), string.Empty);
            ViewAmount = RegFuncs.GetAppSettingsString("APPTBOOK", "ViewAmount" + _count.ToString(), string.Empty);
            ViewSettings = RegFuncs.GetAppSettingsString("APPTBOOK", "ViewInfo" + _count.ToString(), string.Empty);
        }

        /// <summary>
        /// Setting Count after construction reads nothing again, but it changes which keys
        /// WriteToReg writes and which view number DeleteFromReg passes.
        /// </summary>
        public Int32 Count
        {
            get { return _count; }
            set { _count = value; }
        }

        public string AppointmentDisplayInfo { get; set; }

        public uint MonthTimeViewStart { get; set; }
        public uint MonthTimeViewEnd { get; set; }

        public string Operatories { get; set; }
        public string Providers { get; set; }
        public string SelectDays { get; set; }
        public string ViewAmount { get; set; }
        public string ViewSettings { get; set; }

        public void WriteToReg()
        {
            RegFuncs.WriteAppSettings("APPTBOOK", "ViewInfoOrder" + _count.ToString(), AppointmentDisplayInfo);
            RegFuncs.WriteAppSettings("APPTBOOK", "ViewBegTime" + _count.ToString(), MonthTimeViewStart);
            RegFuncs.WriteAppSettings("APPTBOOK", "ViewEndTime" + _count.ToString(), MonthTimeViewEnd);
            RegFuncs.WriteAppSettings("APPTBOOK", "ViewOp" + _count.ToString(), Operatories);
            RegFuncs.WriteAppSettings("APPTBOOK", "ViewProv" + _count.ToString(), Providers);
            RegFuncs.WriteAppSettings("APPTBOOK", "View" + _count.ToString(), SelectDays);
            RegFuncs.WriteAppSettings("APPTBOOK", "ViewAmount" + _count.ToString(), ViewAmount);
            RegFuncs.WriteAppSettings("APPTBOOK", "ViewInfo" + _count.ToString(), ViewSettings);
        }

        /// <summary>
        /// Passes a zero window handle and the current Count; the Int32 returned by the native call
        /// is discarded.
        /// </summary>
        public void DeleteFromReg()
        {
            APPTBOOK_DeleteApptBookViewWrapper(IntPtr.Zero, Count);
        }
    }
}

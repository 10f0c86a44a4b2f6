/*
 * Reports whether the image component is present and which version it is, using cached static
 * values read from app settings.
 */
using System;

namespace Rallato.Shared.Nondb
{
    public class RallatoImageFuncs
    {

        private static bool m_IsImageInstalled;

        public static bool ImageInstalled()
        {            
            // Only a true result is kept, so while the answer is false the settings are read again
            // on every call.
            if (!m_IsImageInstalled)
            {
                //Wrapped into a method so the register check is only done once
                m_IsImageInstalled = (RegFuncs.GetAppSettingsInt("GENERAL", "DXIMAGE", 0) != 0);
                if (m_IsImageInstalled)
                {
                    // Requires a version of 4 or higher. For example, "4.5" passes and "3.2" does
                    // not.
                    m_IsImageInstalled = (ImageGetVersion() >= 4);
                }
            }

            return m_IsImageInstalled;
        }

       
        private static float m_Version;

        public static float ImageGetVersion()
        {                 
            // Zero means "not parsed yet". A failed parse leaves it at 0, so parsing is retried on
            // the next call, and ImageInstalled reports false meanwhile.
            if (m_Version == 0)
            {
                string sImageVersion = RegFuncs.GetAppSettingsString("IMAGE", "VERSION", "1.0");

                try
                {
                   // The stored version is dotted, so it is parsed with the invariant culture.
                   m_Version = Convert.ToSingle(sImageVersion, System.Globalization.CultureInfo.InvariantCulture);
                }
                catch (OverflowException)
                {
                    Console.WriteLine("The conversion from string-to-float overflowed.");
                }
                catch (FormatException)
                {
                    Console.WriteLine("The string is not formatted as a float."); 
                }
                catch (ArgumentNullException)
                {
                    Console.WriteLine("The string is null.");   
                }
            }

            return m_Version;
        }


    }
}

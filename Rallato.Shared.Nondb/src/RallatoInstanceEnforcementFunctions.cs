/*
 * Tells whether, and how many, instances of a module are running by probing named mutexes formed
 * from a per-module prefix plus indexes 1 up to the module's instance limit. PresentSlide's limit
 * comes from a setting that defaults to 4; every other module allows one instance. A mutex that
 * exists, even one that cannot be opened because of access rights, counts as a running instance,
 * and each handle that is opened is disposed straight away.
 */
using System;
using Rallato.Common;
using System.Threading;    

namespace Rallato.Shared.Nondb
    {
        public class RallatoInstanceEnforcementFunctions
        {
            public const int NO_RESTRICTION_COUNT = -1;
            public const int DEFAULT_MAX_PRESENTER_COUNT = 4; //PRESENTERS use 4
            public const int EXACTLY_1_PRESENTER_COUNT = 1;


            public static string GenerateMutexBaseName(EDentrixModule DentrixModuleType)
            {
                // Instances are expected to hold mutexes named with this prefix followed by a
                // 1-based index, for example BRIVINO-PresentSlide1.
                return "BRIVINO-" + DentrixModuleType;
            }

            public static int GetMaxAllowedInstanceCount(EDentrixModule DentrixModuleType)
            {
                // Every module falls into one of the two switch cases, so this initial value is
                // always replaced.
                int maxNumberOfInstancesAllowed = NO_RESTRICTION_COUNT;
                switch (DentrixModuleType)
                {
                    case EDentrixModule.PresentSlide:
                        maxNumberOfInstancesAllowed = (int)RegFuncs.GetAppSettingsInt( "PRESENTER", "MaxCount", DEFAULT_MAX_PRESENTER_COUNT);
                        break;
                    default:
                        maxNumberOfInstancesAllowed = EXACTLY_1_PRESENTER_COUNT;
                        break;
                }

                return maxNumberOfInstancesAllowed;
            }


            public static bool IsModuleRunning(EDentrixModule DentrixModuleType)
            {
                //Module may allow multiple concurrent instances
                //Loop thru "mutex" naming convention until all possible instances of the current module type checked         
                for (int iCurrent = 1, maxCurrent = GetMaxAllowedInstanceCount(DentrixModuleType); iCurrent <= maxCurrent; iCurrent++)
                {
                    try
                    {
                        Mutex.OpenExisting(GenerateMutexBaseName(DentrixModuleType) + iCurrent.ToString()).Dispose();
                        return true;
                    }
                    catch (WaitHandleCannotBeOpenedException)
                    {
                        continue;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // Access denied means the mutex exists but cannot be opened with the
                        // requested rights, so the module is treated as running.
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Unlike IsModuleRunning, every index is checked. For example, if only mutexes 1 and 3
            /// exist, the result is 2.
            /// </summary>
            public static int ModuleRunningCount(EDentrixModule DentrixModuleType)
            {
                int iRetVal = 0;

                for (int iCurrent = 1, maxCurrent = GetMaxAllowedInstanceCount(DentrixModuleType); iCurrent <= maxCurrent; iCurrent++)
                {
                    try
                    {
                        Mutex.OpenExisting(GenerateMutexBaseName(DentrixModuleType) + iCurrent.ToString()).Dispose();
                        iRetVal++;
                        continue;
                    }
                    catch (WaitHandleCannotBeOpenedException)
                    {
                        continue;
                    }
                    catch (UnauthorizedAccessException)
                    {
                        iRetVal++;
                        continue;
                    }
                }

                return iRetVal;
            }
        }
}

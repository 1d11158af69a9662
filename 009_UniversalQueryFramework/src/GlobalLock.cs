using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace UniversalQuery.Framework
{
    /// <summary>
    /// An global lock based on https://stackoverflow.com/questions/229565/what-is-a-good-pattern-for-using-a-global-mutex-in-c .
    /// </summary>
    public static class GlobalLock
    {
        /// <summary>
        /// Enter entension applies the lock to the perform action.
        /// </summary>
        /// <param name="perform">Action to peform while holding the lock.</param>
        /// <param name="timeout">The timeout callback.</param>
        public static void Enter(Action perform, Action timeout = null)
        {
            // The lock name comes from this assembly's GuidAttribute, so every caller of this
            // overload shares one lock. GetValue(0) throws if the attribute is absent.
            Enter(((GuidAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), false).GetValue(0)).Value, () =>
            {
                perform();
                // Adapts the Action to Func<object> so the generic overload does the work.
                return null as object;
            }, timeout == null ? (Func<object>)null : () =>
            {
                timeout();
                return null as object;
            });
        }

        /// <summary>
        /// Enter entension applies the lock to the perform func.
        /// </summary>
        /// <typeparam name="T">Type of return value.</typeparam>
        /// <param name="perform">Func to peform while holding the lock.</param>
        /// <param name="timeout">The timeout callback.</param>
        /// <returns>The return value of func.</returns>
        public static T Enter<T>(Func<T> perform, Func<T> timeout = null)
        {
            return Enter(((GuidAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), false).GetValue(0)).Value, perform, timeout);
        }

        /// <summary>
        /// Enter entension applies the lock to the perform func.
        /// </summary>
        /// <typeparam name="T">Type of return value.</typeparam>
        /// <param name="appGuid">Mutex guid.</param>
        /// <param name="perform">Func to peform while holding the lock.</param>
        /// <param name="timeout">The timeout callback.</param>
        /// <returns>The return value of func.</returns>
        public static T Enter<T>(string appGuid, Func<T> perform, Func<T> timeout = null)
        {
            // The "Global\" prefix makes the mutex visible across sessions. Example: "Global\{" +
            // appGuid + "}".
            string mutexId = string.Format("Global\\{{{0}}}", appGuid);
            bool createdNew;

            Mutex globalMutex;
            if (OperatingSystem.IsWindows())
            {
                // Grants everyone full control, so processes under other accounts can open the same
                // mutex rather than fail with access denied.
                var allowEveryoneRule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
                var securitySettings = new MutexSecurity();
                securitySettings.AddAccessRule(allowEveryoneRule);
                globalMutex = MutexAcl.Create(false, mutexId, out createdNew, securitySettings);
            }
            else
            {
                globalMutex = new Mutex(false, mutexId, out createdNew);
            }

            // Not initially owned; ownership is taken only through WaitOne below.
            using (var mutex = globalMutex)
            {
                var hasHandle = false;
                try
                {
                    try
                    {
                        // Waits at most 5000 ms. When it times out, perform is not run.
                        hasHandle = mutex.WaitOne(5000, false);
                        if (!hasHandle)
                        {
                            if (timeout != null)
                            {
                                return timeout();
                            }
                            else
                            {
                                throw new TimeoutException("Timeout waiting for exclusive access");
                            }
                        }
                    }
                    catch (AbandonedMutexException)
                    {
                        // The previous owner ended without releasing. Ownership still passes to
                        // this thread, so perform runs and the mutex is released afterwards.
                        hasHandle = true;
                    }
                    return perform();
                }
                finally
                {
                    // Release only when acquired; ReleaseMutex on a mutex this thread does not own
                    // throws.
                    if (hasHandle)
                    {
                        mutex.ReleaseMutex();
                    }
                }
            }
        }
    }
}

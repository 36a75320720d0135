using System;
using System.Runtime.InteropServices;

using log4net;

using LibThreading;

namespace Ixledor.LibScythe {
    /// <summary>
    /// A "Scythe" is a context-aware crash handling boundary, set up on every thread boundary.
    /// </summary>
    public class Scythe {
        // <summary>
        // The log4net logging device
        // </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(Scythe));

        // <summary>
        // The tracked thread this Scythe's boundary belongs to.
        // </summary>
        private static TrackedThread boundaryThread;

        // <summary>
        // Indicates whether a scythe has been initialized for the current thread
        // </summary>
        [ThreadStatic]
        private static bool scytheInitialized = false;

        // <summary>
        // Indicates whether a reaper has been initialized for the current thread.
        // </summary>
        [ThreadStatic]
        private static bool reaperInitialized = false;

        // <summary>
        // Imports kernel32.dll's IsDebuggerPresent method into the Scythe so we can tell whether a debugger is attached.
        // </summary>
        /// <returns>Nonzero if a debugger is attached, otherwise 0</returns>
        [DllImport("kernel32.dll", EntryPoint = "IsDebuggerPresent", CharSet = CharSet.Unicode)]
        private static extern int IsDebuggerPresent();
    }
}

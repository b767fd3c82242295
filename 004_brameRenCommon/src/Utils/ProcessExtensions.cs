using GARTARO.C1.Framework;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Management;

namespace brameRen.Common.Utils
{
    public static class ProcessExtensions
    {
        public static void KillProcessTree(this Process root)
        {
            // Ends the root process and every descendant found in a single snapshot of running
            // processes. Processes started after that snapshot are not included.
            GARTARO.C1.Framework.Log.LogLine(Log.TraceLevel.Warning, Log.TraceTag.ICCCoupler, string.Format("Terminating process tree of {0} ({1})", root.MainModule.ModuleName, root.Id));

            // Kill also children.
            foreach (var process in GetProcessAndChildren(Process.GetProcesses(), root, 1))
            {
                // A failure is logged and the loop goes on, so the other processes are still
                // ended.
                try
                {
                    process.Kill();
                }
                catch(Exception ex)
                {
                    Log.LogException(Log.TraceLevel.Error, Log.TraceTag.ICCCoupler, ex, "Failed to kill sub-process.");
                }
            }
        }

        public static int GetParentProcessId(this Process p)
        {
            try
            {
                // Queries WMI Win32_Process by process id. Returns 0 on any failure, so that
                // process is never matched as a child.
                ManagementObject mo = new ManagementObject("win32_process.handle='" + p.Id + "'");
                mo.Get();
                return Convert.ToInt32(mo["ParentProcessId"]);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return 0;
            }
        }

        static IEnumerable<Process> GetProcessAndChildren(Process[] plist, Process parent, int indent)
        {
            var result = new List<Process>(plist.Length);

            // Each call queries WMI once for every process in the snapshot.
            foreach (var child in plist.Where(p => GetParentProcessId(p) == parent.Id))
            {
                result.AddRange(GetProcessAndChildren(plist, child, indent + 1));
            }

            // The parent is added after its descendants, so children are killed before their
            // parent.
            result.Add(parent);

            // Log child processes.
            try
            {
                // The pad width is indent * 4, so at indent 2 the id is right-aligned in 8
                // characters.
                GARTARO.C1.Framework.Log.LogLine(Log.TraceLevel.Warning, Log.TraceTag.ICCCoupler, string.Format("{0," + (indent * 4) + "} {1}", parent.Id, parent.MainModule.ModuleName));
            }
            catch (Exception e)
            {
                Log.LogException(Log.TraceLevel.Error, Log.TraceTag.ICCCoupler, e, "GetProcessAndChildren(): log exception");
            }

            return result;
        }
    }
}

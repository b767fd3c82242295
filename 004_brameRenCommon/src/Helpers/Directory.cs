using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using GARTARO.C1.Framework;

namespace brameRen.Common.Helpers
{
    public class SharedDirectory
    {
        /// <summary>
        /// Returns false only if the folder cannot be created; a failure to set permissions still
        /// returns true.
        /// </summary>
        public static bool CreateSharedDirectory(string argDirName)
        {
            // Create the folder if it doesn't exit
            try
            {
                if (!System.IO.Directory.Exists(argDirName))
                {
                    System.IO.Directory.CreateDirectory(argDirName);
                }
            }
            catch (Exception ex)
            {
                Log.LogException(Log.TraceLevel.Error,
                    Log.TraceTag.Undefined,
                    ex, "Failed to create shared directory" + " : " + argDirName);
                return false;
            }

            // Create the required access rights
            try
            {
                var dirSec = System.IO.Directory.GetAccessControl(argDirName);
                // Grants Everyone full control, inherited by subfolders and files.
                dirSec.AddAccessRule(new FileSystemAccessRule(
                    new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None,
                    AccessControlType.Allow)); // Everyone

                // Set the access rights on the folder
                System.IO.Directory.SetAccessControl(argDirName, dirSec);
            }
            catch (Exception ex)
            {
                Log.LogException(Log.TraceLevel.Error,
                    Log.TraceTag.Undefined,
                    ex, "Unable to set access rights on shared directory" + " : " + argDirName);
                return true; // Just a warning (may not be able to set the access rights due to permission restrictions)
            }

            return true;
        }
    }
}

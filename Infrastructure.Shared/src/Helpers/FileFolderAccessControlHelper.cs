/*
 * Grants full control to the Everyone and built-in Users groups on a single file or on a folder.
 * Each method reads the current access list, adds allow rules and writes the list back. Failure is
 * reported by returning the exception text and success by returning an empty string, so callers
 * must check the string rather than catch.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// FILE/FOLDER에 접근 권한을 설정합니다.
    /// </summary>
    public class FileFolderAccessControlHelper
    {
        /// <summary>
        /// "Everyone", "Users" 권한을 File에 추가합니다. 오류가 있으면 반환합니다.
        /// </summary>
        public static string AddSecurityControll2File(string filePath)
        {
            try
            {
                FileInfo fileInfo = new(filePath);
                FileSecurity fileSecurity = fileInfo.GetAccessControl();

                // Everyone is resolved to an account name through its well-known SID; a
                // translation failure throws into the catch, so neither rule is written.
                var account = new SecurityIdentifier(WellKnownSidType.WorldSid, null).Translate(typeof(NTAccount)) as NTAccount;
                if (account != default)
                    fileSecurity.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.FullControl, AccessControlType.Allow));

                // Users is added by SID directly, needing no name lookup.
                fileSecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), FileSystemRights.FullControl, AccessControlType.Allow));
                // The rules only take effect once the modified security object is written back
                // here.
                fileInfo.SetAccessControl(fileSecurity);
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// "Everyone", "Users" 권한을 Folder에 추가합니다. 오류가 있으면 반환합니다.
        /// </summary>
        public static string AddSecurityControll2Folder(string dirPath)
        {
            try
            {
                DirectoryInfo dInfo = new(dirPath);
                // Only the access section is read; the audit list would need the security
                // privilege.
                DirectorySecurity dSecurity = dInfo.GetAccessControl(AccessControlSections.Access);

                var account = new SecurityIdentifier(WellKnownSidType.WorldSid, null).Translate(typeof(NTAccount)) as NTAccount;
                if (account != default)
                {
                    // The inheritance flags make the folder's subfolders and files inherit the
                    // rule, not just the folder itself.
                    FileSystemAccessRule fSARule = new(account,
                                                             FileSystemRights.FullControl,
                                                             InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                             PropagationFlags.None,
                                                             AccessControlType.Allow);
                    dSecurity.ModifyAccessRule(AccessControlModification.Add, fSARule, out _);
                }
                FileSystemAccessRule fSARule2 = new(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                                                     FileSystemRights.FullControl,
                                                     InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                     PropagationFlags.None,
                                                     AccessControlType.Allow);
                dSecurity.ModifyAccessRule(AccessControlModification.Add, fSARule2, out _);
                // The folder's access list is written back once, after both rules have been added.
                dInfo.SetAccessControl(dSecurity);
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
            return string.Empty;
        }
    }
}

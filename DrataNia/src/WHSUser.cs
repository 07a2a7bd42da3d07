/*
 * Lists the local accounts counted as home-server users and finds an administrator account name,
 * using Win32 network-management calls. WHSUsers enumerates normal accounts at level 11. It keeps
 * those that are neither admin- nor guest-privileged, neither disabled nor locked out, and
 * directly in the home-server users group. It then adds first and last names from the registry and
 * marks listed login names as managers. IsWHSUser and AccountFlags each make their own lookup per
 * account and free their buffers. The Adminstrator property caches, in a static field, the first
 * admin-privileged name that WHSUsers meets.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Collections.Specialized;
using System.Security.Principal;
using System.Security.AccessControl;

namespace DrataNia
{
    public class WHSUser
    {
        /// <summary>
        /// This structure is converted to PInvoke Layout sequential.  This must be the same 
        /// format as the C++ definition in LMAccess.h.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public class USER_INFO_11
        {
            /// <summary>
            /// Field order and types must match the native record, because the loop steps through
            /// the buffer by this class's marshalled size; an added or reordered field breaks every
            /// record after the first.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri11_name;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri11_comment;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri11_usr_comment;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri11_full_name;

            public uint usri11_priv;
            public uint usri11_auth_flags;
            public uint usri11_password_age;

            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri11_home_dir;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri11_parms;

            public uint usri11_last_logon;
            public uint usri11_last_logoff;
            public uint usri11_bad_pw_count;
            public uint usri11_num_logons;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri11_logon_server;
            public uint usri11_country_code;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string usri11_workstations;

            public uint usri11_max_storage;
            public uint usri11_units_per_week;
            /* logon_hours */
            public IntPtr usri11_logon_hours;
            public uint usri11_code_page;
        }

        /// <summary>
        /// This structure is converted to PInvoke Layout sequential.  This
        /// must be the same format as the C++ definition in LMAccess.h.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct LOCALGROUP_USERS_INFO_0
        {
            /// <summary>
            /// The struct holds one string pointer, so each record is IntPtr.Size bytes, which is 8
            /// in a 64-bit process.
            /// </summary>
            public string groupname;
        }

        #region Constants
        private const int UF_ACCOUNTDISABLE = 0x0002;
        /// <summary>
        /// The combined mask is 0x12; WHSUsers drops an account when either bit is set.
        /// </summary>
        private const int UF_LOCKOUT = 0x0010;

        /// <summary>
        /// Guest
        /// </summary>
        private const int USER_PRIV_GUEST = 0;

        /// <summary>
        /// Standard User
        /// </summary>
        private const int USER_PRIV_USER = 1;

        /// <summary>
        /// Administrator
        /// </summary>
        private const int USER_PRIV_ADMIN = 2;

        #endregion

        #region Imports

        [DllImport("Netapi32.dll", EntryPoint = "NetUserEnum")]
        private static extern int NetUserEnum([MarshalAs(UnmanagedType.LPWStr)] string servername, int level, int filter, out IntPtr bufptr, int prefmaxlen, out int entriesread, out int totalentries, out int resume_handle);

        [DllImport("Netapi32.dll", EntryPoint = "NetUserGetInfo")]
        private static extern int NetUserGetInfo([MarshalAs(UnmanagedType.LPWStr)] string servername, [MarshalAs(UnmanagedType.LPWStr)] string username, int level, out IntPtr bufptr);

        [DllImport("Netapi32.dll", EntryPoint = "NetApiBufferFree")]
        private static extern int NetApiBufferFree(IntPtr Buffer);

        [DllImport("Netapi32.dll", EntryPoint = "NetUserGetLocalGroups")]
        public static extern int NetUserGetLocalGroups([MarshalAs(UnmanagedType.LPWStr)] string servername, [MarshalAs(UnmanagedType.LPWStr)] string username, int level, int flags, out IntPtr bufptr, int prefmaxlen, out int entriesread, out int totalentries);

        #endregion

        /// <summary>
        /// This is compared exactly and case-sensitively against each trimmed group name.
        /// </summary>
        private const string HomeServerUsersGroup = "Windows Home Server Users";

        /// <summary>
        /// The account's UF_ flags, read at level 20 (USER_INFO_20: three string pointers, then
        /// usri20_flags); level 11 holds none of them. 0 when they cannot be read.
        /// </summary>
        private static int AccountFlags(string userName)
        {
            IntPtr bufptr;
            if (NetUserGetInfo(null, userName, 20, out bufptr) != 0)
                return 0;
            try
            {
                // The offset is 12 bytes in a 32-bit process and 24 in a 64-bit one.
                return Marshal.ReadInt32(bufptr, 3 * IntPtr.Size);
            }
            finally
            {
                NetApiBufferFree(bufptr);
            }
        }
        /// <summary>
        /// WHSUsers sets this to the first admin-privileged account it meets, and nothing here ever
        /// resets it.
        /// </summary>
        private static string adminUser = null;
        public static string Adminstrator
        {
            get
            {
                if (adminUser == null)
                {
                    // WHSUsers runs only for its side effect on adminUser, and the user list it
                    // returns is discarded; if no admin-privileged account is found,
                    // "Administrator" is used and cached.
                    WHSUsers();
                    if (adminUser == null)
                        adminUser = "Administrator";
                }
                return adminUser;
            }
        }

        public static bool IsWHSUser(string userName)
        {
            int entriesread;
            int totalentries;
            IntPtr bufptr = IntPtr.Zero;
            try
            {
                // Level 0 gives group names only, flags 0 lists direct memberships only, and
                // prefmaxlen caps the buffer at 1024 bytes; any nonzero status gives false.
                int ret = NetUserGetLocalGroups(null, userName, 0, 0, out bufptr, 1024, out entriesread, out totalentries);
                if (ret == 0 && entriesread > 0)
                {
                    LOCALGROUP_USERS_INFO_0 gu;
                    IntPtr ptr = bufptr;
                    for (int counter = 0; counter < entriesread; counter++)
                    {
                        gu = (LOCALGROUP_USERS_INFO_0)Marshal.PtrToStructure(ptr, typeof(LOCALGROUP_USERS_INFO_0));
                        ptr = IntPtr.Add(ptr, Marshal.SizeOf(typeof(LOCALGROUP_USERS_INFO_0)));
                        if (gu.groupname != null && gu.groupname.Trim() == HomeServerUsersGroup)
                            return true;
                    }
                }
                return false;
            }
            finally
            {
                if (bufptr != IntPtr.Zero)
                    NetApiBufferFree(bufptr);
            }
        }

        /// <summary>
        /// Gets a list of all the usernames (and not the computer name part - assuming this is always the same).
        /// </summary>
        /// <returns>Array of names correspond to login names  registry (ServerLoginNames)</returns>
        public static WHS_UserInfo[] WHSUsers()
        {
            System.Collections.ArrayList users = new System.Collections.ArrayList();
            int entriesRead;
            int totalEntries;
            int resumeHandle;
            IntPtr buffer;

            IniFile iniFile = new IniFile();
            iniFile.WorkingSection = "Webshare";
            iniFile.Load();

            // Names are split on commas without trimming, so "ann, bob" yields " bob", which does
            // not match the account "bob".
            string serverLoginNames = iniFile.GetString("ServerLoginNames", " ");
            string[] names = serverLoginNames.Split(new char[] { ',' });
            StringCollection admins = new StringCollection();
            admins.AddRange(names);

            // Level 11, filter 2 (normal accounts) and a preferred length of -1 ask for every
            // record in one buffer; the resume handle is not used again.
            int result = NetUserEnum(null, 11, 2, out buffer, -1, out entriesRead, out totalEntries, out resumeHandle);
            try
            {
                if (result == 0 && entriesRead > 0)
                {
                    IntPtr currentPtr = buffer;
                    for (int i = 0; i < entriesRead; i++)
                    {
                        USER_INFO_11 uinfo = (USER_INFO_11)Marshal.PtrToStructure(currentPtr, typeof(USER_INFO_11));
                        // Steps one marshalled record forward; the strings are already copied into
                        // managed strings, so the buffer can be freed at the end.
                        currentPtr = IntPtr.Add(currentPtr, Marshal.SizeOf(typeof(USER_INFO_11)));

                        // Admin-privileged accounts are used only to set adminUser; they never
                        // reach the returned list.
                        if (uinfo.usri11_priv == USER_PRIV_ADMIN && adminUser == null)
                            adminUser = uinfo.usri11_name;


                        // The privilege checks come first, so AccountFlags and IsWHSUser, which
                        // each call the network API again, run only for the remaining accounts.
                        if (uinfo.usri11_priv != USER_PRIV_ADMIN
                            && uinfo.usri11_priv != USER_PRIV_GUEST
                            && ((AccountFlags(uinfo.usri11_name) & (UF_ACCOUNTDISABLE | UF_LOCKOUT)) == 0)
                            && IsWHSUser(uinfo.usri11_name)
                            )
                        {
                            string name = uinfo.usri11_name;
                            string key = KeyNames.REG_MSWHSUSERS + @"\" + name;
                            string firstName = RegistryHelper.GetStringValue(key, KeyNames.REG_FIRSTNAME, string.Empty);
                            string lastName = RegistryHelper.GetStringValue(key, KeyNames.REG_LASTNAME, string.Empty);
                            // Registry first and last names take priority, and only when both are
                            // empty is the full name split at its last space. "Ann Marie Lee"
                            // gives pos 8, first name "Ann Marie" and last name "Lee". "Lee", or "
                            // Lee" with pos 0, becomes the whole first name with an empty last
                            // name.
                            if (firstName == string.Empty && lastName == string.Empty && uinfo.usri11_full_name.Length > 0)
                            {
                                int pos = uinfo.usri11_full_name.LastIndexOf(' ');
                                if (pos > 0)
                                {
                                    firstName = uinfo.usri11_full_name.Substring(0, pos).Trim();
                                    lastName = uinfo.usri11_full_name.Substring(pos).Trim();
                                }
                                else
                                {
                                    firstName = uinfo.usri11_full_name;
                                    lastName = "";
                                }
                            }
                            bool isRemote = RegistryHelper.GetBoolValue(key, KeyNames.REG_ISREMOTE, false);
                            // Manager status means exact, case-sensitive membership in the
                            // login-name list; WHS_UserInfo then clears it for users without
                            // remote access.
                            users.Add(new WHS_UserInfo(name, firstName, lastName, admins.Contains(name), isRemote));
                        }
                    }
                }
            }
            finally
            {
                NetApiBufferFree(buffer);
            }
            // Returns an empty array, not null, when nothing matches or the enumeration fails.
            return (WHS_UserInfo[])users.ToArray(typeof(WHS_UserInfo));
        }
    }
}

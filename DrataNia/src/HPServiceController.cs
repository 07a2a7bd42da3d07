/*
 * Extends the framework's ServiceController with Win32 service-manager calls that read and change
 * a service's start type. It also adds start, stop and restart helpers that skip the call when the
 * service is already in the target state. StartType wraps two static helpers. Each helper opens
 * the service control manager, opens the service, acts and closes both handles, so every get or
 * set is a fresh round trip with no cached state. Restart runs Stop and then Start with the same
 * wait flag.
 */
using System;
using System.ServiceProcess;
using System.Runtime.InteropServices;
namespace DrataNia
{
	public class HPServiceController :			System.ServiceProcess.ServiceController
	{
		#region PINVOKE & internal struct
		[DllImport("kernel32.dll", EntryPoint="GetLastError")]
		public static extern int GetLastError();

		[Flags]
		public enum ServiceControlAccessRights:int
		{
			StandardRightsRequired=0x000F0000,
			Connect=         0x00000001,
			CreateService	=0x00000002,
			EnumerateService=0x00000004,
			Lock	=0x00000008,
			QueryLockStatus=0x00000010,
			ModifyBootConfig=0x00000020,
			/// <summary>
			/// AllAccess is StandardRightsRequired 0x000F0000 plus all six rights above, whose bits
			/// sum to 0x3F.
			/// </summary>
			AllAccess=       0x000F003F,
		}

		/// <summary>
		/// Values combine as flags; for example, OwnProcess with InteractiveProcess gives 0x110.
		/// </summary>
		[Flags]
		public enum ServiceControlType:int
		{
			OwnProcess=      0x00000010,
			ShareProcess	=0x00000020,
			KernelDriver	=0x00000001,
			FileSystemDriver=0x00000002,
			InteractiveProcess= 0x00000100,
		}
		[DllImport("advapi32.dll", EntryPoint="OpenSCManager", SetLastError=true)]
		public static extern IntPtr OpenSCManager(string machineName,string databaseName,ServiceControlAccessRights desiredAccess);

		[DllImport ( "advapi32.dll" , SetLastError = true )]
		public static extern bool CloseServiceHandle ( IntPtr hSCObject );

		[DllImport ( "advapi32.dll" , SetLastError = true )]
		public static extern IntPtr OpenService(IntPtr hSCManager,string lpServiceName,ServiceControlAccessRights dwDesiredAccess);

		[DllImport ( "advapi32.dll" , SetLastError = true )]
		public static extern IntPtr LockServiceDatabase(IntPtr handle);
 
		[DllImport ( "advapi32.dll" , SetLastError = true )]
		public static extern bool UnlockServiceDatabase(IntPtr handle);
  
		/// <summary>
		/// Null strings and a zero tag pointer leave those settings unchanged, and the int
		/// parameters take -1 for no change, as SetServiceStartType passes them.
		/// </summary>
		[DllImport ( "advapi32.dll" , SetLastError = true )]
		public static extern bool ChangeServiceConfig

			(
				IntPtr hService, 
				int dwServiceType, 
				int dwStartType, 
				int dwErrorControl, 
				string lpBinaryPathName, 
				string lpLoadOrderGroup, 
				IntPtr lpdwTagId, 
				string lpDependencies, 
				string lpServiceStartName, 
				string lpPassword, 
				string lpDisplayName
			);

		[DllImport ( "advapi32.dll" , SetLastError = true )]
		private static extern int QueryServiceConfig 

			(
				IntPtr hService,
				IntPtr lpServiceConfig, 
				int cbBufSize,
				ref int pcbBytesNeeded
			);

		/// <summary>
		/// This is the fixed part of the record QueryServiceConfig writes; the strings it points to
		/// follow it in the same buffer, so the buffer must be larger than this struct.
		/// </summary>
		internal struct QUERY_SERVICE_CONFIG 
		{
			public int      dwServiceType;
			public int      dwStartType;
			public int      dwErrorControl;
			public string   lpBinaryPathName;
			public string   lpLoadOrderGroup;
			public int      dwTagId;
			public string   lpDependencies;
			public string   lpServiceStartName;
			public string   lpDisplayName;
		}

		static public void SetServiceStartType(string serviceName,ServiceStartMode mode)
		{
			// The result of ChangeServiceConfig is not checked and exceptions are caught, so the
			// setter returns normally whether or not the change took.
			try
			{
				IntPtr hSCManager = OpenSCManager(null,null,ServiceControlAccessRights.AllAccess);
				IntPtr hService = OpenService(hSCManager, serviceName ,ServiceControlAccessRights.AllAccess);
				// Passing -1 for type and error control leaves them as they are, so only the start
				// type changes; ServiceStartMode values are the same numbers as the Win32 start
				// types.
				ChangeServiceConfig(hService,-1,(int)mode,-1,null,null,IntPtr.Zero,null,null,null,null);
				CloseServiceHandle(hService);
				CloseServiceHandle(hSCManager);    
			}
			catch{}

		}

		/// <summary>
		/// Reads the start type through QueryServiceConfig. A failed query or any exception maps to
		/// Disabled, and every start type other than Manual or Disabled maps to Automatic.
		/// </summary>
		static public ServiceStartMode GetServiceStartType(string serviceName)
		{
            // The buffer is first sized for the fixed record only; when the strings do not fit,
            // the call fails and sz reports the size needed.
            int mem = Marshal.SizeOf (typeof (QUERY_SERVICE_CONFIG));

            IntPtr bufPtr = Marshal.AllocHGlobal ( mem ) ;
            int sz = mem;
            try
            {
                IntPtr hSCManager = OpenSCManager ( null , null , ServiceControlAccessRights.AllAccess ) ;
                IntPtr hService = OpenService ( hSCManager, serviceName , ServiceControlAccessRights.AllAccess ) ;
                int queried = QueryServiceConfig ( hService , bufPtr , mem , ref sz ) ;
                // Retries once with a buffer of the reported size; finally frees whichever buffer
                // bufPtr holds last.
                if ( queried == 0 && sz > mem )
                {
                    Marshal.FreeHGlobal ( bufPtr ) ;
                    bufPtr = Marshal.AllocHGlobal ( sz ) ;
                    queried = QueryServiceConfig ( hService , bufPtr , sz , ref sz ) ;
                }
                CloseServiceHandle ( hService ) ;
                CloseServiceHandle ( hSCManager ) ;
                // A failed query (no rights, or no such service) leaves the buffer unset.
                if ( queried == 0 )
                    return ServiceStartMode.Disabled ;
                QUERY_SERVICE_CONFIG cfg = ( QUERY_SERVICE_CONFIG ) Marshal.PtrToStructure (  bufPtr, typeof ( QUERY_SERVICE_CONFIG ) ) ;
                if ( cfg.dwStartType == (int) ServiceStartMode.Disabled )
                    return ServiceStartMode.Disabled ;
                else if ( cfg.dwStartType == (int) ServiceStartMode.Manual )
                    return ServiceStartMode.Manual ;
                else
                    return ServiceStartMode.Automatic ;
            }
            catch
            {
                return ServiceStartMode.Disabled ;
            }
            finally
            {
                Marshal.FreeHGlobal ( bufPtr ) ;
            }
		}

		#endregion
		#region Properties
		/// <summary>
		/// Each get and set goes to the service manager by ServiceName; nothing is stored on the
		/// instance.
		/// </summary>
		public ServiceStartMode StartType
		{
			set
			{
				SetServiceStartType(ServiceName,value);
			}
			get
			{
				return GetServiceStartType(ServiceName);
			}
		}
		#endregion



		public HPServiceController(string name) : base(name){}

		public void Start(bool wait)
		{
			// Any status other than Running or StartPending leads to a start call.
			if(Status != ServiceControllerStatus.Running && Status != ServiceControllerStatus.StartPending)
			{
				base.Start();
				// WaitForStatus throws a timeout exception if Running is not reached within five
				// seconds.
				if(wait)
					WaitForStatus ( ServiceControllerStatus.Running , new TimeSpan ( 0 , 0 , 5 ) ) ;
			}
		}

		public void Stop(bool wait)
		{
			// Only a running or starting service is stopped; paused or stopping ones are left
			// alone.
			if(Status == ServiceControllerStatus.Running || Status == ServiceControllerStatus.StartPending)
			{
				base.Stop();
				if(wait)
					WaitForStatus ( ServiceControllerStatus.Stopped , new TimeSpan ( 0 , 0 , 5) ) ;
			}
		}

		public void Restart(bool wait)
		{
			// If Stop waits and times out, the exception ends Restart before Start runs; with wait
			// false, neither call waits.
			Stop(wait);
			Start(wait);
		}

	}
}

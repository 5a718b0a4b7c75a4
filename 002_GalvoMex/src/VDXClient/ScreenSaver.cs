/*
 * Controls the Windows screen saver through user32 and the current user's registry. Activate sends
 * the desktop window a system command that starts the configured saver, and SystemParametersInfo
 * switches the saver on or off or sets its timeout, writing the change to the user profile and
 * broadcasting it. The constructor reads the current timeout from the registry, and Dispose writes
 * it back and deletes the two values SetUsername stored under the viewer's key. Create the object
 * before changing any setting, and dispose it afterwards, so that the original timeout is the one
 * restored.
 */
using System;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using System.Text;
using GalvoMex;
using Microsoft.Win32;
using VDXClient;

namespace VDXClient
{
	/// <summary>
	/// Summary description for ScreenSave.
	/// </summary>
	public partial class ScreenSaver : IDisposable
	{
		/// <summary>
		/// _oldSaverTimeout holds the raw registry string read at construction, which RestoreOld
		/// later turns back into a timeout in seconds.
		/// </summary>
		private string _oldSaverActive, _oldSaverSecure, _oldSaverTimeout, _oldSaverEXE;

		[DllImport("user32.dll")]
		private static extern System.IntPtr GetDesktopWindow();		

		[DllImport("user32.dll")]
		private static extern System.IntPtr SendMessage(			
			IntPtr hWnd,			
			uint Msg,			
			IntPtr wParam,			
			IntPtr lParam		
			);
 
		[DllImport("user32.dll", CharSet=CharSet.Auto, SetLastError=true)]
		private static extern uint RegisterWindowMessage(string lpString);

		/// <summary>
		/// Sent with WM_SYSCOMMAND, this command asks the system to start whatever screen saver is
		/// configured.
		/// </summary>
		const int SC_SCREENSAVE = 0xF140;
		const int WM_SYSCOMMAND = 0x112;

		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		private static extern bool SystemParametersInfo(				
			int uiAction, 
			int uiParam, 
			ref bool lpvParam, 
			int uiflags 
			);

		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		private static extern bool SystemParametersInfo(				
			int uiAction, 
			int uiParam, 
			ref int lpvParam, 
			int uiflags 
			);

		const int SPI_SETSCREENSAVEACTIVE = 17;
		const int SPI_GETSCREENSAVERACTIVE = 16;
		const int SPI_SETSCREENSAVERTIMEOUT = 15;
		/// <summary>
		/// Combined with SPIF_UPDATEINIFILE the flags equal 3: the change is saved to the user
		/// profile and other applications are told of it.
		/// </summary>
		const int SPIF_SENDWININICHANGE = 2;
		const int SPIF_UPDATEINIFILE = 1;

		string _authentication;
		uint _startSubSaverMsg;
		bool _subSaverSet = false;
		
		public ScreenSaver()
		{
			// This must run before any timeout change so that Dispose restores the value from
			// before this object touched it.
			SaveOld();
		}
		
		public void Activate()
		{
			// SendMessage blocks until the desktop window has handled the command.
			SendMessage(GetDesktopWindow(), WM_SYSCOMMAND, (IntPtr)SC_SCREENSAVE, IntPtr.Zero);
		}

		/// <summary>
		/// Passes the credentials to the screen saver.
		/// </summary>
		/// <param name="userInfo">username\tdomain</param>
            public void SetUsername(string userInfo)
            {
                try
                {
                    // userInfo is expected as "username\tdomain". Without a tab the array has a
                    // single element and parts[1] throws IndexOutOfRangeException, which is caught
                    // and traced. A null argument also ends in the catch, and any fields after the
                    // second are ignored.
                    string[] parts = userInfo.Split('\t');

                    SetSubSaver(parts[0],parts[1]);                    
                }
                catch (Exception ex)
                {
                    Tracer.TraceError(ey.acf(52661), new object[]{ex.Message});
                }
		}

            public bool Activate(string userInfo)
            {
                try
                {
                    SendMessage(GetDesktopWindow(), WM_SYSCOMMAND, (IntPtr)SC_SCREENSAVE, IntPtr.Zero);
                }
                catch (Exception ex)
                {
                    Tracer.TraceError(ey.acf(52814), new object[]{ex.Message});
                }
                // Returns false on both the success path and the exception path.
                return false;
            }

		public void EnableScreenSave(bool enable)
		{			
			int dummy=0;			
			// For this action the on/off value travels in uiParam as 1 or 0; the ref int overload
			// still requires a variable for lpvParam.
			SystemParametersInfo(SPI_SETSCREENSAVEACTIVE, enable?1:0, ref dummy, SPIF_SENDWININICHANGE | SPIF_UPDATEINIFILE);
		}

		public void SetScreenSaveTimeout(int timeout)
		{			
			int dummy=0;
			// timeout is in seconds, so 600 gives ten minutes before the saver starts.
			SystemParametersInfo(SPI_SETSCREENSAVERTIMEOUT, timeout, ref dummy, SPIF_SENDWININICHANGE | SPIF_UPDATEINIFILE);
		}
		
		/// <summary>
		/// Reports whether the registry value is set to enable the saver.
		/// </summary>
		public bool GetScreenSaveEnabled()
		{
			// A missing value reads as "0" and counts as disabled; any other stored value, such as
			// "1", counts as enabled.
			return RegistryOperations.GetString(RegistryHive.CurrentUser, @"Control Panel\Desktop", "ScreenSaveActive", "0") != "0";
		}

		void SaveOld()
		{           
			// The timeout is stored as a string in seconds, and "0" is used when the value is
			// absent.
			_oldSaverTimeout = RegistryOperations.GetString(RegistryHive.CurrentUser, @"Control Panel\Desktop", "ScreenSaveTimeOut", "0");
		}

		/// <summary>
		/// Sets the screen saver timeout back to the one SaveOld read.
		/// </summary>
		public void RestoreOld()
		{
			// ToInt is given 0 as its fallback for a stored string it cannot use.
			SetScreenSaveTimeout(_oldSaverTimeout.ToInt(0));
		}

		/// <summary>
		/// Sets the username and domain in order to display the screen saver with the preset credentials
		/// </summary>
		/// <param name="userName">the user name.</param>
		/// <param name="displayName">the domain name/display name.</param>
		void SetSubSaver(string userName, string displayName)
		{
			// Both values are written in the 32-bit registry view, so Dispose deletes them from
			// that same view.
			RegistryOperations.SetString(RegistryHive.CurrentUser, RegistryView.Registry32, "Software\\RealVNC\\vncviewer", "username", userName, false);
			RegistryOperations.SetString(RegistryHive.CurrentUser, RegistryView.Registry32, "Software\\RealVNC\\vncviewer", "desktopname", displayName, false);
		}

 
		public void Dispose()
		{
			// Only the timeout and the two viewer values are undone; an earlier EnableScreenSave
			// call is left as it is.
			RestoreOld();
			RegistryOperations.DeleteValue(RegistryHive.CurrentUser, RegistryView.Registry32, "Software\\RealVNC\\vncviewer", "username");
			RegistryOperations.DeleteValue(RegistryHive.CurrentUser, RegistryView.Registry32, "Software\\RealVNC\\vncviewer", "desktopname");
		}

	}	
}

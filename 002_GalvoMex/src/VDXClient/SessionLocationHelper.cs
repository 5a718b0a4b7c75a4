/*
 * Finds the screen rectangle of a session's main window. A zero handle yields an empty rectangle.
 * Otherwise it takes the window's bounds, and if the window class or the owning process matches,
 * it looks for a particular child window and moves the rectangle to that child's origin. For
 * example, outer bounds of (100,50,800,600) and a child at (108,80) give (108,80,800,600). When
 * nothing matches, or no child is found, the outer bounds are returned unchanged.
 */
using System;
using GalvoMex;
using ELROVAN.WindowManagement;
using System.Text;
using System.Drawing;

namespace VDXClient
{
	/// <summary>
	/// Summary description for SessionLocationHelper.
	/// </summary>
	static internal class SessionLocationHelper
	{  		
		public static System.Drawing.Rectangle GetSessionBounds(IntPtr masterMainWindowHandle)
		{			  			
			System.Drawing.Rectangle bounds = new System.Drawing.Rectangle();

			// Returns Rectangle (0,0,0,0) so that callers get a value rather than an exception.
			if (masterMainWindowHandle.Equals(IntPtr.Zero))
			{
				Tracer.TraceInfo("Master main window handle is zero, unable to get session bounds.");
				return bounds;
			}

			Tracer.TraceDebug("Getting bounds for {0}", masterMainWindowHandle.ToInt64());

			bounds = Win32WindowHelper.GetBounds(masterMainWindowHandle);

			// Class names longer than the 255-character buffer are cut short before the
			// comparisons.
			StringBuilder sb = new StringBuilder(255);
			
			Win32WindowHelper.GetClassName(masterMainWindowHandle, sb, 255);

			String className = sb.ToString();

			String classNameLowered = className.ToLower();

			// The class-name test takes priority: the process name is looked up only when this
			// test fails.
			if (classNameLowered.StartsWith(ey.acf(52983)) || classNameLowered == ey.acf(36358))
			{
				IntPtr childWindow = Win32WindowHelper.GetChildWindowByClassName(masterMainWindowHandle, ey.acf(52864));
				
				if (childWindow != IntPtr.Zero)
				{
					Rectangle childBounds = Win32WindowHelper.GetBounds(childWindow);
					// Offsetting by the difference moves the top-left corner onto the child's
					// while keeping the outer width and height.
					bounds.Offset(new Point(childBounds.X - bounds.X, childBounds.Y - bounds.Y));
					Tracer.TraceDebug(String.Format("VNC Viewer start window location: {0} offset by child window location: {1} equals {2}", className, childBounds, bounds));
				}
				else
				{
					Tracer.TraceDebug(String.Format(ey.acf(53071), className));
				}
			}
			else
			{
				string processName = Win32WindowHelper.GetProcessNameForWindow(masterMainWindowHandle);
				string processNameLowered = processName.ToLower();
				if (processNameLowered == ey.acf(45335))
				{
					IntPtr processWindow = Win32WindowHelper.GetChildWindowByClassName(masterMainWindowHandle, ey.acf(53001));
					if (processWindow != IntPtr.Zero)
					{
						Rectangle nextLevelDown = Win32WindowHelper.GetBounds(processWindow);	
						// The same corner move as above, here using the child window found for the
						// matching process.
						bounds.Offset(new Point(nextLevelDown.X - bounds.X, nextLevelDown.Y - bounds.Y));
						Tracer.TraceDebug(String.Format(ey.acf(53010), processName, nextLevelDown, bounds));
					}
					else
					{
						Tracer.TraceDebug(String.Format(ey.acf(53209), processName));
					}
				}
			}

			return bounds;

		}
	}
}

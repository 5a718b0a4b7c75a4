/*
 * Keeps the work area state of a single monitor. The constructor records the screen's bounds and
 * its work area as the original. ApplyServerWorkingArea sets the server's work area and marks the
 * screen covered, and RestoreClientWorkingArea puts the original back and clears the mark. Both go
 * through SetWorkArea, which makes no system call when the area is unchanged and records the new
 * area only when the call succeeds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using GalvoMex;
using ELROVAN.WindowManagement;

namespace VDXClient
{
	/// <summary>
	/// Tracks a screen together with its original and current work area.
	/// </summary>
	internal class ScreensAndWorkarea
	{
		public System.Windows.Forms.Screen Screen { get; private set; }
		public Rectangle ScreenBounds { get; private set; }
		public Rectangle CurrentWorkArea { get; private set; }
		public bool IsCovered { get; private set; }
		private Rectangle OriginalWorkArea { get; set; }

		/// <summary>
		/// Worked out on every read: it tests whether the taskbar's point lies within the full
		/// screen bounds, not within the work area.
		/// </summary>
		public bool ContainsTaskbar
		{
			get
			{
				Point taskbarLocation = TaskbarHelper.GetLocation();
				Rectangle screenBounds = ScreenBounds;
				return screenBounds.Contains(taskbarLocation);
			}
		}

		public ScreensAndWorkarea(System.Windows.Forms.Screen screen)
		{
			Screen = screen;
			// Bounds is the whole monitor, while WorkingArea leaves out space reserved by the
			// taskbar and docked windows.
			OriginalWorkArea = screen.WorkingArea;
			ScreenBounds = screen.Bounds;
			CurrentWorkArea = OriginalWorkArea;
			IsCovered = false;
		}

		public void RefreshClientArea()
		{
			System.Windows.Forms.Screen[] screens = System.Windows.Forms.Screen.AllScreens;
			for (int index = 0; index < screens.Length; index++)
			{
				System.Windows.Forms.Screen screen = screens[index];
				// If no screen in the current list matches, nothing changes.
				if (screen.Equals(Screen))
				{
					Rectangle originalWorkArea = OriginalWorkArea;
					// A work area the system has changed since construction becomes the area that
					// RestoreClientWorkingArea returns to.
					if (!originalWorkArea.Equals(screen.WorkingArea))
					{
						OriginalWorkArea = screen.WorkingArea;
					}
				}
			}
		}

		private bool SetWorkArea(Rectangle workArea)
		{
			bool result = false;
			try
			{
				// An equal area skips the system call but still counts as success.
				if (!CurrentWorkArea.Equals(workArea))
				{
					FullScreenHelper.SetWorkingArea(workArea);
					Tracer.TraceDebugWithCategory(ey.acf(52338), ey.acf(52619), new object[] { workArea, ScreenBounds });
					CurrentWorkArea = workArea;
				}
				result = true;
			}
			catch (Win32Exception ex)
			{
				// Only Win32Exception is caught; in that case CurrentWorkArea stays as it was and
				// false is returned, while other exceptions propagate.
				ExceptionHandler.HandleException(ex);
			}
			return result;
		}

		public void ApplyServerWorkingArea(Rectangle workArea)
		{
			if (SetWorkArea(workArea))
			{
				IsCovered = true;
			}
		}

		public void RestoreClientWorkingArea()
		{
			if (SetWorkArea(OriginalWorkArea))
			{
				IsCovered = false;
			}
		}
	}
}

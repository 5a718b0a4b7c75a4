/*
 * Wraps a window handle with the state needed to track that window over time: creation flags, icon
 * bytes, a window type chosen from its shape region, and region handles and Region objects that
 * the instance owns. The detailed Create overload first builds the base snapshot. It then fills in
 * taskbar, process-ancestry and footprint facts and classifies the window. Callers compare live
 * state with the stored snapshots through GetChange and refresh them with the Store methods, since
 * nothing else here updates them. Dispose releases the owned regions and handles.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using GalvoMex;
using ELROVAN.OperatingSystem;
using ELROVAN.WindowManagement;

namespace VDXClient
{
	internal class VDXWindowInfo : ELROVANWindowInfo, IDisposable
	{
		/// <summary>
		/// How the window's shape is treated: Complex or Normal is chosen from the size of its
		/// region data, and IgnoreSilhouette is set for off-screen windows.
		/// </summary>
		public enum TypeOfWindow
		{
			Normal = 0,
			Complex = 1,
			IgnoreSilhouette = 2
		}

		private bool _hasBorder;

		private Region _osRegion;

		private Point _offset;

		/// <summary>
		/// Both handles start as empty rectangle regions, so they are not zero before their first
		/// assignment and Dispose has something to delete.
		/// </summary>
		private IntPtr _hrgn = Helpers.CreateRectRgn(0, 0, 0, 0);

		private IntPtr _mask = Helpers.CreateRectRgn(0, 0, 0, 0);

		private Region _previousRegion;

		public bool OriginalTopmost { get; private set; }

		public TypeOfWindow WindowType { get; private set; }

		public byte[] IconData { get; private set; }

		public bool IsManaged { get; set; }

		public bool NoVirtualZOrder { get; private set; }

		public bool IsDelphiTaskbarControllerWindow { get; private set; }

		public bool IsAcadMainWindow { get; set; }

		public bool ShowInTaskbar { get; private set; }

		public bool IsStartedFromVDXSession { get; private set; }

		public IntPtr AcadDrawingParent { get; set; }

		public bool HasFootprint { get; private set; }

		public string LastKnownTitle { get; set; }

		public WindowLocationInfo LastKnownLocation { get; private set; }

		public WindowVisibilityInfo LastKnownVisibility { get; private set; }

		public bool LastTopMost { get; set; }

		/// <summary>
		/// Setting a different Region disposes the old one, so the instance owns whatever is
		/// assigned and callers must not dispose it afterwards.
		/// </summary>
		public Region OSRegion
		{
			get
			{
				return _osRegion;
			}
			set
			{
				if (_osRegion != value)
				{
					if (_osRegion != null)
					{
						_osRegion.Dispose();
					}
					_osRegion = value;
				}
			}
		}

		public Point Offset => _offset;

		/// <summary>
		/// The setter takes ownership of the passed handle. It copies the handle's contents into a
		/// fresh region only when they differ from the current one, then deletes the passed handle
		/// either way, so callers must not use it after assigning.
		/// </summary>
		public IntPtr hRgn
		{
			get
			{
				return _hrgn;
			}
			set
			{
				if (!Helpers.EqualRgn(_hrgn, value))
				{
					Helpers.DeleteObject(_hrgn);
					_hrgn = Helpers.CreateRectRgn(0, 0, 0, 0);
					Helpers.CombineRgn(_hrgn, value, IntPtr.Zero, Helpers.CombineRgnStyles.RGN_COPY);
				}
				Helpers.DeleteObject(value);
			}
		}

		/// <summary>
		/// Stores the passed handle as is, without copying it, and deletes the previous handle
		/// unless it is zero or the same handle.
		/// </summary>
		public IntPtr Mask { get => _mask; set { if (_mask != IntPtr.Zero && _mask != value) Helpers.DeleteObject(_mask); _mask = value; } }

		/// <summary>
		/// Same ownership rule as OSRegion: replacing or clearing the value disposes the old
		/// Region.
		/// </summary>
		public Region PreviousRegion
		{
			get
			{
				return _previousRegion;
			}
			set
			{
				if (_previousRegion != value)
				{
					if (_previousRegion != null)
					{
						_previousRegion.Dispose();
					}
					_previousRegion = value;
				}
			}
		}

		/// <summary>
		/// The snapshots start empty, so the first GetChange reports Created, and a window that is
		/// visible or enabled also reports Visibility or Enabled. Both topmost flags read
		/// WS_EX_TOPMOST here; OriginalTopmost keeps that value, while LastTopMost can be changed
		/// later.
		/// </summary>
		private VDXWindowInfo(IntPtr clientWindowHandle)
			: base(clientWindowHandle)
		{
			LastKnownLocation = new WindowLocationInfo(new Rectangle(0, 0, 0, 0), false, false, false, null);
			WindowType = TypeOfWindow.Normal;
			ResetRegionInfo();
			HasFootprint = false;
			IsStartedFromVDXSession = false;
			IsManaged = false;
			OriginalTopmost = base.ExStyle.HasFlag(WindowExStyles.WS_EX_TOPMOST);
			LastTopMost = base.ExStyle.HasFlag(WindowExStyles.WS_EX_TOPMOST);
			LastKnownVisibility = new WindowVisibilityInfo(false, false);
		}

		/// <summary>
		/// Gives only the default state; the other overload fills in process, icon and type data.
		/// </summary>
		public static VDXWindowInfo Create(IntPtr windowHandle)
		{
			return new VDXWindowInfo(windowHandle);
		}

		/// <summary>
		/// True only when the window's process is a child of this process; a zero process id or any
		/// exception yields false.
		/// </summary>
		private static bool IsStartedByVDX(IntPtr windowHandle, Guid engineId)
		{
			try
			{
				int processId = Win32WindowHelper.GetProcessIDForWindow(windowHandle);
				string message = "IsStartedByVDX (0x{0:X8}, {1}): Environment=";
				Tracer.TraceDebug(message, windowHandle.ToInt64(), processId);
				if (processId != 0)
				{
					int ourProcessID = WindowManager.OurProcessID;
					return ProcessInformationHelper.IsChildprocess(processId, ourProcessID);
				}
				Tracer.TraceDebug("Window (0x{0:X8}) is not started by VDX a new environment", windowHandle.ToInt64());
				return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Checks the owning process for a footprint; a zero process id, a failed process lookup or
		/// any exception (which is logged) yields false.
		/// </summary>
		private static bool HasOurFootprint(IntPtr windowHandle)
		{
			try
			{
				int processId = Win32WindowHelper.GetProcessIDForWindow(windowHandle);
				string message = "HasOurFootprint(0x{0:X8}, {1})";
				Tracer.TraceDebug(message, windowHandle.ToInt64(), processId);
				if (processId == 0)
				{
					Tracer.TraceDebug("Window (0x{0:X8}) is not started by VDX a new environment", windowHandle.ToInt64());
					return false;
				}
				using (Process process = Process.GetProcessById(processId))
				{
					if (!FootPrintHelper.CheckProcessForFootPrint(process))
					{
						Tracer.TraceDebug("0x{0:X8}, {1} - has no footprint", windowHandle.ToInt64(), processId);
					}
					else
					{
						Tracer.TraceDebug("0x{0:X8}, {1} - has footprint", windowHandle.ToInt64(), processId);
						return true;
					}
				}
			}
			catch (Exception ex)
			{
				Tracer.TraceError("HasOurFootprint unhandled exception: {0}", ex.Message);
			}
			return false;
		}

		/// <summary>
		/// Icon bytes are read only for taskbar windows. A taskbar window whose reference bounds
		/// have zero width or height and whose style includes WS_POPUP is flagged as a Delphi
		/// taskbar controller.
		/// </summary>
		public static VDXWindowInfo Create(IntPtr windowHandle, string title, bool offScreenDrones, bool showInTaskBar, Guid engineId)
		{
			VDXWindowInfo windowInfo = Create(windowHandle);
			if (showInTaskBar)
			{
				windowInfo.IconData = GetIconbytes(windowHandle);
			}
			windowInfo.LastKnownTitle = title;
			windowInfo.ShowInTaskbar = showInTaskBar;
			windowInfo.NoVirtualZOrder = offScreenDrones;
			windowInfo.IsStartedFromVDXSession = IsStartedByVDX(windowHandle, engineId);
			windowInfo.HasFootprint = HasOurFootprint(windowHandle);
			Rectangle referenceBounds = windowInfo.GetReferenceBounds();
			Size size = referenceBounds.Size;
			if (showInTaskBar && (size.Height == 0 || size.Width == 0) && windowInfo.Style.HasFlag(WindowStyles.WS_POPUP))
			{
				windowInfo.IsDelphiTaskbarControllerWindow = true;
			}
			else
			{
				windowInfo.IsDelphiTaskbarControllerWindow = false;
			}
			// Off-screen windows skip region inspection entirely and return early.
			if (offScreenDrones)
			{
				Tracer.TraceDebug("offScreenDrone found. Setting WindowType to IgnoreSilhouette");
				windowInfo.WindowType = TypeOfWindow.IgnoreSilhouette;
				return windowInfo;
			}
			// Raw region data longer than 136 bytes marks the window Complex; 136 bytes or fewer
			// gives Normal.
			bool isComplex = SilhouetteHelper.GetRegionRawData(windowHandle).Length > 136;
			windowInfo.WindowType = (isComplex ? TypeOfWindow.Complex : TypeOfWindow.Normal);
			Tracer.TraceDebug("WindowType: " + windowInfo.WindowType.ToString());
			return windowInfo;
		}

		/// <summary>
		/// Going through the properties disposes both Regions before clearing them.
		/// </summary>
		public void ResetRegionInfo()
		{
			PreviousRegion = null;
			OSRegion = null;
		}

		/// <summary>
		/// Minimized windows report their restore bounds, and maximized or kiosk windows their full
		/// bounds. Other windows report the bounds shrunk by the border on each side: Bounds (100,
		/// 50, 800, 600) with BorderWidth 8 and BorderHeight 8 gives (108, 58, 784, 584).
		/// </summary>
		public Rectangle GetReferenceBounds()
		{
			if (IsMinimized)
			{
				return RestoreBounds;
			}
			if (IsMaximized || IsKiosk)
			{
				return Bounds;
			}
			return new Rectangle(base.Bounds.X + BorderWidth, base.Bounds.Y + BorderHeight, base.Bounds.Width - 2 * BorderWidth, base.Bounds.Height - 2 * BorderHeight);
		}

		public void StoreLastKnownLocation()
		{
			LastKnownLocation = new WindowLocationInfo(base.Bounds, base.IsMinimized, base.IsMaximized, base.IsKiosk, base.Screen);
		}

		public void StoreLastKnownVisibleAndEnabled()
		{
			LastKnownVisibility.IsVisible = base.IsVisible;
			LastKnownVisibility.Enabled = base.Enabled;
		}

		/// <summary>
		/// Builds a flags value by comparing current state with the stored snapshots, so several
		/// flags can be set at once. The snapshots change only through the Store methods, so the
		/// same flags keep being reported until those methods are called.
		/// </summary>
		public WindowChangeType GetChange(bool explorerRunning)
		{
			WindowChangeType windowChangeType = WindowChangeType.NoChange;
			if (LastKnownLocation == null || LastKnownLocation.Bounds.IsEmpty)
			{
				windowChangeType |= WindowChangeType.Created;
			}
			// No ChangedScreen is reported while no screen has been stored, as with the initial
			// snapshot.
			if (LastKnownLocation != null && LastKnownLocation.Screen != null && !LastKnownLocation.Screen.Equals(base.Screen))
			{
				windowChangeType |= WindowChangeType.ChangedScreen;
			}
			if ((LastKnownLocation == null || !LastKnownLocation.IsMaximized) && IsMaximized)
			{
				windowChangeType |= WindowChangeType.Maximized;
			}
			if ((LastKnownLocation == null || !LastKnownLocation.IsMinimized) && IsMinimized)
			{
				windowChangeType |= WindowChangeType.Minimized;
			}
			if ((LastKnownLocation == null || !LastKnownLocation.IsWindowed) && IsWindowed)
			{
				windowChangeType |= WindowChangeType.Windowed;
			}
			if (LastKnownLocation != null && !LastKnownLocation.Bounds.Equals(Bounds))
			{
				windowChangeType |= WindowChangeType.Moved;
			}
			if (LastKnownVisibility == null || LastKnownVisibility.IsVisible != IsVisible)
			{
				windowChangeType |= WindowChangeType.Visibility;
			}
			if (LastKnownVisibility == null || LastKnownVisibility.Enabled != Enabled)
			{
				windowChangeType |= WindowChangeType.Enabled;
			}
			// The title is compared only when Explorer is not running, and LastKnownTitle is not
			// updated here.
			if (!explorerRunning)
			{
				string windowText = Win32WindowHelper.GetWindowText(Handle);
				if (LastKnownTitle == null || LastKnownTitle != windowText)
				{
					windowChangeType |= WindowChangeType.TitleChanged;
				}
			}
			return windowChangeType;
		}

		/// <summary>
		/// Windows whose process is named "explorer" get a modern app logo; all others get the
		/// first icon of their module file.
		/// </summary>
		private static byte[] GetIconbytes(IntPtr windowHandle)
		{
			if (Win32WindowHelper.GetProcessNameForWindow(windowHandle).Equals("explorer"))
			{
				return GetModernAppIconBytes(windowHandle);
			}
			return GetClassicIconBytes(windowHandle);
		}

		/// <summary>
		/// Serializes the Icon into a byte array in icon file format.
		/// </summary>
		private static byte[] GetModernAppIconBytes(IntPtr windowHandle)
		{
			byte[] result = null;
			Icon modernAppLogo = ModernAppsIconHelper.GetModernAppLogo(windowHandle);
			using (MemoryStream memoryStream = new MemoryStream())
			{
				modernAppLogo.Save(memoryStream);
				memoryStream.Flush();
				result = memoryStream.ToArray();
			}
			return result;
		}

		/// <summary>
		/// Returns null when the window has no module file, or when the extractor cannot extract,
		/// returns nothing or throws. These failures are logged rather than rethrown.
		/// </summary>
		private static byte[] GetClassicIconBytes(IntPtr windowHandle)
		{
			byte[] result = null;
			string moduleFileName = Win32WindowHelper.GetModuleFileNameForWindow(windowHandle);
			if (!string.IsNullOrEmpty(moduleFileName))
			{
				try
				{
					IconExtractor iconExtractor = new IconExtractor(moduleFileName);
					if (iconExtractor.CanExtract)
					{
						result = iconExtractor.GetIconBytes(0u);
						if (result != null)
						{
							Tracer.TraceDebug("Found " + result.Length + " bytes of icon data for " + moduleFileName);
						}
						else
						{
							Tracer.TraceDebug("No icon data returned by extractor for " + moduleFileName);
						}
					}
					else
					{
						Tracer.TraceCritical("Failed to initialize IconExtractor for " + moduleFileName);
					}
				}
				catch (Exception ex)
				{
					ExceptionHandler.HandleException(ex, "Failed to initialize IconExtractor for " + moduleFileName);
				}
			}
			else
			{
				Tracer.TraceInfo("Skipping retrieval of .exe icon because window has no module");
			}
			return result;
		}

		/// <summary>
		/// The Regions are released first through the properties, then both region handles are
		/// deleted.
		/// </summary>
		public void Dispose()
		{
			ResetRegionInfo();
			Helpers.DeleteObject(_hrgn);
			Helpers.DeleteObject(_mask);
		}

		/// <summary>
		/// The explicit interface implementation forwards to the public Dispose, so both paths
		/// release the same resources.
		/// </summary>
		void IDisposable.Dispose()
		{
			Dispose();
		}
	}
}

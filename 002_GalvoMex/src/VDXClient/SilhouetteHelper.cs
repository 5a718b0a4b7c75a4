using System;
using System.Drawing;
using GalvoMex;

namespace VDXClient
{
	/// <summary>
	/// Summary description for SilhouetteHelper.
	/// </summary>
	internal class SilhouetteHelper
	{
		public static void ApplyWindowSilhouette(IntPtr hWnd, Region r)
		{	
		    Helpers.SetWindowRegion(hWnd, r);
        }

		public static Region RegionDataToRegion(byte[] regiondata)
		{		
			const int expectedBytes = 36;		
			Region r;
			// Data of exactly 36 bytes is treated as empty and gives a clone of the empty region.
			if (regiondata.Length == expectedBytes)
			{
				// Clones are returned so callers can dispose their region without affecting the
				// shared one.
				r = _nullRegion.Clone();
				return r;
			}
			
			// RegionData has no public constructor, so the non-public one taking the raw bytes is
			// called through reflection.
			Object o = Activator.CreateInstance(typeof(System.Drawing.Drawing2D.RegionData), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new object[] {regiondata}, null);
			
			System.Drawing.Drawing2D.RegionData rd = (System.Drawing.Drawing2D.RegionData)o;

			try
			{
				r = new Region(rd);
			}
			catch
			{
				// Data that Region rejects gives an empty region instead of an exception.
				r = _nullRegion.Clone();
			}

					
			return r;
		}

		
		/// <summary>
		/// Private, static fields
		/// </summary>
		private static readonly Region _nullRegion = new Region(Rectangle.Empty);
		

		/// <summary>
		/// The window's region as a Region (empty when the window has none), or null when it cannot be read.
		/// </summary>
		public static Region GetRegion(IntPtr hWnd)
		{
			Region result = null;

			IntPtr region = Helpers.CreateRectRgn(0,0,0,0);
			try
			{
				Helpers.GetWindowRgn(hWnd, region);
				result = Region.FromHrgn(region);
				// Region keeps its own copy, so the handle is released here.
				result.ReleaseHrgn(region);
			}
			catch(Exception)
			{
			}
			return result;
		}

		public static byte [] GetRegionRawData(IntPtr hWnd)
		{			
			byte[] result = null;	

			// A zero-size region serves as the destination that GetWindowRgn fills with the
			// window's shape.
			IntPtr region = Helpers.CreateRectRgn(0,0,0,0);
			try
			{
				int success = Helpers.GetWindowRgn(hWnd, region);
				Region r = Region.FromHrgn(region);
			
				try
				{	
					result = r.GetRegionData().Data;
					// Releases the handle obtained by FromHrgn before the Region is disposed.
					r.ReleaseHrgn(region);
				}
				finally
				{
					r.Dispose();
				}				
			}
			catch(Exception)
			{
			}
			return result;
		}
	}
}

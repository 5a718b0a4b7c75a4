using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace ELROVAN.OperatingSystem
{
	namespace Interop
	{
		[StructLayout(LayoutKind.Sequential)]
		internal partial struct BITMAPINFOHEADER
		{
			/// <summary>
			/// Fields are read in declaration order and match the file header byte for byte, so do
			/// not reorder or resize them.
			/// </summary>
			internal uint biSize;
			internal uint biWidth;
			internal uint biHeight;
			internal ushort biPlanes;
			internal ushort biBitCount;
			internal IconImageFormat biCompression;
			internal uint biSizeImage;
			internal int biXPelsPerMeter;
			internal int biYPelsPerMeter;
			internal uint biClrUsed;
			internal uint biClrImportant;

			internal BITMAPINFOHEADER(Stream stream)
			{
				// Zeroing the whole struct first meets the rule that every field is assigned
				// before Read is called.
				this = new BITMAPINFOHEADER();
				Read(stream);
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct RGBQUAD
		{
			/// <summary>
			/// Field order is blue, green, red, as the bytes appear in the file. Set never touches
			/// rgbReserved.
			/// </summary>
			internal byte rgbBlue;
			internal byte rgbGreen;
			internal byte rgbRed;
			internal byte rgbReserved;

			internal void Set(byte r, byte g, byte b)
			{
				rgbRed = r;
				rgbGreen = g;
				rgbBlue = b;
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		internal partial struct ICONDIR
		{
			internal ushort idReserved;   // Reserved (must be 0)
			internal ushort idType;       // Resource Type (1 for icons)
			internal ushort idCount;      // How many images?

			internal ICONDIR(ushort reserved, ushort type, ushort count)
			{
				idReserved = reserved;
				idType = type;
				idCount = count;
			}

			internal ICONDIR(Stream stream)
			{
				this = new ICONDIR();

				Read(stream);
			}

			/// <summary>
			/// Starts as an icon directory with no images, so idCount must be raised as entries are
			/// added.
			/// </summary>
			internal static ICONDIR Initalizated
			{
				get
				{
					ICONDIR ir = new ICONDIR();

					ir = new ICONDIR(0, 1, 0);

					return ir;
				}
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		internal partial struct GRPICONDIRENTRY
		{
			internal byte bWidth;               // Width, in pixels, of the image
			internal byte bHeight;              // Height, in pixels, of the image
			internal byte bColorCount;          // Number of colors in image (0 if >=8bpp)
			internal byte bReserved;            // Reserved
			internal ushort wPlanes;            // Color Planes
			internal ushort wBitCount;          // Bits per pixel
			internal uint dwBytesInElrovan;         // How many bytes in this resource?
			internal ushort nID;                // Resource ID

			internal GRPICONDIRENTRY(Stream stream)
			{
				this = new GRPICONDIRENTRY();

				Read(stream);
			}
		}
	}
}

/*
 * Defines fixed-layout structures for the icon directory header and the bitmap info header, plus
 * an RGB palette entry, and fills them from or writes them to a stream in the order their fields
 * are declared. Each Read and Write wraps the caller's stream in a BinaryReader or BinaryWriter
 * that leaves it open and uses little-endian order, so the position advances by exactly the header
 * size and the caller keeps ownership of the stream. The stream constructors create a zeroed value
 * first and then hand off to Read.
 */
using System;
using System.Runtime.InteropServices;

namespace ELROVAN.OperatingSystem.Interop
{
	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	internal partial struct BITMAPINFOHEADER
	{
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

		internal BITMAPINFOHEADER(System.IO.Stream stream)
		{
			// Assigning a zeroed value first satisfies the rule that a struct constructor must
			// assign every field before it calls an instance method such as Read.
			this = new BITMAPINFOHEADER();
			this.Read(stream);
		}

		/// <summary>
		/// Reads the 40-byte header at the position of the stream, which is left open.
		/// </summary>
		internal void Read(System.IO.Stream stream)
		{
			using (var reader = new System.IO.BinaryReader(stream, System.Text.Encoding.Default, true))
			{
				this.biSize = reader.ReadUInt32();
				this.biWidth = reader.ReadUInt32();
				this.biHeight = reader.ReadUInt32();
				this.biPlanes = reader.ReadUInt16();
				this.biBitCount = reader.ReadUInt16();
				// The enum cast does no validation, so an unrecognised compression code is stored
				// unchanged.
				this.biCompression = (IconImageFormat)reader.ReadUInt32();
				this.biSizeImage = reader.ReadUInt32();
				this.biXPelsPerMeter = reader.ReadInt32();
				this.biYPelsPerMeter = reader.ReadInt32();
				this.biClrUsed = reader.ReadUInt32();
				this.biClrImportant = reader.ReadUInt32();
			}
		}
	};

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
	internal struct RGBQUAD
	{
		internal byte rgbBlue;
		internal byte rgbGreen;
		internal byte rgbRed;
		internal byte rgbReserved;

		/// <summary>
		/// Only the three colour bytes are set, and rgbReserved keeps whatever value it held
		/// before.
		/// </summary>
		internal void Set(byte r, byte g, byte b)
		{
			this.rgbRed = r;
			this.rgbGreen = g;
			this.rgbBlue = b;
		}
	};

	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	internal partial struct ICONDIR
	{
		internal ushort idReserved;  // Reserved (must be 0)
		internal ushort idType;      // Resource Type (1 for icons)
		internal ushort idCount;     // How many images?

		internal ICONDIR(ushort reserved, ushort type, ushort count)
		{
			this.idReserved = reserved;
			this.idType = type;
			this.idCount = count;
		}

		internal ICONDIR(System.IO.Stream stream)
		{
			this = new ICONDIR();
			this.Read(stream);
		}

		/// <summary>
		/// Reads the 6-byte directory header at the position of the stream, which is left open.
		/// </summary>
		internal void Read(System.IO.Stream stream)
		{
			using (var reader = new System.IO.BinaryReader(stream, System.Text.Encoding.Default, true))
			{
				this.idReserved = reader.ReadUInt16();
				this.idType = reader.ReadUInt16();
				this.idCount = reader.ReadUInt16();
			}
		}

		internal void Write(System.IO.Stream stream)
		{
			using (var writer = new System.IO.BinaryWriter(stream, System.Text.Encoding.Default, true))
			{
				writer.Write(this.idReserved);
				writer.Write(this.idType);
				writer.Write(this.idCount);
			}
		}

		internal static ICONDIR Initalizated
		{
			get
			{
				// Builds a valid empty directory: reserved is zero and the type is 1 for icons,
				// with no images counted yet.
				return new ICONDIR() { idReserved = 0, idType = 1, idCount = 0 };
			}
		}
	}
}

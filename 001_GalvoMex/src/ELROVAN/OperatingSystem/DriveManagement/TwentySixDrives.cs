/*
 * Keeps a record for each drive letter A to Z, each built by GetDriveInfo from the mapped drives
 * that DriveManager reports. A full Refresh rebuilds all 26 records in letter order, so each
 * letter's position is its offset from 'A', and the partial Refresh relies on that to replace
 * single entries. Drives fills the list on first use and returns it in dependency order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

using GalvoMex;
using GalvoMex.Collections;

namespace ELROVAN.OperatingSystem.DriveManagement
{
	public partial class TwentySixDrives
	{
		private readonly List<DriveInfo>
			_drives = new List<DriveInfo>();

		/// <summary>
		/// Compares exactly against the stored uppercase letter, so a lowercase key finds nothing
		/// and returns null.
		/// </summary>
		public DriveInfo this[char driveLetter]
			=> _drives.FirstOrDefault(d => d.DriveLetter == driveLetter);

		public List<DriveInfo> Drives
		{
			get
			{
				try
				{
					if (_drives.Count == 0)
					{
						Refresh();
					}

					// Orders the records by the letters each one lists in Dependencies, then casts
					// the results back to DriveInfo.
					var dependencySortedDrives = TopologicalSorter.Sort<char>(_drives, false, false);

					return dependencySortedDrives
						.Cast<DriveInfo>()
						.ToList();
				}
				catch (InvalidOperationException e)
				{
					Tracer.TraceErrorWithCategory(nameof(TwentySixDrives), "Drives", e);
					throw;
				}
			}
		}

		public TwentySixDrives(bool fill)
		{
			if (fill)
			{
				Refresh();
			}
		}

		public void Refresh()
		{
			_drives.Clear();

			var mappedDrives = DriveManager.GetMappedDrives();

			for (char driveLetter = 'A'; driveLetter <= 'Z'; driveLetter++)
			{
				var driveInfo = GetDriveInfo(
					driveLetter,
					mappedDrives);

				_drives.Add(driveInfo);
			}
		}

		public void Refresh(params char[] driveletters)
		{
			if (driveletters == null
				|| driveletters.Length == 0)
			{
				return;
			}

			// Replacing entries by index needs all 26 slots, so an empty list gets a full rebuild
			// instead.
			if (_drives.Count == 0)
			{
				Refresh();

				return;
			}

			var mappedDrives = DriveManager.GetMappedDrives();

			foreach(var driveLetter in driveletters.Distinct())
			{
				var driveInfo = GetDriveInfo(driveLetter, mappedDrives);

				// Example: 'c' gives 'C' - 'A' = 2, the third slot; a non-letter falls outside the
				// list's range and is skipped after its lookup.
				var index = char.ToUpperInvariant(driveLetter) - 'A';
				if (index >= 0 && index < _drives.Count)
				{
					_drives[index] = driveInfo;
				}
			}
		}

		public class DriveInfo : IDependency<char>
		{
			private char _driveLetter;
			public char DriveLetter
			{
				get
				{
					return _driveLetter;
				}
				private set
				{
					// The letter is stored in uppercase, so ID and IdentifiesDependency match only
					// uppercase letters.
					_driveLetter = char.ToUpperInvariant(value);
				}
			}

			public DriveType DriveType { get; set; }
			public VirtualDrive VirtualProperties { get; set; }

			public DriveInfo(char driveLetter)
			{
				DriveLetter = driveLetter;
			}

			public override string ToString()
			{
				var result
					= string.Format("{0}:, {1}, {2}", DriveLetter, DriveType,
					(VirtualProperties != null)
					? VirtualProperties.ToString()
					: string.Empty);

				return result;
			}

			public char ID
				=> DriveLetter;

			public bool IdentifiesDependency(char other)
				=> DriveLetter == other;

			public IEnumerable<char> Dependencies
			{
				get
				{
					// A drive without virtual properties has no dependencies.
					if (VirtualProperties != null)
					{
						foreach (var dependency in VirtualProperties.Dependencies)
						{
							yield return dependency;
						}
					}
				}
			}
		}
	}
}

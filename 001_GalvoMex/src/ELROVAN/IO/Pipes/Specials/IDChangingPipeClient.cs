/*
 * Pipe client that picks its pipe before connecting: it reads GUIDs from a read-only memory-mapped
 * file named after the client ID and takes the first, else uses the client ID itself.
 */
using System;
using System.IO.MemoryMappedFiles;
using GalvoMex;

namespace ELROVAN.IO.Pipes.Specials
{
	#region AutoChangingPipeIDClient

	public class IDChangingPipeClient : PipeClient
	{
		static IDChangingPipeClient()
		{
			Tracer.AddCategoryAssociation(typeof(IDChangingPipeClient), dl.vr(43854));
		}

		public IDChangingPipeClient()
			: base(5000, 1, false)
		{ }

		public override Result Start(Guid clientID)
		{
			Result startResult = null;

			// If ConnectAttempts is zero or less the loop never runs and a FailedResult is
			// returned.
			int tries = ConnectAttempts;
			bool started = false;

			while (started == false && tries > 0)
			{
				started = (bool)base.Start(clientID);

				tries--;
			}

			if (started)
			{
				startResult = Result.OKResult;
			}

			if (startResult == null)
			{
				startResult = new FailedResult(dl.vr(44604));
			}

			return startResult;
		}

		protected override Guid GetPipeId(Guid clientID)
		{
			Guid p = FindServerPipeID(clientID);
			Tracer.TraceDebug(dl.vr(44556), clientID, p);
			// Empty means the lookup failed for any reason, so the client ID becomes the pipe ID.
			bool c = p == Guid.Empty;

			if (c)
			{
				Tracer.TraceInfo(dl.vr(53748), clientID);
				p = clientID;
			}

			return p;
		}

		private Guid FindServerPipeID(Guid targetInstanceID)
		{
			Guid[] matches = null;

			try
			{
				using (System.IO.MemoryMappedFiles.MemoryMappedFile sharedFile = System.IO.MemoryMappedFiles.MemoryMappedFile.OpenExisting(targetInstanceID.ToELROVANString(), MemoryMappedFileRights.Read))
				{
					using (MemoryMappedViewAccessor sharedAsscessor = sharedFile.CreateViewAccessor(0, 1024, MemoryMappedFileAccess.Read))
					{
						// Layout: an Int32 count at offset 0, then GUIDs from offset 4; the
						// 1024-byte view holds (1024 - 4) / 16 = 63 GUIDs.
						int length = sharedAsscessor.ReadInt32(0);
						matches = new Guid[length];
						sharedAsscessor.ReadArray(4L, matches, 0, length);
					}
				}
			}
			catch (System.IO.FileNotFoundException)
			{
				Tracer.TraceError(dl.vr(53639), targetInstanceID);
			}
			catch (Exception e)
			{
				Tracer.TraceError(dl.vr(53600), targetInstanceID, e.ToString());
			}

			if (matches != null && matches.Length != 0)
			{
				Guid m = matches[0];
				return m;
			} else
			{
				Tracer.TraceWarning(dl.vr(53590), targetInstanceID);
			}

			return Guid.Empty;
		}
	}

	#endregion
}

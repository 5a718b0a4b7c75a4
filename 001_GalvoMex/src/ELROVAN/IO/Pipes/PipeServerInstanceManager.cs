/*
 * Keeps a family of pipe server instances that share one pipe ID generator and one set of events.
 * Start builds the first PipeServer, each instance reports back through the internal Fire methods,
 * and CreateNewAfterClientConnect builds a further instance from the same generator until
 * StopCreatingNewInstances is set. Instances created but not yet connected are tracked by weak
 * reference so Dispose can tear them down. One generator returns the same GUID on every call, the
 * other a fresh one.
 */
using System;
using System.Collections.Generic;
using GalvoMex;

namespace ELROVAN.IO.Pipes
{
	#region PipeServerInstanceManager

	public class PipeServerInstanceManager : IDisposable
	{
		#region Construction / Destruction

		static PipeServerInstanceManager()
		{
			GalvoMex.Tracer.AddCategoryAssociation(typeof(PipeServerBase), dl.vr(43854));
		}

		/// <summary>
		/// The finalizer runs the same Dispose path, which also suppresses further finalization.
		/// </summary>
		~PipeServerInstanceManager()
		{
			Dispose();
		}

		public virtual void Dispose()
		{
			// Set first so that any later CreateNewAfterClientConnect call creates nothing.
			StopCreatingNewInstances = true;
			GC.SuppressFinalize(this);
			// With all subscribers dropped, events raised by instances still shutting down reach
			// no handler.
			this.PipeConnectedLoosingEvent = null;
			this.ClientPipeMessageReceived = null;
			this.ClientPipeConnected = null;
			this.ServerPipeInstanceCreated = null;

			lock (_waitingForConnectInstances)
			{
				// Only instances still waiting for a client are listed; a collected one has a null
				// Target and fails the type test.
				foreach (var item in _waitingForConnectInstances)
				{
					object target = item.Target;
					PipeServerBase pipeServerInstnce = target as PipeServerBase;
					bool isDisposable = pipeServerInstnce != null;

					if (isDisposable)
					{
						pipeServerInstnce.TryDispose(false);
					}
				}

				_waitingForConnectInstances.Clear();
			}
		}

		internal bool StopCreatingNewInstances { get; set; } = false;

		#endregion

		#region Start

		/// <summary>
		/// Throws once Dispose has run; otherwise the server gets a StaticPipeIDGenerator, so it
		/// and every later instance use pipeID.
		/// </summary>
		public virtual void Start(Guid pipeID)
		{
			if (StopCreatingNewInstances)
			{
				throw new InvalidOperationException(dl.vr(44689));
			}

			PipeServer pipeServer = new PipeServer(new StaticPipeIDGenerator(pipeID), this);
		}

		internal virtual void CreateNewAfterClientConnect(IPipeIDGenerator pipeIDGenerator)
		{
			if (StopCreatingNewInstances == false)
			{
				new PipeServer(pipeIDGenerator, this);
			}
		}

		#endregion

		#region Events

		public event EventHandler<PipeConnectedEventArgs> ClientPipeConnected;
		public event EventHandler<PipeConnectedEventArgs> PipeConnectedLoosingEvent;
		public event EventHandler<PipeMessageReceivedEventArgs> ClientPipeMessageReceived;
		public event EventHandler<PipeConnectedEventArgs> ServerPipeInstanceCreated;

		internal void FireServerPipeInstanceCreated(PipeServerBase sender, PipeConnectedEventArgs e)
		{
			lock (_waitingForConnectInstances)
			{
				// A weak reference, so this list alone does not keep a waiting server from being
				// collected.
				_waitingForConnectInstances.Add(new WeakReference(sender));
			}

			EventHandler<PipeConnectedEventArgs> handler = ServerPipeInstanceCreated;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		internal void FireClientPipeConnected(PipeServerBase sender, PipeConnectedEventArgs e)
		{
			lock (_waitingForConnectInstances)
			{
				// Drops this sender, now connected, and any collected entries, so Dispose only
				// reaches servers still waiting.
				_waitingForConnectInstances.RemoveAll(item => item.IsAlive == false || item.Target == sender);
			}

			EventHandler<PipeConnectedEventArgs> handler = ClientPipeConnected;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		internal void FireClientPipeMessageReceived(PipeServerBase sender, PipeMessageReceivedEventArgs e)
		{
			EventHandler<PipeMessageReceivedEventArgs> handler = ClientPipeMessageReceived;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		#endregion

		#region Fields

		private readonly List<WeakReference> _waitingForConnectInstances = new List<WeakReference>();

		#endregion
	}

	#endregion

	public sealed class PipeServer : PipeServerBase
	{
		internal PipeServer(IPipeIDGenerator pipeIDGenerator, PipeServerInstanceManager instanceManager)
			: base(pipeIDGenerator, instanceManager)
		{ }
	}

	#region IPipeIDGenerator

	internal class StaticPipeIDGenerator : IPipeIDGenerator
	{
		#region Construction / Destruction

		public StaticPipeIDGenerator(Guid initalID)
		{
			_initalID = initalID;
		}

		#endregion

		#region IPipeIDGenerator Members

		/// <summary>
		/// Returns -1 while NextID always returns the same GUID, so every instance shares one pipe
		/// ID.
		/// </summary>
		public int MaxPipeInstances
		{
			get { return -1; }
		}

		public Guid NextID()
		{
			return _initalID;
		}

		public Guid InitialID
		{
			get { return _initalID; }
		}

		#endregion

		#region Fields

		/// <summary>
		/// The constructor always overwrites this initializer.
		/// </summary>
		private readonly Guid _initalID = Guid.NewGuid();

		#endregion
	}

	#endregion

	#region UniquePipeIDGenerator

	internal class UniquePipeIDGenerator : IPipeIDGenerator
	{
		#region Construction / Destruction

		public UniquePipeIDGenerator(Guid initialID)
		{
			_initialID = initialID;
		}

		#endregion

		#region IPipeIDGenerator Members

		public int MaxPipeInstances
		{
			get
			{
				return 1;
			}
		}

		public Guid InitialID
		{
			get
			{
				return _initialID;
			}
		}

		public Guid NextID()
		{
			Guid nextID = Guid.NewGuid();
			return nextID;
		}

		#endregion

		#region Fields

		private readonly Guid _initialID = Guid.Empty;

		#endregion
	}

	#endregion
}

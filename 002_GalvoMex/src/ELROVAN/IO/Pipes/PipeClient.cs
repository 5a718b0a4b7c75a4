using GalvoMex;
using System;
using System.IO.Pipes;
using System.Security.Principal;

namespace ELROVAN.IO.Pipes
{
    /// <summary>
    /// Client end of a pipe served by PipeServerBase: connects to the pipe named after the id,
    /// sends whole messages and closes again.
    /// </summary>
    public class PipeClient
    {
        static PipeClient()
        {
            Tracer.AddCategoryAssociation(typeof(PipeClient), @"IO Pipes");
        }

        readonly int _timeout = 0;
        readonly bool _connectThroughAgent = false;
        NamedPipeClientStream _pipeStream = null;

        /// <summary>
        /// Gets the number of connect attempts Start makes, each waiting up to the timeout
        /// </summary>
        public int ConnectAttempts { get; private set; }

        /// <summary>
        /// Gets whether the pipe is connected to the server
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return _pipeStream != null && _pipeStream.IsConnected;
            }
        }

        public PipeClient(int timeout, int attempts, bool connectThroughAgent)
        {
            _timeout = timeout;
            ConnectAttempts = attempts;
            _connectThroughAgent = connectThroughAgent;
        }

        protected virtual Guid GetPipeId(Guid clientID)
        {
            return clientID;
        }

        /// <summary>
        /// Connects to the server pipe of the id; through an agent the server may impersonate this
        /// client.
        /// </summary>
        public virtual Result Start(Guid clientID)
        {
            Stop();

            Guid pipeID = GetPipeId(clientID);
            TokenImpersonationLevel impersonationLevel = _connectThroughAgent ? TokenImpersonationLevel.Impersonation : TokenImpersonationLevel.Identification;
            NamedPipeClientStream pipe = new NamedPipeClientStream(".", pipeID.ToString(), PipeDirection.InOut, PipeOptions.WriteThrough, impersonationLevel);

            int tries = ConnectAttempts;

            while (pipe.IsConnected == false && tries > 0)
            {
                try
                {
                    pipe.Connect(_timeout);
                }
                catch (Exception ex)
                {
                    Tracer.TraceWarning(@"Pipe - Connect to server pipe {0} failed : {1}", pipeID, ex.Message);
                }

                tries--;
            }

            if (pipe.IsConnected)
            {
                _pipeStream = pipe;
                return Result.OKResult;
            }

            pipe.Dispose();

            return new FailedResult(@"Pipe - Server pipe {0} has not responded after {1} attempts", pipeID, ConnectAttempts);
        }

        public Result SendMessage(byte[] message)
        {
            Result ret = null;

            try
            {
                if (IsConnected)
                {
                    _pipeStream.Write(message, 0, message.Length);
                    _pipeStream.WaitForPipeDrain();
                    ret = Result.OKResult;
                }
            }
            catch (ObjectDisposedException)
            {
                ret = new FailedResult(@"Pipe - Named pipe stream was disposed, could not write to the server");
            }
            catch (System.InvalidOperationException)
            {
                ret = new FailedResult(@"Pipe - Named pipe stream connection with the server was broken");
            }
            catch (System.IO.IOException)
            {
                ret = new FailedResult(@"Pipe - Cannot send data to the server - pipe was broken");
            }
            catch
            {
                ret = new FailedResult(@"Failed sending message to pipe");
            }

            if (ret == null)
            {
                ret = new FailedResult(@"Pipe - Not connected to the server, message not sent");
            }

            return ret;
        }

        public void Stop()
        {
            if (_pipeStream != null)
            {
                _pipeStream.Dispose();
                _pipeStream = null;
            }
        }
    }
}

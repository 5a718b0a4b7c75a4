using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using TorneLix;
using TorneLix.Messages;
using Xunit;

namespace VDXClient.Tests
{
    public class ClientTests
    {
        [Fact]
        public void HandshakeStartsTheEngineAndIsAnswered()
        {
            using (var server = new ServerPeer())
            {
                HandshakeMessage answer = server.Handshake();

                Assert.Equal(DesktopExtensionEngine.VDXStates.ConnectedEngineRunning, DesktopExtensionEngine.VDXState);
                Assert.Equal(Environment.Is64BitProcess, answer.ClientInfo.Is64BitProcess);
                Assert.Equal("server", answer.ServerInfo.ServerName);
                Assert.False(answer.LicenseInfo.IsTrial);
            }
        }

        [Fact]
        public void UnknownMessageIsDroppedAndTheNextOneHandled()
        {
            using (var server = new ServerPeer())
            {
                server.Handshake();
                byte[] unknown = Packer.Pack(new LoadingFinishedMessage());
                BitConverter.GetBytes(99).CopyTo(unknown, 14);
                server.SendRaw(unknown);

                var request = new CheckFilesMessage();
                request.Files.Add(new CheckFilesMessage.FileInfo { Path = typeof(ClientTests).Assembly.Location });
                server.Send(request);

                var reply = server.Expect<CheckFilesMessage>();
                Assert.Equal(request.Header.MessageID, reply.Header.CorrelationID);
                Assert.Single(reply.Files);
            }
        }

        [Fact]
        public void DisconnectStopsTheEngine()
        {
            var server = new ServerPeer();
            server.Handshake();
            // A write that the host has not completed when the channel goes.
            var sendWaiter = typeof(VirtualChannel).GetField("_sendWaiter", BindingFlags.Instance | BindingFlags.NonPublic);
            ((AutoResetEvent)sendWaiter.GetValue(VirtualChannel.Instance)).WaitOne();

            server.Dispose();

            Assert.Equal(DesktopExtensionEngine.VDXStates.Disconnected, DesktopExtensionEngine.VDXState);
            Assert.True(VirtualChannel.Instance.Send(new byte[1]));
            using (var next = new ServerPeer())
                next.Handshake();
        }

        [Fact]
        public void ChannelJoinsChunksAndDropsChunksWithoutFirst()
        {
            var received = new List<BaseMessage>();
            EventHandler<MessageReceivedEventArgs> onMessage = (s, e) => received.Add(MessageManager.CreateMessage(e.Header, e.MessageBodyStream));
            DataReceivedDelegate deliver = VirtualChannel.Instance.RegisterChannelProvider(new LoopbackChannelProvider("127.0.0.1:1"));
            VirtualChannel.Instance.MessageReceived += onMessage;
            try
            {
                byte[] wire = Packer.Pack(new KeyCodeMessage { KeyString = "k" });
                int third = wire.Length / 3;
                byte[][] chunks = { wire.Take(third).ToArray(), wire.Skip(third).Take(third).ToArray(), wire.Skip(2 * third).ToArray() };
                var flags = new[] { VirtualChannelFlags.First, VirtualChannelFlags.Middle, VirtualChannelFlags.Last };

                for (int i = 1; i < 3; i++)
                    deliver(1, VirtualChannelEvents.DataReceived, chunks[i], chunks[i].Length, (uint)wire.Length, flags[i]);
                Assert.Empty(received);

                for (int i = 0; i < 3; i++)
                    deliver(1, VirtualChannelEvents.DataReceived, chunks[i], chunks[i].Length, (uint)wire.Length, flags[i]);
                Assert.Equal("k", Assert.IsType<KeyCodeMessage>(Assert.Single(received)).KeyString);
            }
            finally
            {
                VirtualChannel.Instance.MessageReceived -= onMessage;
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using ELROVAN.IO.Pipes;
using ELROVAN.IPCMessaging;
using ELROVAN.IPCMessaging.Messages;
using ELROVAN.MemoryMappedFile;
using Launcher;
using Xunit;

namespace VDXClient.Tests
{
    public class IpcTests
    {
        [Fact]
        public void LaunchRequestRoundTripsThroughHeaderManagerAndDeserialize()
        {
            var sent = new IPCLaunchRequestMessage
            {
                ExecutablePath = @"C:\Tools\app.exe",
                Argument = "-x 1",
                Verb = "runas",
                Pid = 4242,
                WorkingDirectory = @"C:\Tools",
                Disable64FileRedirection = true,
                UseShellExecute = false,
                ProcessWindowStyle = ProcessWindowStyle.Minimized,
                ProcessPriority = ProcessPriorityClass.High,
            };
            sent.Credentials.Domain = "DOM";
            sent.Credentials.Username = "user";
            sent.Credentials.Password = "secret";

            var stream = new MemoryStream();
            var header = sent.Header.CreateHeader();
            stream.Write(header, 0, header.Length);
            sent.Serialize(stream);
            stream.Position = 0;

            var readHeader = IPCMessageHeader.FromStream(stream);
            Assert.Equal(IPCMessageType.LaunchRequest, readHeader.MessageType);
            Assert.Equal(IPCMessageType.StartProcessWithElevatedPrivileges, readHeader.MessageType);

            var received = IPCMessageManager.CreateInstanceFor(readHeader.MessageType);
            Assert.IsType<IPCLaunchRequestMessage>(received);
            received.Deserialize(stream);

            var r = (IPCLaunchRequestMessage)received;
            Assert.Equal(sent.ExecutablePath, r.ExecutablePath);
            Assert.Equal(sent.Argument, r.Argument);
            Assert.Equal(sent.Verb, r.Verb);
            Assert.Equal(sent.Pid, r.Pid);
            Assert.Equal(sent.WorkingDirectory, r.WorkingDirectory);
            Assert.True(r.Disable64FileRedirection);
            Assert.Equal("DOM", r.Credentials.Domain);
            Assert.Equal("user", r.Credentials.Username);
            Assert.Equal("secret", r.Credentials.Password);
            Assert.False(r.UseShellExecute);
            Assert.Equal(ProcessWindowStyle.Minimized, r.ProcessWindowStyle);
            Assert.Equal(ProcessPriorityClass.High, r.ProcessPriority);
        }

        [Fact]
        public void SharedMemoryWrittenUnderANameIsReadUnderThatName()
        {
            var name = string.Format(MemoryMappedFileConst.BelreTro_REQUEST, Guid.NewGuid().GetHashCode());
            var data = new byte[] { 0xFC, 11, 0, 0, 0, 0xFD, 0xFE, 0xFF };
            var writer = new SharedMemory();
            Assert.True(writer.OpenMemoryFile(name, (uint)data.Length, false));
            writer.Write(data);

            var reader = new SharedMemory();
            Assert.True(reader.OpenMemoryFile(name, (uint)data.Length, true));
            Assert.Equal(data, reader.Read());

            reader.CloseMemoryFile();
            writer.CloseMemoryFile();
            Assert.False(reader.FileExists);
        }

        [Fact]
        public void OpeningMissingSharedMemoryFails()
        {
            var sharedMemory = new SharedMemory();
            Assert.False(sharedMemory.OpenMemoryFile("missing_" + Guid.NewGuid(), 8, true));
            Assert.False(sharedMemory.FileExists);
        }

        private class IFAMode : ApplicationLauncherIFAMode
        {
            public bool Fill(IPCLaunchRequestMessage plr, params string[] args)
            {
                _args = new List<string>(args);
                return FillLaunchRequest(plr);
            }
        }

        private class LnkMode : ApplicationLauncherLnkMode
        {
            public bool Fill(IPCLaunchRequestMessage plr, params string[] args)
            {
                _args = new List<string>(args);
                return FillLaunchRequest(plr);
            }
        }

        [Fact]
        public void IFAModeFillsVerbAndPath()
        {
            var plr = new IPCLaunchRequestMessage();
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".html");

            Assert.True(new IFAMode().Fill(plr, "/ifa", "edit", path));
            Assert.Equal("edit", plr.Verb);
            Assert.Equal(path, plr.ExecutablePath);
            Assert.Equal(string.Empty, plr.Argument);
        }

        [Fact]
        public void LnkModeFillsPathAndArgumentsAndUnmasksVariables()
        {
            var plr = new IPCLaunchRequestMessage();
            var mark = Convert.ToChar(160);

            Assert.True(new LnkMode().Fill(plr, "/lnk", mark + "SystemRoot" + mark + @"\notepad.exe", "a.txt"));
            Assert.Equal(@"%SystemRoot%\notepad.exe", plr.ExecutablePath);
            Assert.Equal("a.txt", plr.Argument);
        }

        [Fact]
        public void ShortArgumentListsFillNoRequest()
        {
            Assert.False(new IFAMode().Fill(new IPCLaunchRequestMessage(), "/ifa", "edit"));
            Assert.False(new LnkMode().Fill(new IPCLaunchRequestMessage(), "/lnk"));
        }

        [Fact]
        public void PipeServerManagerStartsWithoutCrashingAndRefusesAfterDispose()
        {
            var manager = new PipeServerInstanceManager();
            Assert.Null(Record.Exception(() => manager.Start(Guid.NewGuid())));

            manager.Dispose();
            Assert.Throws<InvalidOperationException>(() => manager.Start(Guid.NewGuid()));
        }

        [Fact]
        public void PipeClientWithoutServerFailsToStartAndToSend()
        {
            var client = new PipeClient(50, 2, false);

            Assert.True(client.Start(Guid.NewGuid()).IsFailed);
            Assert.False(client.IsConnected);
            Assert.True(client.SendMessage(new byte[] { 1 }).IsFailed);
            client.Stop();
        }
    }
}

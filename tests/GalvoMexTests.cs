using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GalvoMex;
using GalvoMex.Collections;
using GalvoMex.Diagnostics.Tracing;
using GalvoMex.ExtensionMethods;
using GalvoMex.Obsolete;
using GalvoMex.TaskSystem;
using Microsoft.Win32;
using Xunit;

// The libraries keep tracing, exception sinks and the registry in static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VDXClient.Tests
{
    public class GalvoMexTests
    {
        public GalvoMexTests()
        {
            // The handler starts with a message-box sink, which would block a test run.
            ExceptionHandler.ClearExceptionSinks();
        }

        [Fact]
        public void XmlOperations_DocumentRoundTrip()
        {
            var document = XmlOperations.CreateDocument("<root/>");
            XmlOperations.CreateNode(document.DocumentElement, "name", "value");
            XmlOperations.CreateIntNode(document.DocumentElement, "count", 42);
            XmlOperations.CreateIntAttribute(document.DocumentElement, "id", 7);
            // Very small and very large doubles are written in exponent form.
            XmlOperations.CreateDoubleNode(document.DocumentElement, "tiny", 1e-5);
            XmlOperations.CreateDoubleAttribute(document.DocumentElement, "huge", 1e20);

            var reread = XmlOperations.CreateDocument(document.OuterXml);

            Assert.Equal("value", XmlOperations.GetNodeValue(reread.DocumentElement, "name"));
            Assert.Equal(42, XmlOperations.GetIntNodeValue(reread.DocumentElement, "count"));
            Assert.Equal(7, XmlOperations.GetIntAttributeValue(reread.DocumentElement, "id"));
            Assert.Equal(1e-5, XmlOperations.GetDoubleNodeValue(reread.DocumentElement, "tiny", -1));
            Assert.Equal(1e20, XmlOperations.GetDoubleAttributeValue(reread.DocumentElement, "huge", -1));

            // Loading with an encoding keeps the declaration that sets it.
            var encoded = new System.Xml.XmlDocument();
            encoded.LoadXml("<root/>", XmlEncodingType.UTF_8);
            Assert.IsType<System.Xml.XmlDeclaration>(encoded.FirstChild);
            Assert.Equal("root", encoded.DocumentElement.Name);

            // A renamed node hands the caller the new node, with the children and attributes.
            System.Xml.XmlNode node = reread.DocumentElement;
            XmlOperations.RenameNode(ref node, "renamed");
            Assert.Same(reread.DocumentElement, node);
            Assert.Equal("renamed", node.Name);
            Assert.Equal(7, XmlOperations.GetIntAttributeValue(node, "id"));
            Assert.Equal("value", XmlOperations.GetNodeValue(node, "name"));
        }

        [Fact]
        public void ToEnum_KnownAndUnknownNames()
        {
            Assert.Equal(DayOfWeek.Friday, "friday".ToEnum(true, DayOfWeek.Monday));
            Assert.Equal(DayOfWeek.Monday, "noday".ToEnum(true, DayOfWeek.Monday));
        }

        private class RecordingQueue : MonitoredQueue<int>
        {
            public readonly List<int> Seen = new List<int>();
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim(false);

            protected override void ItemDequeued(int entry)
            {
                Seen.Add(entry);
                if (Seen.Count == 3)
                    Done.Set();
            }
        }

        [Fact]
        public void Queues_KeepOrder()
        {
            using (var queue = new RecordingQueue())
            {
                queue.StartMonitoring();
                queue.Enqueue(1);
                queue.Enqueue(new List<int> { 2, 3 });
                Assert.True(queue.Done.Wait(5000));
                Assert.Equal(new[] { 1, 2, 3 }, queue.Seen);
            }

            var priorityQueue = new PriorityQueue<int, string>();
            priorityQueue.Enqueue(2, "b");
            priorityQueue.Enqueue(1, "a");
            priorityQueue.Enqueue(2, "c");
            Assert.Equal(new[] { "a", "b", "c" }, new[] { priorityQueue.Dequeue(), priorityQueue.Dequeue(), priorityQueue.Dequeue() });
            Assert.True(priorityQueue.IsEmpty);
        }

        private class Item : IDependency<string>
        {
            public Item(string name, params string[] dependencies)
            {
                Name = name;
                Dependencies = dependencies;
            }

            public string Name { get; }

            public IEnumerable<string> Dependencies { get; }

            public bool IdentifiesDependency(string other)
            {
                return other == Name;
            }
        }

        [Fact]
        public void TopologicalSorter_OrdersDependenciesFirst_AndRejectsCycles()
        {
            var sorted = TopologicalSorter.Sort(new IDependency<string>[] { new Item("a", "b"), new Item("b", "c"), new Item("c") });
            Assert.Equal(new[] { "c", "b", "a" }, sorted.Cast<Item>().Select(i => i.Name));

            // Two nodes that share a dependency are no cycle.
            var diamond = TopologicalSorter.Sort(new IDependency<string>[] { new Item("a", "b", "c"), new Item("b", "d"), new Item("c", "d"), new Item("d") }, false, true);
            Assert.Equal(new[] { "d", "b", "c", "a" }, diamond.Cast<Item>().Select(i => i.Name));

            Assert.Throws<InvalidOperationException>(() =>
                TopologicalSorter.Sort(new IDependency<string>[] { new Item("a", "b"), new Item("b", "a") }, false, true));
        }

        [Fact]
        public void Crypto_EmptyPasswordLeavesTextUnchanged()
        {
            // The round trip Encrypt -> Decrypt cannot be tested: the cipher-text format strings
            // are hidden behind ey.acf, whose stand-in returns placeholders.
            Assert.Equal("secret", Crypto.Encrypt("secret", string.Empty));
            Assert.Equal("secret", Crypto.Decrypt("secret", string.Empty));
        }

        public class CountingTask : Task
        {
            public override string Name => "counting";

            protected override bool Execute(object taskRunParameters)
            {
                return true;
            }
        }

        [Fact]
        public void TaskManager_RunsTasksToCompletion()
        {
            var manager = TaskManager.CreateManager(typeof(GalvoMexTests).Assembly);
            var completed = new ManualResetEventSlim(false);
            manager.AllTasksCompletedEvent += (sender, e) => completed.Set();

            manager.Run(null, true);

            Assert.True(completed.Wait(10000));
            var task = manager.GetTask<CountingTask>();
            Assert.Equal(TaskState.Finished, task.State);
            Assert.Equal(TaskOutcome.Success, task.Outcome);

            completed.Reset();
            manager.Run(null, true);
            Assert.True(completed.Wait(10000));
        }

        [Fact]
        public void MoveFile_KeepsTheDestinationWhenTheSourceIsMissing()
        {
            var folder = Path.Combine(Path.GetTempPath(), "galvomex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var destination = Path.Combine(folder, "destination.txt");
                File.WriteAllText(destination, "kept");
                Assert.False(FileOperations.MoveFile(Path.Combine(folder, "missing.txt"), destination));
                Assert.Equal("kept", File.ReadAllText(destination));

                var source = Path.Combine(folder, "source.txt");
                File.WriteAllText(source, "moved");
                Assert.True(FileOperations.MoveFile(source, destination));
                Assert.Equal("moved", File.ReadAllText(destination));
                Assert.Equal(new[] { destination }, Directory.GetFiles(folder));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        private class LineLogger : Tracer
        {
            public readonly List<string> Lines = new List<string>();

            protected override void PerformLog(string formattedLogMessage)
            {
                lock (Lines)
                    Lines.Add(formattedLogMessage);
            }

            public List<string> Find(string ending)
            {
                lock (Lines)
                    return Lines.Where(line => line.EndsWith(ending)).ToList();
            }
        }

        [Fact]
        public void Tracer_WritesLineThroughFileLogger()
        {
            var path = Path.Combine(Path.GetTempPath(), "galvomex-" + Guid.NewGuid().ToString("N") + ".log");
            var masterSwitch = Tracer.EnableLoggingMasterSwitch;
            var lines = new LineLogger();
            Tracer.EnableLoggingMasterSwitch = true;
            Tracer.AddLogger("lines", lines);
            Tracer.AddLogger(path, new FileLogger(path, true));
            try
            {
                // Each entry is traced while the writer thread waits for the next one.
                for (int i = 0; i < 20; i++)
                {
                    Tracer.TraceInfo("hello");
                    Thread.Sleep(10);
                }
                var deadline = DateTime.UtcNow.AddSeconds(5);
                while ((!File.Exists(path) || File.ReadAllLines(path).Length == 0 || lines.Find(" hello").Count < 20) && DateTime.UtcNow < deadline)
                    Thread.Sleep(50);

                // Other threads of the test process may trace too, so there can be more lines.
                Assert.NotEmpty(File.ReadAllLines(path));
                // Each entry reaches the loggers with its caller and category filled in.
                var hellos = lines.Find(" hello");
                Assert.Equal(20, hellos.Count);
                Assert.All(hellos, line => Assert.Contains(nameof(Tracer_WritesLineThroughFileLogger), line));
                Assert.All(hellos, line => Assert.DoesNotContain("<LOOKUP>", line));
            }
            finally
            {
                Tracer.RemoveLogger("lines");
                Tracer.RemoveLogger(path);
                Tracer.EnableLoggingMasterSwitch = masterSwitch;
                File.Delete(path);
            }
        }

        [Fact]
        public void EventOperations_RemoveCallersDetachesEverySubscriber()
        {
            EventHandler<EventArgs> handler = (sender, e) => { };
            handler += (sender, e) => { };

            EventOperations.RemoveCallers(ref handler);

            Assert.Null(handler);
        }

        [Fact]
        public void BoolString_ReadsBackWhatItWrites()
        {
            foreach (BooleanStringRepresentation representation in Enum.GetValues(typeof(BooleanStringRepresentation)))
            {
                foreach (var original in new[] { true, false })
                {
                    bool value;
                    BooleanStringRepresentation read;
                    Assert.True(original.ToBoolString(representation).TryParse(out value, out read));
                    Assert.Equal(original, value);
                    Assert.Equal(representation, read);
                }
            }
        }

        [Fact]
        public void RegistryOperations_SetAndGetOnCurrentUser()
        {
            var key = @"Software\VDXClientTests\" + Guid.NewGuid().ToString("N");
            try
            {
                Assert.True(RegistryOperations.SetString(RegistryHive.CurrentUser, RegistryView.Default, key, "Name", "value"));
                Assert.True(RegistryOperations.SetDWord(RegistryHive.CurrentUser, RegistryView.Default, key, "Count", 5));

                Assert.Equal("value", RegistryOperations.GetString(RegistryHive.CurrentUser, RegistryView.Default, key, "Name", null));
                Assert.Equal(5, RegistryOperations.GetDWord(RegistryHive.CurrentUser, RegistryView.Default, key, "Count", 0));
                Assert.True(RegistryOperations.ValueExists(RegistryHive.CurrentUser, RegistryView.Default, key, "Name"));

                // A rename whose copy fails keeps the source.
                Assert.False(RegistryOperations.RenameRegistrykey(RegistryHive.CurrentUser, RegistryView.Default, key, RegistryHive.CurrentUser, RegistryView.Default, key));
                Assert.Equal("value", RegistryOperations.GetString(RegistryHive.CurrentUser, RegistryView.Default, key, "Name", null));
            }
            finally
            {
                RegistryOperations.DeleteKey(RegistryHive.CurrentUser, RegistryView.Default, key);
            }
        }
    }
}

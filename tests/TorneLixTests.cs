using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using TorneLix;
using TorneLix.Messages;
using Xunit;

namespace VDXClient.Tests
{
    public class TorneLixTests
    {
        private int _seed;

        // Every message class, compressed and plain, as one Only chunk and as First/Middle/Last
        // chunks: packed as the sender packs it, reassembled by Unpacker, rebuilt by the factory.
        [Fact]
        public void EveryMessageRoundTripsThroughUnpackerAndFactory()
        {
            var types = typeof(BaseMessage).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(BaseMessage)) && !t.IsAbstract).ToList();
            Assert.Equal(Enum.GetValues(typeof(MessageType)).Length - 1, types.Count);
            int headerLength = new MessageHeader().CreateHeader().Length;

            foreach (var type in types)
                foreach (bool compressed in new[] { true, false })
                    foreach (int chunks in new[] { 1, 3 })
                    {
                        _seed = (compressed ? 100 : 101) + chunks;
                        var sent = (BaseMessage)Activator.CreateInstance(type);
                        Fill(sent);
                        sent.Header.IsCompressedMessage = compressed;
                        sent.Header.CorrelationID = Guid.NewGuid();
                        byte[] body = Body(sent);

                        byte[] wire = Packer.Pack(sent);
                        Assert.Equal(!compressed, wire.Skip(headerLength).SequenceEqual(body));

                        BaseMessage received = Receive(wire, chunks);
                        Assert.IsType(type, received);
                        Assert.Equal(sent.Header.MessageType, received.Header.MessageType);
                        Assert.Equal(sent.Header.MessageID, received.Header.MessageID);
                        Assert.Equal(sent.Header.CorrelationID, received.Header.CorrelationID);
                        Assert.Equal(compressed, received.Header.IsCompressedMessage);
                        Assert.True(body.SequenceEqual(Body(received)), type.Name);
                    }
        }

        private static BaseMessage Receive(byte[] wire, int chunks)
        {
            var unpacker = new Unpacker((uint)wire.Length);
            MessageReceivedEventArgs args = null;
            unpacker.Unpacked += (s, e) => args = e;
            int step = (wire.Length + chunks - 1) / chunks;
            for (int at = 0; at < wire.Length; at += step)
            {
                int length = Math.Min(step, wire.Length - at);
                byte[] chunk = new byte[step + 8];
                Array.Copy(wire, at, chunk, 0, length);
                unpacker.DataReceived(chunk, length);
            }
            unpacker.Unpack();
            return MessageManager.CreateMessage(args.Header, args.MessageBodyStream);
        }

        private static byte[] Body(BaseMessage message)
        {
            var stream = new MemoryStream();
            message.Serialize(stream);
            return stream.ToArray();
        }

        // Gives every property a sample value (bools alternate between properties and between
        // rounds), so a field the reader skips or swaps shows up when the rebuilt message is
        // serialised again.
        private void Fill(object target)
        {
            foreach (var p in target.GetType().GetProperties())
            {
                if (p.PropertyType == typeof(MessageHeader) || p.GetIndexParameters().Length > 0)
                    continue;
                object value = Sample(p.PropertyType, p.GetValue(target));
                if (value != null && p.GetSetMethod(true) != null)
                    p.SetValue(target, value);
            }
        }

        private object Sample(Type t, object current)
        {
            int n = ++_seed;
            if (t == typeof(string)) return "s" + n;
            if (t == typeof(bool)) return n % 2 == 0;
            if (t == typeof(int)) return n;
            if (t == typeof(uint)) return (uint)n;
            if (t == typeof(ulong)) return (ulong)n << 33;
            if (t == typeof(IntPtr)) return new IntPtr(n);
            if (t == typeof(Guid)) return Guid.NewGuid();
            if (t == typeof(DateTime)) return new DateTime(2030, 1, 1).AddDays(n);
            if (t == typeof(Rectangle)) return new Rectangle(n, n + 1, n + 2, n + 3);
            if (t == typeof(Rectangle[])) return new[] { new Rectangle(n, 1, 2, 3), new Rectangle(4, n, 6, 7) };
            if (t == typeof(byte[])) return new byte[] { 1, 2, (byte)n };
            if (t.IsEnum) return Enum.GetValues(t).Cast<object>().Last(v => !v.Equals(current));
            if (current is IList list)
            {
                Type item = t.GetGenericArguments()[0];
                list.Add(Sample(item, null));
                return null;
            }
            object o = current ?? Activator.CreateInstance(t);
            Fill(o);
            return o;
        }
    }
}

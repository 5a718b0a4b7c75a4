// Stand-in for the server side of the virtual channel (the extender's agent in the remote session).
// It listens on the loopback endpoint of its .config, sends the handshake (no licence, no trial),
// then the messages named by the lines of a script file (first argument) or of standard input,
// and prints every message the client sends, with its fields. A line reads
//     TypeName Field=Value List[0].Field=Value "Field=a value with spaces" Field=@file
// TypeName is a TorneLix message class, with or without "Message"; "sleep <ms>" waits and "close"
// ends the connection.

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using TorneLix;
using TorneLix.Messages;

namespace ServerStandIn
{
    static class Program
    {
        static readonly object _consoleLock = new object();
        static readonly ManualResetEvent _handshakeAnswered = new ManualResetEvent(false);

        static int Main(string[] args)
        {
            string[] endpoint = ConfigurationManager.AppSettings["ChannelEndpoint"].Split(':');
            TcpListener listener = new TcpListener(IPAddress.Parse(endpoint[0]), int.Parse(endpoint[1]));
            listener.Start();
            Print("listening on " + listener.LocalEndpoint);
            TcpClient client = listener.AcceptTcpClient();
            listener.Stop();
            NetworkStream stream = client.GetStream();
            Print("client connected");
            Thread reader = new Thread(() => Read(stream)) { IsBackground = true };
            reader.Start();

            HandshakeMessage handshake = new HandshakeMessage();
            handshake.ServerInfo.ServerName = Environment.MachineName;
            handshake.ServerInfo.ServerSessionID = 1;
            handshake.ServerInfo.ServerInterfaceVersion = 1;
            handshake.ServerInfo.RequiredClientMsgInterfaceVersion = 1;
            handshake.ServerInfo.ServerFileVersion = typeof(Program).Assembly.GetName().Version.ToString();
            Send(stream, handshake);
            _handshakeAnswered.WaitOne(10000);

            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            string line;
            while ((line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (line == "close")
                {
                    client.Close();
                    return 0;
                }
                try
                {
                    if (line.StartsWith("sleep "))
                        Thread.Sleep(int.Parse(line.Substring(6)));
                    else
                        Send(stream, Parse(line));
                }
                catch (Exception ex)
                {
                    Print("!! " + ex.Message);
                }
            }

            reader.Join();
            return 0;
        }

        static BaseMessage Parse(string line)
        {
            List<string> tokens = Regex.Matches(line, "\"([^\"]*)\"|(\\S+)").Cast<Match>()
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToList();
            Type type = typeof(BaseMessage).Assembly.GetTypes().FirstOrDefault(t => typeof(BaseMessage).IsAssignableFrom(t)
                && (t.Name == tokens[0] || t.Name == tokens[0] + "Message" || t.Name == tokens[0] + "Messsage"));
            if (type == null)
                throw new ArgumentException("no message type " + tokens[0]);

            BaseMessage message = (BaseMessage)Activator.CreateInstance(type);
            foreach (string token in tokens.Skip(1))
            {
                int equals = token.IndexOf('=');
                SetPath(message, token.Substring(0, equals), token.Substring(equals + 1));
            }
            return message;
        }

        /// <summary>
        /// Sets the field a path such as "Drives[0].UNCPath" names, creating list and array entries
        /// on the way.
        /// </summary>
        static void SetPath(object target, string path, string value)
        {
            string[] parts = path.Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                Match m = Regex.Match(parts[i], @"^(\w+)(?:\[(\d+)\])?$");
                PropertyInfo property = target.GetType().GetProperty(m.Groups[1].Value);
                if (property == null)
                    throw new ArgumentException("no field " + parts[i] + " in " + target.GetType().Name);
                bool last = i == parts.Length - 1;

                if (!m.Groups[2].Success)
                {
                    if (last)
                    {
                        property.SetValue(target, Convert(value, property.PropertyType));
                        return;
                    }
                    object child = property.GetValue(target);
                    if (child == null)
                    {
                        child = Activator.CreateInstance(property.PropertyType);
                        property.SetValue(target, child);
                    }
                    target = child;
                    continue;
                }

                int index = int.Parse(m.Groups[2].Value);
                Type elementType = property.PropertyType.IsArray ? property.PropertyType.GetElementType() : property.PropertyType.GetGenericArguments()[0];
                IList list = (IList)property.GetValue(target);
                if (property.PropertyType.IsArray)
                {
                    Array array = Array.CreateInstance(elementType, Math.Max(index + 1, list == null ? 0 : list.Count));
                    if (list != null)
                        ((Array)list).CopyTo(array, 0);
                    list = array;
                    property.SetValue(target, list);
                }
                else
                {
                    if (list == null)
                    {
                        list = (IList)Activator.CreateInstance(property.PropertyType);
                        property.SetValue(target, list);
                    }
                    while (list.Count <= index)
                        list.Add(elementType == typeof(string) ? "" : Activator.CreateInstance(elementType));
                }

                if (last)
                {
                    list[index] = Convert(value, elementType);
                    return;
                }
                target = list[index];
            }
        }

        static object Convert(string value, Type type)
        {
            if (value.StartsWith("@"))
            {
                if (type == typeof(byte[]))
                    return File.ReadAllBytes(value.Substring(1));
                value = File.ReadAllText(value.Substring(1));
            }
            if (type == typeof(byte[]))
                return System.Convert.FromBase64String(value);
            if (type == typeof(IntPtr))
                return new IntPtr(long.Parse(value));
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value);
        }

        static void Send(NetworkStream stream, BaseMessage message)
        {
            byte[] data = Packer.Pack(message);
            lock (stream)
            {
                stream.Write(BitConverter.GetBytes(data.Length), 0, 4);
                stream.Write(data, 0, data.Length);
            }
            Print(">> " + message.GetType().Name + " " + message.Header.MessageID);
        }

        static void Read(NetworkStream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            try
            {
                while (true)
                {
                    int length = reader.ReadInt32();
                    byte[] data = reader.ReadBytes(length);
                    Unpacker unpacker = new Unpacker((uint)length);
                    unpacker.Unpacked += (sender, e) =>
                    {
                        BaseMessage message = MessageManager.CreateMessage(e.Header, e.MessageBodyStream);
                        if (message == null)
                        {
                            Print("<< unknown " + MessageHeader.FromBytes(e.Header));
                            return;
                        }
                        lock (_consoleLock)
                        {
                            Console.WriteLine("<< " + message.GetType().Name + " " + message.Header);
                            Dump(message, "   ", 0);
                            // The desktop's shortcuts travel as bytes; they are read back with the
                            // project's own list, as the peer reads them.
                            if (message is DesktopShortcutsMessage desktop)
                            {
                                var shortcuts = new SELLEVEL.Configuration.ConfigurationDesktopShortcuts();
                                shortcuts.Deserialize(desktop.Shortcuts);
                                for (int i = 0; i < shortcuts.Count; i++)
                                    DumpValue(shortcuts[i], "   Shortcuts[" + i + "]", 0);
                            }
                        }
                        if (message is HandshakeMessage)
                            _handshakeAnswered.Set();
                    };
                    unpacker.DataReceived(data, data.Length);
                    unpacker.Unpack();
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            Print("client disconnected");
        }

        static void Dump(object value, string prefix, int depth)
        {
            foreach (PropertyInfo property in value.GetType().GetProperties().Where(p => p.GetIndexParameters().Length == 0 && p.Name != "Header" && p.Name != "CanBeSend" && p.Name != "HasExtendedProperties"))
            {
                object field = property.GetValue(value);
                string name = prefix + property.Name;
                if (field is byte[] bytes)
                    Console.WriteLine("{0} = byte[{1}]", name, bytes.Length);
                else if (field is IEnumerable items && !(field is string))
                {
                    int i = 0;
                    foreach (object item in items)
                        DumpValue(item, name + "[" + i++ + "]", depth);
                    if (i == 0)
                        Console.WriteLine("{0} = (none)", name);
                }
                else
                    DumpValue(field, name, depth);
            }
        }

        static void DumpValue(object value, string name, int depth)
        {
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is ValueType || depth > 3)
                Console.WriteLine("{0} = {1}", name, value);
            else
                Dump(value, name + ".", depth + 1);
        }

        static void Print(string text)
        {
            lock (_consoleLock)
                Console.WriteLine(text);
        }
    }
}

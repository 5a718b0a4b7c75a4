using System;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;

namespace SELLEVEL.Configuration.Serializers.DesktopExtenderConfigurationClientConfigurationClientOptions
{
    public class XmlSerializationWriterDesktopExtenderConfigurationClientConfigurationClientOptions : XmlSerializationWriter
    {
        /// <summary>
        /// Entry point for a whole document: a null object still yields a root element, written as
        /// an explicit null tag, so the output is never empty.
        /// </summary>
        public void Write4_Item(object o)
        {
            this.WriteStartDocument();
            if (o == null)
            {
                this.WriteNullTagLiteral(ey.acf(28943), "");
                return;
            }
            this.TopLevelElement();
            this.Write3_Item(ey.acf(28943), "", ((SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfigurationClientOptions)o), true, false);
        }

        private void Write3_Item(string n, string ns, SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfigurationClientOptions o, bool isNullable, bool needType)
        {
            if (o == null)
            {
                if (isNullable) this.WriteNullTagLiteral(n, ns);
                return;
            }
            // With needType false, only the exact options type is written; a derived instance
            // throws rather than being written without its xsi:type.
            if (!needType)
            {
                System.Type t = o.GetType();
                if (t == typeof(SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfigurationClientOptions))
                {
                }
                else
                {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) this.WriteXsiType(ey.acf(28943), ey.acf(16816));
            // Options still at autodetect are left out, so reading them back falls to the type's
            // own default.
            if (o.HideClientTaskbar != SELLEVEL.Configuration.AutodetectYesNo.autodetect)
            {
                this.WriteElementString(ey.acf(11949), ey.acf(16816), this.Write1_AutodetectYesNo(o.HideClientTaskbar));
            }
            // False is never written, only true; on reading, an absent element keeps the property
            // at its constructed value.
            if (o.EndClientAppsOnLogoff)
            {
                this.WriteElementStringRaw(ey.acf(11997), ey.acf(16816), System.Xml.XmlConvert.ToString((Boolean)o.EndClientAppsOnLogoff));
            }
            if (o.DetectAlreadyRunningClientApps != SELLEVEL.Configuration.AutodetectYesNo.autodetect)
            {
                this.WriteElementString(ey.acf(12148), ey.acf(16816), this.Write1_AutodetectYesNo(o.DetectAlreadyRunningClientApps));
            }
            if (o.WindowKeysPassthrough)
            {
                this.WriteElementStringRaw(ey.acf(11784), ey.acf(16816), System.Xml.XmlConvert.ToString((Boolean)o.WindowKeysPassthrough));
            }
            // Both lists are always written, even when they hold no text.
            this.WriteElementString(ey.acf(11977), ey.acf(16816), ((System.String)o.IgnoredApplications));
            this.WriteElementString(ey.acf(12121), ey.acf(16816), ((System.String)o.NoVirtualZOrderClientAppList));
            this.WriteEndElement(o);
        }

        /// <summary>
        /// Maps each enum member to its text form; any other numeric value throws, naming the bad
        /// number in invariant culture.
        /// </summary>
        private System.String Write1_AutodetectYesNo(SELLEVEL.Configuration.AutodetectYesNo v)
        {
            string s = null;
            switch (v)
            {
                case SELLEVEL.Configuration.AutodetectYesNo.autodetect:
                    s = ey.acf(28761);
                    break;
                case SELLEVEL.Configuration.AutodetectYesNo.yes:
                    s = ey.acf(39931);
                    break;
                case SELLEVEL.Configuration.AutodetectYesNo.no:
                    s = ey.acf(57536);
                    break;
                default:
                    throw this.CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), ey.acf(29130));
            }
            return s;
        }

        protected override void InitCallbacks()
        {
        }
    }

    public class XmlSerializationReaderDesktopExtenderConfigurationClientConfigurationClientOptions : XmlSerializationReader
    {
        private System.String id6_DetectAlreadyRunningClientApps;

        private System.String id3_Item;

        private System.String id4_HideClientTaskbar;

        private System.String id1_Item;

        private System.String id7_IgnoredApplications;

        private System.String id8_NoVirtualZOrderClientAppList;

        private System.String id5_EndClientAppsOnLogoff;

        private System.String id2_Item;

        private System.String id9_WindowKeysPassthrough;

        /// <summary>
        /// Builds one options object from the current element; unknown attributes and child
        /// elements are reported and passed over, not fatal.
        /// </summary>
        private SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfigurationClientOptions Read3_Item(bool isNullable, bool checkType)
        {
            Int32 readerCount;
            Int32 whileIterations;
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            Boolean isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType)
            {
                // The name comparisons use reference equality, which only works because InitIDs
                // puts every name into the reader's name table, and the reader hands out those
                // same string instances.
                if ((object)(xsiType) == null || ((object)(xsiType.Name) == (object)this.id1_Item && (object)(xsiType.Namespace) == (object)this.id3_Item))
                {
                }
                else
                    throw this.CreateUnknownTypeException(xsiType);
            }
            // The null check waits until after the type check, so an element with the wrong
            // xsi:type still throws even when it is marked nil.
            if (isNull) return null;
            SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfigurationClientOptions o;
            o = new SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfigurationClientOptions();
            // One flag per child element, in the order they are tested below; once a flag is set,
            // a repeat of that element falls through to UnknownNode, so the first occurrence wins.
            System.Boolean[] paramsRead = new System.Boolean[6];
            while (Reader.MoveToNextAttribute())
            {
                if (!IsXmlnsAttribute(Reader.Name))
                {
                    UnknownNode((object)o);
                }
            }
            Reader.MoveToElement();
            // An empty root element such as <x/> yields an object with every property at its
            // constructed value.
            if (Reader.IsEmptyElement)
            {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            whileIterations = 0;
            readerCount = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None)
            {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element)
                {
                    if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)(this.id4_HideClientTaskbar) && (object)(Reader.NamespaceURI) == (object)(this.id3_Item)))
                    {
                        // An empty enum element is skipped and the property keeps its value; the
                        // two boolean elements have no such check, so an empty one is handed to
                        // ToBoolean.
                        if (Reader.IsEmptyElement)
                        {
                            Reader.Skip();
                        }
                        else
                        {
                            o.HideClientTaskbar = this.Read1_AutodetectYesNo(Reader.ReadElementString());
                        }
                        paramsRead[0] = true;
                    }
                    else if (!paramsRead[1] && ((object)(Reader.LocalName) == (object)(this.id5_EndClientAppsOnLogoff) && (object)(Reader.NamespaceURI) == (object)(this.id3_Item)))
                    {
                        if (Reader.IsEmptyElement)
                        {
                            Reader.Skip();
                        }
                        else
                        {
                            o.EndClientAppsOnLogoff = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        }
                        paramsRead[1] = true;
                    }
                    else if (!paramsRead[2] && ((object)(Reader.LocalName) == (object)(this.id6_DetectAlreadyRunningClientApps) && (object)(Reader.NamespaceURI) == (object)(this.id3_Item)))
                    {
                        if (Reader.IsEmptyElement)
                        {
                            Reader.Skip();
                        }
                        else
                        {
                            o.DetectAlreadyRunningClientApps = this.Read1_AutodetectYesNo(Reader.ReadElementString());
                        }
                        paramsRead[2] = true;
                    }
                    else if (!paramsRead[3] && ((object)(Reader.LocalName) == (object)(this.id7_IgnoredApplications) && (object)(Reader.NamespaceURI) == (object)(this.id3_Item)))
                    {
                        // Unlike the enum fields, the lists are read even when the element is
                        // empty, which sets them to an empty string.
                        o.IgnoredApplications = Reader.ReadElementString();
                        paramsRead[3] = true;
                    }
                    else if (!paramsRead[4] && ((object)(Reader.LocalName) == (object)(this.id8_NoVirtualZOrderClientAppList) && (object)(Reader.NamespaceURI) == (object)(this.id3_Item)))
                    {
                        o.NoVirtualZOrderClientAppList = Reader.ReadElementString();
                        paramsRead[4] = true;
                    }
                    else if (!paramsRead[5] && ((object)(Reader.LocalName) == (object)(this.id9_WindowKeysPassthrough) && (object)(Reader.NamespaceURI) == (object)(this.id3_Item)))
                    {
                        o.WindowKeysPassthrough = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[5] = true;
                    }
                    else
                    {
                        UnknownNode((object)o, ey.acf(29098));
                    }
                }
                else
                {
                    UnknownNode((object)o, ey.acf(29480));
                }
                Reader.MoveToContent();
                // Stops the loop with an exception if the reader stops moving forward, which
                // guards against an endless loop on malformed input.
                CheckReaderCount(ref whileIterations, ref readerCount);
            }
            ReadEndElement();
            return o;
        }

        /// <summary>
        /// The exact-text comparison is case-sensitive; any other text, including whitespace around
        /// a valid value, throws.
        /// </summary>
        private SELLEVEL.Configuration.AutodetectYesNo Read1_AutodetectYesNo(System.String s)
        {
            if (s == ey.acf(28761)) return SELLEVEL.Configuration.AutodetectYesNo.autodetect;
            if (s == ey.acf(39931)) return SELLEVEL.Configuration.AutodetectYesNo.yes;
            if (s == ey.acf(57536)) return SELLEVEL.Configuration.AutodetectYesNo.no;
            throw this.CreateUnknownConstantException((s), typeof(SELLEVEL.Configuration.AutodetectYesNo));
        }

        protected override void InitCallbacks()
        {
        }

        /// <summary>
        /// Must run before Read3_Item: every comparison there depends on these name-table strings.
        /// </summary>
        protected override void InitIDs()
        {
            id6_DetectAlreadyRunningClientApps = Reader.NameTable.Add(ey.acf(12148));
            id3_Item = Reader.NameTable.Add(ey.acf(16816));
            id4_HideClientTaskbar = Reader.NameTable.Add(ey.acf(11949));
            id1_Item = Reader.NameTable.Add(ey.acf(28943));
            id7_IgnoredApplications = Reader.NameTable.Add(ey.acf(11977));
            id8_NoVirtualZOrderClientAppList = Reader.NameTable.Add(ey.acf(12121));
            id5_EndClientAppsOnLogoff = Reader.NameTable.Add(ey.acf(11997));
            // The empty namespace is interned too, so elements with no namespace compare by
            // reference like the rest.
            id2_Item = Reader.NameTable.Add("");
            id9_WindowKeysPassthrough = Reader.NameTable.Add(ey.acf(11784));
        }
    }

    /// <summary>
    /// Base for the options serializer; it supplies the matching reader and writer so Serialize and
    /// Deserialize can cast them safely.
    /// </summary>
    public abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer
    {
        protected override System.Xml.Serialization.XmlSerializationReader CreateReader()
        {
            return new XmlSerializationReaderDesktopExtenderConfigurationClientConfigurationClientOptions();
        }

        protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter()
        {
            return new XmlSerializationWriterDesktopExtenderConfigurationClientConfigurationClientOptions();
        }
    }

    public sealed class DesktopExtenderConfigurationClientConfigurationClientOptionsSerializer : XmlSerializer1
    {
        public override Boolean CanDeserialize(System.Xml.XmlReader xmlReader)
        {
            return xmlReader.IsStartElement(ey.acf(28943), "");
        }

        protected override void Serialize(object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer)
        {
            ((XmlSerializationWriterDesktopExtenderConfigurationClientConfigurationClientOptions)writer).Write4_Item(objectToSerialize);
        }

        protected override object Deserialize(System.Xml.Serialization.XmlSerializationReader reader)
        {
            return ((XmlSerializationReaderDesktopExtenderConfigurationClientConfigurationClientOptions)reader).Read4_Item();
        }
    }

    public class XmlSerializerContract : System.Xml.Serialization.XmlSerializerImplementation
    {
        private System.Collections.Hashtable readMethods = null;

        public override System.Xml.Serialization.XmlSerializationReader Reader
        {
            get
            {
                return new XmlSerializationReaderDesktopExtenderConfigurationClientConfigurationClientOptions();
            }
        }

        private System.Collections.Hashtable writeMethods = null;

        public override System.Xml.Serialization.XmlSerializationWriter Writer
        {
            get
            {
                return new XmlSerializationWriterDesktopExtenderConfigurationClientConfigurationClientOptions();
            }
        }

        /// <summary>
        /// Built on first access and cached; only one entry, for the options type.
        /// </summary>
        public override System.Collections.Hashtable WriteMethods
        {
            get
            {
                if (writeMethods == null)
                {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp[ey.acf(29865)] = ey.acf(20047);
                    writeMethods = _tmp;
                }
                return writeMethods;
            }
        }

        private System.Collections.Hashtable typedSerializers = null;

        /// <summary>
        /// Only the options type itself is accepted; derived types return false and GetSerializer
        /// returns null for them.
        /// </summary>
        public override System.Boolean CanSerialize(System.Type type)
        {
            if (type == typeof(SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfigurationClientOptions)) return true;
            return false;
        }

        public override System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type)
        {
            if (type == typeof(SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfigurationClientOptions)) return new DesktopExtenderConfigurationClientConfigurationClientOptionsSerializer();
            return null;
        }
    }
}

using SELLEVEL.Configuration;
using System;
using System.Xml.Serialization;
using System.Xml;
namespace SELLEVEL.Configuration.Serializers.DesktopExtenderConfigurationLicenseConfiguration {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "16.8.3761.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class XmlSerializationWriterDesktopExtenderConfigurationLicenseConfiguration : System.Xml.Serialization.XmlSerializationWriter {
        public void Write5_Item(object o) {
            WriteStartDocument();
            if ((o == null)) {
                WriteNullTagLiteral("DesktopExtenderConfigurationLicenseConfiguration", "");
                return;
            }
            TopLevelElement();
            this.Write4_Item("DesktopExtenderConfigurationLicenseConfiguration", "", ((global::SELLEVEL.Configuration.DesktopExtenderConfigurationLicenseConfiguration)o), true, false);
        }

        private void Write4_Item(string n, string ns, global::SELLEVEL.Configuration.DesktopExtenderConfigurationLicenseConfiguration o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (needType) {
                if ((o.GetType() != typeof(global::SELLEVEL.Configuration.DesktopExtenderConfigurationLicenseConfiguration))) throw CreateUnknownTypeException(o);
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("DesktopExtenderConfigurationLicenseConfiguration", "");
            this.WriteElementString("LicenseServersFindMode", "", this.Write1_AutodetectOrList(((global::SELLEVEL.Configuration.AutodetectOrList)o.@LicenseServersFindMode)));
            {
                global::System.Collections.Generic.List<global::SELLEVEL.Configuration.LicenseServer> a = (global::System.Collections.Generic.List<global::SELLEVEL.Configuration.LicenseServer>)o.@LicenseServers;
                if ((a != null)) {
                    WriteStartElement("LicenseServers", "", null, false);
                    for (int ia = 0; (ia < ((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.LicenseServer>)a).Count); ia++) {
                        this.Write3_LicenseServer("LicenseServer", "", ((global::SELLEVEL.Configuration.LicenseServer)a[ia]), false, false);
                    }
                    WriteEndElement();
                }
            }
            WriteEndElement(o);
        }
        
        private void Write3_LicenseServer(string n, string ns, global::SELLEVEL.Configuration.LicenseServer o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (needType) {
                if ((o.GetType() != typeof(global::SELLEVEL.Configuration.LicenseServer))) throw CreateUnknownTypeException(o);
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("LicenseServer", "");
            this.WriteElementString("Name", "", ((string)o.@Name));
            WriteEndElement(o);
        }
        
        private string Write1_AutodetectOrList(global::SELLEVEL.Configuration.AutodetectOrList v) {
            string s = null;
            switch (v) {
                case global::SELLEVEL.Configuration.AutodetectOrList.@autodetect: s = "autodetect"; break;
                case global::SELLEVEL.Configuration.AutodetectOrList.@list: s = "list"; break;
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), "SELLEVEL.Configuration.AutodetectOrList");
            }
            return s;
        }
        
        protected override void InitCallbacks() {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "16.8.3761.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public class XmlSerializationReaderDesktopExtenderConfigurationLicenseConfiguration : System.Xml.Serialization.XmlSerializationReader {
        
        private string id3_Item;
        private string id7_Name;
        private string id6_LicenseServer;
        private string id5_LicenseServers;
        private string id4_LicenseServersFindMode;
        private string id1_Item;
        private string id2_Item;
        
        public object Read5_Item() {
            object o = null;

            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((object)(Reader.LocalName) == (object)(id1_Item)) & ((object)(Reader.NamespaceURI) == (object)((string)id2_Item)))
                    o = Read4_Item(true, true);
                else
                    throw CreateUnknownNodeException();
            }
            else UnknownNode(null, "SELLEVEL.Configuration.DesktopExtenderConfigurationLicenseConfiguration");
            return (object)o;
        }
        
        private global::SELLEVEL.Configuration.DesktopExtenderConfigurationLicenseConfiguration Read4_Item(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
            if (!((object)(xsiType) == (object)(null))) {
                if (((object)xsiType.Name != (object)id1_Item) || ((object)xsiType.Namespace != (object)id3_Item)) throw CreateUnknownTypeException(xsiType);
            }
            }
            if ((isNull)) return null;
            global::SELLEVEL.Configuration.DesktopExtenderConfigurationLicenseConfiguration o = new global::SELLEVEL.Configuration.DesktopExtenderConfigurationLicenseConfiguration();
            if ((((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.LicenseServer>)o.@LicenseServers) == null)) o.@LicenseServers = new global::System.Collections.Generic.List<global::SELLEVEL.Configuration.LicenseServer>();
            global::System.Collections.Generic.List<global::SELLEVEL.Configuration.LicenseServer> a_11_0 = ((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.LicenseServer>)o.@LicenseServers);
            bool[] paramsRead = new bool[2];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            int whileIterations1 = 0;
            int readerCount2 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)(id4_LicenseServersFindMode) && (object)(Reader.NamespaceURI) == (object)(id3_Item))) {
                        o.@LicenseServersFindMode = Read1_AutodetectOrList(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if (((object)(Reader.LocalName) == (object)(id5_LicenseServers) && (object)(Reader.NamespaceURI) == (object)(id3_Item))) {
                        if (!ReadNull()) {
                            if ((((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.LicenseServer>)o.@LicenseServers) == null)) o.@LicenseServers = new global::System.Collections.Generic.List<global::SELLEVEL.Configuration.LicenseServer>();
                            global::System.Collections.Generic.List<global::SELLEVEL.Configuration.LicenseServer> a_16 = ((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.LicenseServer>)o.@LicenseServers);
                            if (((Reader.IsEmptyElement))) {
                                Reader.Skip();
                            }
                            else {
                                Reader.ReadStartElement();
                                int whileIterations5 = 0;
                                int readerCount6 = ReaderCount;
                                while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                                    if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                                        if (((object)(Reader.LocalName) == (object)(id6_LicenseServer) && (object)(Reader.NamespaceURI) == (object)(id3_Item))) {
                                            if (((a_16) != null)) {
                                                a_16.Add(((global::SELLEVEL.Configuration.LicenseServer)Read3_LicenseServer(false, true)));
                                            }
                                            else Reader.Skip();
                                        }
                                        else {
                                            UnknownNode(null, "http://www.vendor.example/DesktopExtender/XmlVersionization/DesktopExtenderConfigurationLicenseConfiguration.xsd:LicenseServers");
                                        }
                                    }
                                    else {
                                        UnknownNode(null, "http://www.vendor.example/DesktopExtender/XmlVersionization/DesktopExtenderConfigurationLicenseConfiguration.xsd:LicenseServers");
                                    }
                                    Reader.MoveToContent();
                                    CheckReaderCount(ref whileIterations5, ref readerCount6);
                                }
                                ReadEndElement();
                            }
                        }
                    }
                    else {
                        UnknownNode((object)o, "http://www.vendor.example/DesktopExtender/XmlVersionization/DesktopExtenderConfigurationLicenseConfiguration.xsd::LicenseServersFindMode, DesktopExtenderConfigurationLicenseConfiguration:LicenseServers");
                    }
                }
                else {
                    UnknownNode((object)o, "http://www.vendor.example/DesktopExtender/XmlVersionization/DesktopExtenderConfigurationLicenseConfiguration.xsd::LicenseServersFindMode, DesktopExtenderConfigurationLicenseConfiguration:LicenseServers");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations1, ref readerCount2);
            }
            ReadEndElement();
            return o;
        }
        
        private global::SELLEVEL.Configuration.LicenseServer Read3_LicenseServer(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) isNull = ReadNull();
            if (checkType) {
            if (!((object)(xsiType) == (object)(null))) {
                if (((object)xsiType.Name != (object)id6_LicenseServer) || ((object)xsiType.Namespace != (object)id3_Item)) throw CreateUnknownTypeException(xsiType);
            }
            }
            if ((isNull)) return null;
            global::SELLEVEL.Configuration.LicenseServer o = new global::SELLEVEL.Configuration.LicenseServer();
            bool[] paramsRead = new bool[1];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode((object)o);
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            int whileIterations7 = 0;
            int readerCount8 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                    if (!paramsRead[0] && ((object)(Reader.LocalName) == (object)(id7_Name) && (object)(Reader.NamespaceURI) == (object)(id3_Item))) {
                        o.@Name = Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else {
                        UnknownNode((object)o, "http://www.vendor.example/DesktopExtender/XmlVersionization/DesktopExtenderConfigurationLicenseConfiguration.xsd::Name, LicenseServer");
                    }
                }
                else {
                    UnknownNode((object)o, "http://www.vendor.example/DesktopExtender/XmlVersionization/DesktopExtenderConfigurationLicenseConfiguration.xsd::Name, LicenseServer");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations7, ref readerCount8);
            }
            ReadEndElement();
            return o;
        }
        
        private global::SELLEVEL.Configuration.AutodetectOrList Read1_AutodetectOrList(string s) {
            switch (s) {
                case "autodetect": return global::SELLEVEL.Configuration.AutodetectOrList.@autodetect;
                case "list": return global::SELLEVEL.Configuration.AutodetectOrList.@list;
                default: throw CreateUnknownConstantException(s, typeof(global::SELLEVEL.Configuration.AutodetectOrList));
            }
        }
        
        protected override void InitCallbacks() {
        }
        
        protected override void InitIDs() {
            id1_Item = Reader.NameTable.Add(@"DesktopExtenderConfigurationLicenseConfiguration");
            id3_Item = Reader.NameTable.Add(@"");
            id6_LicenseServer = Reader.NameTable.Add(@"LicenseServer");
            id7_Name = Reader.NameTable.Add(@"Name");
            id4_LicenseServersFindMode = Reader.NameTable.Add(@"LicenseServersFindMode");
            id5_LicenseServers = Reader.NameTable.Add(@"LicenseServers");
            id2_Item = Reader.NameTable.Add(@"");
        }
    }

    #region XmlSerializer Helper Classes
    [System.CodeDom.Compiler.GeneratedCodeAttribute("sgen", "16.8.3761.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    public abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer {
        
        protected override System.Xml.Serialization.XmlSerializationReader CreateReader() {
            return new XmlSerializationReaderDesktopExtenderConfigurationLicenseConfiguration();
        }
        
        protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter() {
            return new XmlSerializationWriterDesktopExtenderConfigurationLicenseConfiguration();
        }
    }
    #endregion
}

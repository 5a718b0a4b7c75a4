/*
 * Turns an XML element named ConfigurationServerOptions into a
 * DesktopExtenderConfigurationServerConfigurationServerOptions object, building on the
 * XmlSerializationReader base class. Read4_Item is the entry point. It checks the root element's
 * name and namespace, then hands off to Read3_Item. Read3_Item creates the object, fills its
 * properties from child elements that may come in any order, and calls Read1_ClipBehavior for the
 * one enumeration value. Every name test compares against the id fields, which InitIDs fills from
 * the reader's name table, so InitIDs must have run before any Read method.
 */
using System.Xml.Serialization;
using System.Xml;

namespace SELLEVEL.Configuration.Serializers.DesktopExtenderConfigurationServerConfigurationServerOptions {
    public class XmlSerializationReaderDesktopExtenderConfigurationServerConfigurationServerOptions : System.Xml.Serialization.XmlSerializationReader {
        
        /// <summary>
        /// Each idN field holds a name added to the reader's name table by InitIDs. The fields stay
        /// null until then, and the Read methods compare node names and namespaces against them.
        /// </summary>
        private string id14_CustomClientMenuBalloonTipText;
        
        private string id5_IgnoreWorkspaceManager;
        
        private string id7_EnableClientStartMenu;
        
        private string id17_ClipBehavior;
        
        private string id11_EnableClientSystemTray;
        
        /// <summary>
        /// Holds the name CustomClientMenuBalloonTipTitle, as set in InitIDs.
        /// </summary>
        private string id13_Item;
        
        private string id6_DisableScreenSaver;
        
        private string id15_EnableClientAppShortcuts;
        
        private string id16_EnableFileTypeRedirection;
        
        /// <summary>
        /// Namespace that each child element must carry, and that an xsi:type must carry to be
        /// accepted in Read3_Item.
        /// </summary>
        private string id3_Item;
        
        private string id9_EnableClientDesktop;
        
        /// <summary>
        /// Namespace that the root element must carry in Read4_Item.
        /// </summary>
        private string id2_Item;
        
        private string id12_CustomClientSystemTrayTitle;
        
        private string id10_CustomClientDesktopTitle;
        
        private string id8_CustomClientStartMenuTitle;
        
        /// <summary>
        /// Holds ConfigurationServerOptions, used both as the root element name and as the only
        /// accepted xsi:type name.
        /// </summary>
        private string id1_Item;
        
        private string id4_EnableVDX;
        
        /// <summary>
        /// Returns the deserialized object, or null when the first content node is not an element.
        /// An element with any other name or namespace throws. Because Read3_Item is called with
        /// isNullable true, a root marked xsi:nil also yields null.
        /// </summary>
        public object Read4_Item() {
            object o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName == id1_Item) 
                            && (Reader.NamespaceURI == id2_Item))) {
                    o = this.Read3_Item(true, true);
                }
                else {
                    throw this.CreateUnknownNodeException();
                }
            }
            else {
                // A non-element top node, such as stray text, goes to UnknownNode with the
                // expected name for its report, and o stays null.
                UnknownNode(null, @":ConfigurationServerOptions");
            }
            return ((object)(o));
        }
        
        /// <summary>
        /// Returns null for a nil element, and otherwise a new object whose properties are set only
        /// for the child elements present. A property with no matching element keeps whatever value
        /// the constructor gave it.
        /// </summary>
        private SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions Read3_Item(bool isNullable, bool checkType) {
            // With checkType false no xsi:type is read, and the type test below cannot throw.
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            // Passes when there is no xsi:type, or when it is exactly ConfigurationServerOptions
            // in the id3_Item namespace. Any other type name, including that of a derived type,
            // throws.
            if ((checkType 
                        && ((xsiType == null) 
                        || ((xsiType.Name == id1_Item) 
                        && (xsiType.Namespace == id3_Item))) == false)) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            // The nil test comes after the type test, so a nil element with a wrong xsi:type still
            // throws instead of returning null.
            if (isNull) {
                return null;
            }
            SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions o;
            o = new SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions();
            // One flag per property, in the order tested below. Once a flag is set, a repeat of
            // that element no longer matches its branch and goes to UnknownNode, so the first
            // occurrence wins.
            bool[] paramsRead = new bool[14];
            // The type maps no XML attributes, so every attribute except a namespace declaration
            // is reported as unknown.
            while (Reader.MoveToNextAttribute()) {
                if ((!IsXmlnsAttribute(Reader.Name))) {
                    UnknownNode(((object)(o)));
                }
            }
            // Moves back from the attributes to the element itself, so that IsEmptyElement and
            // ReadStartElement act on the element.
            Reader.MoveToElement();
            // <ConfigurationServerOptions/> with no children yields an object holding only its
            // constructor's values.
            if ((Reader.IsEmptyElement)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            // These counters let CheckReaderCount detect a pass of the loop that failed to move
            // the reader forward.
            int whileIterations0 = 0;
            int readerCount0 = ReaderCount;
            // Runs until the parent's end tag or the end of input.
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((paramsRead[0] == false) 
                                && ((Reader.LocalName == id4_EnableVDX) 
                                && (Reader.NamespaceURI == id3_Item)))) {
                        // An empty boolean element such as <EnableVDX/> is skipped: the property
                        // keeps its prior value but still counts as read. A non-empty one goes
                        // through XmlConvert.ToBoolean, so <EnableVDX>0</EnableVDX> sets false,
                        // while <EnableVDX>yes</EnableVDX> throws a FormatException.
                        if ((Reader.IsEmptyElement == false)) {
                            o.EnableVDX = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        }
                        else {
                            Reader.Skip();
                        }
                        paramsRead[0] = true;
                    }
                    else if (((paramsRead[1] == false) 
                                && ((Reader.LocalName == id5_IgnoreWorkspaceManager) 
                                && (Reader.NamespaceURI == id3_Item)))) {
                        if ((Reader.IsEmptyElement == false)) {
                            o.IgnoreWorkspaceManager = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        }
                        else {
                            Reader.Skip();
                        }
                        paramsRead[1] = true;
                    }
                    else if (((paramsRead[2] == false) 
                                && ((Reader.LocalName == id6_DisableScreenSaver) 
                                && (Reader.NamespaceURI == id3_Item)))) {
                        if ((Reader.IsEmptyElement == false)) {
                            o.DisableScreenSaver = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        }
                        else {
                            Reader.Skip();
                        }
                        paramsRead[2] = true;
                    }
                    else if (((paramsRead[3] == false) 
                                && ((Reader.LocalName == id7_EnableClientStartMenu) 
                                && (Reader.NamespaceURI == id3_Item)))) {
                        if ((Reader.IsEmptyElement == false)) {
                            o.EnableClientStartMenu = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        }
                        else {
                            Reader.Skip();
                        }
                        paramsRead[3] = true;
                    }
                    else if (((paramsRead[4] == false) 
                                && ((Reader.LocalName == id8_CustomClientStartMenuTitle) 
                                && (Reader.NamespaceURI == id3_Item)))) {
                        // String properties have no empty-element test. ReadElementString is
                        // called either way, so an empty element still assigns a value instead of
                        // being skipped.
                        o.CustomClientStartMenuTitle = Reader.ReadElementString();
                        paramsRead[4] = true;
                    }
                    else if (((paramsRead[5] == false) 
                                && ((Reader.LocalName == id9_EnableClientDesktop) 
                                && (Reader.NamespaceURI == id3_Item)))) {
                        if ((Reader.IsEmptyElement == false)) {
                            o.EnableClientDesktop = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        }
                        else {
                            Reader.Skip();
                        }
                        paramsRead[5] = true;
                    }
                    else if (((paramsRead[6] == false) 
                                && ((Reader.LocalName == id10_CustomClientDesktopTitle) 
                                && (Reader.NamespaceURI == id3_Item)))) {
                        o.CustomClientDesktopTitle = Reader.ReadElementString();
                        paramsRead[6] = true;
                    }
                    else if (((paramsRead[7] == false) 
                                && ((Reader.LocalName == id11_EnableClientSystemTray) 
                                && (Reader.NamespaceURI == id3_Item)))) {
                        if ((Reader.IsEmptyElement == false)) {
                            o.EnableClientSystemTray = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        }
                        else {
                            Reader.Skip();
                        }
                        paramsRead[7] = true;
                    }
                    else if (((paramsRead[8] == false) 
                                && ((Reader.LocalName == id12_CustomClientSystemTrayTitle) 
                                && (Reader.NamespaceURI == id3_Item)))) {
                        o.CustomClientSystemTrayTitle = Reader.ReadElementString();
                        paramsRead[8] = true;
                    }
                    else if (((paramsRead[9] == false) 
                                && ((Reader.LocalName == id13_Item) 
                                && (Reader.NamespaceURI == id3_Item)))) {
                        o.CustomClientMenuBalloonTipTitle = Reader.ReadElementString();
                        paramsRead[9] = true;
                    }
                    else if (((paramsRead[10] == false) 
                                && ((Reader.LocalName == id14_CustomClientMenuBalloonTipText) 
                                && (Reader.NamespaceURI == id3_Item)))) {
                        o.CustomClientMenuBalloonTipText = Reader.ReadElementString();
                        paramsRead[10] = true;
                    }
                    else if (((paramsRead[11] == false) 
                                && ((Reader.LocalName == id15_EnableClientAppShortcuts) 
                                && (Reader.NamespaceURI == id3_Item)))) {
                        if ((Reader.IsEmptyElement == false)) {
                            o.EnableClientAppShortcuts = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        }
                        else {
                            Reader.Skip();
                        }
                        paramsRead[11] = true;
                    }
                    else if (((paramsRead[12] == false) 
                                && ((Reader.LocalName == id16_EnableFileTypeRedirection) 
                                && (Reader.NamespaceURI == id3_Item)))) {
                        if ((Reader.IsEmptyElement == false)) {
                            o.EnableFileTypeRedirection = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        }
                        else {
                            Reader.Skip();
                        }
                        paramsRead[12] = true;
                    }
                    else if (((paramsRead[13] == false) 
                                && ((Reader.LocalName == id17_ClipBehavior) 
                                && (Reader.NamespaceURI == id3_Item)))) {
                        if ((Reader.IsEmptyElement == false)) {
                            // The text is mapped by Read1_ClipBehavior, so an unrecognized value
                            // throws instead of being ignored.
                            o.ClipBehavior = this.Read1_ClipBehavior(Reader.ReadElementString());
                        }
                        else {
                            Reader.Skip();
                        }
                        paramsRead[13] = true;
                    }
                    else {
                        // Reached by an element with an unexpected name or namespace, or by a
                        // repeat of one already read. The string lists the expected names for the
                        // base class's report.
                        UnknownNode(((object)(o)), @":EnableVDX, :IgnoreWorkspaceManager, :DisableScreenSaver, :EnableClientStartMenu, :CustomClientStartMenuTitle, :EnableClientDesktop, :CustomClientDesktopTitle, :EnableClientSystemTray, :CustomClientSystemTrayTitle, :CustomClientMenuBalloonTipTitle, :CustomClientMenuBalloonTipText, :EnableClientAppShortcuts, :EnableFileTypeRedirection, :ClipBehavior");
                    }
                }
                else {
                    // Non-element nodes between the children, such as text, are reported the same
                    // way.
                    UnknownNode(((object)(o)), @":EnableVDX, :IgnoreWorkspaceManager, :DisableScreenSaver, :EnableClientStartMenu, :CustomClientStartMenuTitle, :EnableClientDesktop, :CustomClientDesktopTitle, :EnableClientSystemTray, :CustomClientSystemTrayTitle, :CustomClientMenuBalloonTipTitle, :CustomClientMenuBalloonTipText, :EnableClientAppShortcuts, :EnableFileTypeRedirection, :ClipBehavior");
                }
                Reader.MoveToContent();
                // Runs after every branch, including UnknownNode, so a node that was left
                // unconsumed is caught rather than looping forever.
                CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            // Consumes the parent's end tag, leaving the reader after this element for the caller.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Matches the exact, case-sensitive text. For example, "individual" maps to individual,
        /// but "Individual" or " session" with a leading space throws
        /// CreateUnknownConstantException.
        /// </summary>
        private SELLEVEL.Configuration.ClipBehavior Read1_ClipBehavior(string s) {
            if ((s == @"session")) {
                return SELLEVEL.Configuration.ClipBehavior.session;
            }
            else if ((s == @"individual")) {
                return SELLEVEL.Configuration.ClipBehavior.individual;
            }
            else if ((s == @"disabled")) {
                return SELLEVEL.Configuration.ClipBehavior.disabled;
            }
            else {
                throw CreateUnknownConstantException(s, typeof(SELLEVEL.Configuration.ClipBehavior));
            }
        }
        
        /// <summary>
        /// Left empty: nothing in this reader registers callbacks.
        /// </summary>
        protected override void InitCallbacks() {
        }
        
        /// <summary>
        /// Adds each expected name to the reader's NameTable and keeps the string that comes back,
        /// so names read by this reader are the same instances the Read methods compare against.
        /// </summary>
        protected override void InitIDs() {
            this.id14_CustomClientMenuBalloonTipText = Reader.NameTable.Add(@"CustomClientMenuBalloonTipText");
            this.id5_IgnoreWorkspaceManager = Reader.NameTable.Add(@"IgnoreWorkspaceManager");
            this.id7_EnableClientStartMenu = Reader.NameTable.Add(@"EnableClientStartMenu");
            this.id17_ClipBehavior = Reader.NameTable.Add(@"ClipBehavior");
            this.id11_EnableClientSystemTray = Reader.NameTable.Add(@"EnableClientSystemTray");
            this.id13_Item = Reader.NameTable.Add(@"CustomClientMenuBalloonTipTitle");
            this.id6_DisableScreenSaver = Reader.NameTable.Add(@"DisableScreenSaver");
            this.id15_EnableClientAppShortcuts = Reader.NameTable.Add(@"EnableClientAppShortcuts");
            this.id16_EnableFileTypeRedirection = Reader.NameTable.Add(@"EnableFileTypeRedirection");
            // id3_Item and id2_Item come from the same literal but serve separately as the child
            // namespace and the root namespace.
            this.id3_Item = Reader.NameTable.Add(@"");
            this.id9_EnableClientDesktop = Reader.NameTable.Add(@"EnableClientDesktop");
            this.id2_Item = Reader.NameTable.Add(@"");
            this.id12_CustomClientSystemTrayTitle = Reader.NameTable.Add(@"CustomClientSystemTrayTitle");
            this.id10_CustomClientDesktopTitle = Reader.NameTable.Add(@"CustomClientDesktopTitle");
            this.id8_CustomClientStartMenuTitle = Reader.NameTable.Add(@"CustomClientStartMenuTitle");
            this.id1_Item = Reader.NameTable.Add(@"ConfigurationServerOptions");
            this.id4_EnableVDX = Reader.NameTable.Add(@"EnableVDX");
        }
    }
}

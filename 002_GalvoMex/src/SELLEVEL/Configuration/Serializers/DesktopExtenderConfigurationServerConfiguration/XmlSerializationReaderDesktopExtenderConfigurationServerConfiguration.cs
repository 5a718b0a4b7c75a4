/*
 * Turns an XML document into a DesktopExtenderConfigurationServerConfiguration object graph by
 * walking the base class's XmlReader forward once, with no backtracking. Read9_Item checks the
 * root element and hands it to Read8_Item. Read8_Item fills the server options through Read3_Item
 * and the two list wrappers through Read6_Redirection and Read7_Shortcut. Both of those call
 * Read5_CreationCondition, which calls Read4_NamedSecurityItem for each user group or user name,
 * and Read1_ClipBehavior maps one text value to an enum. Every Read method shares the single
 * Reader cursor and must leave it just past the element it consumed, so the caller's loop resumes
 * at the next sibling. Single-value children are accepted in any order but only once, tracked by a
 * paramsRead array local to each call, while list wrappers may repeat and append.
 */
namespace SELLEVEL.Configuration.Serializers.DesktopExtenderConfigurationServerConfiguration {
    #pragma warning disable 1591
    
    public partial class XmlSerializationReaderDesktopExtenderConfigurationServerConfiguration : System.Xml.Serialization.XmlSerializationReader {
        
        /// <summary>
        /// Element and type names that the Read methods below compare with the reader's LocalName,
        /// its NamespaceURI and the xsi:type. id1_Item is the root element name and the root
        /// xsi:type name. id2_Item is the root element's namespace and also the xsi:type name
        /// accepted for the server options. id3_Item is the namespace every nested element and
        /// every nested xsi:type must carry. id36_Item is the element name that fills
        /// CustomClientMenuBalloonTipTitle. The comparisons use ordinary string equality, so each
        /// field must hold exactly the expected text.
        /// </summary>
        private string id32_EnableClientDesktop;
        private string id40_ClipBehavior;
        private string id9_Location;
        private string id37_CustomClientMenuBalloonTipText;
        private string id33_CustomClientDesktopTitle;
        private string id23_Name;
        private string id28_IgnoreWorkspaceManager;
        private string id12_ClientExecutablePath;
        private string id30_EnableClientStartMenu;
        private string id4_ServerOptions;
        private string id35_CustomClientSystemTrayTitle;
        private string id13_Arguments;
        private string id21_UserName;
        private string id22_NamedSecurityItem;
        private string id6_Redirection;
        private string id1_Item;
        private string id34_EnableClientSystemTray;
        private string id24_FileType;
        private string id36_Item;
        private string id8_Shortcut;
        private string id18_AllowedUserGroups;
        private string id39_EnableFileTypeRedirection;
        private string id15_CreateCondition;
        private string id10_ShortcutName;
        private string id20_AllowedUserNames;
        private string id27_EnableVDX;
        private string id29_DisableScreenSaver;
        private string id26_Verb;
        private string id14_ClientWorkingDirectory;
        private string id17_CheckAppAvailability;
        private string id38_EnableClientAppShortcuts;
        private string id2_Item;
        private string id25_Verbs;
        private string id5_ServerToClientRedirections;
        private string id7_ServerToClientShortcuts;
        private string id31_CustomClientStartMenuTitle;
        private string id19_UserGroup;
        private string id16_CreationCondition;
        private string id3_Item;
        private string id11_Icon;
        
        /// <summary>
        /// Public entry point. It moves to the first content node, and if that is an element whose
        /// local name is id1_Item and whose namespace is id2_Item, it deserializes it with the nil
        /// and xsi:type checks both on. A root element with another name or namespace throws at
        /// once rather than being skipped. If the first content node is not an element at all, it
        /// is reported through UnknownNode and null is returned, so callers must handle a null
        /// result as well as exceptions.
        /// </summary>
        public object Read9_Item() {
            object o = null;
            // MoveToContent passes over the XML declaration, comments, whitespace and processing
            // instructions, so the NodeType test below sees the real root.
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if ((Reader.LocalName != id1_Item)) {
                    throw CreateUnknownNodeException();
                }
                else {
                    if ((Reader.NamespaceURI != id2_Item)) {
                        throw CreateUnknownNodeException();
                    }
                    else {
                        // isNullable is true only on this call, so only a root marked
                        // xsi:nil="true" can come back as null; every nested read passes false.
                        o = Read8_Item(true, true);
                    }
                }
            }
            else {
                UnknownNode(null, "http://brivatia.net/vdx/configuration/clientServerOptions:Item");
            }
            return o;
        }
        
        /// <summary>
        /// Builds the top-level configuration from the current element. ServerOptions is taken
        /// once, while ServerToClientRedirections and ServerToClientShortcuts wrappers may appear
        /// any number of times in any order, each adding to the same list. Any other child,
        /// including a second ServerOptions, goes to UnknownNode, which reports and skips it. On
        /// return the reader sits after this element's end tag.
        /// </summary>
        private SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfiguration Read8_Item(bool isNullable, bool checkType) {
            // GetXsiType reads the xsi:type attribute when one is present; without it xsiType
            // stays null and the type test below is not applied.
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                // ReadNull returns true, having moved past the element, only when the element
                // carries xsi:nil="true".
                isNull = ReadNull();
            }
            // The type test runs before the null test, so a nil element with a foreign xsi:type
            // still throws. Name and namespace must both match: for example the name id1_Item in
            // namespace id3_Item passes, while the same name in any other namespace throws
            // CreateUnknownTypeException.
            if (((checkType && (!(xsiType == null))) 
                        && ((xsiType.Name != id1_Item) 
                        || (xsiType.Namespace != id3_Item)))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            // Both lists are created before any child is read, so a document that omits a wrapper
            // still hands the caller empty, non-null lists.
            SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfiguration o = new SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfiguration();
            if ((o.ServerToClientRedirections == null)) {
                o.ServerToClientRedirections = new System.Collections.Generic.List<SELLEVEL.Configuration.Redirection>();
            }
            _ = o.ServerToClientRedirections;
            if ((o.ServerToClientShortcuts == null)) {
                o.ServerToClientShortcuts = new System.Collections.Generic.List<SELLEVEL.Configuration.Shortcut>();
            }
            _ = o.ServerToClientShortcuts;
            // Flag 0 guards ServerOptions. The list wrappers are read without a flag so that they
            // can repeat.
            bool[] paramsRead = new bool[3];
            // This element defines no attributes, so every attribute other than a namespace
            // declaration is passed to UnknownNode, which reports it but does not stop the read.
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            // Returns the cursor from the last attribute to the element itself, which
            // IsEmptyElement and ReadStartElement need.
            Reader.MoveToElement();
            // A self-closing element has no content and no end tag, so Skip consumes it and the
            // object comes back with default options and empty lists.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            // Consumes the start tag, then advances to the first child element or to the end tag,
            // passing over whitespace and comments.
            Reader.ReadStartElement();
            Reader.MoveToContent();
            // whileIterations11 and readerCount11 let CheckReaderCount detect an iteration that
            // failed to advance the reader, so malformed input cannot keep this loop spinning.
            int whileIterations11 = 0;
            int readerCount11 = ReaderCount;
            // Runs until this element's end tag; NodeType None stops it if the input ends first.
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                // Text, CDATA and any other non-element node directly inside the configuration is
                // passed to UnknownNode instead of being stored.
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((!paramsRead[0] && (Reader.LocalName == id4_ServerOptions)) 
                                && (Reader.NamespaceURI == id3_Item))) {
                        // isNullable is false here, so xsi:nil is not checked on ServerOptions and
                        // the element is parsed as usual.
                        o.ServerOptions = Read3_Item(false, true);
                        // The flag is set after the read, so a second ServerOptions fails the
                        // first test, matches neither list branch and reaches UnknownNode instead
                        // of overwriting the first.
                        paramsRead[0] = true;
                    }
                    else {
                        if (((Reader.LocalName == id5_ServerToClientRedirections) 
                                    && (Reader.NamespaceURI == id3_Item))) {
                            // A nil wrapper is consumed by ReadNull and leaves the list as it was,
                            // whether empty or already filled by an earlier wrapper.
                            if ((!ReadNull())) {
                                if ((o.ServerToClientRedirections == null)) {
                                    o.ServerToClientRedirections = new System.Collections.Generic.List<SELLEVEL.Configuration.Redirection>();
                                }
                                // Items go into the object's own list, so several wrappers in one
                                // document accumulate their items in document order.
                                System.Collections.Generic.List<SELLEVEL.Configuration.Redirection> redirections = o.ServerToClientRedirections;
                                // An empty wrapper holds no items and has no end tag, so it is
                                // skipped rather than opened.
                                if ((Reader.IsEmptyElement == false)) {
                                    Reader.ReadStartElement();
                                    Reader.MoveToContent();
                                    int whileIterations10 = 0;
                                    int readerCount10 = ReaderCount;
                                    while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                                        if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                            // Only Redirection children in the nested namespace
                                            // become items; anything else inside the wrapper is
                                            // passed to UnknownNode with a null object.
                                            if (((Reader.LocalName == id6_Redirection) 
                                                        && (Reader.NamespaceURI == id3_Item))) {
                                                if ((redirections == null)) {
                                                    Reader.Skip();
                                                }
                                                else {
                                                    // Each item is read with nil handling off and type
                                                    // checking on. It is appended even if its element
                                                    // was self-closing, which gives an item with default
                                                    // values and an empty Verbs list.
                                                    redirections.Add(Read6_Redirection(false, true));
                                                }
                                            }
                                            else {
                                                UnknownNode(null, "http://brivatia.net/vdx/configuration/clientServerOptions:Redirection");
                                            }
                                        }
                                        else {
                                            UnknownNode(null, "http://brivatia.net/vdx/configuration/clientServerOptions:Redirection");
                                        }
                                        Reader.MoveToContent();
                                        // Uses its own counters, so this inner loop's progress
                                        // check does not depend on the outer loop's counters.
                                        CheckReaderCount(ref whileIterations10, ref readerCount10);
                                    }
                                    // Consumes the wrapper's end tag so the outer loop resumes at
                                    // the wrapper's next sibling.
                                    ReadEndElement();
                                }
                                else {
                                    Reader.Skip();
                                }
                            }
                        }
                        else {
                            // Same pattern as the redirections wrapper, filling
                            // ServerToClientShortcuts with one Shortcut per Shortcut child, and
                            // appending across repeated wrappers.
                            if (((Reader.LocalName == id7_ServerToClientShortcuts) 
                                        && (Reader.NamespaceURI == id3_Item))) {
                                if ((!ReadNull())) {
                                    if ((o.ServerToClientShortcuts == null)) {
                                        o.ServerToClientShortcuts = new System.Collections.Generic.List<SELLEVEL.Configuration.Shortcut>();
                                    }
                                    System.Collections.Generic.List<SELLEVEL.Configuration.Shortcut> shortcuts = o.ServerToClientShortcuts;
                                    if ((Reader.IsEmptyElement == false)) {
                                        Reader.ReadStartElement();
                                        Reader.MoveToContent();
                                        int whileIterations12 = 0;
                                        int readerCount12 = ReaderCount;
                                        while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                    && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                                            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                                if (((Reader.LocalName == id8_Shortcut) 
                                                            && (Reader.NamespaceURI == id3_Item))) {
                                                    if ((shortcuts == null)) {
                                                        Reader.Skip();
                                                    }
                                                    else {
                                                        shortcuts.Add(Read7_Shortcut(false, true));
                                                    }
                                                }
                                                else {
                                                    UnknownNode(null, "http://brivatia.net/vdx/configuration/clientServerOptions:Shortcut");
                                                }
                                            }
                                            else {
                                                UnknownNode(null, "http://brivatia.net/vdx/configuration/clientServerOptions:Shortcut");
                                            }
                                            Reader.MoveToContent();
                                            CheckReaderCount(ref whileIterations12, ref readerCount12);
                                        }
                                        ReadEndElement();
                                    }
                                    else {
                                        Reader.Skip();
                                    }
                                }
                            }
                            else {
                                // A child whose name or namespace matches none of the three
                                // branches is reported with the configuration object and skipped.
                                UnknownNode(((object)(o)), "http://brivatia.net/vdx/configuration/clientServerOptions:Item");
                            }
                        }
                    }
                }
                else {
                    UnknownNode(((object)(o)), "http://brivatia.net/vdx/configuration/clientServerOptions:Item");
                }
                // Moving to the next content node at the end of each iteration keeps whitespace
                // and comments between children away from the element tests above.
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations11, ref readerCount11);
            }
            // Consumes the configuration's end tag, leaving the reader positioned after it for
            // Read9_Item's caller.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one Shortcut: six text children and an optional CreateCondition, accepted in any
        /// order and each taken once; a repeat of any of them is reported and skipped. Text values
        /// are stored exactly as read, so an empty element gives an empty string, while an absent
        /// one leaves the property at its default.
        /// </summary>
        private SELLEVEL.Configuration.Shortcut Read7_Shortcut(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType && (!(xsiType == null))) 
                        && ((xsiType.Name != id8_Shortcut) 
                        || (xsiType.Namespace != id3_Item)))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            // Created before the attributes are examined so that UnknownNode can be given the
            // object alongside any unexpected attribute.
            SELLEVEL.Configuration.Shortcut o = new SELLEVEL.Configuration.Shortcut();
            // Seven flags, one per child in branch order: Location, ShortcutName, Icon,
            // ClientExecutablePath, Arguments, ClientWorkingDirectory and CreateCondition.
            bool[] paramsRead = new bool[7];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations13 = 0;
            int readerCount13 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((!paramsRead[0] && (Reader.LocalName == id9_Location)) 
                                && (Reader.NamespaceURI == id3_Item))) {
                        // ReadElementString returns the element's text and moves past its end tag.
                        // It throws if the element contains child elements, so a nested element
                        // inside Location fails the read instead of being skipped.
                        o.Location = Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else {
                        if (((!paramsRead[1] 
                                    && (Reader.LocalName == id10_ShortcutName)) 
                                    && (Reader.NamespaceURI == id3_Item))) {
                            o.ShortcutName = Reader.ReadElementString();
                            paramsRead[1] = true;
                        }
                        else {
                            if (((!paramsRead[2] && (Reader.LocalName == id11_Icon)) 
                                        && (Reader.NamespaceURI == id3_Item))) {
                                o.Icon = Reader.ReadElementString();
                                paramsRead[2] = true;
                            }
                            else {
                                if (((!paramsRead[3] 
                                            && (Reader.LocalName == id12_ClientExecutablePath)) 
                                            && (Reader.NamespaceURI == id3_Item))) {
                                    o.ClientExecutablePath = Reader.ReadElementString();
                                    paramsRead[3] = true;
                                }
                                else {
                                    if (((!paramsRead[4] 
                                                && (Reader.LocalName == id13_Arguments)) 
                                                && (Reader.NamespaceURI == id3_Item))) {
                                        o.Arguments = Reader.ReadElementString();
                                        paramsRead[4] = true;
                                    }
                                    else {
                                        if (((!paramsRead[5] 
                                                    && (Reader.LocalName == id14_ClientWorkingDirectory)) 
                                                    && (Reader.NamespaceURI == id3_Item))) {
                                            o.ClientWorkingDirectory = Reader.ReadElementString();
                                            paramsRead[5] = true;
                                        }
                                        else {
                                            if (((!paramsRead[6] 
                                                        && (Reader.LocalName == id15_CreateCondition)) 
                                                        && (Reader.NamespaceURI == id3_Item))) {
                                                // The nested condition is read with the same nil and
                                                // type rules as the other nested objects.
                                                // Read6_Redirection calls the same method, so a
                                                // change there affects both shortcuts and
                                                // redirections.
                                                o.CreateCondition = Read5_CreationCondition(false, true);
                                                paramsRead[6] = true;
                                            }
                                            else {
                                                UnknownNode(((object)(o)), "http://brivatia.net/vdx/configuration/clientServerOptions:Shortcut");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    UnknownNode(((object)(o)), "http://brivatia.net/vdx/configuration/clientServerOptions:Shortcut");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations13, ref readerCount13);
            }
            // Consumes the Shortcut end tag so the wrapper loop in Read8_Item continues at the
            // next sibling.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a creation condition: a CheckAppAvailability flag taken once, and
        /// AllowedUserGroups and AllowedUserNames wrappers whose UserGroup and UserName children
        /// become NamedSecurityItem entries. Both lists exist even when their wrappers are absent,
        /// and repeated wrappers append to the same list. Any other child, including a second
        /// CheckAppAvailability, is reported and skipped.
        /// </summary>
        private SELLEVEL.Configuration.CreationCondition Read5_CreationCondition(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType && (!(xsiType == null))) 
                        && ((xsiType.Name != id16_CreationCondition) 
                        || (xsiType.Namespace != id3_Item)))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            // Lists are created before any child is read so the caller always receives non-null
            // collections.
            SELLEVEL.Configuration.CreationCondition o = new SELLEVEL.Configuration.CreationCondition();
            if ((o.AllowedUserGroups == null)) {
                o.AllowedUserGroups = new System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>();
            }
            _ = o.AllowedUserGroups;
            if ((o.AllowedUserNames == null)) {
                o.AllowedUserNames = new System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>();
            }
            _ = o.AllowedUserNames;
            // Flag 0 guards CheckAppAvailability; the two list wrappers are read without a flag.
            bool[] paramsRead = new bool[3];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations14 = 0;
            int readerCount14 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((!paramsRead[0] 
                                && (Reader.LocalName == id17_CheckAppAvailability)) 
                                && (Reader.NamespaceURI == id3_Item))) {
                        // XmlConvert.ToBoolean accepts true, false, 1 and 0 after trimming
                        // whitespace, and throws FormatException for anything else, such as True.
                        // There is no empty-element test here, so <CheckAppAvailability/> gives an
                        // empty string, which is rejected the same way.
                        o.CheckAppAvailability = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else {
                        if (((Reader.LocalName == id18_AllowedUserGroups) 
                                    && (Reader.NamespaceURI == id3_Item))) {
                            // A nil AllowedUserGroups wrapper is consumed by ReadNull and leaves
                            // the list unchanged.
                            if ((!ReadNull())) {
                                if ((o.AllowedUserGroups == null)) {
                                    o.AllowedUserGroups = new System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>();
                                }
                                System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem> userGroups = o.AllowedUserGroups;
                                if ((Reader.IsEmptyElement == false)) {
                                    Reader.ReadStartElement();
                                    Reader.MoveToContent();
                                    int whileIterations15 = 0;
                                    int readerCount15 = ReaderCount;
                                    while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                                        if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                            // Each UserGroup child becomes a NamedSecurityItem.
                                            // Both lists use the same item reader, so group
                                            // entries and user entries differ only in which list
                                            // holds them.
                                            if (((Reader.LocalName == id19_UserGroup) 
                                                        && (Reader.NamespaceURI == id3_Item))) {
                                                if ((userGroups == null)) {
                                                    Reader.Skip();
                                                }
                                                else {
                                                    userGroups.Add(Read4_NamedSecurityItem(false, true));
                                                }
                                            }
                                            else {
                                                UnknownNode(null, "http://brivatia.net/vdx/configuration/clientServerOptions:NamedSecurityItem");
                                            }
                                        }
                                        else {
                                            UnknownNode(null, "http://brivatia.net/vdx/configuration/clientServerOptions:NamedSecurityItem");
                                        }
                                        Reader.MoveToContent();
                                        CheckReaderCount(ref whileIterations15, ref readerCount15);
                                    }
                                    ReadEndElement();
                                }
                                else {
                                    Reader.Skip();
                                }
                            }
                        }
                        else {
                            // Same handling as AllowedUserGroups, but for UserName children and
                            // the AllowedUserNames list.
                            if (((Reader.LocalName == id20_AllowedUserNames) 
                                        && (Reader.NamespaceURI == id3_Item))) {
                                if ((!ReadNull())) {
                                    if ((o.AllowedUserNames == null)) {
                                        o.AllowedUserNames = new System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>();
                                    }
                                    System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem> userNames = o.AllowedUserNames;
                                    if ((Reader.IsEmptyElement == false)) {
                                        Reader.ReadStartElement();
                                        Reader.MoveToContent();
                                        int whileIterations16 = 0;
                                        int readerCount16 = ReaderCount;
                                        while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                    && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                                            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                                if (((Reader.LocalName == id21_UserName) 
                                                            && (Reader.NamespaceURI == id3_Item))) {
                                                    if ((userNames == null)) {
                                                        Reader.Skip();
                                                    }
                                                    else {
                                                        userNames.Add(Read4_NamedSecurityItem(false, true));
                                                    }
                                                }
                                                else {
                                                    UnknownNode(null, "http://brivatia.net/vdx/configuration/clientServerOptions:NamedSecurityItem");
                                                }
                                            }
                                            else {
                                                UnknownNode(null, "http://brivatia.net/vdx/configuration/clientServerOptions:NamedSecurityItem");
                                            }
                                            Reader.MoveToContent();
                                            CheckReaderCount(ref whileIterations16, ref readerCount16);
                                        }
                                        ReadEndElement();
                                    }
                                    else {
                                        Reader.Skip();
                                    }
                                }
                            }
                            else {
                                UnknownNode(((object)(o)), "http://brivatia.net/vdx/configuration/clientServerOptions:CreationCondition");
                            }
                        }
                    }
                }
                else {
                    UnknownNode(((object)(o)), "http://brivatia.net/vdx/configuration/clientServerOptions:CreationCondition");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations14, ref readerCount14);
            }
            // Consumes the condition's end tag, returning the reader to the Shortcut or
            // Redirection loop that called this method.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one security item whose only content is a Name child, taken once; extra or
        /// repeated children are reported and skipped. A self-closing item such as
        /// &lt;UserGroup/&gt; returns an item whose Name stays at its default rather than an empty
        /// string.
        /// </summary>
        private SELLEVEL.Configuration.NamedSecurityItem Read4_NamedSecurityItem(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType && (!(xsiType == null))) 
                        && ((xsiType.Name != id22_NamedSecurityItem) 
                        || (xsiType.Namespace != id3_Item)))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            SELLEVEL.Configuration.NamedSecurityItem o = new SELLEVEL.Configuration.NamedSecurityItem();
            bool[] paramsRead = new bool[1];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations17 = 0;
            int readerCount17 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((!paramsRead[0] && (Reader.LocalName == id23_Name)) 
                                && (Reader.NamespaceURI == id3_Item))) {
                        // ReadElementString does not trim, so whitespace around the name text is
                        // kept as part of Name.
                        o.Name = Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), "http://brivatia.net/vdx/configuration/clientServerOptions:NamedSecurityItem");
                    }
                }
                else {
                    UnknownNode(((object)(o)), "http://brivatia.net/vdx/configuration/clientServerOptions:NamedSecurityItem");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations17, ref readerCount17);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one file-type redirection: FileType and Icon text, a Verbs wrapper holding Verb
        /// strings, and an optional CreateCondition. Children may come in any order. FileType, Icon
        /// and CreateCondition are taken once each, while repeated Verbs wrappers add to the same
        /// list.
        /// </summary>
        private SELLEVEL.Configuration.Redirection Read6_Redirection(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType && (!(xsiType == null))) 
                        && ((xsiType.Name != id6_Redirection) 
                        || (xsiType.Namespace != id3_Item)))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            SELLEVEL.Configuration.Redirection o = new SELLEVEL.Configuration.Redirection();
            // Verbs starts as an empty list so a redirection without any Verbs still has a usable
            // collection.
            if ((o.Verbs == null)) {
                o.Verbs = new System.Collections.Generic.List<string>();
            }
            _ = o.Verbs;
            // Flags 0, 1 and 3 track FileType, Icon and CreateCondition; Verbs is read without a
            // flag.
            bool[] paramsRead = new bool[4];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations18 = 0;
            int readerCount18 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((!paramsRead[0] && (Reader.LocalName == id24_FileType)) 
                                && (Reader.NamespaceURI == id3_Item))) {
                        o.FileType = Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else {
                        if (((!paramsRead[1] 
                                    && (Reader.LocalName == id11_Icon)) 
                                    && (Reader.NamespaceURI == id3_Item))) {
                            o.Icon = Reader.ReadElementString();
                            paramsRead[1] = true;
                        }
                        else {
                            if (((Reader.LocalName == id25_Verbs) 
                                        && (Reader.NamespaceURI == id3_Item))) {
                                // A nil Verbs wrapper is consumed by ReadNull and leaves the list
                                // unchanged.
                                if ((!ReadNull())) {
                                    if ((o.Verbs == null)) {
                                        o.Verbs = new System.Collections.Generic.List<string>();
                                    }
                                    System.Collections.Generic.List<string> verbs = o.Verbs;
                                    if ((Reader.IsEmptyElement == false)) {
                                        Reader.ReadStartElement();
                                        Reader.MoveToContent();
                                        int whileIterations2 = 0;
                                        int readerCount19 = ReaderCount;
                                        while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                                    && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                                            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                                if (((Reader.LocalName == id26_Verb) 
                                                            && (Reader.NamespaceURI == id3_Item))) {
                                                    // Verb values are added as plain strings with no
                                                    // duplicate check, so two identical Verb elements
                                                    // give two entries, and an empty Verb element adds
                                                    // an empty string.
                                                    verbs.Add(Reader.ReadElementString());
                                                }
                                                else {
                                                    UnknownNode(null, "http://brivatia.net/vdx/configuration/clientServerOptions:Verb");
                                                }
                                            }
                                            else {
                                                UnknownNode(null, "http://brivatia.net/vdx/configuration/clientServerOptions:Verb");
                                            }
                                            Reader.MoveToContent();
                                            CheckReaderCount(ref whileIterations2, ref readerCount19);
                                        }
                                        ReadEndElement();
                                    }
                                    else {
                                        Reader.Skip();
                                    }
                                }
                            }
                            else {
                                if (((!paramsRead[3] 
                                            && (Reader.LocalName == id15_CreateCondition)) 
                                            && (Reader.NamespaceURI == id3_Item))) {
                                    o.CreateCondition = Read5_CreationCondition(false, true);
                                    paramsRead[3] = true;
                                }
                                else {
                                    UnknownNode(((object)(o)), "http://brivatia.net/vdx/configuration/clientServerOptions:Redirection");
                                }
                            }
                        }
                    }
                }
                else {
                    UnknownNode(((object)(o)), "http://brivatia.net/vdx/configuration/clientServerOptions:Redirection");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations18, ref readerCount18);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads the server options: eight boolean switches, five text titles and a ClipBehavior
        /// value, accepted in any order and each taken at most once, with repeats and unknown
        /// children reported and skipped. An xsi:type on this element must have the name held in
        /// id2_Item and the namespace held in id3_Item.
        /// </summary>
        private SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions Read3_Item(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (((checkType && (!(xsiType == null))) 
                        && ((xsiType.Name != id2_Item) 
                        || (xsiType.Namespace != id3_Item)))) {
                throw CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions o = new SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions();
            // Fourteen flags, one per child in branch order; index 9 is the
            // CustomClientMenuBalloonTipTitle element named by id36_Item.
            bool[] paramsRead = new bool[14];
            while (Reader.MoveToNextAttribute()) {
                if (!IsXmlnsAttribute(Reader.Name)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations19 = 0;
            int readerCount20 = ReaderCount;
            while (((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((!paramsRead[0] && (Reader.LocalName == id27_EnableVDX)) 
                                && (Reader.NamespaceURI == id3_Item))) {
                        // An empty boolean element is skipped and leaves the property at its
                        // default, but it still sets the flag, so a later element with the same
                        // name is treated as unknown. For example, <EnableVDX/> followed by
                        // <EnableVDX>true</EnableVDX> leaves EnableVDX at its default.
                        if ((Reader.IsEmptyElement == false)) {
                            // A non-empty value must be true, false, 1 or 0, with whitespace
                            // trimmed; anything else makes XmlConvert.ToBoolean throw
                            // FormatException and stops the whole read.
                            o.EnableVDX = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        }
                        else {
                            Reader.Skip();
                        }
                        paramsRead[0] = true;
                    }
                    else {
                        if (((!paramsRead[1] 
                                    && (Reader.LocalName == id28_IgnoreWorkspaceManager)) 
                                    && (Reader.NamespaceURI == id3_Item))) {
                            if ((Reader.IsEmptyElement == false)) {
                                o.IgnoreWorkspaceManager = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                            }
                            else {
                                Reader.Skip();
                            }
                            paramsRead[1] = true;
                        }
                        else {
                            if (((!paramsRead[2] 
                                        && (Reader.LocalName == id29_DisableScreenSaver)) 
                                        && (Reader.NamespaceURI == id3_Item))) {
                                if ((Reader.IsEmptyElement == false)) {
                                    o.DisableScreenSaver = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                                }
                                else {
                                    Reader.Skip();
                                }
                                paramsRead[2] = true;
                            }
                            else {
                                if (((!paramsRead[3] 
                                            && (Reader.LocalName == id30_EnableClientStartMenu)) 
                                            && (Reader.NamespaceURI == id3_Item))) {
                                    if ((Reader.IsEmptyElement == false)) {
                                        o.EnableClientStartMenu = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                                    }
                                    else {
                                        Reader.Skip();
                                    }
                                    paramsRead[3] = true;
                                }
                                else {
                                    if (((!paramsRead[4] 
                                                && (Reader.LocalName == id31_CustomClientStartMenuTitle)) 
                                                && (Reader.NamespaceURI == id3_Item))) {
                                        // Title strings have no empty-element test, so
                                        // <CustomClientStartMenuTitle/> stores an empty string
                                        // rather than leaving the default.
                                        o.CustomClientStartMenuTitle = Reader.ReadElementString();
                                        paramsRead[4] = true;
                                    }
                                    else {
                                        if (((!paramsRead[5] 
                                                    && (Reader.LocalName == id32_EnableClientDesktop)) 
                                                    && (Reader.NamespaceURI == id3_Item))) {
                                            if ((Reader.IsEmptyElement == false)) {
                                                o.EnableClientDesktop = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                                            }
                                            else {
                                                Reader.Skip();
                                            }
                                            paramsRead[5] = true;
                                        }
                                        else {
                                            if (((!paramsRead[6] 
                                                        && (Reader.LocalName == id33_CustomClientDesktopTitle)) 
                                                        && (Reader.NamespaceURI == id3_Item))) {
                                                o.CustomClientDesktopTitle = Reader.ReadElementString();
                                                paramsRead[6] = true;
                                            }
                                            else {
                                                if (((!paramsRead[7] 
                                                            && (Reader.LocalName == id34_EnableClientSystemTray)) 
                                                            && (Reader.NamespaceURI == id3_Item))) {
                                                    if ((Reader.IsEmptyElement == false)) {
                                                        o.EnableClientSystemTray = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                                                    }
                                                    else {
                                                        Reader.Skip();
                                                    }
                                                    paramsRead[7] = true;
                                                }
                                                else {
                                                    if (((!paramsRead[8] 
                                                                && (Reader.LocalName == id35_CustomClientSystemTrayTitle)) 
                                                                && (Reader.NamespaceURI == id3_Item))) {
                                                        o.CustomClientSystemTrayTitle = Reader.ReadElementString();
                                                        paramsRead[8] = true;
                                                    }
                                                    else {
                                                        if (((!paramsRead[9] 
                                                                    && (Reader.LocalName == id36_Item)) 
                                                                    && (Reader.NamespaceURI == id3_Item))) {
                                                            // The element named by id36_Item fills
                                                            // CustomClientMenuBalloonTipTitle, the title that
                                                            // goes with CustomClientMenuBalloonTipText below.
                                                            o.CustomClientMenuBalloonTipTitle = Reader.ReadElementString();
                                                            paramsRead[9] = true;
                                                        }
                                                        else {
                                                            if (((!paramsRead[10] 
                                                                        && (Reader.LocalName == id37_CustomClientMenuBalloonTipText)) 
                                                                        && (Reader.NamespaceURI == id3_Item))) {
                                                                o.CustomClientMenuBalloonTipText = Reader.ReadElementString();
                                                                paramsRead[10] = true;
                                                            }
                                                            else {
                                                                if (((!paramsRead[11] 
                                                                            && (Reader.LocalName == id38_EnableClientAppShortcuts)) 
                                                                            && (Reader.NamespaceURI == id3_Item))) {
                                                                    if ((Reader.IsEmptyElement == false)) {
                                                                        o.EnableClientAppShortcuts = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                                                                    }
                                                                    else {
                                                                        Reader.Skip();
                                                                    }
                                                                    paramsRead[11] = true;
                                                                }
                                                                else {
                                                                    if (((!paramsRead[12] 
                                                                                && (Reader.LocalName == id39_EnableFileTypeRedirection)) 
                                                                                && (Reader.NamespaceURI == id3_Item))) {
                                                                        if ((Reader.IsEmptyElement == false)) {
                                                                            o.EnableFileTypeRedirection = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                                                                        }
                                                                        else {
                                                                            Reader.Skip();
                                                                        }
                                                                        paramsRead[12] = true;
                                                                    }
                                                                    else {
                                                                        if (((!paramsRead[13] 
                                                                                    && (Reader.LocalName == id40_ClipBehavior)) 
                                                                                    && (Reader.NamespaceURI == id3_Item))) {
                                                                            // ClipBehavior text is mapped by Read1_ClipBehavior.
                                                                            // An empty element skips the mapping and keeps the
                                                                            // default enum value, while still setting flag 13.
                                                                            if ((Reader.IsEmptyElement == false)) {
                                                                                o.ClipBehavior = Read1_ClipBehavior(Reader.ReadElementString());
                                                                            }
                                                                            else {
                                                                                Reader.Skip();
                                                                            }
                                                                            paramsRead[13] = true;
                                                                        }
                                                                        else {
                                                                            UnknownNode(((object)(o)), "http://brivatia.net/vdx/configuration/clientServerOptions:Item");
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else {
                    UnknownNode(((object)(o)), "http://brivatia.net/vdx/configuration/clientServerOptions:Item");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations19, ref readerCount20);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Maps ClipBehavior text to the enum by exact, case-sensitive comparison with session,
        /// individual and disabled. Any other text, for example Session or a value with surrounding
        /// spaces, throws through CreateUnknownConstantException rather than falling back to a
        /// default.
        /// </summary>
        private SELLEVEL.Configuration.ClipBehavior Read1_ClipBehavior(string s) {
            if ((s == "session")) {
                return SELLEVEL.Configuration.ClipBehavior.session;
            }
            if ((s == "individual")) {
                return SELLEVEL.Configuration.ClipBehavior.individual;
            }
            if ((s == "disabled")) {
                return SELLEVEL.Configuration.ClipBehavior.disabled;
            }
            throw CreateUnknownConstantException(s, typeof(SELLEVEL.Configuration.ClipBehavior));
        }
        
        /// <summary>
        /// Registers no read callbacks, so every type in this graph is read only through the
        /// methods above.
        /// </summary>
        protected override void InitCallbacks() {
        }
    }
}

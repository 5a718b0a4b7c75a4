/*
 * Reads an XML document whose root is a Shortcut element into a Shortcut object, descending into
 * its CreateCondition element and from there into two lists of named items. Read5_Shortcut is the
 * public entry point. It calls Read4_Shortcut, which calls Read3_CreationCondition, which calls
 * Read2_NamedSecurityItem once for each list entry. Every method shares the base class Reader and
 * moves it forward only, and each leaves it just past the element it consumed. InitIDs must run
 * before any Read method, because every element match compares against the name strings it stores.
 */
namespace SELLEVEL.Configuration.Serializers.Shortcut {
    using System.Xml.Serialization;
    using System.Xml;
    using SELLEVEL.Configuration;
    
    
    public class XmlSerializationReaderShortcut : System.Xml.Serialization.XmlSerializationReader {
        
        private string id13_UserGroup;
        
        private string id15_UserName;
        
        private string id1_Shortcut;
        
        private string id10_CreationCondition;
        
        private string id5_Icon;
        
        private string id4_ShortcutName;
        
        private string id7_Arguments;
        
        private string id8_ClientWorkingDirectory;
        
        private string id14_AllowedUserNames;
        
        /// <summary>
        /// Namespace URI that every element in this format must carry; an element with the right
        /// local name in any other namespace is treated as unknown.
        /// </summary>
        private string id2_Item;
        
        private string id16_NamedSecurityItem;
        
        private string id6_ClientExecutablePath;
        
        private string id17_Name;
        
        private string id12_AllowedUserGroups;
        
        private string id3_Location;
        
        private string id9_CreateCondition;
        
        private string id11_CheckAppAvailability;
        
        /// <summary>
        /// Skips to the first content node. A root element other than Shortcut in the expected
        /// namespace throws, while a non-element node goes to UnknownNode and null is returned.
        /// </summary>
        public object Read5_Shortcut() {
            object o = null;
            Reader.MoveToContent();
            if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                if (((Reader.LocalName == this.id1_Shortcut) 
                            && (Reader.NamespaceURI == this.id2_Item))) {
                    // With isNullable and checkType both true, a root carrying xsi:nil yields
                    // null, and an xsi:type naming another type throws.
                    o = this.Read4_Shortcut(true, true);
                }
                else {
                    throw this.CreateUnknownNodeException();
                }
            }
            else {
                this.UnknownNode(null, "");
            }
            return ((object)(o));
        }
        
        /// <summary>
        /// Builds one Shortcut from its child elements. Six children are read as plain text, and
        /// CreateCondition is handed to the nested reader.
        /// </summary>
        private SELLEVEL.Configuration.Shortcut Read4_Shortcut(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            // A missing xsi:type is accepted; only a type other than Shortcut in this namespace
            // raises an exception.
            if (checkType) {
                if (((xsiType == null) 
                            || ((xsiType.Name == this.id1_Shortcut) 
                            && (xsiType.Namespace == this.id2_Item)))) {
                }
                else {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if ((isNull == true)) {
                return null;
            }
            SELLEVEL.Configuration.Shortcut o = new SELLEVEL.Configuration.Shortcut();
            // One flag per child element, so each of the seven properties is taken from its first
            // occurrence only. A repeated element falls through to UnknownNode and the earlier
            // value stays. Children may appear in any order, and a missing child leaves its
            // property at the constructor default.
            bool[] paramsRead = new bool[7];
            // Attributes other than namespace declarations are reported to UnknownNode rather than
            // rejected, because Shortcut maps no attributes.
            for (; (Reader.MoveToNextAttribute() == true); ) {
                if ((this.IsXmlnsAttribute(Reader.Name) == false)) {
                    this.UnknownNode(((object)(o)));
                }
            }
            // Returns from the attributes to the element itself, so that IsEmptyElement and
            // ReadStartElement test the element and not its last attribute.
            Reader.MoveToElement();
            // For <Shortcut/>, the object comes back with every property at its constructor
            // default, and the reader moves past the element.
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            int whileIterations0 = 0;
            // These counters let CheckReaderCount detect an iteration that did not advance the
            // reader, so the loop cannot spin on a node it fails to consume.
            int readerCount0 = base.ReaderCount;
            // Stops at this element's end tag, or at None if the input ends first.
            for (; ((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None)); ) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((((paramsRead[0] == false) 
                                && (Reader.LocalName == this.id3_Location)) 
                                && (Reader.NamespaceURI == this.id2_Item)) 
                                && (true == true))) {
                        // ReadElementString accepts text-only content and throws if the element
                        // has child elements. For <Location/>, the property becomes an empty
                        // string.
                        o.Location = Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else if (((((paramsRead[1] == false) 
                                && (Reader.LocalName == this.id4_ShortcutName)) 
                                && (Reader.NamespaceURI == this.id2_Item)) 
                                && (true == true))) {
                        o.ShortcutName = Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else if (((((paramsRead[2] == false) 
                                && (Reader.LocalName == this.id5_Icon)) 
                                && (Reader.NamespaceURI == this.id2_Item)) 
                                && (true == true))) {
                        o.Icon = Reader.ReadElementString();
                        paramsRead[2] = true;
                    }
                    else if (((((paramsRead[3] == false) 
                                && (Reader.LocalName == this.id6_ClientExecutablePath)) 
                                && (Reader.NamespaceURI == this.id2_Item)) 
                                && (true == true))) {
                        o.ClientExecutablePath = Reader.ReadElementString();
                        paramsRead[3] = true;
                    }
                    else if (((((paramsRead[4] == false) 
                                && (Reader.LocalName == this.id7_Arguments)) 
                                && (Reader.NamespaceURI == this.id2_Item)) 
                                && (true == true))) {
                        o.Arguments = Reader.ReadElementString();
                        paramsRead[4] = true;
                    }
                    else if (((((paramsRead[5] == false) 
                                && (Reader.LocalName == this.id8_ClientWorkingDirectory)) 
                                && (Reader.NamespaceURI == this.id2_Item)) 
                                && (true == true))) {
                        o.ClientWorkingDirectory = Reader.ReadElementString();
                        paramsRead[5] = true;
                    }
                    else if (((((paramsRead[6] == false) 
                                && (Reader.LocalName == this.id9_CreateCondition)) 
                                && (Reader.NamespaceURI == this.id2_Item)) 
                                && (true == true))) {
                        // Passed isNullable false, so xsi:nil is not checked and an object is
                        // always built; xsi:type is still validated against CreationCondition.
                        o.CreateCondition = this.Read3_CreationCondition(false, true);
                        paramsRead[6] = true;
                    }
                    else {
                        // Unrecognised or repeated child elements, and non-element content at the
                        // same level, go to UnknownNode, which consumes them so the loop can move
                        // on.
                        this.UnknownNode(((object)(o)), "");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), "");
                }
                // Skips whitespace and comments, so the loop condition tests the next meaningful
                // node.
                Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            // Consumes the closing tag, leaving the reader positioned after this element for the
            // caller.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Builds a CreationCondition from one boolean child and two wrapper elements. Each wrapper
        /// holds a list of named security items.
        /// </summary>
        private SELLEVEL.Configuration.CreationCondition Read3_CreationCondition(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (checkType) {
                if (((xsiType == null) 
                            || ((xsiType.Name == this.id10_CreationCondition) 
                            && (xsiType.Namespace == this.id2_Item)))) {
                }
                else {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if ((isNull == true)) {
                return null;
            }
            SELLEVEL.Configuration.CreationCondition o = new SELLEVEL.Configuration.CreationCondition();
            // Both lists are created up front, so callers get empty lists rather than null when a
            // wrapper element is absent.
            if ((o.AllowedUserGroups == null)) {
                o.AllowedUserGroups = new System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>();
            }
            if ((o.AllowedUserNames == null)) {
                o.AllowedUserNames = new System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>();
            }
            // Only CheckAppAvailability is limited to its first occurrence. The list wrappers have
            // no such check, so a repeated wrapper appends its items to the same list.
            bool[] paramsRead = new bool[3];
            for (; (Reader.MoveToNextAttribute() == true); ) {
                if ((this.IsXmlnsAttribute(Reader.Name) == false)) {
                    this.UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            int whileIterations0 = 0;
            int readerCount0 = base.ReaderCount;
            for (; ((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None)); ) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((((paramsRead[0] == false) 
                                && (Reader.LocalName == this.id11_CheckAppAvailability)) 
                                && (Reader.NamespaceURI == this.id2_Item)) 
                                && (true == true))) {
                        // XmlConvert.ToBoolean accepts true, false, 1 and 0 after trimming
                        // whitespace. Any other text, such as yes, throws FormatException.
                        o.CheckAppAvailability = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if (((Reader.LocalName == this.id12_AllowedUserGroups) 
                                && (Reader.NamespaceURI == this.id2_Item))) {
                        // When the wrapper has xsi:nil set to true, ReadNull consumes the element
                        // and the list stays as it is. Items added by an earlier wrapper are kept.
                        if ((this.ReadNull() == true)) {
                        }
                        else {
                            if ((o.AllowedUserGroups == null)) {
                                o.AllowedUserGroups = new System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>();
                            }
                            // Items are added through this reference, so each Add changes the
                            // object's own list in place.
                            System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem> a_0_0_0 = o.AllowedUserGroups;
                            // An empty <AllowedUserGroups/> element adds nothing.
                            if ((Reader.IsEmptyElement == true)) {
                                Reader.Skip();
                            }
                            else {
                                Reader.ReadStartElement();
                                int whileIterations1 = 0;
                                int readerCount1 = base.ReaderCount;
                                for (; ((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                            && (Reader.NodeType != System.Xml.XmlNodeType.None)); ) {
                                    if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                        // Only UserGroup children become items. For example,
                                        // <AllowedUserGroups><UserGroup><Name>Admins</Name></UserGroup></AllowedUserGroups>
                                        // adds one item whose Name is Admins.
                                        if (((Reader.LocalName == this.id13_UserGroup) 
                                                    && (Reader.NamespaceURI == this.id2_Item))) {
                                            if ((a_0_0_0 == null)) {
                                                Reader.Skip();
                                            }
                                            else {
                                                a_0_0_0.Add(this.Read2_NamedSecurityItem(false, true));
                                            }
                                        }
                                        else {
                                            // Any other child element is passed to UnknownNode
                                            // along with the names that were expected, which serve
                                            // as diagnostic text.
                                            this.UnknownNode(null, "http://schemas.microsoft.com/2003/10/Serialization/:any, http://www.virtualdesktopextender.com/2016/Shortcuts:UserGroup");
                                        }
                                    }
                                    else {
                                        this.UnknownNode(null, "http://schemas.microsoft.com/2003/10/Serialization/:any, http://www.virtualdesktopextender.com/2016/Shortcuts:UserGroup");
                                    }
                                    Reader.MoveToContent();
                                    this.CheckReaderCount(ref whileIterations1, ref readerCount1);
                                }
                                // Consumes the wrapper's end tag before control returns to the
                                // CreationCondition loop.
                                ReadEndElement();
                            }
                        }
                    }
                    else if (((Reader.LocalName == this.id14_AllowedUserNames) 
                                && (Reader.NamespaceURI == this.id2_Item))) {
                        if ((this.ReadNull() == true)) {
                        }
                        else {
                            if ((o.AllowedUserNames == null)) {
                                o.AllowedUserNames = new System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>();
                            }
                            System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem> a_1_0_0 = o.AllowedUserNames;
                            if ((Reader.IsEmptyElement == true)) {
                                Reader.Skip();
                            }
                            else {
                                Reader.ReadStartElement();
                                int whileIterations2 = 0;
                                int readerCount2 = base.ReaderCount;
                                for (; ((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                            && (Reader.NodeType != System.Xml.XmlNodeType.None)); ) {
                                    if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                        if (((Reader.LocalName == this.id15_UserName) 
                                                    && (Reader.NamespaceURI == this.id2_Item))) {
                                            if ((a_1_0_0 == null)) {
                                                Reader.Skip();
                                            }
                                            else {
                                                a_1_0_0.Add(this.Read2_NamedSecurityItem(false, true));
                                            }
                                        }
                                        else {
                                            this.UnknownNode(null, "http://schemas.microsoft.com/2003/10/Serialization/:any, http://www.virtualdesktopextender.com/2016/Shortcuts:UserName");
                                        }
                                    }
                                    else {
                                        this.UnknownNode(null, "http://schemas.microsoft.com/2003/10/Serialization/:any, http://www.virtualdesktopextender.com/2016/Shortcuts:UserName");
                                    }
                                    Reader.MoveToContent();
                                    this.CheckReaderCount(ref whileIterations2, ref readerCount2);
                                }
                                // Consumes the AllowedUserNames end tag, so the outer loop resumes
                                // at the wrapper's next sibling.
                                ReadEndElement();
                            }
                        }
                    }
                    else {
                        this.UnknownNode(((object)(o)), "");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), "");
                }
                Reader.MoveToContent();
                // The outer counters are kept apart from the list loops' counters, so each
                // progress check covers only the iterations of its own loop.
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            // Consumes the end tag of the condition element and returns the reader to
            // Read4_Shortcut's loop.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a single list entry, whose element name (UserGroup or UserName) is checked by the
        /// caller. Only one Name child is mapped.
        /// </summary>
        private SELLEVEL.Configuration.NamedSecurityItem Read2_NamedSecurityItem(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if (checkType) {
                if (((xsiType == null) 
                            || ((xsiType.Name == this.id16_NamedSecurityItem) 
                            && (xsiType.Namespace == this.id2_Item)))) {
                }
                else {
                    throw this.CreateUnknownTypeException(xsiType);
                }
            }
            if ((isNull == true)) {
                return null;
            }
            SELLEVEL.Configuration.NamedSecurityItem o = new SELLEVEL.Configuration.NamedSecurityItem();
            // Name is taken from its first occurrence; a second Name element goes to UnknownNode.
            bool[] paramsRead = new bool[1];
            for (; (Reader.MoveToNextAttribute() == true); ) {
                if ((this.IsXmlnsAttribute(Reader.Name) == false)) {
                    this.UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            // An empty entry element produces an item whose Name keeps its default value.
            if ((Reader.IsEmptyElement == true)) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            int whileIterations0 = 0;
            int readerCount0 = base.ReaderCount;
            for (; ((Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (Reader.NodeType != System.Xml.XmlNodeType.None)); ) {
                if ((Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((((paramsRead[0] == false) 
                                && (Reader.LocalName == this.id17_Name)) 
                                && (Reader.NamespaceURI == this.id2_Item)) 
                                && (true == true))) {
                        o.Name = Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else {
                        this.UnknownNode(((object)(o)), "");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), "");
                }
                Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations0, ref readerCount0);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Left empty, because every type here is read by the explicit Read methods above rather
        /// than through registered callbacks.
        /// </summary>
        protected override void InitCallbacks() {
        }
        
        /// <summary>
        /// Stores each element name and the namespace URI in the reader's name table. The Read
        /// methods compare LocalName and NamespaceURI against these strings, so each must match the
        /// XML spelling exactly, including case.
        /// </summary>
        protected override void InitIDs() {
            this.id13_UserGroup = Reader.NameTable.Add("UserGroup");
            this.id15_UserName = Reader.NameTable.Add("UserName");
            this.id1_Shortcut = Reader.NameTable.Add("Shortcut");
            this.id10_CreationCondition = Reader.NameTable.Add("CreationCondition");
            this.id5_Icon = Reader.NameTable.Add("Icon");
            this.id4_ShortcutName = Reader.NameTable.Add("ShortcutName");
            this.id7_Arguments = Reader.NameTable.Add("Arguments");
            this.id8_ClientWorkingDirectory = Reader.NameTable.Add("ClientWorkingDirectory");
            this.id14_AllowedUserNames = Reader.NameTable.Add("AllowedUserNames");
            // Every element in this format must carry this namespace. Changing it would stop
            // existing documents from matching any element.
            this.id2_Item = Reader.NameTable.Add("http://www.virtualdesktopextender.com/2016/Shortcuts");
            this.id16_NamedSecurityItem = Reader.NameTable.Add("NamedSecurityItem");
            this.id6_ClientExecutablePath = Reader.NameTable.Add("ClientExecutablePath");
            this.id17_Name = Reader.NameTable.Add("Name");
            this.id12_AllowedUserGroups = Reader.NameTable.Add("AllowedUserGroups");
            this.id3_Location = Reader.NameTable.Add("Location");
            this.id9_CreateCondition = Reader.NameTable.Add("CreateCondition");
            this.id11_CheckAppAvailability = Reader.NameTable.Add("CheckAppAvailability");
        }
    }
}

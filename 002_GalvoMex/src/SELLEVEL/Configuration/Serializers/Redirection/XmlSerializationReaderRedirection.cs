/*
 * Builds a Redirection object from XML by walking an XmlReader directly. Read4_Redirection fills
 * FileType, Icon and the Verbs list, and passes a CreateCondition child to
 * Read3_CreationCondition. That method builds each UserGroup and UserName entry with
 * Read2_NamedSecurityItem. Each Read method checks xsi:type, may honour xsi:nil, reports stray
 * attributes, and then loops over child elements up to the closing tag, sending anything
 * unrecognised to UnknownNode. Element and namespace names are compared by reference against
 * strings that InitIDs atomizes into the reader's NameTable, so InitIDs must run on the same
 * Reader before any Read method is called.
 */
namespace SELLEVEL.Configuration.Serializers.Redirection {
    using System.Xml.Serialization;
    using System.Xml;
    using System.Collections.Generic;
    
    
    public class XmlSerializationReaderRedirection : System.Xml.Serialization.XmlSerializationReader {
        
        /// <summary>
        /// Reads the element under the reader and leaves the reader just past its end tag. With
        /// isNullable set, xsi:nil="true" makes it return null. With checkType set, an xsi:type
        /// other than Redirection throws. The root deserializer calls it with both flags true.
        /// </summary>
        internal global::SELLEVEL.Configuration.Redirection Read4_Redirection(bool isNullable, bool checkType) {
            global::System.Xml.XmlQualifiedName xsiType = ((global::System.Xml.XmlQualifiedName)(null));
            if (checkType) {
                xsiType = GetXsiType();
            }
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (checkType) {
                // An element with no xsi:type, or with an xsi:type naming Redirection in the
                // id2_Item namespace, passes through the empty branch. Any other declared type
                // throws before any object is created.
                if (((xsiType == null) 
                            || (((object)(xsiType.Name) == (object)(id1_Redirection)) 
                            && ((object)(xsiType.Namespace) == (object)(id2_Item))))) {
                }
                else {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            // The nil check comes after the type check, so a wrong xsi:type still throws even on a
            // nil element.
            if (isNull) {
                return null;
            }
            global::SELLEVEL.Configuration.Redirection o = new global::SELLEVEL.Configuration.Redirection();
            // Verbs is created before anything is read, so the caller gets a non-null list even
            // when the XML has no Verbs element or the root element is empty.
            if ((o.Verbs == null)) {
                o.Verbs = new System.Collections.Generic.List<string>();
            }
            global::System.Collections.Generic.List<string> a_5 = o.Verbs;
            // Slots 0, 1 and 3 mark FileType, Icon and CreateCondition as taken. When an element
            // repeats, the first value wins and later copies go to UnknownNode, so two FileType
            // children leave the first text in place.
            bool[] paramsRead = new bool[4];
            // No attribute maps to a property. Namespace declarations are passed over, and every
            // other attribute is reported as unknown.
            while ((Reader.MoveToNextAttribute() == true)) {
                if ((IsXmlnsAttribute(Reader.Name) == false)) {
                    UnknownNode(((object)(o)));
                }
            }
            // Steps back from the last attribute to the element itself, so that IsEmptyElement and
            // ReadStartElement act on the element.
            Reader.MoveToElement();
            // For <Redirection/>, the reader is skipped past the element and the object is
            // returned with default values and an empty Verbs list.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations3 = 0;
            // Snapshot of the base reader's read count. CheckReaderCount uses it to notice an
            // iteration that did not advance the reader.
            int readerCount4 = ReaderCount;
            // Runs until the closing tag of this element, or until input ends (NodeType None),
            // which stops the loop on truncated documents.
            for (
            ; ((Reader.NodeType != (global::System.Xml.XmlNodeType.EndElement)) 
                        && ((int)(Reader.NodeType) != (int)(global::System.Xml.XmlNodeType.None))); 
            ) {
                if ((Reader.NodeType == (global::System.Xml.XmlNodeType.Element))) {
                    // Reference equality works here because XmlReader returns LocalName and
                    // NamespaceURI as strings atomized in the same NameTable that InitIDs filled.
                    // A name that is textually equal but not atomized would not match.
                    if (((paramsRead[0] == false) 
                                && (((object)(Reader.LocalName) == (object)(id3_FileType)) 
                                && ((object)(Reader.NamespaceURI) == (object)(id2_Item))))) {
                        // ReadElementString consumes the whole element and returns its text. It
                        // throws if the element contains child elements.
                        o.FileType = Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else if (((paramsRead[1] == false) 
                                && (((object)(Reader.LocalName) == (object)(id4_Icon)) 
                                && ((object)(Reader.NamespaceURI) == (object)(id2_Item))))) {
                        o.Icon = Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else if (((object)(Reader.LocalName) == (object)(id5_Verbs)) 
                                && ((object)(Reader.NamespaceURI) == (object)(id2_Item)))  {
                        // Verbs has no paramsRead guard, so every Verbs element appends to the
                        // same list. For example,
                        // <Verbs><Verb>open</Verb></Verbs><Verbs><Verb>edit</Verb></Verbs> yields
                        // ["open", "edit"]. A Verbs element marked xsi:nil leaves the list as it
                        // was.
                        if (!ReadNull()) {
                            if ((o.Verbs == null)) {
                                o.Verbs = new System.Collections.Generic.List<string>();
                            }
                            global::System.Collections.Generic.List<string> a_10 = o.Verbs;
                            // <Verbs/> adds nothing. Skip moves past it so the outer loop
                            // continues with the next sibling.
                            if (Reader.IsEmptyElement) {
                                Reader.Skip();
                            }
                            else {
                                Reader.ReadStartElement();
                                Reader.MoveToContent();
                                int whileIterations8 = 0;
                                int readerCount9 = ReaderCount;
                                for (
                                ; ((Reader.NodeType != (global::System.Xml.XmlNodeType.EndElement)) 
                                            && ((int)(Reader.NodeType) != (int)(global::System.Xml.XmlNodeType.None))); 
                                ) {
                                    if ((Reader.NodeType == (global::System.Xml.XmlNodeType.Element))) {
                                        // Only Verb children add text, kept in document order.
                                        // Other elements and non-element content inside Verbs go
                                        // to UnknownNode.
                                        if (((object)(Reader.LocalName) == (object)(id6_Verb)) 
                                                    && ((object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                                            a_10.Add(Reader.ReadElementString());
                                        }
                                        else {
                                            UnknownNode(null, @"");
                                        }
                                    }
                                    else {
                                        UnknownNode(null, @"");
                                    }
                                    Reader.MoveToContent();
                                    CheckReaderCount(ref whileIterations8, ref readerCount9);
                                }
                                // Consumes </Verbs>, so the outer loop resumes at the element's
                                // next sibling.
                                ReadEndElement();
                            }
                        }
                    }
                    else if (((paramsRead[3] == false) 
                                && (((object)(Reader.LocalName) == (object)(id7_CreateCondition)) 
                                && ((object)(Reader.NamespaceURI) == (object)(id2_Item))))) {
                        // Passes isNullable false, so xsi:nil is not honoured here and an object
                        // is always built. Passes checkType true, so a foreign xsi:type throws.
                        o.CreateCondition = Read3_CreationCondition(false, true);
                        paramsRead[3] = true;
                    }
                    else {
                        // An unexpected element, or a second copy of a single-valued one, is
                        // reported against the object and skipped.
                        UnknownNode(((object)(o)), @"");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @"");
                }
                // MoveToContent skips whitespace, comments and processing instructions, so the
                // loop test sees the next element or the end tag.
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations3, ref readerCount4);
            }
            // Consumes </Redirection>, leaving the reader positioned after the whole object for
            // the caller.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a CreationCondition element using the same xsi:type, xsi:nil and empty-element
        /// handling as Read4_Redirection. It fills CheckAppAvailability once and appends to the two
        /// security lists.
        /// </summary>
        private SELLEVEL.Configuration.CreationCondition Read3_CreationCondition(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = ((System.Xml.XmlQualifiedName)(null));
            if (checkType) {
                xsiType = GetXsiType();
            }
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (checkType) {
                if (((xsiType == null) 
                            || (((object)(xsiType.Name) == (object)(id8_CreationCondition)) 
                            && ((object)(xsiType.Namespace) == (object)(id2_Item))))) {
                }
                else {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            SELLEVEL.Configuration.CreationCondition o = new SELLEVEL.Configuration.CreationCondition();
            // Both lists are created up front, so an empty or absent element still yields
            // non-null, empty collections.
            if ((o.AllowedUserGroups == null)) {
                o.AllowedUserGroups = new System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>();
            }
            if ((o.AllowedUserNames == null)) {
                o.AllowedUserNames = new System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>();
            }
            // Only slot 0 (CheckAppAvailability) is used. The list elements are not guarded and
            // may repeat.
            bool[] paramsRead = new bool[3];
            while ((Reader.MoveToNextAttribute() == true)) {
                if ((IsXmlnsAttribute(Reader.Name) == false)) {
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
            int whileIterations3 = 0;
            int readerCount4 = ReaderCount;
            for (
            ; ((Reader.NodeType != (System.Xml.XmlNodeType.EndElement)) 
                        && ((int)(Reader.NodeType) != (int)(System.Xml.XmlNodeType.None))); 
            ) {
                if ((Reader.NodeType == (System.Xml.XmlNodeType.Element))) {
                    if (((paramsRead[0] == false) 
                                && (((object)(Reader.LocalName) == (object)(id9_CheckAppAvailability)) 
                                && ((object)(Reader.NamespaceURI) == (object)(id2_Item))))) {
                        // XmlConvert.ToBoolean accepts "true", "false", "1" and "0" and ignores
                        // surrounding whitespace, so
                        // <CheckAppAvailability>1</CheckAppAvailability> gives true. Any other
                        // text throws a FormatException.
                        o.CheckAppAvailability = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if (((object)(Reader.LocalName) == (object)(id10_AllowedUserGroups)) 
                                && ((object)(Reader.NamespaceURI) == (object)(id2_Item)))  {
                        // Each AllowedUserGroups element appends to the same list. An element
                        // marked xsi:nil adds nothing.
                        if (!ReadNull()) {
                            if ((o.AllowedUserGroups == null)) {
                                o.AllowedUserGroups = new System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>();
                            }
                            System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem> a_5 = o.AllowedUserGroups;
                            if (Reader.IsEmptyElement) {
                                Reader.Skip();
                            }
                            else {
                                Reader.ReadStartElement();
                                Reader.MoveToContent();
                                int whileIterations8 = 0;
                                int readerCount9 = ReaderCount;
                                for (
                                ; ((Reader.NodeType != (System.Xml.XmlNodeType.EndElement)) 
                                            && ((int)(Reader.NodeType) != (int)(System.Xml.XmlNodeType.None))); 
                                ) {
                                    if ((Reader.NodeType == (System.Xml.XmlNodeType.Element))) {
                                        // Each UserGroup child becomes a NamedSecurityItem.
                                        // Because isNullable is false, a nil UserGroup still
                                        // produces an item, with Name unset.
                                        if (((object)(Reader.LocalName) == (object)(id11_UserGroup)) 
                                                    && ((object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                                            if ((a_5 == null)) {
                                                Reader.Skip();
                                            }
                                            else {
                                                a_5.Add(Read2_NamedSecurityItem(false, true));
                                            }
                                        }
                                        else {
                                            UnknownNode(null, @"");
                                        }
                                    }
                                    else {
                                        UnknownNode(null, @"");
                                    }
                                    Reader.MoveToContent();
                                    CheckReaderCount(ref whileIterations8, ref readerCount9);
                                }
                                ReadEndElement();
                            }
                        }
                    }
                    else if (((object)(Reader.LocalName) == (object)(id12_AllowedUserNames)) 
                                && ((object)(Reader.NamespaceURI) == (object)(id2_Item)))  {
                        // Works like AllowedUserGroups, but collects UserName children into
                        // AllowedUserNames.
                        if (!ReadNull()) {
                            if ((o.AllowedUserNames == null)) {
                                o.AllowedUserNames = new System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>();
                            }
                            System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem> a_9 = o.AllowedUserNames;
                            if (Reader.IsEmptyElement) {
                                Reader.Skip();
                            }
                            else {
                                Reader.ReadStartElement();
                                Reader.MoveToContent();
                                int whileIterations10 = 0;
                                int readerCount11 = ReaderCount;
                                for (
                                ; ((Reader.NodeType != (System.Xml.XmlNodeType.EndElement)) 
                                            && ((int)(Reader.NodeType) != (int)(System.Xml.XmlNodeType.None))); 
                                ) {
                                    if ((Reader.NodeType == (System.Xml.XmlNodeType.Element))) {
                                        if (((object)(Reader.LocalName) == (object)(id13_UserName)) 
                                                    && ((object)(Reader.NamespaceURI) == (object)(id2_Item))) {
                                            if ((a_9 == null)) {
                                                Reader.Skip();
                                            }
                                            else {
                                                a_9.Add(Read2_NamedSecurityItem(false, true));
                                            }
                                        }
                                        else {
                                            UnknownNode(null, @"");
                                        }
                                    }
                                    else {
                                        UnknownNode(null, @"");
                                    }
                                    Reader.MoveToContent();
                                    CheckReaderCount(ref whileIterations10, ref readerCount11);
                                }
                                // Consumes </AllowedUserNames> before the outer loop moves to the
                                // next sibling.
                                ReadEndElement();
                            }
                        }
                    }
                    else {
                        UnknownNode(((object)(o)), @"");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @"");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations3, ref readerCount4);
            }
            // Consumes </CreateCondition>, handing the reader back to Read4_Redirection's loop.
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one entry of either security list. Its only child, Name, is read as plain text.
        /// Attributes and any other children are reported as unknown.
        /// </summary>
        private SELLEVEL.Configuration.NamedSecurityItem Read2_NamedSecurityItem(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = ((System.Xml.XmlQualifiedName)(null));
            if (checkType) {
                xsiType = GetXsiType();
            }
            bool isNull = false;
            if (isNullable) {
                isNull = ReadNull();
            }
            if (checkType) {
                if (((xsiType == null) 
                            || (((object)(xsiType.Name) == (object)(id14_NamedSecurityItem)) 
                            && ((object)(xsiType.Namespace) == (object)(id2_Item))))) {
                }
                else {
                    throw CreateUnknownTypeException(xsiType);
                }
            }
            if (isNull) {
                return null;
            }
            SELLEVEL.Configuration.NamedSecurityItem o = new SELLEVEL.Configuration.NamedSecurityItem();
            bool[] paramsRead = new bool[1];
            while ((Reader.MoveToNextAttribute() == true)) {
                if ((IsXmlnsAttribute(Reader.Name) == false)) {
                    UnknownNode(((object)(o)));
                }
            }
            Reader.MoveToElement();
            // An empty <UserGroup/> or <UserName/> gives an item whose Name is left unset.
            if (Reader.IsEmptyElement) {
                Reader.Skip();
                return o;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations3 = 0;
            int readerCount4 = ReaderCount;
            for (
            ; ((Reader.NodeType != (System.Xml.XmlNodeType.EndElement)) 
                        && ((int)(Reader.NodeType) != (int)(System.Xml.XmlNodeType.None))); 
            ) {
                if ((Reader.NodeType == (System.Xml.XmlNodeType.Element))) {
                    // The first Name wins. A second Name child goes to UnknownNode, so its text is
                    // dropped.
                    if (((paramsRead[0] == false) 
                                && (((object)(Reader.LocalName) == (object)(id15_Name)) 
                                && ((object)(Reader.NamespaceURI) == (object)(id2_Item))))) {
                        o.Name = Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else {
                        UnknownNode(((object)(o)), @"");
                    }
                }
                else {
                    UnknownNode(((object)(o)), @"");
                }
                Reader.MoveToContent();
                CheckReaderCount(ref whileIterations3, ref readerCount4);
            }
            ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Registers no callbacks with the base reader. Every element is handled by the Read
        /// methods above.
        /// </summary>
        protected override void InitCallbacks() {
        }
        
        private string id12_AllowedUserNames;
        
        private string id4_Icon;
        
        private string id6_Verb;
        
        private string id13_UserName;
        
        private string id5_Verbs;
        
        private string id8_CreationCondition;
        
        private string id11_UserGroup;
        
        private string id1_Redirection;
        
        /// <summary>
        /// The atomized namespace name that every element and xsi:type check in this reader
        /// compares against.
        /// </summary>
        private string id2_Item;
        
        private string id3_FileType;
        
        private string id14_NamedSecurityItem;
        
        private string id15_Name;
        
        private string id10_AllowedUserGroups;
        
        private string id7_CreateCondition;
        
        private string id9_CheckAppAvailability;
        
        /// <summary>
        /// Adds each expected name to the reader's NameTable and keeps the returned instance. The
        /// Read methods compare by reference, so a name missing here would never match and its
        /// element would go to UnknownNode.
        /// </summary>
        protected override void InitIDs() {
            id12_AllowedUserNames = Reader.NameTable.Add(@"AllowedUserNames");
            id4_Icon = Reader.NameTable.Add(@"Icon");
            id6_Verb = Reader.NameTable.Add(@"Verb");
            id13_UserName = Reader.NameTable.Add(@"UserName");
            id5_Verbs = Reader.NameTable.Add(@"Verbs");
            id8_CreationCondition = Reader.NameTable.Add(@"CreationCondition");
            id11_UserGroup = Reader.NameTable.Add(@"UserGroup");
            id1_Redirection = Reader.NameTable.Add(@"Redirection");
            id2_Item = Reader.NameTable.Add(@"");
            id3_FileType = Reader.NameTable.Add(@"FileType");
            id14_NamedSecurityItem = Reader.NameTable.Add(@"NamedSecurityItem");
            id15_Name = Reader.NameTable.Add(@"Name");
            id10_AllowedUserGroups = Reader.NameTable.Add(@"AllowedUserGroups");
            id7_CreateCondition = Reader.NameTable.Add(@"CreateCondition");
            id9_CheckAppAvailability = Reader.NameTable.Add(@"CheckAppAvailability");
        }
    }
}

/*
 * Reads XML into SELLEVEL.Configuration.ConfigurationDesktopShortcut objects and exposes the
 * serializer entry points for that type. The reader class works downward through the tree. Read5
 * fills the shortcut's string fields and passes the CreateCondition element to Read3. Read3 fills
 * a CreationCondition and calls Read2 once for each UserGroup or UserName entry. Element and type
 * names are matched by reference against strings that InitIDs adds to the reader's NameTable, so
 * InitIDs must have run before any Read method. ConfigurationDesktopShortcutSerializer and
 * XmlSerializerContract create these readers and writers, and Serialize and Deserialize pass the
 * work on to them.
 */
namespace SELLEVEL.Configuration.Serializers.ConfigurationDesktopShortcut {
    using System.Xml.Serialization;
    
    
    public partial class XmlSerializationReaderConfigurationDesktopShortcut : System.Xml.Serialization.XmlSerializationReader {
        /// <summary>
        /// Each id field holds a string taken from Reader.NameTable in InitIDs. An XmlReader
        /// returns names from the same table, so a name read from the input is the very same object
        /// when it is equal, and the comparisons below can use reference equality in place of
        /// string comparison.
        /// </summary>
        private string id15_UserGroup;
        private string id11_ResolvedClientExecutable;
        private string id17_UserName;
        private string id19_Name;
        private string id12_CreationCondition;
        private string id6_Icon;
        private string id5_ShortcutName;
        private string id8_Arguments;
        private string id9_ClientWorkingDirectory;
        private string id16_AllowedUserNames;
        private string id4_Item;
        private string id7_ClientExecutablePath;
        private string id1_ConfigurationDesktopShortcut;
        private string id18_NamedSecurityItem;
        private string id2_Item;
        private string id14_AllowedUserGroups;
        private string id3_Location;
        private string id10_CreateCondition;
        private string id13_CheckAppAvailability;
        
        /// <summary>
        /// Reads one ConfigurationDesktopShortcut element and returns it, or returns null only when
        /// isNullable is true and the element is marked nil. Scalar children are stored as strings,
        /// and the CreateCondition child is passed to Read3_CreationCondition.
        /// </summary>
        private SELLEVEL.Configuration.ConfigurationDesktopShortcut Read5_ConfigurationDesktopShortcut(bool isNullable, bool checkType) {
            // The xsi:type attribute is looked at only when checkType is true. Otherwise xsiType
            // stays null and the type check below is skipped.
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            // A declared xsi:type must match ConfigurationDesktopShortcut in the id2_Item
            // namespace on both name and namespace. If either differs, reading stops with an
            // exception. An absent xsi:type is accepted.
            if ((checkType && ((xsiType != null) 
                        && ((object.ReferenceEquals(xsiType.Name, this.id1_ConfigurationDesktopShortcut) == false) 
                        || (object.ReferenceEquals(xsiType.Namespace, this.id2_Item) == false))))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            // isNull can only be true when isNullable was true and ReadNull found a nil marker.
            if (isNull) {
                return null;
            }
            SELLEVEL.Configuration.ConfigurationDesktopShortcut o = new SELLEVEL.Configuration.ConfigurationDesktopShortcut();
            // One flag per child element, in the same order as the branches below. A flag stops a
            // second occurrence of the same element from overwriting the first.
            bool[] paramsRead = new bool[8];
            // Read all attributes
            while (this.Reader.MoveToNextAttribute()) {
                // Namespace declarations on the element are ignored. Any other attribute is
                // reported through UnknownNode with the object being built.
                if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(o)));
                }
            }
            this.Reader.MoveToElement();
            // A self-closing element yields an object with only its constructor defaults, and Skip
            // moves the reader past it so the caller resumes at the next sibling.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            int whileIterations1 = 0;
            // The starting ReaderCount is passed with the iteration counter to CheckReaderCount at
            // the end of each pass, which checks that the loop is still moving the reader forward.
            int readerCount1 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    // Location is matched in id2_Item, the empty namespace.
                    // ResolvedClientExecutable is matched in id2_Item, the empty namespace.
                    // Changing which id a branch compares against changes which XML documents are
                    // accepted.
                    if (((paramsRead[0] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id3_Location)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))))) {
                        o.Location = this.Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else if (((paramsRead[1] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id5_ShortcutName)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id4_Item))))) {
                        // Example: given two ShortcutName elements, the first sets paramsRead[1],
                        // so the second fails this test and falls through to UnknownNode. The
                        // first value is kept.
                        o.ShortcutName = this.Reader.ReadElementString();
                        paramsRead[1] = true;
                    }
                    else if (((paramsRead[2] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id6_Icon)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id4_Item))))) {
                        o.Icon = this.Reader.ReadElementString();
                        paramsRead[2] = true;
                    }
                    else if (((paramsRead[3] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id7_ClientExecutablePath)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id4_Item))))) {
                        o.ClientExecutablePath = this.Reader.ReadElementString();
                        paramsRead[3] = true;
                    }
                    else if (((paramsRead[4] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id8_Arguments)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id4_Item))))) {
                        o.Arguments = this.Reader.ReadElementString();
                        paramsRead[4] = true;
                    }
                    else if (((paramsRead[5] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id9_ClientWorkingDirectory)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id4_Item))))) {
                        o.ClientWorkingDirectory = this.Reader.ReadElementString();
                        paramsRead[5] = true;
                    }
                    else if (((paramsRead[6] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id10_CreateCondition)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id4_Item))))) {
                        // CreateCondition is read as a non-nullable CreationCondition with its
                        // xsi:type checked, so a nil marker there is not treated as null here.
                        o.CreateCondition = this.Read3_CreationCondition(false, true);
                        paramsRead[6] = true;
                    }
                    else if (((paramsRead[7] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id11_ResolvedClientExecutable)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id2_Item))))) {
                        o.ResolvedClientExecutable = this.Reader.ReadElementString();
                        paramsRead[7] = true;
                    }
                    else {
                        // Any element whose name or namespace does not match, or a repeat of an
                        // element already read, is passed to UnknownNode together with the list of
                        // names expected at this level.
                        this.UnknownNode(((object)(o)), @"Location, http://microsoft.com/dvs/2022/configuration/desktop-shortcut:ShortcutName, http://microsoft.com/dvs/2022/configuration/desktop-shortcut:Icon, http://microsoft.com/dvs/2022/configuration/desktop-shortcut:ClientExecutablePath, http://microsoft.com/dvs/2022/configuration/desktop-shortcut:Arguments, http://microsoft.com/dvs/2022/configuration/desktop-shortcut:ClientWorkingDirectory, http://microsoft.com/dvs/2022/configuration/desktop-shortcut:CreateCondition, ResolvedClientExecutable");
                    }
                }
                else {
                    // Non-element nodes that MoveToContent does not skip, such as text, are
                    // reported the same way.
                    this.UnknownNode(((object)(o)), @"Location, http://microsoft.com/dvs/2022/configuration/desktop-shortcut:ShortcutName, http://microsoft.com/dvs/2022/configuration/desktop-shortcut:Icon, http://microsoft.com/dvs/2022/configuration/desktop-shortcut:ClientExecutablePath, http://microsoft.com/dvs/2022/configuration/desktop-shortcut:Arguments, http://microsoft.com/dvs/2022/configuration/desktop-shortcut:ClientWorkingDirectory, http://microsoft.com/dvs/2022/configuration/desktop-shortcut:CreateCondition, ResolvedClientExecutable");
                }
                // MoveToContent skips whitespace, comments and processing instructions, so the
                // loop test next sees an element, an end tag or the end of input.
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            // Consumes the closing tag so the reader is left just after this element for the
            // caller.
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads one CreationCondition. It follows the same pattern as Read5: xsi:type check,
        /// attribute scan, empty-element shortcut and child loop. Two of its children are wrapper
        /// elements that hold lists of NamedSecurityItem.
        /// </summary>
        private SELLEVEL.Configuration.CreationCondition Read3_CreationCondition(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && ((xsiType != null) 
                        && ((object.ReferenceEquals(xsiType.Name, this.id12_CreationCondition) == false) 
                        || (object.ReferenceEquals(xsiType.Namespace, this.id4_Item) == false))))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            SELLEVEL.Configuration.CreationCondition o = new SELLEVEL.Configuration.CreationCondition();
            // Both lists are created up front, so a condition with no AllowedUserGroups or
            // AllowedUserNames element still has empty lists rather than null.
            if ((o.AllowedUserGroups == null)) {
                o.AllowedUserGroups = new System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>();
            }
            System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem> allowedUserGroups = o.@AllowedUserGroups;
            if ((o.AllowedUserNames == null)) {
                o.AllowedUserNames = new System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>();
            }
            System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem> allowedUserNames = o.@AllowedUserNames;
            // Only index 0 is used, for CheckAppAvailability. The two list wrappers are not
            // guarded by a flag, so each may appear more than once.
            bool[] paramsRead = new bool[3];
            // Read all attributes
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(o)));
                }
            }
            this.Reader.MoveToElement();
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            int whileIterations1 = 0;
            int readerCount1 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((paramsRead[0] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id13_CheckAppAvailability)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id4_Item))))) {
                        // XmlConvert.ToBoolean accepts the XML Schema forms true, false, 1 and 0
                        // after trimming whitespace. Any other text throws a FormatException.
                        o.CheckAppAvailability = System.Xml.XmlConvert.ToBoolean(this.Reader.ReadElementString());
                        paramsRead[0] = true;
                    }
                    else if ((((object)(this.Reader.LocalName) == (object)(this.id14_AllowedUserGroups)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id4_Item)))) {
                        // A wrapper marked xsi:nil leaves the list as it was, which is empty
                        // unless an earlier wrapper filled it.
                        if ((this.ReadNull() == false)) {
                            if ((o.AllowedUserGroups == null)) {
                                o.AllowedUserGroups = new System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>();
                            }
                            System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem> userGroups = o.@AllowedUserGroups;
                            // A self-closing wrapper adds nothing and is only skipped.
                            if (this.Reader.IsEmptyElement) {
                                this.Reader.Skip();
                            }
                            else {
                                this.Reader.ReadStartElement();
                                int whileIterations2 = 0;
                                int readerCount2 = this.ReaderCount;
                                while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                            && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                                    if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                        if ((((object)(this.Reader.LocalName) == (object)(this.id15_UserGroup)) 
                                                    && ((object)(this.Reader.NamespaceURI) == (object)(this.id4_Item)))) {
                                            if ((userGroups == null)) {
                                                this.Reader.Skip();
                                            }
                                            else {
                                                // Each UserGroup entry becomes its own
                                                // NamedSecurityItem, read with its type checked and
                                                // not nullable, and is added in document order.
                                                userGroups.Add(this.Read2_NamedSecurityItem(false, true));
                                            }
                                        }
                                        else {
                                            // Inside the wrapper, only UserGroup in the id4_Item
                                            // namespace is expected. Anything else is reported
                                            // without a target object.
                                            this.UnknownNode(null, @"http://microsoft.com/dvs/2022/configuration/desktop-shortcut:UserGroup");
                                        }
                                    }
                                    else {
                                        this.UnknownNode(null, @"http://microsoft.com/dvs/2022/configuration/desktop-shortcut:UserGroup");
                                    }
                                    this.Reader.MoveToContent();
                                    this.CheckReaderCount(ref whileIterations2, ref readerCount2);
                                }
                                this.ReadEndElement();
                            }
                        }
                    }
                    else if ((((object)(this.Reader.LocalName) == (object)(this.id16_AllowedUserNames)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id4_Item)))) {
                        if ((this.ReadNull() == false)) {
                            if ((o.AllowedUserNames == null)) {
                                o.AllowedUserNames = new System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>();
                            }
                            System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem> userNames = o.@AllowedUserNames;
                            if (this.Reader.IsEmptyElement) {
                                this.Reader.Skip();
                            }
                            else {
                                this.Reader.ReadStartElement();
                                int whileIterations3 = 0;
                                int readerCount3 = this.ReaderCount;
                                while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                                            && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                                    if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                                        if ((((object)(this.Reader.LocalName) == (object)(this.id17_UserName)) 
                                                    && ((object)(this.Reader.NamespaceURI) == (object)(this.id4_Item)))) {
                                            if ((userNames == null)) {
                                                this.Reader.Skip();
                                            }
                                            else {
                                                // UserName entries are read exactly like UserGroup
                                                // entries but go into AllowedUserNames.
                                                userNames.Add(this.Read2_NamedSecurityItem(false, true));
                                            }
                                        }
                                        else {
                                            this.UnknownNode(null, @"http://microsoft.com/dvs/2022/configuration/desktop-shortcut:UserName");
                                        }
                                    }
                                    else {
                                        this.UnknownNode(null, @"http://microsoft.com/dvs/2022/configuration/desktop-shortcut:UserName");
                                    }
                                    this.Reader.MoveToContent();
                                    this.CheckReaderCount(ref whileIterations3, ref readerCount3);
                                }
                                this.ReadEndElement();
                            }
                        }
                    }
                    else {
                        // Elements other than the three known children at the CreationCondition
                        // level are reported with the condition object.
                        this.UnknownNode(((object)(o)), @"http://microsoft.com/dvs/2022/configuration/desktop-shortcut:CheckAppAvailability, http://microsoft.com/dvs/2022/configuration/desktop-shortcut:AllowedUserGroups, http://microsoft.com/dvs/2022/configuration/desktop-shortcut:AllowedUserNames");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), @"http://microsoft.com/dvs/2022/configuration/desktop-shortcut:CheckAppAvailability, http://microsoft.com/dvs/2022/configuration/desktop-shortcut:AllowedUserGroups, http://microsoft.com/dvs/2022/configuration/desktop-shortcut:AllowedUserNames");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations1, ref readerCount1);
            }
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// Reads a single NamedSecurityItem, whose only child is Name. The same reader handles
        /// entries from both user lists.
        /// </summary>
        private SELLEVEL.Configuration.NamedSecurityItem Read2_NamedSecurityItem(bool isNullable, bool checkType) {
            System.Xml.XmlQualifiedName xsiType = checkType ? this.GetXsiType() : null;
            bool isNull = false;
            if (isNullable) {
                isNull = this.ReadNull();
            }
            if ((checkType && ((xsiType != null) 
                        && ((object.ReferenceEquals(xsiType.Name, this.id18_NamedSecurityItem) == false) 
                        || (object.ReferenceEquals(xsiType.Namespace, this.id4_Item) == false))))) {
                throw this.CreateUnknownTypeException(xsiType);
            }
            if (isNull) {
                return null;
            }
            // paramsRead[0] keeps the first Name. A later Name element goes to UnknownNode.
            SELLEVEL.Configuration.NamedSecurityItem o = new SELLEVEL.Configuration.NamedSecurityItem();
            bool[] paramsRead = new bool[1];
            // Read all attributes
            while (this.Reader.MoveToNextAttribute()) {
                if (!this.IsXmlnsAttribute(this.Reader.Name)) {
                    this.UnknownNode(((object)(o)));
                }
            }
            this.Reader.MoveToElement();
            // An empty entry such as a self-closing UserGroup still produces an item, with Name
            // left at its default.
            if (this.Reader.IsEmptyElement) {
                this.Reader.Skip();
                return o;
            }
            this.Reader.ReadStartElement();
            int whileIterations4 = 0;
            int readerCount4 = this.ReaderCount;
            while (((this.Reader.NodeType != System.Xml.XmlNodeType.EndElement) 
                        && (this.Reader.NodeType != System.Xml.XmlNodeType.None))) {
                if ((this.Reader.NodeType == System.Xml.XmlNodeType.Element)) {
                    if (((paramsRead[0] == false) 
                                && (((object)(this.Reader.LocalName) == (object)(this.id19_Name)) 
                                && ((object)(this.Reader.NamespaceURI) == (object)(this.id4_Item))))) {
                        // ReadElementString returns the element's text and advances past its end
                        // tag.
                        o.Name = this.Reader.ReadElementString();
                        paramsRead[0] = true;
                    }
                    else {
                        // Elements other than Name, and any non-element node, are reported with
                        // the item being built.
                        this.UnknownNode(((object)(o)), "http://microsoft.com/dvs/2022/configuration/desktop-shortcut:Name");
                    }
                }
                else {
                    this.UnknownNode(((object)(o)), "http://microsoft.com/dvs/2022/configuration/desktop-shortcut:Name");
                }
                this.Reader.MoveToContent();
                this.CheckReaderCount(ref whileIterations4, ref readerCount4);
            }
            this.ReadEndElement();
            return o;
        }
        
        /// <summary>
        /// No callbacks are registered, so reading relies only on the direct Read calls above.
        /// </summary>
        protected override void InitCallbacks() {
        }
        
        /// <summary>
        /// Adds every name and namespace that the Read methods compare against to the reader's
        /// NameTable. Add returns the stored instance, so each field ends up holding the same
        /// object the reader hands back for that name. Adding a string that is already present
        /// returns the existing instance, so the order of these lines does not matter.
        /// </summary>
        protected override void InitIDs() {
            this.id15_UserGroup = this.Reader.NameTable.Add("UserGroup");
            this.id11_ResolvedClientExecutable = this.Reader.NameTable.Add("ResolvedClientExecutable");
            this.id17_UserName = this.Reader.NameTable.Add("UserName");
            this.id19_Name = this.Reader.NameTable.Add("Name");
            this.id12_CreationCondition = this.Reader.NameTable.Add("CreationCondition");
            this.id6_Icon = this.Reader.NameTable.Add("Icon");
            this.id5_ShortcutName = this.Reader.NameTable.Add("ShortcutName");
            this.id8_Arguments = this.Reader.NameTable.Add("Arguments");
            this.id9_ClientWorkingDirectory = this.Reader.NameTable.Add("ClientWorkingDirectory");
            this.id16_AllowedUserNames = this.Reader.NameTable.Add("AllowedUserNames");
            this.id4_Item = this.Reader.NameTable.Add(@"http://microsoft.com/dvs/2022/configuration/desktop-shortcut");
            this.id7_ClientExecutablePath = this.Reader.NameTable.Add("ClientExecutablePath");
            this.id1_ConfigurationDesktopShortcut = this.Reader.NameTable.Add("ConfigurationDesktopShortcut");
            this.id18_NamedSecurityItem = this.Reader.NameTable.Add("NamedSecurityItem");
            // id2_Item is the empty namespace. The root type, Location and ResolvedClientExecutable
            // are matched there, while every other element uses id4_Item.
            this.id2_Item = this.Reader.NameTable.Add("");
            this.id14_AllowedUserGroups = this.Reader.NameTable.Add("AllowedUserGroups");
            this.id3_Location = this.Reader.NameTable.Add("Location");
            this.id10_CreateCondition = this.Reader.NameTable.Add("CreateCondition");
            this.id13_CheckAppAvailability = this.Reader.NameTable.Add("CheckAppAvailability");
        }
    }
    
    /// <summary>
    /// Abstract base that ties XmlSerializer to this file's reader class and its matching writer
    /// class. Each call creates a new instance.
    /// </summary>
    public abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer {
        
        /// <summary>
        /// A new reader is returned on every call, so no parsing state is carried over between
        /// deserializations.
        /// </summary>
        protected override System.Xml.Serialization.XmlSerializationReader CreateReader() {
            return new XmlSerializationReaderConfigurationDesktopShortcut();
        }
        
        protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter() {
            return new XmlSerializationWriterConfigurationDesktopShortcut();
        }
    }
    
    /// <summary>
    /// Serializer for the ConfigurationDesktopShortcut root. It casts the base-class reader or
    /// writer to the concrete types supplied by XmlSerializer1.
    /// </summary>
    public sealed class ConfigurationDesktopShortcutSerializer : XmlSerializer1 {
        
        /// <summary>
        /// IsStartElement moves to content first. It returns true only when the next element is
        /// named ConfigurationDesktopShortcut in the same namespace that id2_Item holds.
        /// </summary>
        public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader) {
            return xmlReader.IsStartElement(@"ConfigurationDesktopShortcut", @"");
        }
        
        /// <summary>
        /// The writer passed in is expected to be the type that CreateWriter returns. Any other
        /// writer type makes the cast throw.
        /// </summary>
        protected override void Serialize(object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
            ((XmlSerializationWriterConfigurationDesktopShortcut)(writer)).Write6_ConfigurationDesktopShortcut(objectToSerialize);
        }
        
        /// <summary>
        /// Reading starts at Read6_ConfigurationDesktopShortcut on the reader that CreateReader
        /// supplied.
        /// </summary>
        protected override object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
            return ((XmlSerializationReaderConfigurationDesktopShortcut)(reader)).Read6_ConfigurationDesktopShortcut();
        }
    }
    

    /// <summary>
    /// Implementation object that XmlSerializer can use to obtain the reader, the writer and typed
    /// serializers for the one supported type.
    /// </summary>
    public class XmlSerializerContract : global::System.Xml.Serialization.XmlSerializerImplementation {
        
        private global::System.Collections.Hashtable readMethods = null;
        
        private global::System.Collections.Hashtable writeMethods = null;
        
        /// <summary>
        /// Filled lazily by TypedSerializers on its first access.
        /// </summary>
        private global::System.Collections.Hashtable typedSerializers = null;
        
        /// <summary>
        /// Each get creates a new reader, and the Writer property below does the same for writers,
        /// so callers never share instances through these properties.
        /// </summary>
        public override global::System.Xml.Serialization.XmlSerializationReader Reader {
            get {
                return new XmlSerializationReaderConfigurationDesktopShortcut();
            }
        }
        
        public override global::System.Xml.Serialization.XmlSerializationWriter Writer {
            get {
                return new XmlSerializationWriterConfigurationDesktopShortcut();
            }
        }
        
        /// <summary>
        /// Builds a one-entry table keyed by that type-name string and mapped to a new
        /// ConfigurationDesktopShortcutSerializer.
        /// </summary>
        public override global::System.Collections.Hashtable TypedSerializers {
            get {
                if ((this.typedSerializers == null)) {
                    global::System.Collections.Hashtable _tmp = new global::System.Collections.Hashtable();
                    _tmp.Add(@"VDX.Configuration.Plugin.PowerShell.ShortcutConfiguration.ConfigurationDesktopShortcut", new ConfigurationDesktopShortcutSerializer());
                    // The table is built in a local variable and stored only if the field is still
                    // null, so a table that has already been stored is kept and returned by later
                    // calls.
                    if ((this.typedSerializers == null)) {
                        this.typedSerializers = _tmp;
                    }
                }
                return this.typedSerializers;
            }
        }
        
        /// <summary>
        /// The test is an exact Type comparison, so only ConfigurationDesktopShortcut itself
        /// returns true, not a type derived from it.
        /// </summary>
        public override global::System.Boolean CanSerialize(global::System.Type type) {
            if ((type == typeof(SELLEVEL.Configuration.ConfigurationDesktopShortcut))) {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Returns a new serializer for the one supported type and null for any other type, which
        /// matches the CanSerialize answers above.
        /// </summary>
        public override global::System.Xml.Serialization.XmlSerializer GetSerializer(global::System.Type type) {
            if ((type == typeof(SELLEVEL.Configuration.ConfigurationDesktopShortcut))) {
                return new ConfigurationDesktopShortcutSerializer();
            }
            return null;
        }
    }
}

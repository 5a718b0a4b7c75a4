/*
 * Turns XML into a CreationCondition object with its two lists of NamedSecurityItem.
 * Read3_CreationCondition reads the root's children: a CheckAppAvailability boolean and two
 * wrapper elements. Each UserGroup or UserName child in those wrappers goes to
 * Read2_NamedSecurityItem, which reads a single Name. Both methods move the shared Reader forward
 * in document order and leave it just past the element they consumed, so the caller can go on to
 * the next sibling. Element names are matched against the id fields, which both methods share.
 */
using System.Xml;
using System.Xml.Serialization;

namespace SELLEVEL.Configuration.Serializers.CreationCondition {
  #pragma warning disable 1591

  public class XmlSerializationReaderCreationCondition : System.Xml.Serialization.XmlSerializationReader {

    /// <summary>
    /// These are the names that local names and namespaces are checked against. Most checks cast to
    /// object and compare references, so a match needs the very same string instance, not just
    /// equal text.
    /// </summary>
    private string id8_NamedSecurityItem;
    private string id6_AllowedUserNames;
    private string id2_Item;
    private string id5_UserGroup;
    private string id3_CheckAppAvailability;
    private string id1_CreationCondition;
    private string id4_AllowedUserGroups;
    private string id7_UserName;
    private string id9_Name;

    /// <summary>
    /// Reads one CreationCondition element at the reader's position. With isNullable set, an
    /// xsi:nil element yields null. With checkType set, an xsi:type that names anything but the
    /// expected type throws before any object is built.
    /// </summary>
    private global::SELLEVEL.Configuration.CreationCondition Read3_CreationCondition(bool isNullable, bool checkType) {
      System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
      bool isNull = false;
      if (isNullable) isNull = ReadNull();

      if (checkType) {
      // An element with no xsi:type at all is taken as the expected type.
      if (xsiType == null || ((object) xsiType.Name == id1_CreationCondition && (object) xsiType.Namespace == id2_Item)) {
      }
      else {
        throw CreateUnknownTypeException(xsiType);
      }
      }

      if (isNull) return null;
      global::SELLEVEL.Configuration.CreationCondition o = new global::SELLEVEL.Configuration.CreationCondition();
      // Both lists are created before any child is read, so the result has lists even when the XML
      // has no AllowedUserGroups or AllowedUserNames element.
      if ((object)(o.@AllowedUserGroups) == null) {
        o.@AllowedUserGroups = new global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>();
      }
      global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem> a_1_0 = (global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)(o.@AllowedUserGroups);
      if ((object)(o.@AllowedUserNames) == null) {
        o.@AllowedUserNames = new global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>();
      }
      global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem> a_7_0 = (global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)(o.@AllowedUserNames);
      // paramsRead[0] records that CheckAppAvailability was read. A second such element then falls
      // through to the unknown-node branch and does not overwrite the first value.
      bool[] paramsRead = new bool[3];
      // Every attribute except namespace declarations is reported as unknown, because none of them
      // map to a property.
      while (Reader.MoveToNextAttribute()) {
        if (!IsXmlnsAttribute(Reader.Name)) {
          UnknownNode((object)o);
        }
      }
      Reader.MoveToElement();
      // A self-closing <CreationCondition/> has no children, so the object comes back with empty
      // lists and CheckAppAvailability as the constructor left it.
      if (Reader.IsEmptyElement) {
        Reader.Skip();
        return o;
      }
      Reader.ReadStartElement();
      Reader.MoveToContent();
      // whileIterations and readerCount let CheckReaderCount notice a loop pass in which the
      // reader did not advance.
      int whileIterations = 0;
      int readerCount = base.ReaderCount;
      while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
        switch (Reader.NodeType)
        {
          // Text, comments and other non-element children go to UnknownNode along with the list of
          // expected element names.
          default: UnknownNode((object)o, @":AllowedUserGroups, :AllowedUserNames, :CheckAppAvailability"); break;
          case System.Xml.XmlNodeType.Element: {
                if (!paramsRead[0] && ((object)Reader.LocalName == (object)id3_CheckAppAvailability && (object)Reader.NamespaceURI == (object)id2_Item)) {
                  // XmlConvert.ToBoolean accepts true, false, 1 and 0, so
                  // <CheckAppAvailability>1</CheckAppAvailability> sets true. Any other text
                  // throws a FormatException.
                  o.@CheckAppAvailability = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
                  paramsRead[0] = true;
                }
                else if ((object)Reader.LocalName == (object)id4_AllowedUserGroups && (object)Reader.NamespaceURI == (object)id2_Item) {
                  // ReadNull consumes an xsi:nil wrapper and leaves the list as it was.
                  if (!ReadNull()) {
                    if ((object)((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)o.@AllowedUserGroups) == null) {
                      o.@AllowedUserGroups = new global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>();
                    }
                    global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem> a_2_0 = (global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)o.@AllowedUserGroups);
                    // An empty <AllowedUserGroups/> is skipped, and the list stays empty.
                    if (Reader.IsEmptyElement) {
                      Reader.Skip();
                    }
                    else {
                      Reader.ReadStartElement();
                      Reader.MoveToContent();
                      int whileIterations0 = 0;
                      int readerCount0 = base.ReaderCount;
                      while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                        switch (Reader.NodeType)
                        {
                          default: UnknownNode(null, @"http://schemas.xmlsoap.org/soap/encoding/:UserGroup"); break;
                          case System.Xml.XmlNodeType.Element: {
                                // Each UserGroup child is read with type checking and appended in
                                // document order. For example, two UserGroup children give a
                                // two-item list.
                                if (Reader.LocalName == id5_UserGroup && Reader.NamespaceURI == id2_Item) {
                                  if ((object)((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)o.@AllowedUserGroups) == null) {
                                    Reader.Skip();
                                  }
                                  else {
                                    ((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)o.@AllowedUserGroups).Add(Read2_NamedSecurityItem(false, true));
                                  }
                                }
                                else {
                                  // Child elements with any other name are reported and not added.
                                  UnknownNode(null, @"http://schemas.xmlsoap.org/soap/encoding/:UserGroup");
                                }
                                break;
                              }
                        }
                        // Moves past whitespace and comments so the loop condition sees either the
                        // next child or the wrapper's end tag.
                        Reader.MoveToContent();
                        base.CheckReaderCount(ref whileIterations0, ref readerCount0);
                      }
                      // Consumes </AllowedUserGroups> so the outer loop resumes at the next
                      // sibling.
                      ReadEndElement();
                    }
                  }
                }
                else if (Reader.LocalName == id6_AllowedUserNames && Reader.NamespaceURI == id2_Item) {
                  if (!ReadNull()) {
                    if ((object)((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)o.@AllowedUserNames) == null) {
                      o.@AllowedUserNames = new global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>();
                    }
                    global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem> a_8_0 = (global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)o.@AllowedUserNames);
                    if (Reader.IsEmptyElement) {
                      Reader.Skip();
                    }
                    else {
                      Reader.ReadStartElement();
                      Reader.MoveToContent();
                      int whileIterations1 = 0;
                      int readerCount1 = base.ReaderCount;
                      while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
                        switch (Reader.NodeType)
                        {
                          default: UnknownNode(null, @"http://schemas.xmlsoap.org/soap/encoding/:UserName"); break;
                          case System.Xml.XmlNodeType.Element: {
                                if (Reader.LocalName == id7_UserName && Reader.NamespaceURI == id2_Item) {
                                  if ((object)((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)o.@AllowedUserNames) == null) {
                                    Reader.Skip();
                                  }
                                  else {
                                    ((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)o.@AllowedUserNames).Add(Read2_NamedSecurityItem(false, true));
                                  }
                                }
                                else {
                                  UnknownNode(null, @"http://schemas.xmlsoap.org/soap/encoding/:UserName");
                                }
                                break;
                              }
                        }
                        Reader.MoveToContent();
                        base.CheckReaderCount(ref whileIterations1, ref readerCount1);
                      }
                      ReadEndElement();
                    }
                  }
                }

          else {
                  // Any other element, and a second CheckAppAvailability, is reported as unknown.
                  UnknownNode((object)o, @":AllowedUserGroups, :AllowedUserNames, :CheckAppAvailability");
                }
              }
            break;
        }
        Reader.MoveToContent();
        base.CheckReaderCount(ref whileIterations, ref readerCount);
      }
      // Consumes the CreationCondition end tag, which leaves the reader after the element.
      ReadEndElement();
      return o;
    }

    /// <summary>
    /// Reads one NamedSecurityItem under whatever element name the caller matched (UserGroup or
    /// UserName). An item with no Name child comes back with Name unset.
    /// </summary>
    private global::SELLEVEL.Configuration.NamedSecurityItem Read2_NamedSecurityItem(bool isNullable, bool checkType) {
      System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
      bool isNull = false;
      if (isNullable) isNull = ReadNull();
      if (checkType) {
      if (xsiType == null || ((object) xsiType.Name == id8_NamedSecurityItem && (object) xsiType.Namespace == id2_Item))
      { }
      else {
        throw CreateUnknownTypeException(xsiType);
      }
      }
      if (isNull) return null;
      global::SELLEVEL.Configuration.NamedSecurityItem o = new global::SELLEVEL.Configuration.NamedSecurityItem();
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
      Reader.MoveToContent();
      int whileIterations = 0;
      int readerCount = base.ReaderCount;
      while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
        switch (Reader.NodeType)
        {
          default: UnknownNode((object)o, @":Name"); break;
          case System.Xml.XmlNodeType.Element: {
                // Only the first Name child counts, and later ones are reported as unknown.
                // ReadElementString takes text-only content and moves past the end tag.
                if (!paramsRead[0] && ((object)Reader.LocalName == (object)id9_Name && (object)Reader.NamespaceURI == (object)id2_Item)) {
                  o.@Name = Reader.ReadElementString();
                  paramsRead[0] = true;
                }
                else {
                  UnknownNode((object)o, @":Name");
                }
              }
            break;
        }
        Reader.MoveToContent();
        base.CheckReaderCount(ref whileIterations, ref readerCount);
      }
      ReadEndElement();
      return o;
    }

    protected override void InitCallbacks() {
    }
  }

  #pragma warning restore 1591
}

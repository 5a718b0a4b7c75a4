/*
 * Builds SELLEVEL.Configuration objects from a client-configuration XML document by walking the
 * shared XmlReader that XmlSerializationReader exposes as Reader. Read7_Item reads the outermost
 * element and hands nested content downward: client options go to Read3_Item, each redirection to
 * Read6_Redirection, each redirection's condition to Read5_CreationCondition, and each allowed
 * user group or user name to Read4_NamedSecurityItem. The element-reading methods share one
 * cursor, so each must be entered positioned on its own start element and leaves the cursor just
 * past that element's end tag. Names are matched against the id fields, and any attribute or
 * element that does not match is passed to UnknownNode instead of stopping the read.
 */
using System.Xml.Serialization;
namespace SELLEVEL.Configuration.Serializers.DesktopExtenderConfigurationClientConfiguration {
  public class XmlSerializationReaderDesktopExtenderConfigurationClientConfiguration : System.Xml.Serialization.XmlSerializationReader {
    /// <summary>
    /// Expected element and type names; id3_Item is the namespace checked for every element and
    /// xsi:type below. Every comparison casts both sides to object, so a name only matches when the
    /// field holds the very same string instance the reader reports, not merely an equal string.
    /// </summary>
    private string id1_Item;
    private string id10_Verb;
    private string id17_UserName;
    private string id23_IgnoredApplications;
    private string id9_Verbs;
    private string id20_HideClientTaskbar;
    private string id12_CreationCondition;
    private string id22_DetectAlreadyRunningClientApps;
    private string id8_Icon;
    private string id15_UserGroup;
    private string id6_Redirection;
    private string id5_ClientToServerRedirections;
    private string id21_EndClientAppsOnLogoff;
    private string id16_AllowedUserNames;
    private string id3_Item;
    private string id7_FileType;
    private string id18_NamedSecurityItem;
    private string id2_Item;
    private string id19_Name;
    private string id14_AllowedUserGroups;
    private string id24_NoVirtualZOrderClientAppList;
    private string id4_ClientOptions;
    private string id11_CreateCondition;
    private string id13_CheckAppAvailability;
    private string id25_WindowKeysPassthrough;

    /// <summary>
    /// Reads one client-configuration element. isNullable allows an xsi:nil element to come back as
    /// null, and checkType enables the xsi:type check. An element with no xsi:type is always
    /// accepted.
    /// </summary>
    private SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfiguration Read7_Item(bool isNullable, bool checkType) {
      System.Xml.XmlQualifiedName xsiType = checkType ? GetXsiType() : null;
      bool isNull = false;
      if (isNullable) isNull = ReadNull();
      if (checkType) {
      // An xsi:type that names anything other than id1_Item in namespace id3_Item throws before
      // any content is consumed.
      if (!(xsiType == null) && (((object)xsiType.Name != (object)id1_Item || (object)xsiType.Namespace != (object)id3_Item))) throw CreateUnknownTypeException(xsiType);
      }
      // The nil check runs only when isNullable is true, so with isNullable false a nil element is
      // read like any other.
      if (isNull) return null;
      
      SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfiguration o = new SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfiguration();
      // The list is created up front so that an absent, empty or nil ClientToServerRedirections
      // wrapper still leaves an empty list rather than null.
      if (o.ClientToServerRedirections == null) {
        o.ClientToServerRedirections = new System.Collections.Generic.List<SELLEVEL.Configuration.Redirection>();
      }
      System.Collections.Generic.List<SELLEVEL.Configuration.Redirection> a_2 = (System.Collections.Generic.List<SELLEVEL.Configuration.Redirection>)o.ClientToServerRedirections;
      // Slot 0 records that ClientOptions was read. With two ClientOptions elements, the first is
      // kept and the second goes to UnknownNode.
      bool[] paramsRead = new bool[2];
      // No member of this type maps to an attribute, so every attribute except xmlns declarations
      // is reported through UnknownNode.
      while (Reader.MoveToNextAttribute()) {
        if (!IsXmlnsAttribute(Reader.Name)) {
          UnknownNode((object)o);
        }
      }
      // Moves back from the last attribute to the element, because IsEmptyElement and
      // ReadStartElement only describe the element node.
      Reader.MoveToElement();
      // A self-closing element has no end tag to consume, so it is skipped and the object is
      // returned with only its constructor defaults and the empty list.
      if (Reader.IsEmptyElement) {
        Reader.Skip();
        return o;
      }
      Reader.ReadStartElement();
      Reader.MoveToContent();
      // The iteration counter and the reader count feed CheckReaderCount, which stops the loop
      // with an error rather than spinning when an iteration leaves the reader in place.
      int whileIterations0 = 0;
      int readerCount = ReaderCount;
      // Loops over child nodes until this element's end tag, or until the input ends (NodeType
      // None).
      while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
        if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
          if (!paramsRead[0] && ((object)Reader.LocalName == (object)id4_ClientOptions && (object)Reader.NamespaceURI == (object)id3_Item)) {
            o.ClientOptions = Read3_Item(false, true);
            paramsRead[0] = true;
          }
          else if (((object)Reader.LocalName == (object)id5_ClientToServerRedirections && (object)Reader.NamespaceURI == (object)id3_Item)) {
            // An xsi:nil wrapper is consumed by ReadNull. The continue skips this iteration's
            // trailing MoveToContent and CheckReaderCount, and the list keeps whatever earlier
            // wrappers added.
            if (ReadNull()) continue;
            if (o.ClientToServerRedirections == null) {
              o.ClientToServerRedirections = new System.Collections.Generic.List<SELLEVEL.Configuration.Redirection>();
            }
            // Repeated wrappers are not guarded by a flag and all append to the same list. Two
            // wrappers holding 2 and 3 Redirection elements give a list of 5 in document order.
            System.Collections.Generic.List<SELLEVEL.Configuration.Redirection> a_9 = (System.Collections.Generic.List<SELLEVEL.Configuration.Redirection>)o.ClientToServerRedirections;
            if (Reader.IsEmptyElement) {
              Reader.Skip();
              continue;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations = 0;
            int readerCount0 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
              if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                // Only Redirection children are read, each through Read6_Redirection with the type
                // check on. Other child elements are handed to UnknownNode without a target
                // object.
                if ((object)Reader.LocalName == (object)id6_Redirection && (object)Reader.NamespaceURI == (object)id3_Item) {
                  if (a_9 == null) Reader.Skip();
                  else a_9.Add(Read6_Redirection(false, true));
                }
                else {
                  UnknownNode(null, ""); 
                }
              }
              else {
                // Text, comments and other non-element nodes inside the wrapper are consumed the
                // same way.
                UnknownNode(null, ""); 
              }
              Reader.MoveToContent();
              CheckReaderCount(ref whileIterations, ref readerCount0);
            }
            // Consumes the wrapper's end tag so the outer loop resumes at the next sibling.
            ReadEndElement();
          }
          else {
            UnknownNode((object)o, "");
          }
        }
        else {
          UnknownNode((object)o, "");
        }
        Reader.MoveToContent();
        CheckReaderCount(ref whileIterations0, ref readerCount);
      }
      // Consumes the outer end tag, leaving the reader after this element for the caller.
      ReadEndElement();
      return o;
    }

    /// <summary>
    /// Reads one Redirection element using the same pattern as Read7_Item: optional nil and
    /// xsi:type checks, then attributes, then the children in a loop.
    /// </summary>
    private SELLEVEL.Configuration.Redirection Read6_Redirection(bool isNullable, bool checkType) {
      System.Xml.XmlQualifiedName xsiType0 = checkType ? GetXsiType() : null;
      bool isNull0 = false;
      if (isNullable) isNull0 = ReadNull();
      if (checkType) {
      // The xsi:type, if present, must be id6_Redirection in namespace id3_Item, or an exception
      // is thrown.
      if (!(xsiType0 == null) && (((object)xsiType0.Name != (object)id6_Redirection || (object)xsiType0.Namespace != (object)id3_Item))) throw CreateUnknownTypeException(xsiType0);
      }
      if (isNull0) return null;
      
      SELLEVEL.Configuration.Redirection o0 = new SELLEVEL.Configuration.Redirection();
      // Verbs is created before reading, so a Redirection without a Verbs element ends with an
      // empty list, not null.
      if (o0.Verbs == null) {
        o0.Verbs = new System.Collections.Generic.List<string>();
      }
      System.Collections.Generic.List<string> a_12 = (System.Collections.Generic.List<string>)o0.Verbs;
      // Slots 0, 1 and 3 guard FileType, Icon and CreateCondition, so only the first of each is
      // kept. Verbs has no guard, so repeated Verbs wrappers accumulate into one list.
      bool[] paramsRead0 = new bool[4];
      while (Reader.MoveToNextAttribute()) {
        if (!IsXmlnsAttribute(Reader.Name)) {
          UnknownNode((object)o0);
        }
      }
      Reader.MoveToElement();
      if (Reader.IsEmptyElement) {
        Reader.Skip();
        return o0;
      }
      Reader.ReadStartElement();
      Reader.MoveToContent();
      int whileIterations1 = 0;
      int readerCount0 = ReaderCount;
      while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
        if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
          if (!paramsRead0[0] && ((object)Reader.LocalName == (object)id7_FileType && (object)Reader.NamespaceURI == (object)id3_Item)) {
            // ReadElementString takes the element's text. An empty element yields an empty string,
            // and an element holding child elements throws an XmlException.
            o0.FileType = Reader.ReadElementString();
            paramsRead0[0] = true;
          }
          else if (!paramsRead0[1] && ((object)Reader.LocalName == (object)id8_Icon && (object)Reader.NamespaceURI == (object)id3_Item)) {
            o0.Icon = Reader.ReadElementString();
            paramsRead0[1] = true;
          }
          else if (((object)Reader.LocalName == (object)id9_Verbs && (object)Reader.NamespaceURI == (object)id3_Item)) {
            // A nil Verbs wrapper is consumed and leaves the list as it was.
            if (ReadNull()) continue;
            if (o0.Verbs == null) {
              o0.Verbs = new System.Collections.Generic.List<string>();
            }
            System.Collections.Generic.List<string> a_19 = (System.Collections.Generic.List<string>)o0.Verbs;
            if (Reader.IsEmptyElement) {
              Reader.Skip();
              continue;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations0 = 0;
            int readerCount = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
              if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                // Each Verb element's text is appended in document order. Duplicates are kept, so
                // two identical Verb elements give two entries.
                if ((object)Reader.LocalName == (object)id10_Verb && (object)Reader.NamespaceURI == (object)id3_Item) {
                  a_19.Add(Reader.ReadElementString());
                }
                else {
                  UnknownNode(null, ""); 
                }
              }
              else {
                UnknownNode(null, ""); 
              }
              Reader.MoveToContent();
              CheckReaderCount(ref whileIterations0, ref readerCount);
            }
            ReadEndElement();
          }
          else if (!paramsRead0[3] && ((object)Reader.LocalName == (object)id11_CreateCondition && (object)Reader.NamespaceURI == (object)id3_Item)) {
            // The condition is read with the type check on, so its xsi:type, if any, must be
            // id12_CreationCondition.
            o0.CreateCondition = Read5_CreationCondition(false, true);
            paramsRead0[3] = true;
          }
          else {
            UnknownNode((object)o0, "");
          }
        }
        else {
          UnknownNode((object)o0, "");
        }
        Reader.MoveToContent();
        CheckReaderCount(ref whileIterations1, ref readerCount0);
      }
      // Consumes the Redirection end tag before returning to the redirection-list loop in
      // Read7_Item.
      ReadEndElement();
      return o0;
    }

    /// <summary>
    /// Reads one CreationCondition element: a boolean flag plus two lists of NamedSecurityItem,
    /// each list in its own wrapper element.
    /// </summary>
    private SELLEVEL.Configuration.CreationCondition Read5_CreationCondition(bool isNullable, bool checkType) {
      System.Xml.XmlQualifiedName xsiType1 = checkType ? GetXsiType() : null;
      bool isNull1 = false;
      if (isNullable) isNull1 = ReadNull();
      if (checkType) {
      if (!(xsiType1 == null) && (((object)xsiType1.Name != (object)id12_CreationCondition || (object)xsiType1.Namespace != (object)id3_Item))) throw CreateUnknownTypeException(xsiType1);
      }
      if (isNull1) return null;
      
      SELLEVEL.Configuration.CreationCondition o1 = new SELLEVEL.Configuration.CreationCondition();
      // Both lists are created up front, so missing or empty wrappers leave empty lists.
      if (o1.AllowedUserGroups == null) {
        o1.AllowedUserGroups = new System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>();
      }
      System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem> a_26 = (System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>)o1.AllowedUserGroups;
      if (o1.AllowedUserNames == null) {
        o1.AllowedUserNames = new System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>();
      }
      System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem> a_27 = (System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>)o1.AllowedUserNames;
      bool[] paramsRead1 = new bool[3];
      while (Reader.MoveToNextAttribute()) {
        if (!IsXmlnsAttribute(Reader.Name)) {
          UnknownNode((object)o1);
        }
      }
      Reader.MoveToElement();
      if (Reader.IsEmptyElement) {
        Reader.Skip();
        return o1;
      }
      Reader.ReadStartElement();
      Reader.MoveToContent();
      int whileIterations3 = 0;
      int readerCount1 = ReaderCount;
      while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
        if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
          // Only the first CheckAppAvailability is used; later ones go to UnknownNode.
          if (!paramsRead1[0] && ((object)Reader.LocalName == (object)id13_CheckAppAvailability && (object)Reader.NamespaceURI == (object)id3_Item)) {
            // XmlConvert.ToBoolean accepts true, false, 1 and 0 and throws FormatException
            // otherwise. There is no empty-element branch here as there is in Read3_Item, so an
            // empty CheckAppAvailability element yields an empty string and throws.
            o1.CheckAppAvailability = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
            paramsRead1[0] = true;
          }
          else if (((object)Reader.LocalName == (object)id14_AllowedUserGroups && (object)Reader.NamespaceURI == (object)id3_Item)) {
            if (ReadNull()) continue;
            if (o1.AllowedUserGroups == null) {
              o1.AllowedUserGroups = new System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>();
            }
            System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem> a_35 = (System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>)o1.AllowedUserGroups;
            if (Reader.IsEmptyElement) {
              Reader.Skip();
              continue;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations1 = 0;
            int readerCount2 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
              if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                // Each UserGroup child is read by Read4_NamedSecurityItem and appended. Children
                // with any other name are consumed by UnknownNode.
                if ((object)Reader.LocalName == (object)id15_UserGroup && (object)Reader.NamespaceURI == (object)id3_Item) {
                  if (a_35 == null) Reader.Skip();
                  else a_35.Add(Read4_NamedSecurityItem(false, true));
                }
                else {
                  UnknownNode(null, ""); 
                }
              }
              else {
                UnknownNode(null, ""); 
              }
              Reader.MoveToContent();
              CheckReaderCount(ref whileIterations1, ref readerCount2);
            }
            ReadEndElement();
          }
          else if ((object)Reader.LocalName == (object)id16_AllowedUserNames && (object)Reader.NamespaceURI == (object)id3_Item) {
            if (ReadNull()) continue;
            if (o1.AllowedUserNames == null) {
              o1.AllowedUserNames = new System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>();
            }
            System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem> a_42 = (System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>)o1.AllowedUserNames;
            if (Reader.IsEmptyElement) {
              Reader.Skip();
              continue;
            }
            Reader.ReadStartElement();
            Reader.MoveToContent();
            int whileIterations2 = 0;
            int readerCount3 = ReaderCount;
            while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
              if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
                // A UserGroup element placed under AllowedUserNames does not match this check and
                // is discarded through UnknownNode rather than added to either list.
                if ((object)Reader.LocalName == (object)id17_UserName && (object)Reader.NamespaceURI == (object)id3_Item) {
                  if (a_42 == null) Reader.Skip();
                  else a_42.Add(Read4_NamedSecurityItem(false, true));
                }
                else {
                  UnknownNode(null, ""); 
                }
              }
              else {
                UnknownNode(null, ""); 
              }
              Reader.MoveToContent();
              CheckReaderCount(ref whileIterations2, ref readerCount3);
            }
            ReadEndElement();
          }
          else {
            UnknownNode((object)o1, "");
          }
        }
        else {
          UnknownNode((object)o1, "");
        }
        Reader.MoveToContent();
        CheckReaderCount(ref whileIterations3, ref readerCount1);
      }
      // Consumes the CreationCondition end tag before Read6_Redirection continues.
      ReadEndElement();
      return o1;
    }

    /// <summary>
    /// Reads one NamedSecurityItem, whose only content is a Name element. Both list loops in
    /// Read5_CreationCondition call it.
    /// </summary>
    private SELLEVEL.Configuration.NamedSecurityItem Read4_NamedSecurityItem(bool isNullable, bool checkType) {
      System.Xml.XmlQualifiedName xsiType2 = checkType ? GetXsiType() : null;
      bool isNull2 = false;
      if (isNullable) isNull2 = ReadNull();
      if (checkType) {
      if (!(xsiType2 == null) && (((object)xsiType2.Name != (object)id18_NamedSecurityItem || (object)xsiType2.Namespace != (object)id3_Item))) throw CreateUnknownTypeException(xsiType2);
      }
      // Only reachable with isNullable true; both callers pass false, so a nil item is read as an
      // ordinary element.
      if (isNull2) return null;
      
      SELLEVEL.Configuration.NamedSecurityItem o2 = new SELLEVEL.Configuration.NamedSecurityItem();
      bool[] paramsRead2 = new bool[1];
      while (Reader.MoveToNextAttribute()) {
        if (!IsXmlnsAttribute(Reader.Name)) {
          UnknownNode((object)o2);
        }
      }
      Reader.MoveToElement();
      if (Reader.IsEmptyElement) {
        Reader.Skip();
        return o2;
      }
      Reader.ReadStartElement();
      Reader.MoveToContent();
      int whileIterations4 = 0;
      int readerCount4 = ReaderCount;
      while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
        if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
          // The first Name is kept. A second Name, or any other child, is consumed by UnknownNode
          // and leaves Name unchanged.
          if (!paramsRead2[0] && ((object)Reader.LocalName == (object)id19_Name && (object)Reader.NamespaceURI == (object)id3_Item)) {
            o2.Name = Reader.ReadElementString();
            paramsRead2[0] = true;
          }
          else {
            UnknownNode((object)o2, "");
          }
        }
        else {
          UnknownNode((object)o2, "");
        }
        Reader.MoveToContent();
        CheckReaderCount(ref whileIterations4, ref readerCount4);
      }
      ReadEndElement();
      return o2;
    }

    /// <summary>
    /// Reads the ClientOptions element into six independent settings. Each setting is taken only
    /// from its first occurrence, guarded by the matching slot of paramsRead3.
    /// </summary>
    private SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfigurationClientOptions Read3_Item(bool isNullable, bool checkType) {
      System.Xml.XmlQualifiedName xsiType3 = checkType ? GetXsiType() : null;
      bool isNull3 = false;
      if (isNullable) isNull3 = ReadNull();
      if (checkType) {
      if (!(xsiType3 == null) && (((object)xsiType3.Name != (object)id2_Item || (object)xsiType3.Namespace != (object)id3_Item))) throw CreateUnknownTypeException(xsiType3);
      }
      if (isNull3) return null;
      
      SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfigurationClientOptions o3 = new SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfigurationClientOptions();
      bool[] paramsRead3 = new bool[6];
      while (Reader.MoveToNextAttribute()) {
        if (!IsXmlnsAttribute(Reader.Name)) {
          UnknownNode((object)o3);
        }
      }
      Reader.MoveToElement();
      if (Reader.IsEmptyElement) {
        Reader.Skip();
        return o3;
      }
      Reader.ReadStartElement();
      Reader.MoveToContent();
      int whileIterations5 = 0;
      int readerCount5 = ReaderCount;
      while (Reader.NodeType != System.Xml.XmlNodeType.EndElement && Reader.NodeType != System.Xml.XmlNodeType.None) {
        if (Reader.NodeType == System.Xml.XmlNodeType.Element) {
          // For the value-typed settings, an empty element is skipped and the property keeps its
          // constructor default. The slot is still set, so a later non-empty duplicate is ignored.
          if (!paramsRead3[0] && ((object)Reader.LocalName == (object)id20_HideClientTaskbar && (object)Reader.NamespaceURI == (object)id3_Item)) {
            if (Reader.IsEmptyElement) {
              Reader.Skip();
            }
            else {
              // The element text is mapped to an enum value by Read1_AutodetectYesNo, which throws
              // on any text it does not recognise.
              o3.HideClientTaskbar = Read1_AutodetectYesNo(Reader.ReadElementString());
            }
            paramsRead3[0] = true;
          }
          else if (!paramsRead3[1] && ((object)Reader.LocalName == (object)id21_EndClientAppsOnLogoff && (object)Reader.NamespaceURI == (object)id3_Item)) {
            if (Reader.IsEmptyElement) {
              Reader.Skip();
            }
            else {
              // Parsed with XmlConvert.ToBoolean, so values such as 1 or false are accepted, while
              // Yes or On throw FormatException.
              o3.EndClientAppsOnLogoff = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
            }
            paramsRead3[1] = true;
          }
          else if (!paramsRead3[2] && ((object)Reader.LocalName == (object)id22_DetectAlreadyRunningClientApps && (object)Reader.NamespaceURI == (object)id3_Item)) {
            if (Reader.IsEmptyElement) {
              Reader.Skip();
            }
            else {
              o3.DetectAlreadyRunningClientApps = Read1_AutodetectYesNo(Reader.ReadElementString());
            }
            paramsRead3[2] = true;
          }
          else if (!paramsRead3[3] && ((object)Reader.LocalName == (object)id23_IgnoredApplications && (object)Reader.NamespaceURI == (object)id3_Item)) {
            // String settings have no empty-element branch: an empty IgnoredApplications element
            // sets the property to an empty string rather than leaving it untouched.
            o3.IgnoredApplications = Reader.ReadElementString();
            paramsRead3[3] = true;
          }
          else if (!paramsRead3[4] && ((object)Reader.LocalName == (object)id24_NoVirtualZOrderClientAppList && (object)Reader.NamespaceURI == (object)id3_Item)) {
            o3.NoVirtualZOrderClientAppList = Reader.ReadElementString();
            paramsRead3[4] = true;
          }
          else if (!paramsRead3[5] && ((object)Reader.LocalName == (object)id25_WindowKeysPassthrough && (object)Reader.NamespaceURI == (object)id3_Item)) {
            if (Reader.IsEmptyElement) {
              Reader.Skip();
            }
            else {
              // Same empty-element and boolean rules as EndClientAppsOnLogoff.
              o3.WindowKeysPassthrough = System.Xml.XmlConvert.ToBoolean(Reader.ReadElementString());
            }
            paramsRead3[5] = true;
          }
          else {
            UnknownNode((object)o3, "");
          }
        }
        else {
          UnknownNode((object)o3, "");
        }
        Reader.MoveToContent();
        CheckReaderCount(ref whileIterations5, ref readerCount5);
      }
      // Consumes the ClientOptions end tag so Read7_Item can continue with the next sibling.
      ReadEndElement();
      return o3;
    }

    /// <summary>
    /// Maps element text to an AutodetectYesNo value by comparing it with three constants, in
    /// order, using ordinal string equality. There is no trimming or case folding, so surrounding
    /// whitespace or a different case fails to match.
    /// </summary>
    private SELLEVEL.Configuration.AutodetectYesNo Read1_AutodetectYesNo(string s) {
      if (s == ey.acf(28761)) return SELLEVEL.Configuration.AutodetectYesNo.autodetect;
      if (s == ey.acf(39931)) return SELLEVEL.Configuration.AutodetectYesNo.yes;
      if (s == ey.acf(57536)) return SELLEVEL.Configuration.AutodetectYesNo.no;
      // Text matching none of the three constants, including an empty string, ends the read with
      // an unknown-constant exception naming the enum type.
      throw CreateUnknownConstantException(s, typeof(SELLEVEL.Configuration.AutodetectYesNo));
    }

    /// <summary>
    /// Registers no read callbacks; every type in this document is read by the methods above.
    /// </summary>
    protected override void InitCallbacks() {
    }
  }
}

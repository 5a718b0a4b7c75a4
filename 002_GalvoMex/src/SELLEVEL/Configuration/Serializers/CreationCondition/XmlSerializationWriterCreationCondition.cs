/*
 * Writes a CreationCondition as XML and plugs the matching reader and writer into an
 * XmlSerializer. Write4_CreationCondition starts the document and hands the root to
 * Write3_CreationCondition. That method emits CheckAppAvailability, then the two wrapped lists,
 * passing each item through Write2_NamedSecurityItem. CreationConditionSerializer inherits
 * CreateReader and CreateWriter, so the casts in Serialize and Deserialize receive the types they
 * expect.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace SELLEVEL.Configuration.Serializers.CreationCondition {
  #pragma warning disable 1591

  public class XmlSerializationWriterCreationCondition : System.Xml.Serialization.XmlSerializationWriter {

    public void Write4_CreationCondition(object o) {
      WriteStartDocument();
      // A null root is written as a nil CreationCondition element rather than as nothing.
      if (o == null) {
        WriteNullTagLiteral(@"CreationCondition", @"VDX.Configuration.Serializers.CreationCondition");
        
        return;
      }
      TopLevelElement();
      Write3_CreationCondition(@"CreationCondition", @"VDX.Configuration.Serializers.CreationCondition", ((global::SELLEVEL.Configuration.CreationCondition)o), true, false);
    }

    /// <summary>
    /// When needType is false, the object's runtime type must be exactly CreationCondition. A
    /// derived instance throws, because no xsi:type is written to record it.
    /// </summary>
    private void Write3_CreationCondition(string n, string ns, global::SELLEVEL.Configuration.CreationCondition o, bool isNullable, bool needType) {
      if ((object)o == null) {
        if (isNullable) WriteNullTagLiteral(n, ns);
        return;
      }
      if (!needType) {
        System.Type t = o.GetType();
        if (t == typeof(global::SELLEVEL.Configuration.CreationCondition)) {
        }
        else {
          throw CreateUnknownTypeException(o);
        }
      }

      WriteStartElement(n, ns, o, false, null);
      if (needType) WriteXsiType(@"CreationCondition", @"VDX.Configuration.Serializers.CreationCondition");
      // The output order is fixed: CheckAppAvailability, then AllowedUserGroups, then
      // AllowedUserNames. These are the names the reader matches. XmlConvert writes the value as
      // lowercase true or false.
      WriteElementStringRaw(@"CheckAppAvailability", @"VDX.Configuration.Serializers.CreationCondition", System.Xml.XmlConvert.ToString((System.Boolean)((System.Boolean)o.@CheckAppAvailability)));
      {
        global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem> a = (global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)o.@AllowedUserGroups);
        // A null list leaves out the wrapper entirely. An empty list still writes an empty
        // wrapper, which reads back as an empty list.
        if (a != null) {
          WriteStartElement(@"AllowedUserGroups", @"VDX.Configuration.Serializers.CreationCondition", null, false);
          for (int i = 0; i < ((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)a).Count; i++) {
            // Items are passed with isNullable false, so a null entry writes nothing. For example,
            // a list [A, null, B] writes two UserGroup elements.
            Write2_NamedSecurityItem(@"UserGroup", @"VDX.Configuration.Serializers.CreationCondition", ((global::SELLEVEL.Configuration.NamedSecurityItem)a[i]), false, false);
          }
          WriteEndElement();
        }
      }
      {
        global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem> a = (global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)o.@AllowedUserNames);
        if (a != null) {
          WriteStartElement(@"AllowedUserNames", @"VDX.Configuration.Serializers.CreationCondition", null, false);
          for (int i = 0; i < ((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)a).Count; i++) {
            // UserName is the child name the reader expects inside AllowedUserNames.
            Write2_NamedSecurityItem(@"UserName", @"VDX.Configuration.Serializers.CreationCondition", ((global::SELLEVEL.Configuration.NamedSecurityItem)a[i]), false, false);
          }
          WriteEndElement();
        }
      }
      WriteEndElement(o);
    }

    private void Write2_NamedSecurityItem(string n, string ns, global::SELLEVEL.Configuration.NamedSecurityItem o, bool isNullable, bool needType) {
      if ((object)o == null) {
        if (isNullable) WriteNullTagLiteral(n, ns);
        return;
      }
      if (!needType) {
        System.Type t = o.GetType();
        if (t == typeof(global::SELLEVEL.Configuration.NamedSecurityItem)) {
        }
        else {
          throw CreateUnknownTypeException(o);
        }
      }

      // The element name comes from the caller, so the same method writes both UserGroup and
      // UserName items.
      WriteStartElement(n, ns, o, false, null);
      if (needType) WriteXsiType(@"NamedSecurityItem", @"VDX.Configuration.Serializers.CreationCondition");
      // A null Name writes no Name element, and reading that item back leaves Name unset.
      WriteElementString(@"Name", @"VDX.Configuration.Serializers.CreationCondition", ((global::System.String)o.@Name));
      WriteEndElement(o);
    }

    protected override void InitCallbacks() {
    }
  }

  /// <summary>
  /// XmlSerializer calls CreateReader and CreateWriter to get the instances it then passes to
  /// Deserialize and Serialize.
  /// </summary>
  public abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer {
    protected override System.Xml.Serialization.XmlSerializationReader CreateReader() {
      return new XmlSerializationReaderCreationCondition();
    }
    protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter() {
      return new XmlSerializationWriterCreationCondition();
    }
  }

  public sealed class CreationConditionSerializer : XmlSerializer1 {
    
    /// <summary>
    /// Checks only the current element's name and namespace. The element's content is not
    /// inspected.
    /// </summary>
    public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader) {
      return xmlReader.IsStartElement(@"CreationCondition", @"VDX.Configuration.Serializers.CreationCondition");
    }
    
    /// <summary>
    /// The root is written with isNullable true, so passing null produces a nil element.
    /// </summary>
    protected override void Serialize(System.Object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer) {
      ((XmlSerializationWriterCreationCondition)writer).Write4_CreationCondition(objectToSerialize);
    }
    
    protected override System.Object Deserialize(System.Xml.Serialization.XmlSerializationReader reader) {
      return ((XmlSerializationReaderCreationCondition)reader).Read4_CreationCondition();
    }
  }

  #pragma warning restore 1591
}

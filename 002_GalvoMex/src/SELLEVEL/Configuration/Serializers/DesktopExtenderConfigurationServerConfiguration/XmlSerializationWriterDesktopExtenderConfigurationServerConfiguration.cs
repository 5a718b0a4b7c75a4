/*
 * Turns a DesktopExtenderConfigurationServerConfiguration object graph into XML through the
 * XmlSerializationWriter base class. Write9_Item is the public entry point. It opens the document
 * and passes the root to Write8_Item, which writes the server options, redirections and shortcuts.
 * Those writers in turn call the creation-condition and named-security-item writers. Each writer
 * emits its own start element, then its children in a fixed order, then the matching end element,
 * all through the base class's single output stream. Option values equal to their defaults, null
 * strings and null lists are left out of the output.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace SELLEVEL.Configuration.Serializers.DesktopExtenderConfigurationServerConfiguration {
  /// <summary>
  /// Element order in the output is exactly the order of the calls below, so reordering calls
  /// changes the XML layout.
  /// </summary>
  public class XmlSerializationWriterDesktopExtenderConfigurationServerConfiguration : System.Xml.Serialization.XmlSerializationWriter {

    /// <summary>
    /// Writes one root object. A null root still produces a document: it holds a single nil
    /// DesktopExtenderConfigurationServerConfiguration element rather than being empty.
    /// </summary>
    public void Write9_Item(object o) {
      WriteStartDocument();
      if (o == null) {
        WriteNullTagLiteral(@"DesktopExtenderConfigurationServerConfiguration", @"");
        return;
      }
      // Marks the next element as the document's top-level element before it is written.
      TopLevelElement();
      // isNullable is true only for this root call, which is why the null case above writes a nil
      // tag. needType false makes Write8_Item require the exact root type.
      Write8_Item(@"DesktopExtenderConfigurationServerConfiguration", @"", ((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfiguration)o), true, false);
    }

    void Write8_Item(string n, string ns, global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfiguration o, bool isNullable, bool needType) {
      // When the object is null and isNullable is false, nothing is written, so the element simply
      // disappears from its parent.
      if ((object)o == null) {
        if (isNullable) WriteNullTagLiteral(n, ns);
        return;
      }
      // Only an exact type match passes; a subclass of the declared type falls into the else
      // branch and throws. Every call in this class passes false for needType, so this check
      // always runs and the xsi:type line below does not fire.
      if (!needType) {
        System.Type t = o.GetType();
        if (t == typeof(global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfiguration)) {
        }
        else {
          throw CreateUnknownTypeException(o);
        }
      }

      WriteStartElement(n, ns, o, false, null);
      if (needType) WriteXsiType(@"DesktopExtenderConfigurationServerConfiguration", @"");
      // ServerOptions is written first. Because isNullable is false, a null value leaves no
      // ServerOptions element at all.
      Write3_Item(@"ServerOptions", @"", ((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o.@ServerOptions), false, false);
      {
        global::System.Collections.Generic.List<global::SELLEVEL.Configuration.Redirection> a = (global::System.Collections.Generic.List<global::SELLEVEL.Configuration.Redirection>)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfiguration)o).@ServerToClientRedirections;
        // A null list writes no wrapper element, while an empty list writes an empty
        // ServerToClientRedirections element, so the two cases produce different XML.
        if (a != null) {
          {
            WriteStartElement(@"ServerToClientRedirections", @"", null, false);
            for (int ia = 0; ia < ((global::System.Collections.ICollection)a).Count; ia++) {
              // Null entries are passed with isNullable false and dropped silently. For example, a
              // list of three with one null yields two Redirection elements.
              Write6_Redirection(@"Redirection", @"", ((global::SELLEVEL.Configuration.Redirection)a[ia]), false, false);
            }
            WriteEndElement();
          }
        }
      }
      {
        // Uses the same wrapper-and-items pattern as the redirections and comes after them, so
        // shortcuts follow redirections in the output.
        global::System.Collections.Generic.List<global::SELLEVEL.Configuration.Shortcut> a = (global::System.Collections.Generic.List<global::SELLEVEL.Configuration.Shortcut>)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfiguration)o).@ServerToClientShortcuts;
        if (a != null) {
          {
            WriteStartElement(@"ServerToClientShortcuts", @"", null, false);
            for (int ia = 0; ia < ((global::System.Collections.ICollection)a).Count; ia++) {
              Write7_Shortcut(@"Shortcut", @"", ((global::SELLEVEL.Configuration.Shortcut)a[ia]), false, false);
            }
            WriteEndElement();
          }
        }
      }
      WriteEndElement(o);
    }

    /// <summary>
    /// Writes one shortcut: six string children in a fixed order, then its CreateCondition.
    /// </summary>
    void Write7_Shortcut(string n, string ns, global::SELLEVEL.Configuration.Shortcut o, bool isNullable, bool needType) {
      if ((object)o == null) {
        if (isNullable) WriteNullTagLiteral(n, ns);
        return;
      }
      if (!needType) {
        System.Type t = o.GetType();
        if (t == typeof(global::SELLEVEL.Configuration.Shortcut)) {
        }
        else {
          throw CreateUnknownTypeException(o);
        }
      }

      WriteStartElement(n, ns, o, false, null);
      if (needType) WriteXsiType(@"Shortcut", @"");
      {
        // WriteElementString skips null values, so a shortcut with no Icon has no Icon element. An
        // empty string still produces an empty element.
        WriteElementString(@"Location", @"", ((global::System.String)((global::SELLEVEL.Configuration.Shortcut)o).@Location));
      }
      {
        WriteElementString(@"ShortcutName", @"", ((global::System.String)((global::SELLEVEL.Configuration.Shortcut)o).@ShortcutName));
      }
      {
        WriteElementString(@"Icon", @"", ((global::System.String)((global::SELLEVEL.Configuration.Shortcut)o).@Icon));
      }
      {
        WriteElementString(@"ClientExecutablePath", @"", ((global::System.String)((global::SELLEVEL.Configuration.Shortcut)o).@ClientExecutablePath));
      }
      {
        WriteElementString(@"Arguments", @"", ((global::System.String)((global::SELLEVEL.Configuration.Shortcut)o).@Arguments));
      }
      {
        WriteElementString(@"ClientWorkingDirectory", @"", ((global::System.String)((global::SELLEVEL.Configuration.Shortcut)o).@ClientWorkingDirectory));
      }
      // A null CreateCondition is omitted because isNullable is false.
      Write5_CreationCondition(@"CreateCondition", @"", ((global::SELLEVEL.Configuration.CreationCondition)((global::SELLEVEL.Configuration.Shortcut)o).@CreateCondition), false, false);
      WriteEndElement(o);
    }

    /// <summary>
    /// Shared by shortcuts and redirections to write their CreateCondition child.
    /// </summary>
    void Write5_CreationCondition(string n, string ns, global::SELLEVEL.Configuration.CreationCondition o, bool isNullable, bool needType) {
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
      if (needType) WriteXsiType(@"CreationCondition", @"");
      {
        // Written unconditionally, as the XmlConvert text true or false, because no default value
        // is checked here.
        WriteElementStringRaw(@"CheckAppAvailability", @"", System.Xml.XmlConvert.ToString((global::System.Boolean)((global::SELLEVEL.Configuration.CreationCondition)o).@CheckAppAvailability));
      }
      {
        global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem> a = (global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)((global::SELLEVEL.Configuration.CreationCondition)o).@AllowedUserGroups;
        if (a != null) {
          {
            WriteStartElement(@"AllowedUserGroups", @"", null, false);
            for (int ia = 0; ia < ((global::System.Collections.ICollection)a).Count; ia++) {
              // Group entries are named NamedSecurityItem, while user-name entries below are named
              // Item, even though both use the same writer. Changing either name changes the XML
              // format.
              Write4_NamedSecurityItem(@"NamedSecurityItem", @"", ((global::SELLEVEL.Configuration.NamedSecurityItem)a[ia]), false, false);
            }
            WriteEndElement();
          }
        }
      }
      {
        global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem> a = (global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)((global::SELLEVEL.Configuration.CreationCondition)o).@AllowedUserNames;
        if (a != null) {
          {
            WriteStartElement(@"AllowedUserNames", @"", null, false);
            for (int ia = 0; ia < ((global::System.Collections.ICollection)a).Count; ia++) {
              Write4_NamedSecurityItem(@"Item", @"", ((global::SELLEVEL.Configuration.NamedSecurityItem)a[ia]), false, false);
            }
            WriteEndElement();
          }
        }
      }
      WriteEndElement(o);
    }

    /// <summary>
    /// Writes only the Name child, so an item with a null Name becomes an empty NamedSecurityItem
    /// element.
    /// </summary>
    void Write4_NamedSecurityItem(string n, string ns, global::SELLEVEL.Configuration.NamedSecurityItem o, bool isNullable, bool needType) {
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

      WriteStartElement(n, ns, o, false, null);
      if (needType) WriteXsiType(@"NamedSecurityItem", @"");
      {
        WriteElementString(@"Name", @"", ((global::System.String)((global::SELLEVEL.Configuration.NamedSecurityItem)o).@Name));
      }
      WriteEndElement(o);
    }

    /// <summary>
    /// Writes FileType, Icon, the Verbs list and the CreateCondition, in that order.
    /// </summary>
    void Write6_Redirection(string n, string ns, global::SELLEVEL.Configuration.Redirection o, bool isNullable, bool needType) {
      if ((object)o == null) {
        if (isNullable) WriteNullTagLiteral(n, ns);
        return;
      }
      if (!needType) {
        System.Type t = o.GetType();
        if (t == typeof(global::SELLEVEL.Configuration.Redirection)) {
        }
        else {
          throw CreateUnknownTypeException(o);
        }
      }

      WriteStartElement(n, ns, o, false, null);
      if (needType) WriteXsiType(@"Redirection", @"");
      {
        WriteElementString(@"FileType", @"", ((global::System.String)((global::SELLEVEL.Configuration.Redirection)o).@FileType));
      }
      {
        WriteElementString(@"Icon", @"", ((global::System.String)((global::SELLEVEL.Configuration.Redirection)o).@Icon));
      }
      {
        global::System.Collections.Generic.List<global::System.String> a = (global::System.Collections.Generic.List<global::System.String>)((global::SELLEVEL.Configuration.Redirection)o).@Verbs;
        if (a != null) {
          {
            WriteStartElement(@"Verbs", @"", null, false);
            for (int ia = 0; ia < ((global::System.Collections.ICollection)a).Count; ia++) {
              {
                // Each verb is a bare Verb string element. A null verb is skipped by
                // WriteElementString and leaves no trace inside Verbs.
                WriteElementString(@"Verb", @"", ((global::System.String)a[ia]));
              }
            }
            WriteEndElement();
          }
        }
      }
      Write5_CreationCondition(@"CreateCondition", @"", ((global::SELLEVEL.Configuration.CreationCondition)((global::SELLEVEL.Configuration.Redirection)o).@CreateCondition), false, false);
      WriteEndElement(o);
    }

    /// <summary>
    /// Writes only values that differ from their defaults. Booleans defaulting to true appear only
    /// when false, IgnoreWorkspaceManager appears only when true, strings appear only when not
    /// null, and ClipBehavior appears only when not session. For example, options left at their
    /// defaults except DisableScreenSaver set to false produce a ServerOptions element containing
    /// just DisableScreenSaver with the text false. An absent child therefore stands for the
    /// default value.
    /// </summary>
    void Write3_Item(string n, string ns, global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions o, bool isNullable, bool needType) {
      if ((object)o == null) {
        if (isNullable) WriteNullTagLiteral(n, ns);
        return;
      }
      if (!needType) {
        System.Type t = o.GetType();
        if (t == typeof(global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)) {
        }
        else {
          throw CreateUnknownTypeException(o);
        }
      }

      WriteStartElement(n, ns, o, false, null);
      // The type name is null here; given the needType note above, this branch does not run in
      // this class.
      if (needType) WriteXsiType(null, @"");
      {
        // Compares against true, so EnableVDX is written only when it is false.
        if (((global::System.Boolean)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@EnableVDX) != ((global::System.Boolean)true)) {
          WriteElementStringRaw(@"EnableVDX", @"", System.Xml.XmlConvert.ToString((global::System.Boolean)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@EnableVDX));
        }
      }
      {
        // The one boolean here that is compared against false, so it is written only when true.
        if (((global::System.Boolean)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@IgnoreWorkspaceManager) != ((global::System.Boolean)false)) {
          WriteElementStringRaw(@"IgnoreWorkspaceManager", @"", System.Xml.XmlConvert.ToString((global::System.Boolean)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@IgnoreWorkspaceManager));
        }
      }
      {
        if (((global::System.Boolean)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@DisableScreenSaver) != ((global::System.Boolean)true)) {
          WriteElementStringRaw(@"DisableScreenSaver", @"", System.Xml.XmlConvert.ToString((global::System.Boolean)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@DisableScreenSaver));
        }
      }
      {
        if (((global::System.Boolean)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@EnableClientStartMenu) != ((global::System.Boolean)true)) {
          WriteElementStringRaw(@"EnableClientStartMenu", @"", System.Xml.XmlConvert.ToString((global::System.Boolean)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@EnableClientStartMenu));
        }
      }
      {
        // A null title writes nothing. An empty string is not null, so it is written as an empty
        // element.
        if (((global::System.String)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@CustomClientStartMenuTitle) != ((global::System.String)null)) {
          WriteElementString(@"CustomClientStartMenuTitle", @"", ((global::System.String)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@CustomClientStartMenuTitle));
        }
      }
      {
        if (((global::System.Boolean)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@EnableClientDesktop) != ((global::System.Boolean)true)) {
          WriteElementStringRaw(@"EnableClientDesktop", @"", System.Xml.XmlConvert.ToString((global::System.Boolean)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@EnableClientDesktop));
        }
      }
      {
        if (((global::System.String)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@CustomClientDesktopTitle) != ((global::System.String)null)) {
          WriteElementString(@"CustomClientDesktopTitle", @"", ((global::System.String)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@CustomClientDesktopTitle));
        }
      }
      {
        if (((global::System.Boolean)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@EnableClientSystemTray) != ((global::System.Boolean)true)) {
          WriteElementStringRaw(@"EnableClientSystemTray", @"", System.Xml.XmlConvert.ToString((global::System.Boolean)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@EnableClientSystemTray));
        }
      }
      {
        if (((global::System.String)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@CustomClientSystemTrayTitle) != ((global::System.String)null)) {
          WriteElementString(@"CustomClientSystemTrayTitle", @"", ((global::System.String)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@CustomClientSystemTrayTitle));
        }
      }
      {
        if (((global::System.String)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@CustomClientMenuBalloonTipTitle) != ((global::System.String)null)) {
          WriteElementString(@"CustomClientMenuBalloonTipTitle", @"", ((global::System.String)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@CustomClientMenuBalloonTipTitle));
        }
      }
      {
        if (((global::System.String)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@CustomClientMenuBalloonTipText) != ((global::System.String)null)) {
          WriteElementString(@"CustomClientMenuBalloonTipText", @"", ((global::System.String)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@CustomClientMenuBalloonTipText));
        }
      }
      {
        if (((global::System.Boolean)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@EnableClientAppShortcuts) != ((global::System.Boolean)true)) {
          WriteElementStringRaw(@"EnableClientAppShortcuts", @"", System.Xml.XmlConvert.ToString((global::System.Boolean)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@EnableClientAppShortcuts));
        }
      }
      {
        if (((global::System.Boolean)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@EnableFileTypeRedirection) != ((global::System.Boolean)true)) {
          WriteElementStringRaw(@"EnableFileTypeRedirection", @"", System.Xml.XmlConvert.ToString((global::System.Boolean)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@EnableFileTypeRedirection));
        }
      }
      {
        // session is the default and is not written. individual or disabled go through
        // Write1_ClipBehavior to get their element text.
        if ((((global::SELLEVEL.Configuration.ClipBehavior)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@ClipBehavior) != global::SELLEVEL.Configuration.ClipBehavior.session)) {
          WriteElementString(@"ClipBehavior", @"", Write1_ClipBehavior(((global::SELLEVEL.Configuration.ClipBehavior)((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o).@ClipBehavior)));
        }
      }
      WriteEndElement(o);
    }

    /// <summary>
    /// Maps each ClipBehavior member to its element text, which is the same as the member name.
    /// </summary>
    string Write1_ClipBehavior(global::SELLEVEL.Configuration.ClipBehavior v) {
      string s = null;
      switch (v) {
        case global::SELLEVEL.Configuration.ClipBehavior.session: s = @"session"; break;
        case global::SELLEVEL.Configuration.ClipBehavior.individual: s = @"individual"; break;
        case global::SELLEVEL.Configuration.ClipBehavior.disabled: s = @"disabled"; break;
        // Any value outside the three named members throws. For example, a value cast from the
        // integer 7 is reported as 7, formatted with the invariant culture.
        default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"VDX.Configuration.ClipBehavior");
      }
      return s;
    }

    /// <summary>
    /// Does nothing; this writer registers no callbacks with the base class.
    /// </summary>
    protected override void InitCallbacks() {
    }
  }
}

/*
 * Turns a DesktopExtenderConfiguration object graph into XML using the helpers of
 * XmlSerializationWriter. The public Write16 method starts the document and handles a null root,
 * then hands off to Write15. Write15 writes the root element with its schemaVersion attribute and
 * then the client, server and license sections, in that order. Each section writer calls nested
 * writers for options, redirections, shortcuts, creation conditions and named items, and three
 * string-returning helpers map enum values to their schema text. The option writers leave out
 * elements whose values match hard-coded defaults, so the output carries mostly the settings that
 * differ from those defaults.
 */
using System;

namespace SELLEVEL.Configuration.Serializers.DesktopExtenderConfiguration
{
    /// <summary>
    /// All output goes through the XmlWriter held by the XmlSerializationWriter base class. The
    /// object writers here share one shape: a null check, an exact-type check, the start element,
    /// the child content in a fixed order, then the end element.
    /// </summary>
    public class XmlSerializationWriterDesktopExtenderConfiguration : global::System.Xml.Serialization.XmlSerializationWriter
    {
        /// <summary>
        /// Public entry point. The argument is cast to DesktopExtenderConfiguration at the
        /// delegating call, so a non-null object of an unrelated type fails with a cast exception
        /// before any element is written.
        /// </summary>
        public void Write16_DesktopExtenderConfiguration(object o)
        {
            WriteStartDocument();
            // A null root still produces a document: it gets an empty DesktopExtenderConfiguration
            // element in the schema namespace instead of no root at all.
            if (o == null)
            {
                WriteEmptyTag(@"DesktopExtenderConfiguration", @"http://tempuri.org/DesktopExtenderConfiguration.xsd");
                return;
            }
            // Marks the next element as the top-level one, which the base class checks when it
            // writes namespace declarations. It must come right before the root element is
            // started.
            TopLevelElement();
            // Both flags are false. The null case was already handled above, and the exact-type
            // check in Write15 applies to the root object.
            Write15_DesktopExtenderConfiguration(@"DesktopExtenderConfiguration", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::SELLEVEL.Configuration.DesktopExtenderConfiguration)o), false, false);
        }

        /// <summary>
        /// Writes the root element. Here n and ns are the element name and namespace, isNullable
        /// chooses between a nil element and nothing for null, and needType asks for an xsi:type
        /// attribute. Every call in this class passes false for both flags.
        /// </summary>
        private void Write15_DesktopExtenderConfiguration(string n, string ns, global::SELLEVEL.Configuration.DesktopExtenderConfiguration o, bool isNullable, bool needType)
        {
            // When isNullable is false, a null object writes nothing at all. Because every caller
            // here passes false, a null section or list item simply disappears from the output.
            if ((object)(o) == null)
            {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            // When no xsi:type is requested, only the exact declared type is accepted. An instance
            // of a derived class throws an unknown-type exception instead of being written as its
            // base type.
            if (!needType)
            {
                global::System.Type t = o.GetType();
                if (!(t == typeof(global::SELLEVEL.Configuration.DesktopExtenderConfiguration))) throw CreateUnknownTypeException(o);
            }

            // Opens the element with no prefix and no extra namespace declarations. The
            // WriteEndElement(o) call at the end of the method closes it.
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(null, @"http://tempuri.org/DesktopExtenderConfiguration.xsd");
            // The attribute has no namespace, and XmlConvert formats the integer with invariant
            // rules, so a version of 3 is written as "3" whatever the current culture.
            WriteAttribute(@"schemaVersion", @"", global::System.Xml.XmlConvert.ToString((global::System.Int32)((global::System.Int32)o.schemaVersion)));
            // The child sections are written in this fixed order: client, then server, then
            // license. A schema-ordered reader of this XML relies on that sequence.
            Write7_Item(@"ClientConfiguration", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfiguration)o.ClientConfiguration), false, false);
            Write11_Item(@"ServerConfiguration", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfiguration)o.ServerConfiguration), false, false);
            Write14_Item(@"LicenseConfiguration", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::SELLEVEL.Configuration.DesktopExtenderConfigurationLicenseConfiguration)o.LicenseConfiguration), false, false);
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes the license section: the mode element, followed by an optional wrapper that holds
        /// one element per license server.
        /// </summary>
        private void Write14_Item(string n, string ns, global::SELLEVEL.Configuration.DesktopExtenderConfigurationLicenseConfiguration o, bool isNullable, bool needType)
        {
            if ((object)(o) == null)
            {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType)
            {
                global::System.Type t = o.GetType();
                if (!(t == typeof(global::SELLEVEL.Configuration.DesktopExtenderConfigurationLicenseConfiguration))) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(null, @"http://tempuri.org/DesktopExtenderConfiguration.xsd");
            // The find mode is always written, because no default is compared here. Its text comes
            // from Write12, which throws on an undeclared enum value.
            WriteElementString(@"LicenseServersFindMode", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", Write12_AutodetectOrList(o.LicenseServersFindMode));
            {
                // A null list leaves out the whole LicenseServers wrapper, while an empty list
                // writes an empty wrapper element. So null and empty stay distinguishable in the
                // output.
                global::System.Collections.Generic.List<global::SELLEVEL.Configuration.LicenseServer> a0 = ((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.LicenseServer>)o.LicenseServers);
                if (a0 != null)
                {
                    WriteStartElement(@"LicenseServers", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", null, false);
                    {
                        global::System.Int32 ia0 = default(global::System.Int32);
                        // The list is walked by index up to its current Count.
                        for (ia0 = 0; ia0 < ((global::System.Collections.ICollection)a0).Count; ia0 ++)
                        {
                            // Null entries are skipped because isNullable is false. A list of
                            // three servers with one null therefore yields two LicenseServer
                            // elements.
                            Write13_LicenseServer(@"LicenseServer", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::SELLEVEL.Configuration.LicenseServer)a0[ia0]), false, false);
                        }
                    }
                    // The parameterless WriteEndElement closes the LicenseServers wrapper, not the
                    // section element, which is closed just below.
                    WriteEndElement();
                }
            }
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes one license server as an element that contains only its Name.
        /// </summary>
        private void Write13_LicenseServer(string n, string ns, global::SELLEVEL.Configuration.LicenseServer o, bool isNullable, bool needType)
        {
            if ((object)(o) == null)
            {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType)
            {
                global::System.Type t = o.GetType();
                if (!(t == typeof(global::SELLEVEL.Configuration.LicenseServer))) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            // Unlike the section writers, which pass a null type name, this writer would name the
            // LicenseServer type in xsi:type. No call in this class requests that.
            if (needType) WriteXsiType(@"LicenseServer", @"http://tempuri.org/DesktopExtenderConfiguration.xsd");
            // When Name is null, the base class writes no Name element, so the server element is
            // left empty.
            WriteElementString(@"Name", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::System.String)o.Name));
            WriteEndElement(o);
        }

        /// <summary>
        /// Maps AutodetectOrList to its schema text; only autodetect and list are accepted.
        /// </summary>
        private string Write12_AutodetectOrList(global::SELLEVEL.Configuration.AutodetectOrList v)
        {
            string s = null;
            switch (v)
            {
                case global::SELLEVEL.Configuration.AutodetectOrList.autodetect: s = @"autodetect"; break;
                case global::SELLEVEL.Configuration.AutodetectOrList.list: s = @"list"; break;
                // Any other numeric value, such as a cast 5, throws an invalid-enum exception. The
                // exception carries the number as invariant text ("5") together with the
                // schema-qualified enum name.
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"http://tempuri.org/DesktopExtenderConfiguration.xsd:AutodetectOrList");
            }
            return s;
        }

        /// <summary>
        /// Writes the server section: first the options, then two optional wrapped lists,
        /// redirections followed by shortcuts.
        /// </summary>
        private void Write11_Item(string n, string ns, global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfiguration o, bool isNullable, bool needType)
        {
            if ((object)(o) == null)
            {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType)
            {
                global::System.Type t = o.GetType();
                if (!(t == typeof(global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfiguration))) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(null, @"http://tempuri.org/DesktopExtenderConfiguration.xsd");
            // The options element is omitted entirely when ServerOptions is null.
            Write9_Item(@"ServerOptions", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)o.ServerOptions), false, false);
            {
                // This is the same null-versus-empty rule as the license list: a null list writes
                // no wrapper, and an empty list writes an empty ServerToClientRedirections
                // element.
                global::System.Collections.Generic.List<global::SELLEVEL.Configuration.Redirection> a12 = ((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.Redirection>)o.ServerToClientRedirections);
                if (a12 != null)
                {
                    WriteStartElement(@"ServerToClientRedirections", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", null, false);
                    {
                        global::System.Int32 ia12 = default(global::System.Int32);
                        for (ia12 = 0; ia12 < ((global::System.Collections.ICollection)a12).Count; ia12 ++)
                        {
                            // Uses the shared Redirection writer, which the client section also
                            // uses for its own list. Null entries are dropped.
                            Write6_Redirection(@"Redirection", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::SELLEVEL.Configuration.Redirection)a12[ia12]), false, false);
                        }
                    }
                    WriteEndElement();
                }
            }
            {
                // Shortcuts follow the redirections. The wrapper is omitted only when the list
                // itself is null.
                global::System.Collections.Generic.List<global::SELLEVEL.Configuration.Shortcut> a13 = ((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.Shortcut>)o.ServerToClientShortcuts);
                if (a13 != null)
                {
                    WriteStartElement(@"ServerToClientShortcuts", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", null, false);
                    {
                        global::System.Int32 ia13 = default(global::System.Int32);
                        for (ia13 = 0; ia13 < ((global::System.Collections.ICollection)a13).Count; ia13 ++)
                        {
                            Write10_Shortcut(@"Shortcut", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::SELLEVEL.Configuration.Shortcut)a13[ia13]), false, false);
                        }
                    }
                    WriteEndElement();
                }
            }
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes one shortcut as six optional string elements followed by its creation condition.
        /// </summary>
        private void Write10_Shortcut(string n, string ns, global::SELLEVEL.Configuration.Shortcut o, bool isNullable, bool needType)
        {
            if ((object)(o) == null)
            {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType)
            {
                global::System.Type t = o.GetType();
                if (!(t == typeof(global::SELLEVEL.Configuration.Shortcut))) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"Shortcut", @"http://tempuri.org/DesktopExtenderConfiguration.xsd");
            // Each string element is left out when its value is null. The remaining elements keep
            // this order: Location, ShortcutName, Icon, ClientExecutablePath, Arguments,
            // ClientWorkingDirectory.
            WriteElementString(@"Location", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::System.String)o.Location));
            WriteElementString(@"ShortcutName", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::System.String)o.ShortcutName));
            WriteElementString(@"Icon", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::System.String)o.Icon));
            WriteElementString(@"ClientExecutablePath", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::System.String)o.ClientExecutablePath));
            WriteElementString(@"Arguments", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::System.String)o.Arguments));
            WriteElementString(@"ClientWorkingDirectory", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::System.String)o.ClientWorkingDirectory));
            // The condition goes under the name CreateCondition and is left out when null.
            // Redirections write their condition the same way.
            Write5_CreationCondition(@"CreateCondition", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::SELLEVEL.Configuration.CreationCondition)o.CreateCondition), false, false);
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes a creation condition: the availability flag followed by the two optional lists of
        /// allowed principals.
        /// </summary>
        private void Write5_CreationCondition(string n, string ns, global::SELLEVEL.Configuration.CreationCondition o, bool isNullable, bool needType)
        {
            if ((object)(o) == null)
            {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType)
            {
                global::System.Type t = o.GetType();
                if (!(t == typeof(global::SELLEVEL.Configuration.CreationCondition))) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"CreationCondition", @"http://tempuri.org/DesktopExtenderConfiguration.xsd");
            // This flag is always written, with no default comparison, as "true" or "false" from
            // XmlConvert. Since that text needs no escaping, the raw write is enough.
            WriteElementStringRaw(@"CheckAppAvailability", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", global::System.Xml.XmlConvert.ToString((global::System.Boolean)((global::System.Boolean)o.CheckAppAvailability)));
            {
                // Groups and names share the NamedSecurityItem writer. The caller sets the element
                // name: UserGroup inside AllowedUserGroups, and UserName inside AllowedUserNames.
                global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem> a22 = ((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)o.AllowedUserGroups);
                if (a22 != null)
                {
                    WriteStartElement(@"AllowedUserGroups", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", null, false);
                    {
                        global::System.Int32 ia22 = default(global::System.Int32);
                        for (ia22 = 0; ia22 < ((global::System.Collections.ICollection)a22).Count; ia22 ++)
                        {
                            Write4_NamedSecurityItem(@"UserGroup", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::SELLEVEL.Configuration.NamedSecurityItem)a22[ia22]), false, false);
                        }
                    }
                    WriteEndElement();
                }
            }
            {
                // Same pattern as the groups: a null list leaves out the AllowedUserNames wrapper,
                // and null entries inside the list are skipped.
                global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem> a23 = ((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)o.AllowedUserNames);
                if (a23 != null)
                {
                    WriteStartElement(@"AllowedUserNames", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", null, false);
                    {
                        global::System.Int32 ia23 = default(global::System.Int32);
                        for (ia23 = 0; ia23 < ((global::System.Collections.ICollection)a23).Count; ia23 ++)
                        {
                            Write4_NamedSecurityItem(@"UserName", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::SELLEVEL.Configuration.NamedSecurityItem)a23[ia23]), false, false);
                        }
                    }
                    WriteEndElement();
                }
            }
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes one named item whose only content is Name. The element name comes from the
        /// caller, so the same item type can appear under different tags.
        /// </summary>
        private void Write4_NamedSecurityItem(string n, string ns, global::SELLEVEL.Configuration.NamedSecurityItem o, bool isNullable, bool needType)
        {
            if ((object)(o) == null)
            {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType)
            {
                global::System.Type t = o.GetType();
                if (!(t == typeof(global::SELLEVEL.Configuration.NamedSecurityItem))) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"NamedSecurityItem", @"http://tempuri.org/DesktopExtenderConfiguration.xsd");
            // A null Name writes no child element, which leaves an empty UserGroup or UserName
            // element.
            WriteElementString(@"Name", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::System.String)o.Name));
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes one file-type redirection: FileType, Icon, an optional list of verbs, then the
        /// creation condition. The server-to-client and client-to-server lists both use it.
        /// </summary>
        private void Write6_Redirection(string n, string ns, global::SELLEVEL.Configuration.Redirection o, bool isNullable, bool needType)
        {
            if ((object)(o) == null)
            {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType)
            {
                global::System.Type t = o.GetType();
                if (!(t == typeof(global::SELLEVEL.Configuration.Redirection))) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(@"Redirection", @"http://tempuri.org/DesktopExtenderConfiguration.xsd");
            WriteElementString(@"FileType", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::System.String)o.FileType));
            WriteElementString(@"Icon", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::System.String)o.Icon));
            {
                // Each verb becomes a child element named "string" under the Verbs wrapper. Null
                // verbs produce no element, so ["open", null] writes a single string element.
                global::System.Collections.Generic.List<global::System.String> a27 = ((global::System.Collections.Generic.List<global::System.String>)o.Verbs);
                if (a27 != null)
                {
                    WriteStartElement(@"Verbs", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", null, false);
                    {
                        global::System.Int32 ia27 = default(global::System.Int32);
                        for (ia27 = 0; ia27 < ((global::System.Collections.ICollection)a27).Count; ia27 ++)
                        {
                            WriteElementString(@"string", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::System.String)a27[ia27]));
                        }
                    }
                    WriteEndElement();
                }
            }
            // The condition comes after the verbs, matching the element order used in shortcuts.
            Write5_CreationCondition(@"CreateCondition", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::SELLEVEL.Configuration.CreationCondition)o.CreateCondition), false, false);
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes the server options. Most members are written only when they differ from a default
        /// fixed in this method, so an options object with all defaults yields just the
        /// ClipBehavior element.
        /// </summary>
        private void Write9_Item(string n, string ns, global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions o, bool isNullable, bool needType)
        {
            if ((object)(o) == null)
            {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType)
            {
                global::System.Type t = o.GetType();
                if (!(t == typeof(global::SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions))) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(null, @"http://tempuri.org/DesktopExtenderConfiguration.xsd");
            // The default for EnableVDX is true, so the element appears only when it is false; in
            // that case <EnableVDX>false</EnableVDX> is written. The other Enable flags and
            // DisableScreenSaver follow the same rule.
            if ((global::System.Boolean)((global::System.Boolean)o.EnableVDX != (global::System.Boolean)true)) WriteElementStringRaw(@"EnableVDX", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", global::System.Xml.XmlConvert.ToString((global::System.Boolean)((global::System.Boolean)o.EnableVDX)));
            // This flag's default is false, so it is written only when set to true.
            if ((global::System.Boolean)((global::System.Boolean)o.IgnoreWorkspaceManager != (global::System.Boolean)false)) WriteElementStringRaw(@"IgnoreWorkspaceManager", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", global::System.Xml.XmlConvert.ToString((global::System.Boolean)((global::System.Boolean)o.IgnoreWorkspaceManager)));
            if ((global::System.Boolean)((global::System.Boolean)o.DisableScreenSaver != (global::System.Boolean)true)) WriteElementStringRaw(@"DisableScreenSaver", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", global::System.Xml.XmlConvert.ToString((global::System.Boolean)((global::System.Boolean)o.DisableScreenSaver)));
            if ((global::System.Boolean)((global::System.Boolean)o.EnableClientStartMenu != (global::System.Boolean)true)) WriteElementStringRaw(@"EnableClientStartMenu", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", global::System.Xml.XmlConvert.ToString((global::System.Boolean)((global::System.Boolean)o.EnableClientStartMenu)));
            // Titles are compared to their default text with the string != operator, which is
            // ordinal. A null title passes the test, but WriteElementString writes nothing for
            // null, so null and the default text both leave the element out.
            if ((global::System.String)((global::System.String)o.CustomClientStartMenuTitle) != @"Remote Applications") WriteElementString(@"CustomClientStartMenuTitle", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::System.String)o.CustomClientStartMenuTitle));
            if ((global::System.Boolean)((global::System.Boolean)o.EnableClientDesktop != (global::System.Boolean)true)) WriteElementStringRaw(@"EnableClientDesktop", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", global::System.Xml.XmlConvert.ToString((global::System.Boolean)((global::System.Boolean)o.EnableClientDesktop)));
            if ((global::System.String)((global::System.String)o.CustomClientDesktopTitle) != @"Remote Desktop") WriteElementString(@"CustomClientDesktopTitle", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::System.String)o.CustomClientDesktopTitle));
            if ((global::System.Boolean)((global::System.Boolean)o.EnableClientSystemTray != (global::System.Boolean)true)) WriteElementStringRaw(@"EnableClientSystemTray", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", global::System.Xml.XmlConvert.ToString((global::System.Boolean)((global::System.Boolean)o.EnableClientSystemTray)));
            if ((global::System.String)((global::System.String)o.CustomClientSystemTrayTitle) != @"Remote Application") WriteElementString(@"CustomClientSystemTrayTitle", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::System.String)o.CustomClientSystemTrayTitle));
            // The balloon tip title and text use the same default rule: only text that differs
            // from the built-in wording is written.
            if ((global::System.String)((global::System.String)o.CustomClientMenuBalloonTipTitle) != @"The applications are still running") WriteElementString(@"CustomClientMenuBalloonTipTitle", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::System.String)o.CustomClientMenuBalloonTipTitle));
            if ((global::System.String)((global::System.String)o.CustomClientMenuBalloonTipText) != @"You can find the remote applications still running in the system tray.") WriteElementString(@"CustomClientMenuBalloonTipText", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::System.String)o.CustomClientMenuBalloonTipText));
            if ((global::System.Boolean)((global::System.Boolean)o.EnableClientAppShortcuts != (global::System.Boolean)true)) WriteElementStringRaw(@"EnableClientAppShortcuts", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", global::System.Xml.XmlConvert.ToString((global::System.Boolean)((global::System.Boolean)o.EnableClientAppShortcuts)));
            if ((global::System.Boolean)((global::System.Boolean)o.EnableFileTypeRedirection != (global::System.Boolean)true)) WriteElementStringRaw(@"EnableFileTypeRedirection", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", global::System.Xml.XmlConvert.ToString((global::System.Boolean)((global::System.Boolean)o.EnableFileTypeRedirection)));
            // ClipBehavior has no default check and is always written as text from Write8.
            WriteElementString(@"ClipBehavior", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", Write8_ClipBehavior(((global::SELLEVEL.Configuration.ClipBehavior)o.ClipBehavior)));
            WriteEndElement(o);
        }

        /// <summary>
        /// Maps ClipBehavior to its schema text. Only individual, session and disabled are
        /// accepted.
        /// </summary>
        private string Write8_ClipBehavior(global::SELLEVEL.Configuration.ClipBehavior v)
        {
            string s = null;
            switch (v)
            {
                case global::SELLEVEL.Configuration.ClipBehavior.individual: s = @"individual"; break;
                case global::SELLEVEL.Configuration.ClipBehavior.session: s = @"session"; break;
                case global::SELLEVEL.Configuration.ClipBehavior.disabled: s = @"disabled"; break;
                // An undeclared value throws, carrying its invariant numeric text and the
                // schema-qualified enum name.
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"http://tempuri.org/DesktopExtenderConfiguration.xsd:ClipBehavior");
            }
            return s;
        }

        /// <summary>
        /// Writes the client section: the options element, followed by an optional wrapped list of
        /// client-to-server redirections.
        /// </summary>
        private void Write7_Item(string n, string ns, global::SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfiguration o, bool isNullable, bool needType)
        {
            if ((object)(o) == null)
            {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType)
            {
                global::System.Type t = o.GetType();
                if (!(t == typeof(global::SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfiguration))) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(null, @"http://tempuri.org/DesktopExtenderConfiguration.xsd");
            Write3_Item(@"ClientOptions", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfigurationClientOptions)o.ClientOptions), false, false);
            {
                // A null list leaves out the ClientToServerRedirections wrapper, while an empty
                // list writes it empty.
                global::System.Collections.Generic.List<global::SELLEVEL.Configuration.Redirection> a45 = ((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.Redirection>)o.ClientToServerRedirections);
                if (a45 != null)
                {
                    WriteStartElement(@"ClientToServerRedirections", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", null, false);
                    {
                        global::System.Int32 ia45 = default(global::System.Int32);
                        for (ia45 = 0; ia45 < ((global::System.Collections.ICollection)a45).Count; ia45 ++)
                        {
                            Write6_Redirection(@"Redirection", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::SELLEVEL.Configuration.Redirection)a45[ia45]), false, false);
                        }
                    }
                    WriteEndElement();
                }
            }
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes the client options. The tri-state and boolean members are left out at their
        /// defaults; the two list strings are written whenever they are not null.
        /// </summary>
        private void Write3_Item(string n, string ns, global::SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfigurationClientOptions o, bool isNullable, bool needType)
        {
            if ((object)(o) == null)
            {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType)
            {
                global::System.Type t = o.GetType();
                if (!(t == typeof(global::SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfigurationClientOptions))) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType(null, @"http://tempuri.org/DesktopExtenderConfiguration.xsd");
            // The tri-state setting is written only when it is not autodetect, so the element text
            // can only be "yes" or "no". The same holds for DetectAlreadyRunningClientApps.
            if ((global::System.Boolean)((global::SELLEVEL.Configuration.AutodetectYesNo)o.HideClientTaskbar != (global::SELLEVEL.Configuration.AutodetectYesNo)global::SELLEVEL.Configuration.AutodetectYesNo.autodetect)) WriteElementString(@"HideClientTaskbar", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", Write1_AutodetectYesNo(((global::SELLEVEL.Configuration.AutodetectYesNo)o.HideClientTaskbar)));
            // Both boolean options here default to false and are written only when true.
            if ((global::System.Boolean)((global::System.Boolean)o.EndClientAppsOnLogoff != (global::System.Boolean)false)) WriteElementStringRaw(@"EndClientAppsOnLogoff", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", global::System.Xml.XmlConvert.ToString((global::System.Boolean)((global::System.Boolean)o.EndClientAppsOnLogoff)));
            if ((global::System.Boolean)((global::SELLEVEL.Configuration.AutodetectYesNo)o.DetectAlreadyRunningClientApps != (global::SELLEVEL.Configuration.AutodetectYesNo)global::SELLEVEL.Configuration.AutodetectYesNo.autodetect)) WriteElementString(@"DetectAlreadyRunningClientApps", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", Write1_AutodetectYesNo(((global::SELLEVEL.Configuration.AutodetectYesNo)o.DetectAlreadyRunningClientApps)));
            if ((global::System.Boolean)((global::System.Boolean)o.WindowKeysPassthrough != (global::System.Boolean)false)) WriteElementStringRaw(@"WindowKeysPassthrough", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", global::System.Xml.XmlConvert.ToString((global::System.Boolean)((global::System.Boolean)o.WindowKeysPassthrough)));
            // These two strings have no default comparison. They are written whenever they are
            // non-null, including when they are empty.
            WriteElementString(@"IgnoredApplications", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::System.String)o.IgnoredApplications));
            WriteElementString(@"NoVirtualZOrderClientAppList", @"http://tempuri.org/DesktopExtenderConfiguration.xsd", ((global::System.String)o.NoVirtualZOrderClientAppList));
            WriteEndElement(o);
        }

        /// <summary>
        /// Maps the tri-state enum to autodetect, yes or no. Only Write3 calls it, and only for
        /// values other than autodetect.
        /// </summary>
        private string Write1_AutodetectYesNo(global::SELLEVEL.Configuration.AutodetectYesNo v)
        {
            string s = null;
            switch (v)
            {
                case global::SELLEVEL.Configuration.AutodetectYesNo.autodetect: s = @"autodetect"; break;
                case global::SELLEVEL.Configuration.AutodetectYesNo.yes: s = @"yes"; break;
                case global::SELLEVEL.Configuration.AutodetectYesNo.no: s = @"no"; break;
                // A value outside the three declared members throws, with its invariant number and
                // the schema-qualified enum name.
                default: throw CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"http://tempuri.org/DesktopExtenderConfiguration.xsd:AutodetectYesNo");
            }
            return s;
        }

        /// <summary>
        /// The base class requires this override. Its empty body registers no per-type write
        /// callbacks, so every type is written by the methods above.
        /// </summary>
        protected override void InitCallbacks()
        {
        }
    }
}

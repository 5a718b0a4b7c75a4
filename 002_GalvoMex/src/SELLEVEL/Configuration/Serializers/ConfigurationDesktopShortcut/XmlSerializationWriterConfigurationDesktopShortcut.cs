/*
 * Writes a ConfigurationDesktopShortcut object as XML through the XmlSerializationWriter base
 * class. Write6 is the entry point: it starts the document and either emits a nil root element for
 * a null object or hands off to Write5. Write5 writes the shortcut's string fields in a fixed
 * order and passes the nested createCondition element to Write3, which in turn writes each
 * NamedSecurityItem through Write2. Each nested writer takes an element name, a namespace, a
 * nullable flag and a needType flag. Every caller here passes needType false, so exact-type checks
 * apply and no xsi:type attribute is written.
 */
#pragma warning disable 1591

namespace SELLEVEL.Configuration.Serializers.ConfigurationDesktopShortcut {
    using System;
    using System.Xml.Serialization;
    using System.Xml;
    

    public class XmlSerializationWriterConfigurationDesktopShortcut : System.Xml.Serialization.XmlSerializationWriter {
        
        /// <summary>
        /// The argument must be null or a ConfigurationDesktopShortcut; any other type fails at the
        /// cast below with InvalidCastException before anything but the document start is written.
        /// </summary>
        public void Write6_ConfigurationDesktopShortcut(object o) {
            WriteStartDocument();
            // A null root still produces a document, made of a single ConfigurationDesktopShortcut
            // element marked xsi:nil.
            if ((o == null)) {
                WriteNullTagLiteral(@"ConfigurationDesktopShortcut", @"");
                return;
            }
            TopLevelElement();
            this.Write5_ConfigurationDesktopShortcut(@"ConfigurationDesktopShortcut", @"", ((global::SELLEVEL.Configuration.ConfigurationDesktopShortcut)o), true, false);
        }
        
        private void Write5_ConfigurationDesktopShortcut(string n, string ns, global::SELLEVEL.Configuration.ConfigurationDesktopShortcut o, bool isNullable, bool needType) {
            // A null object gives a nil element only when isNullable is true; otherwise nothing at
            // all is written for it.
            if (((object)(o) == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            // With needType false the object must be exactly this type, so a subclass instance
            // raises the unknown-type exception instead of being written without its extra
            // members.
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::SELLEVEL.Configuration.ConfigurationDesktopShortcut))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o);
            if ((needType == true)) {
                this.WriteXsiType(@"ConfigurationDesktopShortcut", @"");
            }
            // Children appear in the output in exactly this order, and a null string property
            // writes no element at all.
            this.WriteElementString(@"location", @"", o.Location);
            this.WriteElementString(@"shortcutName", @"", o.ShortcutName);
            this.WriteElementString(@"icon", @"", o.Icon);
            this.WriteElementString(@"clientExecutablePath", @"", o.ClientExecutablePath);
            this.WriteElementString(@"arguments", @"", o.Arguments);
            this.WriteElementString(@"clientWorkingDirectory", @"", o.ClientWorkingDirectory);
            // isNullable is false here, so a null CreateCondition leaves createCondition out of
            // the output rather than writing a nil element.
            this.Write3_CreationCondition(@"createCondition", @"", o.CreateCondition, false, false);
            this.WriteElementString(@"resolvedClientExecutable", @"", o.ResolvedClientExecutable);
            this.WriteEndElement(o);
        }
        
        private void Write3_CreationCondition(string n, string ns, global::SELLEVEL.Configuration.CreationCondition o, bool isNullable, bool needType) {
            if (((object)(o) == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::SELLEVEL.Configuration.CreationCondition))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o);
            if ((needType == true)) {
                this.WriteXsiType(@"CreationCondition", @"");
            }
            // The Boolean is always written, as "true" or "false", since it cannot be null.
            this.WriteElementStringRaw(@"checkAppAvailability", @"", System.Xml.XmlConvert.ToString(((global::System.Boolean)o.CheckAppAvailability)));
            {
                // A null list omits the allowedUserGroups wrapper, an empty list writes an empty
                // wrapper, and null entries are skipped; for example, [a, null, b] yields two
                // NamedSecurityItem children.
                global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem> a = ((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)o.AllowedUserGroups);
                if ((a != null)) {
                    this.WriteStartElement(@"allowedUserGroups", @"", null, false);
                    int ia = 0;
                    int ca = a.Count;
                    while ((ia < ca)) {
                        if ((a[ia] == null)) {
                        }
                        else {
                            global::SELLEVEL.Configuration.NamedSecurityItem e = ((global::SELLEVEL.Configuration.NamedSecurityItem)a[ia]);
                            this.Write2_NamedSecurityItem(@"NamedSecurityItem", @"", e, false, false);
                        }
                        ia = (ia + 1);
                    }
                    this.WriteEndElement();
                }
            }
            {
                global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem> a = ((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)o.AllowedUserNames);
                if ((a != null)) {
                    this.WriteStartElement(@"allowedUserNames", @"", null, false);
                    int ia = 0;
                    int ca = a.Count;
                    while ((ia < ca)) {
                        if ((a[ia] == null)) {
                        }
                        else {
                            global::SELLEVEL.Configuration.NamedSecurityItem e = ((global::SELLEVEL.Configuration.NamedSecurityItem)a[ia]);
                            // The same item type is written here under the element name "name", so
                            // each user entry comes out as a name element that contains its own
                            // inner name element.
                            this.Write2_NamedSecurityItem(@"name", @"", e, false, false);
                        }
                        ia = (ia + 1);
                    }
                    this.WriteEndElement();
                }
            }
            this.WriteEndElement(o);
        }
        
        private void Write2_NamedSecurityItem(string n, string ns, global::SELLEVEL.Configuration.NamedSecurityItem o, bool isNullable, bool needType) {
            if (((object)(o) == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t != typeof(global::SELLEVEL.Configuration.NamedSecurityItem))) {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o);
            if ((needType == true)) {
                this.WriteXsiType(@"NamedSecurityItem", @"");
            }
            // Name is the only member written, and a null Name leaves the item element with no
            // children.
            this.WriteElementString(@"name", @"", o.Name);
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// No callbacks are registered, so only the writer methods above produce output.
        /// </summary>
        protected override void InitCallbacks() {
        }
    }
}

#pragma warning restore 1591

/*
 * Writes a ConfigurationStartmenuShortcut object graph to XML through the XmlSerializationWriter
 * base class. The public entry point starts the document and hands the root to the shortcut
 * writer, which emits its string properties as child elements in a fixed order. That writer passes
 * the nested CreateCondition to the condition writer. The condition writer emits a boolean and two
 * optional lists, and each list item is written by the NamedSecurityItem writer. The private
 * writers share one pattern: they take an element name, a namespace, and isNullable and needType
 * flags, and they throw on a subclass instance whenever needType is false.
 */
namespace SELLEVEL.Configuration.Serializers.ConfigurationStartmenuShortcut
{
    using System;
    using System.Xml;
    using System.Xml.Serialization;

    public class XmlSerializationWriterConfigurationStartmenuShortcut : global::System.Xml.Serialization.XmlSerializationWriter {
        /// <summary>
        /// Entry point: a null root becomes a nil-marked ConfigurationStartmenuShortcut element and
        /// nothing else is written; otherwise the root is marked top-level and written with
        /// isNullable true and needType false.
        /// </summary>
        public void Write6_ConfigurationStartmenuShortcut(object o) {
            WriteStartDocument();
            if ((o == null)) {
                WriteNullTagLiteral(@"ConfigurationStartmenuShortcut", @"");
                return;
            }
            TopLevelElement();
            Write5_ConfigurationStartmenuShortcut(@"ConfigurationStartmenuShortcut", @"", ((global::SELLEVEL.Configuration.ConfigurationStartmenuShortcut)(o)), true, false);
        }
        
        /// <summary>
        /// A null object writes a nil element only when isNullable is true, and nothing at all
        /// otherwise. With needType false, the exact type comparison makes a derived instance throw
        /// instead of being written as its base type.
        /// </summary>
        private void Write5_ConfigurationStartmenuShortcut(string n, string ns, global::SELLEVEL.Configuration.ConfigurationStartmenuShortcut o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(global::SELLEVEL.Configuration.ConfigurationStartmenuShortcut))) {
                }
                else {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == false)) WriteXsiType(@"ConfigurationStartmenuShortcut", @"");
            // These children follow the property order a reader of this shape expects. The base
            // WriteElementString returns without writing when the value is null, so a null
            // property simply has no element.
            WriteElementString(@"Location", @"", o.Location);
            WriteElementString(@"ShortcutName", @"", o.ShortcutName);
            WriteElementString(@"Icon", @"", o.Icon);
            WriteElementString(@"ClientExecutablePath", @"", o.ClientExecutablePath);
            WriteElementString(@"Arguments", @"", o.Arguments);
            WriteElementString(@"ClientWorkingDirectory", @"", o.ClientWorkingDirectory);
            // isNullable is false here, so a null CreateCondition leaves no CreateCondition
            // element at all.
            Write3_CreationCondition(@"CreateCondition", @"", o.CreateCondition, false, false);
            WriteElementString(@"ResolvedClientExecutable", @"", o.ResolvedClientExecutable);
            WriteEndElement(o);
        }
        
        private void Write3_CreationCondition(string n, string ns, global::SELLEVEL.Configuration.CreationCondition o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(global::SELLEVEL.Configuration.CreationCondition))) {
                }
                else {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == false)) WriteXsiType(@"CreationCondition", @"");
            // A bool cannot be null, so CheckAppAvailability is always written; XmlConvert renders
            // it as "true" or "false".
            WriteElementStringRaw(@"CheckAppAvailability", @"", System.Xml.XmlConvert.ToString(((global::System.Boolean)(o.CheckAppAvailability))));
            {
                // A null list writes no AllowedUserGroups wrapper, while an empty list writes an
                // empty wrapper element. Null entries are skipped because items are written with
                // isNullable false.
                global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem> a = ((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)(o.AllowedUserGroups));
                if ((a != null)) {
                    WriteStartElement(@"AllowedUserGroups", @"", null, false);
                    for (int i = 0; (i < a.Count); i++) {
                        Write2_NamedSecurityItem(@"NamedSecurityItem", @"", ((global::SELLEVEL.Configuration.NamedSecurityItem)(a[i])), false, false);
                    }
                    WriteEndElement();
                }
            }
            {
                global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem> a = ((global::System.Collections.Generic.List<global::SELLEVEL.Configuration.NamedSecurityItem>)(o.AllowedUserNames));
                if ((a != null)) {
                    WriteStartElement(@"AllowedUserNames", @"", null, false);
                    for (int i = 0; (i < a.Count); i++) {
                        // Items in this list are named "item", whereas AllowedUserGroups items are
                        // named "NamedSecurityItem"; a reader has to accept each list under its
                        // own item name.
                        Write2_NamedSecurityItem(@"item", @"", ((global::SELLEVEL.Configuration.NamedSecurityItem)(a[i])), false, false);
                    }
                    WriteEndElement();
                }
            }
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Writes only the Name child, which is omitted when Name is null.
        /// </summary>
        private void Write2_NamedSecurityItem(string n, string ns, global::SELLEVEL.Configuration.NamedSecurityItem o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(global::SELLEVEL.Configuration.NamedSecurityItem))) {
                }
                else {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, o, false, null);
            if ((needType == false)) WriteXsiType(@"NamedSecurityItem", @"");
            WriteElementString(@"Name", @"", o.Name);
            WriteEndElement(o);
        }
        
        /// <summary>
        /// Registers no callbacks, so no type in this graph gets custom write handling.
        /// </summary>
        protected override void InitCallbacks() {
        }
    }
}

/*
 * Writes a DesktopExtenderConfigurationServerConfigurationServerOptions object as a
 * ConfigurationServerOptions element; it is the counterpart of the reader above. Write4_Item
 * starts the document and either emits a nil tag for null or passes the object to Write3_Item.
 * Write3_Item writes one child element per property, leaving out booleans equal to their compared
 * value and null strings. It uses Write1_ClipBehavior to turn the enumeration into the text the
 * reader accepts.
 */
using System;
using System.Xml.Serialization;
using System.Xml;

namespace SELLEVEL.Configuration.Serializers.DesktopExtenderConfigurationServerConfigurationServerOptions {
    public class XmlSerializationWriterDesktopExtenderConfigurationServerConfigurationServerOptions : System.Xml.Serialization.XmlSerializationWriter {
        
        public void Write4_Item(object o) {
            WriteStartDocument();
            if ((o == null)) {
                this.WriteNullTagLiteral(@"ConfigurationServerOptions", @"");
                return;
            }
            TopLevelElement();
            // needType is false here, so the exact-type test in Write3_Item runs and no xsi:type
            // is written.
            this.Write3_Item(@"ConfigurationServerOptions", @"", ((SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions)(o)), true, false);
        }
        
        private void Write3_Item(string n, string ns, SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions o, bool isNullable, bool needType) {
            if ((o == null)) {
                if (isNullable) {
                    this.WriteNullTagLiteral(n, ns);
                }
                return;
            }
            // When no xsi:type will be written, only the exact type is allowed. A subclass
            // instance throws instead of being written as the base element.
            if ((needType == false)) {
                System.Type t = o.GetType();
                if ((t == typeof(SELLEVEL.Configuration.DesktopExtenderConfigurationServerConfigurationServerOptions))) {
                }
                else {
                    throw this.CreateUnknownTypeException(o);
                }
            }
            this.WriteStartElement(n, ns, o, false, null);
            if (needType) {
                this.WriteXsiType(@"ConfigurationServerOptions", @"");
            }
            // Booleans are written only when they differ from a fixed value. EnableVDX appears
            // only when false, so a true value leaves no element, and Read3_Item then keeps
            // whatever the constructor set.
            if ((((bool)(o.EnableVDX)) != true)) {
                this.WriteElementStringRaw(@"EnableVDX", @"", System.Xml.XmlConvert.ToString(((bool)(o.EnableVDX))));
            }
            // IgnoreWorkspaceManager is the one boolean compared with false, so it is written only
            // when true.
            if ((((bool)(o.IgnoreWorkspaceManager)) != false)) {
                this.WriteElementStringRaw(@"IgnoreWorkspaceManager", @"", System.Xml.XmlConvert.ToString(((bool)(o.IgnoreWorkspaceManager))));
            }
            if ((((bool)(o.DisableScreenSaver)) != true)) {
                this.WriteElementStringRaw(@"DisableScreenSaver", @"", System.Xml.XmlConvert.ToString(((bool)(o.DisableScreenSaver))));
            }
            if ((((bool)(o.EnableClientStartMenu)) != true)) {
                this.WriteElementStringRaw(@"EnableClientStartMenu", @"", System.Xml.XmlConvert.ToString(((bool)(o.EnableClientStartMenu))));
            }
            // Null strings are left out entirely. Any non-null string, however short, is written
            // as an element.
            if ((((string)(o.CustomClientStartMenuTitle)) != null)) {
                this.WriteElementString(@"CustomClientStartMenuTitle", @"", ((string)(o.CustomClientStartMenuTitle)));
            }
            if ((((bool)(o.EnableClientDesktop)) != true)) {
                this.WriteElementStringRaw(@"EnableClientDesktop", @"", System.Xml.XmlConvert.ToString(((bool)(o.EnableClientDesktop))));
            }
            if ((((string)(o.CustomClientDesktopTitle)) != null)) {
                this.WriteElementString(@"CustomClientDesktopTitle", @"", ((string)(o.CustomClientDesktopTitle)));
            }
            if ((((bool)(o.EnableClientSystemTray)) != true)) {
                this.WriteElementStringRaw(@"EnableClientSystemTray", @"", System.Xml.XmlConvert.ToString(((bool)(o.EnableClientSystemTray))));
            }
            if ((((string)(o.CustomClientSystemTrayTitle)) != null)) {
                this.WriteElementString(@"CustomClientSystemTrayTitle", @"", ((string)(o.CustomClientSystemTrayTitle)));
            }
            if ((((string)(o.CustomClientMenuBalloonTipTitle)) != null)) {
                this.WriteElementString(@"CustomClientMenuBalloonTipTitle", @"", ((string)(o.CustomClientMenuBalloonTipTitle)));
            }
            if ((((string)(o.CustomClientMenuBalloonTipText)) != null)) {
                this.WriteElementString(@"CustomClientMenuBalloonTipText", @"", ((string)(o.CustomClientMenuBalloonTipText)));
            }
            if ((((bool)(o.EnableClientAppShortcuts)) != true)) {
                this.WriteElementStringRaw(@"EnableClientAppShortcuts", @"", System.Xml.XmlConvert.ToString(((bool)(o.EnableClientAppShortcuts))));
            }
            if ((((bool)(o.EnableFileTypeRedirection)) != true)) {
                this.WriteElementStringRaw(@"EnableFileTypeRedirection", @"", System.Xml.XmlConvert.ToString(((bool)(o.EnableFileTypeRedirection))));
            }
            // ClipBehavior has no such test and is always written. An undefined value makes
            // Write1_ClipBehavior throw after the start tag and the earlier children have already
            // gone out.
            this.WriteElementString(@"ClipBehavior", @"", this.Write1_ClipBehavior(o.ClipBehavior));
            this.WriteEndElement(o);
        }
        
        /// <summary>
        /// Produces exactly the texts that Read1_ClipBehavior accepts, so a written value reads
        /// back as the same member.
        /// </summary>
        private string Write1_ClipBehavior(SELLEVEL.Configuration.ClipBehavior v) {
            string s = null;
            switch (v) {
                case SELLEVEL.Configuration.ClipBehavior.session:
                    s = @"session";
                    break;
                case SELLEVEL.Configuration.ClipBehavior.disabled:
                    s = @"disabled";
                    break;
                case SELLEVEL.Configuration.ClipBehavior.individual:
                    s = @"individual";
                    break;
                default:
                    // A numeric value outside the three named members, for example
                    // (ClipBehavior)7, throws with its number formatted as invariant-culture text.
                    throw this.CreateInvalidEnumValueException(((long)(v)).ToString(System.Globalization.CultureInfo.InvariantCulture), @"VDX.Configuration.ClipBehavior");
            }
            return s;
        }
        
        protected override void InitCallbacks() {
        }
    }
}

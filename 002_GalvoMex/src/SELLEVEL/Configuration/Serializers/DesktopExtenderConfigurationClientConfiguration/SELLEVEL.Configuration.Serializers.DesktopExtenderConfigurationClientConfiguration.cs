/*
 * Turns a DesktopExtenderConfigurationClientConfiguration object graph into XML using the
 * primitive write methods of XmlSerializationWriter. Write8_Item is the public entry point. It
 * starts the document and then hands the root object to Write7_Item, which calls down through the
 * writers for redirections, creation conditions, security items and client options. Every nested
 * writer follows the same steps in the same order: null check, exact-type check, start element,
 * optional xsi:type, children in a fixed order, end element. Element names come from string
 * literals, all namespaces are empty, and the class keeps no state of its own.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
namespace SELLEVEL.Configuration.Serializers.DesktopExtenderConfigurationClientConfiguration {

public class XmlSerializationWriterDesktopExtenderConfigurationClientConfiguration : System.Xml.Serialization.XmlSerializationWriter {
    /// <summary>
    /// WriteStartDocument runs before any element is written. A null root still produces a
    /// document, holding only a nil-tagged root element, and then the method returns.
    /// </summary>
    public void Write8_Item(object o) {
        this.WriteStartDocument();
        if (o == null) {
            this.WriteNullTagLiteral(@"DesktopExtenderConfigurationClientConfiguration", @"");
            return;
        }
        // Marks the next element as the document's top-level element for the base writer, so it
        // must come right before the root element is started.
        this.TopLevelElement();
        // A non-null root is passed with needType false, so its runtime type must match exactly.
        // An instance of a derived class throws an unknown-type exception instead of being
        // written.
        Write7_Item(@"DesktopExtenderConfigurationClientConfiguration", @"", ((SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfiguration)o), true, false);
    }
    
    /// <summary>
    /// Every WriteN method uses this parameter contract. n and ns name the element. isNullable
    /// decides whether null becomes a nil element or is skipped. needType false enforces an exact
    /// type match, while true writes an xsi:type attribute instead.
    /// </summary>
    private void Write7_Item(string n, string ns, SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfiguration o, bool isNullable, bool needType) {
        if ((object)(o) == null) {
            if (isNullable) this.WriteNullTagLiteral(n, ns);
            return;
        }
        if (!needType) {
            System.Type t = o.GetType();
            // The check is type equality, not assignability, so subclasses are rejected here.
            if (!(t == typeof(SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfiguration))) throw this.CreateUnknownTypeException(o);
        }
        
        this.WriteStartElement(n, ns, ((object)(SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfiguration)o), false, null);
        if (needType) this.WriteXsiType(@"DesktopExtenderConfigurationClientConfiguration", @"");
        // ClientOptions is written before the redirections. Because isNullable is false, a null
        // ClientOptions leaves out the element entirely rather than writing a nil tag.
        Write3_Item(@"ClientOptions", @"", ((SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfigurationClientOptions)o.ClientOptions), false, false);
        // A null list writes no ClientToServerRedirections element at all. An empty list writes an
        // empty wrapper, so null and empty round-trip differently.
        System.Collections.Generic.List<SELLEVEL.Configuration.Redirection> a169 = ((System.Collections.Generic.List<SELLEVEL.Configuration.Redirection>)o.ClientToServerRedirections);
        if (a169!=null) {
            this.WriteStartElement(@"ClientToServerRedirections", @"", null, false);
            {
                int ia170 = 0;
				// The count is read once before the loop, and each item is fetched through the
				// List indexer.
				int ca170 = ((System.Collections.ICollection)a169).Count;
                while (ia170 < ca170) {
                    // Each redirection becomes a Redirection child. Null entries are skipped
                    // without any output because isNullable is false.
                    Write6_Redirection(@"Redirection", @"", ((SELLEVEL.Configuration.Redirection)a169[ia170]), false, false);
                    ia170++;
                }
            }
            this.WriteEndElement();
        }
        this.WriteEndElement(o);
    }
    
    private void Write6_Redirection(string n, string ns, SELLEVEL.Configuration.Redirection o, bool isNullable, bool needType) {
        if ((object)(o) == null) {
            if (isNullable) this.WriteNullTagLiteral(n, ns);
            return;
        }
        if (!needType) {
            System.Type t = o.GetType();
            if (!(t == typeof(SELLEVEL.Configuration.Redirection))) throw this.CreateUnknownTypeException(o);
        }
        
        this.WriteStartElement(n, ns, ((object)(SELLEVEL.Configuration.Redirection)o), false, null);
        if (needType) this.WriteXsiType(@"Redirection", @"");
        this.WriteElementString(@"FileType", @"", ((string)o.FileType));
        this.WriteElementString(@"Icon", @"", ((string)o.Icon));
        {
            // Verbs follow the same wrapper rule as the other lists. Each entry is written as a
            // string element inside Verbs.
            System.Collections.Generic.List<string> a249 = (System.Collections.Generic.List<string>)o.Verbs;
            if (a249 != null) {
                this.WriteStartElement(@"Verbs", @"", null, false);
                int ia250 = 0;
                int ca250 = ((System.Collections.ICollection)(System.Collections.Generic.List<string>)a249).Count;
                while (ia250 < ca250) {
                    this.WriteElementString(@"string", @"", ((string)a249[ia250]));
                    ia250++;
                }
                this.WriteEndElement();
            }
        }
        // CreateCondition comes after Verbs. A null condition is omitted, not written as nil.
        Write5_CreationCondition(@"CreateCondition", @"", ((SELLEVEL.Configuration.CreationCondition)o.CreateCondition), false, false);
        this.WriteEndElement(o);
    }
    
    private void Write5_CreationCondition(string n, string ns, SELLEVEL.Configuration.CreationCondition o, bool isNullable, bool needType) {
        if ((object)(o) == null) {
            if (isNullable) this.WriteNullTagLiteral(n, ns);
            return;
        }
        if (!needType) {
            System.Type t = o.GetType();
            if (!(t == typeof(SELLEVEL.Configuration.CreationCondition))) throw this.CreateUnknownTypeException(o);
        }
        
        this.WriteStartElement(n, ns, ((object)(SELLEVEL.Configuration.CreationCondition)o), false, null);
        if (needType) this.WriteXsiType(@"CreationCondition", @"");
        // CheckAppAvailability is always written, even when false. XmlConvert.ToString gives the
        // lowercase xsd forms "true" or "false", and those go out as raw text.
        this.WriteElementStringRaw(@"CheckAppAvailability", @"", System.Xml.XmlConvert.ToString((bool)((bool)o.CheckAppAvailability)));
        {
            System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem> a313 = (System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>)o.AllowedUserGroups;
            if (a313 != null) {
                this.WriteStartElement(@"AllowedUserGroups", @"", null, false);
                int ia314 = 0;
                int ca314 = ((System.Collections.ICollection)(System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>)a313).Count;
                while (ia314 < ca314) {
                    // Items under AllowedUserGroups are named NamedSecurityItem.
                    Write4_NamedSecurityItem(@"NamedSecurityItem", @"", ((SELLEVEL.Configuration.NamedSecurityItem)a313[ia314]), false, false);
                    ia314++;
                }
                this.WriteEndElement();
            }
        }
        {
            System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem> a328 = (System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>)o.AllowedUserNames;
            if (a328 != null) {
                this.WriteStartElement(@"AllowedUserNames", @"", null, false);
                int ia329 = 0;
                int ca329 = ((System.Collections.ICollection)(System.Collections.Generic.List<SELLEVEL.Configuration.NamedSecurityItem>)a328).Count;
                while (ia329 < ca329) {
                    // Items under AllowedUserNames are named Item, not NamedSecurityItem as under
                    // AllowedUserGroups. A reader must expect both names for the same item type.
                    Write4_NamedSecurityItem(@"Item", @"", ((SELLEVEL.Configuration.NamedSecurityItem)a328[ia329]), false, false);
                    ia329++;
                }
                this.WriteEndElement();
            }
        }
        this.WriteEndElement(o);
    }
    
    private void Write4_NamedSecurityItem(string n, string ns, SELLEVEL.Configuration.NamedSecurityItem o, bool isNullable, bool needType) {
        if ((object)(o) == null) {
            if (isNullable) this.WriteNullTagLiteral(n, ns);
            return;
        }
        if (!needType) {
            System.Type t = o.GetType();
            if (!(t == typeof(SELLEVEL.Configuration.NamedSecurityItem))) throw this.CreateUnknownTypeException(o);
        }
        
        this.WriteStartElement(n, ns, ((object)(SELLEVEL.Configuration.NamedSecurityItem)o), false, null);
        if (needType) this.WriteXsiType(@"NamedSecurityItem", @"");
        this.WriteElementString(@"Name", @"", ((string)o.Name));
        this.WriteEndElement(o);
    }
    
    private void Write3_Item(string n, string ns, SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfigurationClientOptions o, bool isNullable, bool needType) {
        if ((object)(o) == null) {
            if (isNullable) this.WriteNullTagLiteral(n, ns);
            return;
        }
        if (!needType) {
            System.Type t = o.GetType();
            if (!(t == typeof(SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfigurationClientOptions))) throw this.CreateUnknownTypeException(o);
        }
        
        this.WriteStartElement(n, ns, ((object)(SELLEVEL.Configuration.DesktopExtenderConfigurationClientConfigurationClientOptions)o), false, null);
        if (needType) this.WriteXsiType(null, @"");
        // autodetect is treated as the default and produces no element. For example,
        // HideClientTaskbar = yes writes <HideClientTaskbar>yes</HideClientTaskbar>, while
        // autodetect writes nothing.
        if (((SELLEVEL.Configuration.AutodetectYesNo)o.HideClientTaskbar) != SELLEVEL.Configuration.AutodetectYesNo.autodetect) this.WriteElementString(@"HideClientTaskbar", @"", ((string)Write1_AutodetectYesNo(((SELLEVEL.Configuration.AutodetectYesNo)o.HideClientTaskbar))));
        // False booleans are omitted, so only true produces an element. This differs from
        // CheckAppAvailability, which is written whatever its value.
        if (((bool)o.EndClientAppsOnLogoff)) this.WriteElementStringRaw(@"EndClientAppsOnLogoff", @"", System.Xml.XmlConvert.ToString((bool)((bool)o.EndClientAppsOnLogoff)));
        if (((SELLEVEL.Configuration.AutodetectYesNo)o.DetectAlreadyRunningClientApps) != SELLEVEL.Configuration.AutodetectYesNo.autodetect) this.WriteElementString(@"DetectAlreadyRunningClientApps", @"", ((string)Write1_AutodetectYesNo(((SELLEVEL.Configuration.AutodetectYesNo)o.DetectAlreadyRunningClientApps))));
        if (((bool)o.WindowKeysPassthrough)) this.WriteElementStringRaw(@"WindowKeysPassthrough", @"", System.Xml.XmlConvert.ToString((bool)((bool)o.WindowKeysPassthrough)));
        // These two strings are always handed to WriteElementString, after the conditional flags
        // and in this fixed order.
        this.WriteElementString(@"IgnoredApplications", @"", ((string)o.IgnoredApplications));
        this.WriteElementString(@"NoVirtualZOrderClientAppList", @"", ((string)o.NoVirtualZOrderClientAppList));
        this.WriteEndElement(o);
    }
    
    /// <summary>
    /// Maps each named enum member to its lowercase XML literal. Any other numeric value, such as
    /// one cast from 7, reaches the default case. There it throws, reporting the number as an
    /// invariant-culture string together with a type-name literal.
    /// </summary>
    private string Write1_AutodetectYesNo(SELLEVEL.Configuration.AutodetectYesNo v) {
        string s = null;
        switch (v) {
			case SELLEVEL.Configuration.AutodetectYesNo.autodetect: s = @"autodetect"; break;
			case SELLEVEL.Configuration.AutodetectYesNo.yes: s = @"yes"; break;
			case SELLEVEL.Configuration.AutodetectYesNo.no: s = @"no"; break;
			default: throw this.CreateInvalidEnumValueException(((System.Int64)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"VDX.Configuration.AutodetectYesNo");
        }
        
        return s;
    }
    
    /// <summary>
    /// Left empty because this writer registers no callbacks. The override is still needed because
    /// the base class declares the method abstract.
    /// </summary>
    protected override void InitCallbacks() {
    }
}

}

using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace SELLEVEL.Configuration.Serializers.Redirection
{
    /// <summary>
    /// Writes redirection configuration to XML
    /// </summary>
    public class XmlSerializationWriterRedirection : XmlSerializationWriter
    {
        /// <summary>
        /// Entry point for a whole document; a null root is still written, as a nil element.
        /// </summary>
        public void Write5_Redirection(object o)
        {
            WriteStartDocument();
            if (o == null)
            {
                WriteNullTagLiteral(ey.acf(18024), ey.acf(16816));
                return;
            }
            TopLevelElement();
            Write4_Redirection(ey.acf(18024), ey.acf(16816), (SELLEVEL.Configuration.Redirection)o, true, false);
        }

        /// <summary>
        /// A null object writes a nil tag only when isNullable is set; otherwise the element is
        /// left out.
        /// </summary>
        private void Write4_Redirection(string n, string ns, SELLEVEL.Configuration.Redirection o, bool isNullable, bool needType)
        {
            if (o == null)
            {
                if (isNullable)
                {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            // When no xsi:type is written, only the exact Redirection type may pass; a subclass
            // throws because its extra members could not be read back.
            if (!needType && o.GetType() != typeof(SELLEVEL.Configuration.Redirection))
            {
                throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType)
            {
                WriteXsiType(ey.acf(18024), ey.acf(16816));
            }
            WriteElementString(ey.acf(18036), ey.acf(16816), o.FileType);
            WriteElementString(ey.acf(17004), ey.acf(16816), o.Icon);

            // A null list writes no wrapper element, while an empty list writes an empty one, so
            // readers can tell the two apart.
            List<string> verbs = o.Verbs;
            if (verbs != null)
            {
                WriteStartElement(ey.acf(18047), ey.acf(16816), null, false);
                for (int i = 0; i < verbs.Count; i++)
                {
                    WriteElementString(ey.acf(17925), ey.acf(16816), verbs[i]);
                }
                WriteEndElement();
            }

            // A null CreateCondition is skipped because isNullable is false here.
            Write3_CreationCondition(ey.acf(16919), ey.acf(16816), o.CreateCondition, false, false);
            WriteEndElement(o);
        }

        private void Write3_CreationCondition(string n, string ns, SELLEVEL.Configuration.CreationCondition o, bool isNullable, bool needType)
        {
            if (o == null)
            {
                if (isNullable)
                {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            if (!needType && o.GetType() != typeof(SELLEVEL.Configuration.CreationCondition))
            {
                throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType)
            {
                WriteXsiType(ey.acf(16945), ey.acf(16816));
            }
            // The raw write sends the value unescaped, which holds because XmlConvert gives the
            // lowercase "true" or "false".
            WriteElementStringRaw(ey.acf(17091), ey.acf(16816), XmlConvert.ToString(o.CheckAppAvailability));

            // Groups are written before user names; each null list is left out and each empty list
            // gives an empty wrapper.
            List<SELLEVEL.Configuration.NamedSecurityItem> groups = o.AllowedUserGroups;
            if (groups != null)
            {
                WriteStartElement(ey.acf(17110), ey.acf(16816), null, false);
                for (int i = 0; i < groups.Count; i++)
                {
                    // Null entries inside the list are dropped, since isNullable is false.
                    Write2_NamedSecurityItem(ey.acf(17128), ey.acf(16816), groups[i], false, false);
                }
                WriteEndElement();
            }

            List<SELLEVEL.Configuration.NamedSecurityItem> userNames = o.AllowedUserNames;
            if (userNames != null)
            {
                WriteStartElement(ey.acf(17138), ey.acf(16816), null, false);
                for (int i = 0; i < userNames.Count; i++)
                {
                    Write2_NamedSecurityItem(ey.acf(12347), ey.acf(16816), userNames[i], false, false);
                }
                WriteEndElement();
            }

            WriteEndElement(o);
        }

        private void Write2_NamedSecurityItem(string n, string ns, SELLEVEL.Configuration.NamedSecurityItem o, bool isNullable, bool needType)
        {
            if (o == null)
            {
                if (isNullable)
                {
                    WriteNullTagLiteral(n, ns);
                }
                return;
            }
            // Only the exact NamedSecurityItem type is allowed when no xsi:type is emitted.
            if (!needType && o.GetType() != typeof(SELLEVEL.Configuration.NamedSecurityItem))
            {
                throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType)
            {
                WriteXsiType(ey.acf(17029), ey.acf(16816));
            }
            WriteElementString(ey.acf(17047), ey.acf(16816), o.Name);
            WriteEndElement(o);
        }

        protected override void InitCallbacks()
        {
        }
    }
}

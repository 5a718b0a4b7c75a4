/*
 * Converts the SELLEVEL.Configuration.ClipBehavior enum to and from one unqualified XML element
 * whose text is "session", "individual" or "disabled". ClipBehaviorSerializer is the entry point:
 * the XmlSerializer base takes a writer or reader from the abstract XmlSerializer1, and Serialize
 * or Deserialize casts it back and calls Write2 or Read2. Reading depends on InitIDs having put
 * the expected names into the reader's NameTable first. XmlSerializerContract gives out new
 * readers, writers and serializers and names the write method, for the exact enum type only.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Collections;

namespace SELLEVEL.Configuration.Serializers.ClipBehavior
{
    public class XmlSerializationWriterClipBehavior : System.Xml.Serialization.XmlSerializationWriter
    {
        public void Write2_ClipBehavior(object o)
        {
            // Null is written as an empty ClipBehavior tag, so a document is produced either way.
            base.WriteStartDocument();
            if (o == null)
            {
                base.WriteEmptyTag("ClipBehavior", "");
                return;
            }
            // The object must be a boxed ClipBehavior; any other type throws InvalidCastException
            // at this cast.
            base.WriteElementString("ClipBehavior", "", this.Write1_ClipBehavior(((global::SELLEVEL.Configuration.ClipBehavior) o)));
        }
        
        private string Write1_ClipBehavior(global::SELLEVEL.Configuration.ClipBehavior v)
        {
            string s = null;
            // Names are written in lowercase as declared; an out-of-range value like
            // (ClipBehavior)4 hits default and throws with "4" in invariant format.
            switch (v) {
                case global::SELLEVEL.Configuration.ClipBehavior.session: s = @"session"; break;
                case global::SELLEVEL.Configuration.ClipBehavior.individual: s = @"individual"; break;
                case global::SELLEVEL.Configuration.ClipBehavior.disabled: s = @"disabled"; break;
                default: throw base.CreateInvalidEnumValueException(((long) (v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "SELLEVEL.Configuration.ClipBehavior");
            }
            return s;
        }
        
        protected override void InitCallbacks()
        {
        }
    }

	public class XmlSerializationReaderClipBehavior : System.Xml.Serialization.XmlSerializationReader
	{
		private string id2_Item;
		private string id1_ClipBehavior;
		public object Read2_ClipBehavior()
		{
			object o = null;
			// Moves past the declaration, comments and whitespace to the first content node before
			// testing it.
			Reader.MoveToContent();
			if (Reader.NodeType == System.Xml.XmlNodeType.Element)
			{
				// Reference equality holds only because InitIDs atomized these names in the same
				// NameTable; a ClipBehavior element in any namespace other than none, or any other
				// name, throws.
				if (((object) Reader.LocalName == (object)id1_ClipBehavior && (object) Reader.NamespaceURI == (object)id2_Item))
				{
					o = Read1_ClipBehavior(Reader.ReadElementString());
				}
				else
				{
					throw CreateUnknownNodeException();
				}
			}
			else
			{
				// Non-element content goes to UnknownNode and the method returns null instead of a
				// value.
				UnknownNode(null, "");
			}
			return (object)o;
		}
		
		private global::SELLEVEL.Configuration.ClipBehavior Read1_ClipBehavior(string s)
		{
			// Text must match exactly and case-sensitively; "Session" or padded text throws via
			// CreateUnknownConstantException.
			switch (s) {
				case @"session": return global::SELLEVEL.Configuration.ClipBehavior.session;
				case @"individual": return global::SELLEVEL.Configuration.ClipBehavior.individual;
                case @"disabled": return global::SELLEVEL.Configuration.ClipBehavior.disabled;
                default: throw CreateUnknownConstantException(s, typeof(global::SELLEVEL.Configuration.ClipBehavior));
			}
		}
		
		protected override void InitCallbacks()
		{
		}
		
		/// <summary>
		/// Must run before Read2_ClipBehavior, which compares names against these stored instances;
		/// the XmlSerializationReader base calls it during initialization.
		/// </summary>
		protected override void InitIDs()
		{
			id2_Item = Reader.NameTable.Add("");
			id1_ClipBehavior = Reader.NameTable.Add("ClipBehavior");
		}
	}
	
	/// <summary>
	/// Base for ClipBehaviorSerializer that creates this namespace's reader and writer pair.
	/// </summary>
	public abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer
	{
		protected override System.Xml.Serialization.XmlSerializationReader CreateReader()
		{
			return new XmlSerializationReaderClipBehavior();
		}
		protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter()
		{
			return new XmlSerializationWriterClipBehavior();
		}
	}
	
	public sealed class ClipBehaviorSerializer : XmlSerializer1
	{
		
		public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader)
		{
			// Checks for the same ClipBehavior element in no namespace that Read2 accepts.
			return xmlReader.IsStartElement("ClipBehavior", "");
		}
		
		protected override void Serialize(object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer)
		{
			((XmlSerializationWriterClipBehavior)writer).Write2_ClipBehavior(objectToSerialize);
		}

		protected override System.Object Deserialize(System.Xml.Serialization.XmlSerializationReader reader)
		{
			return ((XmlSerializationReaderClipBehavior)reader).Read2_ClipBehavior();
		}
	}

	public class XmlSerializerContract : global::System.Xml.Serialization.XmlSerializerImplementation
	{
		/// <summary>
		/// Each get returns a new reader or writer instance, so callers share no state.
		/// </summary>
		public override global::System.Xml.Serialization.XmlSerializationReader Reader { get { return new XmlSerializationReaderClipBehavior(); } }
		public override global::System.Xml.Serialization.XmlSerializationWriter Writer { get { return new XmlSerializationWriterClipBehavior(); } }

        Hashtable readMethods = null;

        /// <summary>
        /// Lazily maps "full type name:element name" to the name of the writer method,
        /// Write2_ClipBehavior.
        /// </summary>
        public override System.Collections.Hashtable WriteMethods
        {
            get
            {
                if (this.writeMethods == null)
                {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp[@"SELLEVEL.Configuration.ClipBehavior:ClipBehavior"] = @"Write2_ClipBehavior";                    
                    // The repeated null check keeps any table already stored, which is then
                    // returned.
                    if (writeMethods == null) writeMethods = _tmp;
                }
                return writeMethods;
            }
        }

		Hashtable writeMethods = null;

		global::System.Collections.Hashtable typedSerializers;
		public override System.Boolean CanSerialize(System.Type type)
		{
			// Matches only the exact ClipBehavior type; Nullable<ClipBehavior> and other types
			// return false.
			if (type == typeof(global::SELLEVEL.Configuration.ClipBehavior)) return true;
			return false;
		}
		public override System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type)
		{
			// Creates a new serializer each call for the enum and returns null for anything else.
			if (type == typeof(global::SELLEVEL.Configuration.ClipBehavior)) return new ClipBehaviorSerializer();
			return null;
		}
	}
}

/*
 * Converts the SELLEVEL.Configuration.AutodetectOrList enum to and from one unqualified XML
 * element whose text is the member name, "autodetect" or "list". AutodetectOrListSerializer is the
 * entry point: the XmlSerializer base obtains a writer or reader from the abstract XmlSerializer1
 * and hands it to Serialize or Deserialize, which cast it back and call Write2 or Read2.
 * XmlSerializerContract exposes the same reader, writer and serializer through the
 * XmlSerializerImplementation lookup members, and matches only the exact enum type.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Collections;

namespace SELLEVEL.Configuration.Serializers.AutodetectOrList
{
    public class XmlSerializationWriterAutodetectOrList : System.Xml.Serialization.XmlSerializationWriter
    {
        public void Write2_AutodetectOrList(object o)
        {
            // A null value still produces an element, as an empty tag, so the output always holds
            // a root element.
            base.WriteStartDocument();
            if (o == null)
            {
                base.WriteEmptyTag("AutodetectOrList", "");
                return;
            }
            // Any non-null object must be a boxed AutodetectOrList; any other type fails at this
            // cast with InvalidCastException.
            base.WriteElementString("AutodetectOrList", "", this.Write1_AutodetectOrList(((global::SELLEVEL.Configuration.AutodetectOrList) o)));
        }
        
        private string Write1_AutodetectOrList(global::SELLEVEL.Configuration.AutodetectOrList v)
        {
            string s = null;
            // A value outside the enum, for example (AutodetectOrList)7, reaches default and
            // throws with the text "7", formatted with the invariant culture.
            switch (v) {
                case global::SELLEVEL.Configuration.AutodetectOrList.autodetect: s = @"autodetect"; break;
                case global::SELLEVEL.Configuration.AutodetectOrList.list: s = @"list"; break;
                default: throw base.CreateInvalidEnumValueException(((long) (v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "SELLEVEL.Configuration.AutodetectOrList");
            }
            return s;
        }
        
        protected override void InitCallbacks()
        {
        }
    }

	public class XmlSerializationReaderAutodetectOrList : System.Xml.Serialization.XmlSerializationReader
	{
		private string id2_Item;
		private string id1_AutodetectOrList;
		public object Read2_AutodetectOrList()
		{
			object o = null;
			// MoveToContent skips the declaration, comments and whitespace, so the test below sees
			// the first element or other content node.
			Reader.MoveToContent();
			if (Reader.NodeType == System.Xml.XmlNodeType.Element)
			{
				// Reference equality works because InitIDs put both names into the reader's
				// NameTable, so a matching LocalName is the same string instance; anything but
				// AutodetectOrList with no namespace throws.
				if (((object) Reader.LocalName == (object)id1_AutodetectOrList && (object) Reader.NamespaceURI == (object)id2_Item))
				{
					o = Read1_AutodetectOrList(Reader.ReadElementString());
				}
				else
				{
					throw CreateUnknownNodeException();
				}
			}
			else
			{
				// A non-element node is passed to UnknownNode, and o stays null, so the caller
				// gets null rather than an exception here.
				UnknownNode(null, "");
			}
			return (object)o;
		}
		
		private global::SELLEVEL.Configuration.AutodetectOrList Read1_AutodetectOrList(string s)
		{
			// Matching is exact and case-sensitive: "list" maps to list, while "List" or " list"
			// throws.
			switch (s) {
				case @"autodetect": return global::SELLEVEL.Configuration.AutodetectOrList.autodetect;
				case @"list": return global::SELLEVEL.Configuration.AutodetectOrList.list;
                default: throw CreateUnknownConstantException(s, typeof(global::SELLEVEL.Configuration.AutodetectOrList));
			}
		}
		
		protected override void InitCallbacks()
		{
		}
		
		/// <summary>
		/// Must run before Read2, because its reference comparisons need these atomized strings;
		/// the XmlSerializationReader base calls it while initializing.
		/// </summary>
		protected override void InitIDs()
		{
			id2_Item = Reader.NameTable.Add("");
			id1_AutodetectOrList = Reader.NameTable.Add("AutodetectOrList");
		}
	}
	
	/// <summary>
	/// Pairs this namespace's reader and writer for the concrete serializer; the other serializer
	/// namespaces each declare their own XmlSerializer1.
	/// </summary>
	public abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer
	{
		protected override System.Xml.Serialization.XmlSerializationReader CreateReader()
		{
			return new XmlSerializationReaderAutodetectOrList();
		}
		protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter()
		{
			return new XmlSerializationWriterAutodetectOrList();
		}
	}
	
	public sealed class AutodetectOrListSerializer : XmlSerializer1
	{
		
		public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader)
		{
			// Accepts the same element name and empty namespace that Read2 requires.
			return xmlReader.IsStartElement("AutodetectOrList", "");
		}
		
		protected override void Serialize(object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer)
		{
			((XmlSerializationWriterAutodetectOrList)writer).Write2_AutodetectOrList(objectToSerialize);
		}
		
		protected override System.Object Deserialize(System.Xml.Serialization.XmlSerializationReader reader)
		{
			return ((XmlSerializationReaderAutodetectOrList)reader).Read2_AutodetectOrList();
		}
	}
    
    public class XmlSerializerContract : global::System.Xml.Serialization.XmlSerializerImplementation
    {
        /// <summary>
        /// Each get builds a new reader or writer, so no state carries over between uses.
        /// </summary>
        public override global::System.Xml.Serialization.XmlSerializationReader Reader { get { return new XmlSerializationReaderAutodetectOrList(); } }
        public override global::System.Xml.Serialization.XmlSerializationWriter Writer { get { return new XmlSerializationWriterAutodetectOrList(); } }
        
        Hashtable readMethods = null;

        Hashtable writeMethods = null;

		public override global::System.Collections.Hashtable TypedSerializers
		{
			get
			{
				if (this.typedSerializers == null)
				{
					global::System.Collections.Hashtable _tmp = new global::System.Collections.Hashtable();
					// The key is the enum's full type name, a colon, then the root element name.
					_tmp.Add(@"SELLEVEL.Configuration.AutodetectOrList:AutodetectOrList", new AutodetectOrListSerializer());
					// The second null check keeps a table set after the first test, so this call
					// then returns that table instead of its own copy.
					if (typedSerializers == null) typedSerializers = _tmp;
				}
				return this.typedSerializers;
			}
		}

		global::System.Collections.Hashtable typedSerializers;
		public override System.Boolean CanSerialize(System.Type type)
		{
			// Only the exact enum type matches; Nullable<AutodetectOrList> or any other type
			// returns false.
			if (type == typeof(global::SELLEVEL.Configuration.AutodetectOrList)) return true;
			return false;
		}
		public override System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type)
		{
			// Returns a new serializer on each call, unlike the one cached in TypedSerializers,
			// and null for every other type.
			if (type == typeof(global::SELLEVEL.Configuration.AutodetectOrList)) return new AutodetectOrListSerializer();
			return null;
		}
	}
}

/*
 * Converts the SELLEVEL.Configuration.AutodetectYesNo enum to and from one unqualified XML element
 * whose text is "autodetect", "yes" or "no". AutodetectYesNoSerializer gets its writer and reader
 * from the abstract XmlSerializer1; Serialize casts the writer and calls Write2_AutodetectYesNo,
 * and Deserialize casts the reader and calls Read2_AutodetectYesNo. XmlSerializerContract
 * publishes the reader, writer, write-method name and serializer for the exact enum type, building
 * its lookup tables lazily.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Collections;

namespace SELLEVEL.Configuration.Serializers.AutodetectYesNo
{
    public class XmlSerializationWriterAutodetectYesNo : System.Xml.Serialization.XmlSerializationWriter
    {
        public void Write2_AutodetectYesNo(object o)
        {
            // A null value is written as an empty AutodetectYesNo tag, not omitted.
            base.WriteStartDocument();
            if (o == null)
            {
                base.WriteEmptyTag("AutodetectYesNo", "");
                return;
            }
            // The object is unboxed to AutodetectYesNo; passing another type throws
            // InvalidCastException at this cast.
            base.WriteElementString("AutodetectYesNo", "", this.Write1_AutodetectYesNo(((global::SELLEVEL.Configuration.AutodetectYesNo) o)));
        }
        
        private string Write1_AutodetectYesNo(global::SELLEVEL.Configuration.AutodetectYesNo v)
        {
            string s = null;
            // Each named member maps to its own lowercase text; an undefined value such as
            // (AutodetectYesNo)9 goes to default and throws, carrying "9" in the message.
            switch (v) {
                case global::SELLEVEL.Configuration.AutodetectYesNo.autodetect: s = @"autodetect"; break;
                case global::SELLEVEL.Configuration.AutodetectYesNo.yes: s = @"yes"; break;
                case global::SELLEVEL.Configuration.AutodetectYesNo.no: s = @"no"; break;
                default: throw base.CreateInvalidEnumValueException(((long) (v)).ToString(System.Globalization.CultureInfo.InvariantCulture), "SELLEVEL.Configuration.AutodetectYesNo");
            }
            return s;
        }
        
        protected override void InitCallbacks()
        {
        }
    }

	public class XmlSerializationReaderAutodetectYesNo : System.Xml.Serialization.XmlSerializationReader
	{
		private string id1_AutodetectYesNo;
		private string id2_Item;
		private global::SELLEVEL.Configuration.AutodetectYesNo Read1_AutodetectYesNo(string s)
		{
			// Comparison is ordinal and case-sensitive, so "Yes" or "no " raises
			// CreateUnknownConstantException instead of mapping.
			switch (s) {
				case @"autodetect": return global::SELLEVEL.Configuration.AutodetectYesNo.autodetect;
				case @"yes": return global::SELLEVEL.Configuration.AutodetectYesNo.yes;
                case @"no": return global::SELLEVEL.Configuration.AutodetectYesNo.no;
                default: throw CreateUnknownConstantException(s, typeof(global::SELLEVEL.Configuration.AutodetectYesNo));
			}
		}
		
		protected override void InitCallbacks()
		{
		}
		
		/// <summary>
		/// Atomizes the element name and the empty namespace in the reader's NameTable, so element
		/// names read later can be compared by reference; the XmlSerializationReader base calls
		/// this while initializing.
		/// </summary>
		protected override void InitIDs()
		{
			id1_AutodetectYesNo = Reader.NameTable.Add("AutodetectYesNo");
			id2_Item = Reader.NameTable.Add("");
		}
	}
	
	/// <summary>
	/// Supplies the matching reader and writer pair for AutodetectYesNoSerializer; the class name
	/// repeats in each serializer namespace.
	/// </summary>
	public abstract class XmlSerializer1 : System.Xml.Serialization.XmlSerializer
	{
		protected override System.Xml.Serialization.XmlSerializationReader CreateReader()
		{
			return new XmlSerializationReaderAutodetectYesNo();
		}
		protected override System.Xml.Serialization.XmlSerializationWriter CreateWriter()
		{
			return new XmlSerializationWriterAutodetectYesNo();
		}
	}
	
	public sealed class AutodetectYesNoSerializer : XmlSerializer1
	{
		
		public override System.Boolean CanDeserialize(System.Xml.XmlReader xmlReader)
		{
			// True only when the next content is an AutodetectYesNo start element with no
			// namespace.
			return xmlReader.IsStartElement("AutodetectYesNo", "");
		}
		
		protected override void Serialize(object objectToSerialize, System.Xml.Serialization.XmlSerializationWriter writer)
		{
			((XmlSerializationWriterAutodetectYesNo)writer).Write2_AutodetectYesNo(objectToSerialize);
		}
		
		protected override System.Object Deserialize(System.Xml.Serialization.XmlSerializationReader reader)
		{
			return ((XmlSerializationReaderAutodetectYesNo)reader).Read2_AutodetectYesNo();
		}
	}
    
    public class XmlSerializerContract : global::System.Xml.Serialization.XmlSerializerImplementation
    {
        /// <summary>
        /// A new reader or writer is created on every access.
        /// </summary>
        public override global::System.Xml.Serialization.XmlSerializationReader Reader { get { return new XmlSerializationReaderAutodetectYesNo(); } }
        public override global::System.Xml.Serialization.XmlSerializationWriter Writer { get { return new XmlSerializationWriterAutodetectYesNo(); } }
        
        Hashtable readMethods = null;
        
        /// <summary>
        /// Maps the key "full type name:element name" to the name of the public writer method that
        /// serializes it.
        /// </summary>
        public override System.Collections.Hashtable WriteMethods
        {
            get
            {
                if (this.writeMethods == null)
                {
                    System.Collections.Hashtable _tmp = new System.Collections.Hashtable();
                    _tmp[@"SELLEVEL.Configuration.AutodetectYesNo:AutodetectYesNo"] = @"Write2_AutodetectYesNo";
                    // Assigns only if still null, so a table already stored is not replaced and is
                    // the one returned.
                    if (writeMethods == null) writeMethods = _tmp;
                }
                return writeMethods;
            }
        }
        
        Hashtable writeMethods = null;

		public override global::System.Collections.Hashtable TypedSerializers
		{
			get
			{
				if (this.typedSerializers == null)
				{
					global::System.Collections.Hashtable _tmp = new global::System.Collections.Hashtable();
					// Caches one AutodetectYesNoSerializer under the same key format that
					// WriteMethods uses.
					_tmp.Add(@"SELLEVEL.Configuration.AutodetectYesNo:AutodetectYesNo", new AutodetectYesNoSerializer());
					if (typedSerializers == null) typedSerializers = _tmp;
				}
				return this.typedSerializers;
			}
		}

		global::System.Collections.Hashtable typedSerializers;
		public override System.Boolean CanSerialize(System.Type type)
		{
			// Exact type match only, so derived lookups such as Nullable<AutodetectYesNo> return
			// false.
			if (type == typeof(global::SELLEVEL.Configuration.AutodetectYesNo)) return true;
			return false;
		}
		public override System.Xml.Serialization.XmlSerializer GetSerializer(System.Type type)
		{
			// Gives a new serializer per call for the enum and null for every other type.
			if (type == typeof(global::SELLEVEL.Configuration.AutodetectYesNo)) return new AutodetectYesNoSerializer();
			return null;
		}
	}
}

/*
 * Ties the LicenseServer serializers into the XmlSerializer machinery. It answers which type they
 * handle and hands out reader, writer and serializer instances. Reader, Writer and GetSerializer
 * return a new object on each call. ReadMethods and TypedSerializers build their one-entry tables
 * on first use and keep them in fields for later calls.
 */
using System;
using System.Xml.Serialization;
using System.Collections;

namespace SELLEVEL.Configuration.Serializers.LicenseServer {
    public class XmlSerializerContract : XmlSerializerImplementation {
        
        private Hashtable readMethods = null;
        
        private Hashtable writeMethods = null;
        
        private Hashtable typedSerializers = null;
        
        public override XmlSerializationReader Reader {
            get {
                return new XmlSerializationReaderLicenseServer();
            }
        }
        
        public override XmlSerializationWriter Writer {
            get {
                return new XmlSerializationWriterLicenseServer();
            }
        }
        
        public override Hashtable ReadMethods {
            get {
                if ((this.readMethods == null)) {
                    Hashtable _tmp = new Hashtable();
                    // Maps the type key to the name of the reader method that reads that type.
                    _tmp[@"VDX.Configuration.LicenseServer::"] = @"Read1_LicenseServer";
                    // Checks the field again before storing, so a table that is already in place
                    // is kept.
                    if ((this.readMethods == null)) {
                        this.readMethods = _tmp;
                    }
                }
                return this.readMethods;
            }
        }
        
        public override Hashtable TypedSerializers {
            get {
                if ((this.typedSerializers == null)) {
                    Hashtable _tmp = new Hashtable();
                    _tmp.Add(@"VDX.Configuration.LicenseServer::", new LicenseServerSerializer());
                    if ((this.typedSerializers == null)) {
                        this.typedSerializers = _tmp;
                    }
                }
                return this.typedSerializers;
            }
        }
        
        /// <summary>
        /// Only the exact LicenseServer type is accepted; a derived type returns false.
        /// </summary>
        public override bool CanSerialize(System.Type type) {
            if ((type == typeof(SELLEVEL.Configuration.LicenseServer))) {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Returns null for any other type, in line with CanSerialize.
        /// </summary>
        public override XmlSerializer GetSerializer(System.Type type) {
            if ((type == typeof(SELLEVEL.Configuration.LicenseServer))) {
                return new LicenseServerSerializer();
            }
            return null;
        }
    }
}

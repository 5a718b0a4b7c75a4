namespace SELLEVEL.Configuration
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/DEConfiguration.xsd")]
    public enum AutodetectYesNo
    {
        autodetect,
        yes,
        no,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/DEConfiguration.xsd")]
    public enum AutodetectOrList
    {
        autodetect,
        list,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://tempuri.org/DEConfiguration.xsd")]
    public enum ClipBehavior
    {
        session,
        individual,
        disabled,
    }
}

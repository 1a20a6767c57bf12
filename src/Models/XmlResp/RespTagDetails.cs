using System.Xml.Serialization;

namespace ReqRespTagDetails.Models.XmlResp
{
    /// <summary>
    /// The switch's reply. As in ReqTagDetails, only the root is in the schema namespace; Head and
    /// Txn are unqualified. The Signature element that ends the reply is not bound.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://npci.org/etc/schema/")]
    [System.Xml.Serialization.XmlRootAttribute("RespTagDetails", Namespace = "http://npci.org/etc/schema/", IsNullable = false)]
    public class RespTagDetails
    {
        [System.Xml.Serialization.XmlElementAttribute("Head", Namespace = "")]
        public Head Head { get; set; }

        [System.Xml.Serialization.XmlElementAttribute("Txn", Namespace = "")]
        public Txn Txn { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Head
    {
        [System.Xml.Serialization.XmlAttributeAttribute("ver", Namespace = "")]
        public string Ver { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("ts", Namespace = "")]
        public string Ts { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("orgId", Namespace = "")]
        public string OrgId { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("msgId", Namespace = "")]
        public string MsgId { get; set; }
    }
}

/*
 * Defines the XmlSerializer mapping for a tag-details request: a ReqTagDetails root holding a Head
 * and a Txn, where the Txn may carry a Vehicle. The root element is namespace-qualified, while the
 * Head and Txn elements under it are unqualified. Most values sit in attributes named exactly as
 * the lowercase properties. The classes only hold data: each property reads and writes a private
 * backing field with no checks.
 */
using System.Xml.Serialization;


namespace ReqRespTagDetails.Models.XmlReq
{
    /// <summary>
    /// The root element is named ReqTagDetails and carries the schema namespace; IsNullable false
    /// means a null instance is not written with xsi:nil.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://npci.org/etc/schema/")]
    [System.Xml.Serialization.XmlRootAttribute("ReqTagDetails", Namespace = "http://npci.org/etc/schema/", IsNullable = false)]
    public class ReqTagDetails
    {

        private Head headField;

        private Txn txnField;

        /// <summary>
        /// Namespace "" makes the Head element unqualified even though its parent is qualified; Txn
        /// below follows the same rule.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute(Namespace = "")]
        public Head Head
        {
            get
            {
                return this.headField;
            }
            set
            {
                this.headField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Namespace = "")]
        public Txn Txn
        {
            get
            {
                return this.txnField;
            }
            set
            {
                this.txnField = value;
            }
        }
    }

    /// <summary>
    /// Request header whose four values are written as attributes of the Head element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class Head
    {

        private string verField;

        private string tsField;

        private string orgIdField;

        private string msgIdField;

        /// <summary>
        /// Without an explicit name, the attribute takes the property name as written, so renaming
        /// any of these lowercase properties changes the XML.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ver
        {
            get
            {
                return this.verField;
            }
            set
            {
                this.verField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ts
        {
            get
            {
                return this.tsField;
            }
            set
            {
                this.tsField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string orgId
        {
            get
            {
                return this.orgIdField;
            }
            set
            {
                this.orgIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string msgId
        {
            get
            {
                return this.msgIdField;
            }
            set
            {
                this.msgIdField = value;
            }
        }
    }

    /// <summary>
    /// The request's transaction element; it shares its class name with the response Txn, and the
    /// two are kept apart only by their namespaces.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute("Txn", Namespace = "", IsNullable = false)]
    public class Txn
    {

        private TxnVehicle vehicleField;

        private string idField;

        private string noteField;

        private string refIdField;

        private string refUrlField;

        private string tsField;

        private string typeField;

        private string orgTxnIdField;

        /// <summary>
        /// Has no XML attribute, so it maps to a child element named Vehicle; leaving it null omits
        /// that element.
        /// </summary>
        public TxnVehicle Vehicle
        {
            get
            {
                return this.vehicleField;
            }
            set
            {
                this.vehicleField = value;
            }
        }

        /// <summary>
        /// Each of these string properties maps to a Txn attribute of the same name; null values
        /// are left out of the output.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string note
        {
            get
            {
                return this.noteField;
            }
            set
            {
                this.noteField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string refId
        {
            get
            {
                return this.refIdField;
            }
            set
            {
                this.refIdField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string refUrl
        {
            get
            {
                return this.refUrlField;
            }
            set
            {
                this.refUrlField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ts
        {
            get
            {
                return this.tsField;
            }
            set
            {
                this.tsField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string type
        {
            get
            {
                return this.typeField;
            }
            set
            {
                this.typeField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string orgTxnId
        {
            get
            {
                return this.orgTxnIdField;
            }
            set
            {
                this.orgTxnIdField = value;
            }
        }
    }

    /// <summary>
    /// Vehicle lookup keys, all carried as attributes of the Vehicle element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class TxnVehicle
    {

        private string tIDField;

        private string vehicleRegNoField;

        private string tagIdField;

        /// <summary>
        /// The attribute name is "TID" in capitals, unlike its lowercase siblings, because it comes
        /// from the property name.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TID
        {
            get
            {
                return this.tIDField;
            }
            set
            {
                this.tIDField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string vehicleRegNo
        {
            get
            {
                return this.vehicleRegNoField;
            }
            set
            {
                this.vehicleRegNoField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string tagId
        {
            get
            {
                return this.tagIdField;
            }
            set
            {
                this.tagIdField = value;
            }
        }
    }
}

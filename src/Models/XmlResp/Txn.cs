/*
 * Maps the Txn part of a tag-details response for XmlSerializer. A Txn holds one Resp, a Resp may
 * hold a Vehicle, and a Vehicle holds a list of VehicleDetails, each of which is a list of
 * name/value Detail entries. SaveRequestRespose walks this tree and turns Detail names into
 * procedure parameters, so vehicle fields arrive as generic pairs, not typed properties.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ReqRespTagDetails.Models.XmlResp
{
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class Txn
    {
        /// <summary>
        /// Unqualified Resp child; when absent it stays null, and SaveRequestRespose then fails at
        /// its first Resp access.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Resp", Namespace = "")]
        public TxnResp Resp { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("id", Namespace = "")]
        public string Id { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("note", Namespace = "")]
        public string Note { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("refId", Namespace = "")]
        public string RefId { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("refUrl", Namespace = "")]
        public string RefUrl { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("ts", Namespace = "")]
        public string Ts { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("type", Namespace = "")]
        public string Type { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("orgTxnId", Namespace = "")]
        public string OrgTxnId { get; set; }
    }
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class TxnResp
    {

        [System.Xml.Serialization.XmlElementAttribute("Vehicle", Namespace = "")]
        public TxnRespVehicle Vehicle { get; set; }

        /// <summary>
        /// Parsed as an xs:dateTime, so a ts value in another format makes deserialization throw;
        /// when the attribute is absent, the property keeps DateTime's default.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("ts", Namespace = "")]
        public System.DateTime Ts { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("result", Namespace = "")]
        public string Result { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("respCode", Namespace = "")]
        public string RespCode { get; set; }

        /// <summary>
        /// The count attributes are kept as text, so no number check happens during
        /// deserialization.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("totReqCnt", Namespace = "")]
        public string TotReqCnt { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("successReqCnt", Namespace = "")]
        public string SuccessReqCnt { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class TxnRespVehicle
    {
        /// <summary>
        /// Each repeated VehicleDetails element becomes one list entry, in document order.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("VehicleDetails", Namespace = "")]
        public List<TxnRespVehicleDetails> VehicleDetails { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("errCode", Namespace = "")]
        public string ErrCode { get; set; }
    }

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class TxnRespVehicleDetails
    {
        [System.Xml.Serialization.XmlElementAttribute("Detail", Namespace = "")]
        public List<Detail> Detail { get; set; }
    }
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class Detail
    {

        /// <summary>
        /// Detail names are matched by SaveRequestRespose after upper-casing, so the case used here
        /// does not matter; Value may be missing and is then bound as an empty string.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute("name", Namespace = "")]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("value", Namespace = "")]
        public string Value { get; set; }
    }
}

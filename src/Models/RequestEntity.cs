namespace ReqRespTagDetails.Models
{
    /// <summary>
    /// The JSON body of a tag-details request, and the lookup key for Get_Xml_Data.
    /// </summary>
    public class RequestEntity
    {
        public string TagId { get; set; }

        public string TID { get; set; }

        public string VehRegNo { get; set; }
    }
}

namespace ReqRespTagDetails.Models
{
    /// <summary>
    /// Created by the tag-details actions; nothing is read from it.
    /// </summary>
    public class ReqRespDBModels
    {
    }
}

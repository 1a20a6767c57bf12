/*
 * Takes a JSON request and loads the matching header, transaction and vehicle fields from the
 * database. It builds a request XML, sends it, and checks the XML reply for configured special
 * characters and for one XML signature against a certificate file. A reply that passes is
 * deserialized and stored along with the paths of its request and response copies, which are saved
 * under year, month and day folders. The reply then becomes a JSON body holding Table1 with a code
 * and result, plus Table2 when vehicle details exist. Each instance reads its settings from app
 * configuration when it is created.
 */
using LOGS;
using ReqRespTagDetails.DBConnection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ReqRespTagDetails.Models;
using ReqRespTagDetails.XmlFileProcess;
using ReqRespTagDetails.SendingFunctions;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Web;
using System.Web.Http;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace ReqRespTagDetails.Controllers
{
    public class ReqRespTagDetailsController : ApiController
    {
        /// <summary>
        /// Set only when the reply carries vehicle details, and serialized straight into
        /// TablesJson. Otherwise it stays null and the DataSet fallback in finally builds the body.
        /// </summary>
        JObject objTables = null;
        System.Timers.Timer tmrConnection;
        CommonDBConnection commonDB = new CommonDBConnection();
        ClsMaintainLog objLogtrace = new ClsMaintainLog();
        /// <summary>
        /// Root folder for the saved XML copies. Writexmfile and the stored request and response
        /// paths both place year\month\day folders under it.
        /// </summary>
        readonly string FileSavePath = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["FileDirectoryPath"]);
        /// <summary>
        /// Static, so the lock in Writexmfile is shared by every controller instance in the
        /// process, not just by one request.
        /// </summary>
        private static object objFileLock = new object();
        /// <summary>
        /// File name of the certificate, joined to SSLCertificatePath in VerifyXmlFile. Its public
        /// key checks the reply's signature.
        /// </summary>
        readonly string Certificatename = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["SSLCertificateName"]);
        /// <summary>
        /// A '|'-separated list of strings. ValidateValue rejects any reply that contains a
        /// non-empty entry.
        /// </summary>
        readonly string Specialchar = System.Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["SpecialCharList"]);
        SendReqRespTagDetails Objsend = new SendReqRespTagDetails();
        /// <summary>
        /// Upper-cased when read, so "true", "True" and "TRUE" all turn on logging of caught
        /// exceptions.
        /// </summary>
        readonly string LogTrace = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["TestMode"]).ToUpper();

        /// <summary>
        /// Folder that holds the certificate file named by Certificatename.
        /// </summary>
        readonly string SSLCertificatePath = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["SSLCertificatePath"]);
        /// <summary>
        /// Each construction starts a 10-second timer on this instance. The handler stops and
        /// restarts it around an empty try block. Dispose releases it when Web API disposes the
        /// controller at the end of the request.
        /// </summary>
        public ReqRespTagDetailsController()
        {
            if (this.tmrConnection == null)
            {
                // The interval is in milliseconds, so 10000 is ten seconds between Elapsed events.
                this.tmrConnection = new System.Timers.Timer(10000);
                this.tmrConnection.Elapsed += new ElapsedEventHandler(this.tmrConnection_Elasped);
                this.tmrConnection.Enabled = true;
                this.tmrConnection.Start();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The constructor always creates the timer, so it is never null when disposal
                // reaches this line.
                this.tmrConnection.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, not on the request thread,
        /// so this can run while the action is in progress.
        /// </summary>
        private void tmrConnection_Elasped(object sender, ElapsedEventArgs e)
        {
            this.tmrConnection.Enabled = false;
            this.tmrConnection.Stop();
            try
            {

            }
            finally
            {
                this.tmrConnection.Enabled = true;
                this.tmrConnection.Start();
            }
        }

        /// <summary>
        /// Always answers HTTP 200. The outcome is carried in TablesJson: Table1 and Table2 when the
        /// switch returned vehicle details, else Table1 alone.
        /// </summary>
        [HttpPost]
        public HttpResponseMessage RequestTagDetails(HttpRequestMessage request)
        {
            // The try block may set this, but finally always replaces it. The reply that is sent
            // is the one built in finally.
            HttpResponseMessage responseOut = null;
            string content = string.Empty, sendxml = string.Empty, responsexml = string.Empty;
            string msgid = string.Empty;
            string responsecode = string.Empty;
            string Result = string.Empty;
            // Stays empty unless the reply has vehicle details. In that case finally falls back to
            // JSON built from the Table1-only DataSet.
            string TablesJson = "";
            var year = DateTime.Now.Year.ToString();
            var month = DateTime.Now.ToString("MMM");
            // These date parts rebuild the same folder layout that Writexmfile uses. "MMM" gives
            // the culture's abbreviated month name, and the day is not zero-padded, so the 5th
            // gives folder "5".
            var Day = DateTime.Now.Day.ToString();
            ReqRespTagDetails.Models.RequestEntity RequestEntityobj = new ReqRespTagDetails.Models.RequestEntity();
            ReqRespTagDetails.Models.XmlReq.ReqTagDetails ReqTagobj = new Models.XmlReq.ReqTagDetails();
            ReqRespTagDetails.Models.XmlResp.RespTagDetails RespTagobj = new Models.XmlResp.RespTagDetails();
            ReqRespTagDetails.Models.XmlReq.Head Headreg = new Models.XmlReq.Head();
            ReqRespTagDetails.Models.XmlReq.Txn Txnreg = new Models.XmlReq.Txn();
            ReqRespTagDetails.Models.XmlReq.TxnVehicle Vehiclereg = new Models.XmlReq.TxnVehicle();
            ReqRespTagDetails.Models.XmlResp.RespTagDetails objgenerateresponse = new ReqRespTagDetails.Models.XmlResp.RespTagDetails();
            ReqRespTagDetails.Models.ReqRespDBModels objReqRespDBModels = new ReqRespDBModels();
            ReqRespTagDetails.Models.RespErrorModels objRespErrorModels = new ReqRespTagDetails.Models.RespErrorModels();
            DataTable ResEntity = new DataTable();
            DataTable ResOther = new DataTable();
            DataSet ResTableList = new DataSet();
            DataTable dtData = new DataTable();
            try
            {
                if (Request != null)
                {
                    Task<string> task = request.Content.ReadAsStringAsync();
                    // Blocks on Result until the whole body has been read. A read failure surfaces
                    // as an exception that the catch turns into code 500.
                    content = task.Result;
                    if (!string.IsNullOrEmpty(content))
                    {
                        // Json.NET maps the body onto RequestEntity. Malformed JSON throws and is
                        // answered through the catch as an internal server error.
                        RequestEntityobj = getValuesFromJson(content);
                        string Flag = "true";
                        // Flag is fixed to "true" in this action, so the database and network path
                        // is taken for every non-empty body.
                        if (Flag.ToLower() == "true")
                        {
                            // Only Tables[0] is read, and only its first row supplies fields. If
                            // the table is empty, the else branch answers code 500.
                            DataSet dsRequest = commonDB.Get_Xml_Data(RequestEntityobj);
                            if (dsRequest.Tables[0].Rows.Count != 0)
                            {
                                dtData = dsRequest.Tables[0];
                                if (dtData != null && dtData.Rows.Count > 0)
                                {
                                    // Head and Txn both take their timestamp from the TXN_TS
                                    // column.
                                    Headreg.ver = Convert.ToString(dtData.Rows[0]["H_VER"]);
                                    Headreg.ts = Convert.ToString(dtData.Rows[0]["TXN_TS"]);
                                    Headreg.orgId = Convert.ToString(dtData.Rows[0]["ORG_ID"]);
                                    // msgId also names the saved files. For example, msgId "M1"
                                    // produces M1Request.xml and M1Response.xml.
                                    Headreg.msgId = Convert.ToString(dtData.Rows[0]["MDGID"]);

                                    Txnreg.id = Convert.ToString(dtData.Rows[0]["TXN_ID"]);
                                    Txnreg.note = Convert.ToString(dtData.Rows[0]["NOTE"]);
                                    Txnreg.refId = Convert.ToString(dtData.Rows[0]["REFID"]);
                                    Txnreg.refUrl = Convert.ToString(dtData.Rows[0]["REFURL"]);
                                    Txnreg.ts = Convert.ToString(dtData.Rows[0]["TXN_TS"]);
                                    Txnreg.type = Convert.ToString(dtData.Rows[0]["TYPE"]);
                                    Txnreg.orgTxnId = Convert.ToString(dtData.Rows[0]["ORG_TXNID"]);
                                    Vehiclereg.TID = Convert.ToString(dtData.Rows[0]["TID"]);
                                    Vehiclereg.vehicleRegNo = Convert.ToString(dtData.Rows[0]["VEHICLEREGNO"]);
                                    Vehiclereg.tagId = Convert.ToString(dtData.Rows[0]["TAGID"]);
                                }
                                ReqTagobj.Head = Headreg;
                                ReqTagobj.Txn = Txnreg;
                                // Txn is the same object as Txnreg, so this attaches the vehicle
                                // fields to the transaction already placed on the request.
                                ReqTagobj.Txn.Vehicle = Vehiclereg;

                                CreateXML createxml = new CreateXML();

                                // CreatedXML serializes the request model into the string that is
                                // both saved and sent.
                                sendxml = createxml.CreatedXML(ReqTagobj);
                                // The request copy is written before sending, so it exists even
                                // when SendRequest throws.
                                Writexmfile(FileSavePath, Headreg.msgId + "Request", sendxml);
                                // The reply text returned here is saved, parsed into a DataSet,
                                // checked, and then deserialized. The same string is used at each
                                // step.
                                responsexml = Objsend.SendRequest(sendxml);
                                Writexmfile(FileSavePath, Headreg.msgId + "Response", responsexml);
                                StringReader strsrdr = new StringReader(responsexml);
                                DataSet dsres = new DataSet();
                                // ReadXml infers tables from the reply's elements. An empty or
                                // malformed reply makes it throw, and the catch answers with code
                                // 500.
                                dsres.ReadXml(strsrdr);
                                if (dsres != null)
                                {
                                    string TagID = "";
                                    string VehReg = "";
                                    string TID = "";

                                    string TagStatus = "";
                                    string ExcCode = "";
                                    // Contains guards against replies that have no Detail
                                    // elements. Without it, Tables["Detail"] would be null and
                                    // Rows would throw.
                                    if (dsres.Tables.Contains("Detail") && dsres.Tables["Detail"].Rows.Count > 0)
                                    {
                                        DataTable dtDetail = dsres.Tables["Detail"];
                                        if (dtDetail.Rows.Count > 0)
                                        {
                                            for (int i = 0; i < dtDetail.Rows.Count; i++)
                                            {
                                                string Name = dtDetail.Rows[i][0].ToString();
                                                // Each Detail row is a name/value pair taken by
                                                // column position, so the inferred column order
                                                // decides which column is the name.
                                                string Value = dtDetail.Rows[i][1].ToString();
                                                // Names other than these five are ignored. When a
                                                // name repeats, the last row's value wins.
                                                switch (Name)
                                                {
                                                    case "TAGID":
                                                        TagID = Value;
                                                        break;

                                                    case "REGNUMBER":
                                                        VehReg = Value;
                                                        break;

                                                    case "TID":
                                                        TID = Value;
                                                        break;

                                                    case "TAGSTATUS":
                                                        TagStatus = Value;
                                                        break;

                                                    case "EXCCODE":
                                                        ExcCode = Value;
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }
                                if (!string.IsNullOrEmpty(responsexml))
                                {
                                    // Both checks run before the result is tested. ValidateValue
                                    // removes the root's last child before scanning whenever the
                                    // text mentions "signature".
                                    bool ValiStatus = ValidateValue(responsexml);
                                    bool verifyxmlstatus = VerifyXmlFile(responsexml, Certificatename);
                                    // Both checks must pass before the reply is deserialized and
                                    // stored. Otherwise the message below says which check failed.
                                    if (ValiStatus && verifyxmlstatus)
                                    {
                                        string errormsg;
                                        bool schemastatus = ValidateXML(responsexml, out errormsg);
                                        using (StringReader sr = new StringReader(responsexml))
                                        {
                                            // Deserialize throws when the reply does not match the
                                            // RespTagDetails model, and the catch turns that into
                                            // code 500.
                                            XmlSerializer reader = new XmlSerializer(typeof(ReqRespTagDetails.Models.XmlResp.RespTagDetails));
                                            RespTagobj = (ReqRespTagDetails.Models.XmlResp.RespTagDetails)reader.Deserialize(sr);
                                        }
                                        // Rebuilt from the date parts taken at the start:
                                        // root\year\month\day\msgId plus "Request.xml" or
                                        // "Response.xml". This matches the files written above
                                        // when the date has not changed in between.
                                        string requestfilepath = FileSavePath + "\\" + year + "\\" + month + "\\" + Day + "\\" + Headreg.msgId + "Request.xml";
                                        string responsefilepath = FileSavePath + "\\" + year + "\\" + month + "\\" + Day + "\\" + Headreg.msgId + "Response.xml";
                                        // Stores the parsed reply together with the paths of both
                                        // saved copies.
                                        int intTxnSlNo = commonDB.SaveRequestRespose(RespTagobj, requestfilepath, responsefilepath);
                                        // Code and result come from the reply's Txn/Resp element.
                                        // A reply without Txn or Resp throws a
                                        // NullReferenceException, which reaches the catch.
                                        responsecode = RespTagobj.Txn.Resp.RespCode;
                                        Result = RespTagobj.Txn.Resp.Result;
                                        if (RespTagobj.Txn.Resp.Vehicle != null)
                                        {
                                            // Without vehicle details, TablesJson stays empty. The
                                            // finally block then sends Table1 with the reply's own
                                            // code and result.
                                            if (RespTagobj.Txn.Resp.Vehicle != null && RespTagobj.Txn.Resp.Vehicle.VehicleDetails != null)
                                            {
                                                #region new code

                                                // Table1 holds a single object with the reply's code
                                                // and result, wrapped in an array.
                                                JObject first = new JObject(new JProperty("ResponseCode", responsecode), new JProperty("Result", Result));

                                                JArray array = new JArray();
                                                array.Add(first);
                                                // Table2 is added as the nested array of details,
                                                // so their values keep their JSON escapes.
                                                objTables = new JObject(new JProperty("Table1", array), new JProperty("Table2", JToken.FromObject(RespTagobj.Txn.Resp.Vehicle.VehicleDetails)));
                                                // Gives
                                                // {"Table1":[{"ResponseCode":…,"Result":…}],"Table2":…},
                                                // where Table2 is whatever JSON VehicleDetails
                                                // serializes to.
                                                TablesJson = JsonConvert.SerializeObject(objTables);
                                                #endregion
                                            }
                                        }

                                        responseOut = Request.CreateResponse(HttpStatusCode.OK, "Success");

                                    }
                                    else
                                    {
                                        // Failure codes are the numeric HTTP status written as
                                        // text, for example "400", and answered in Table1.
                                        responsecode = System.Convert.ToString(System.Convert.ToInt32(HttpStatusCode.BadRequest));
                                        // A true ValiStatus here means only the signature check
                                        // failed. A false ValiStatus always reports special
                                        // characters, even when the signature also failed.
                                        Result = ValiStatus ? "Signature verification failed for response body." : "special characters found in respose body.";
                                    }

                                }
                                else
                                {
                                    responsecode = System.Convert.ToString(System.Convert.ToInt32(HttpStatusCode.BadRequest));
                                    Result = "Response XML is null.";
                                }
                            }
                            else
                            {
                                // Reached when Get_Xml_Data returns no rows for the request
                                // entity.
                                responsecode = System.Convert.ToString(System.Convert.ToInt32(HttpStatusCode.InternalServerError));
                                Result = "Internal Server error";
                            }
                        }
                        else
                        {
                            responsecode = System.Convert.ToString(System.Convert.ToInt32(HttpStatusCode.NotFound));
                            Result = "ICD2.5 is not working.";
                        }
                    }
                    else
                    {
                        // An empty body skips all database, file and network work.
                        responsecode = System.Convert.ToString(System.Convert.ToInt32(HttpStatusCode.BadRequest));
                        Result = "Request is empty";
                    }
                }
            }
            catch (Exception exp)
            {
                // Any exception in the steps above, from JSON parsing to deserialization, ends
                // here with code 500.
                responsecode = System.Convert.ToString(System.Convert.ToInt32(HttpStatusCode.InternalServerError));
                Result = "Internal Server Error";
                if (LogTrace == "TRUE")
                {
                    // Only the exception message is logged, without its stack trace, and only in
                    // test mode.
                    objLogtrace.WriteApplicationLog("ReqRespTagDetailAPI", "ReRespTagDetail", "RequestTagDetail", "Entered into catch block: " + exp.Message);
                }
            }
            finally
            {
                // ResTableList holds Table1, the body sent back when TablesJson is still empty.
                ResEntity.Columns.Add("ResponseCode");
                ResEntity.Columns.Add("Result");
                DataRow dr = ResEntity.NewRow();
                dr["ResponseCode"] = responsecode;
                dr["Result"] = Result;
                ResEntity.Rows.Add(dr);
                ResTableList.Tables.Add(ResEntity);
                // Table1 is always the first table. ResOther is added after it only when it holds
                // rows.
                if (ResOther != null && ResOther.Rows.Count > 0)
                {
                    ResTableList.Tables.Add(ResOther);
                }
                // The "Success" body is created first and then replaced by the JSON content two
                // lines below.
                responseOut = Request.CreateResponse(HttpStatusCode.OK, "Success");
                if (string.IsNullOrEmpty(TablesJson))
                {
                    // Fallback: serializes the DataSet holding Table1, so failures and replies
                    // without vehicle details share this shape.
                    TablesJson = commonDB.ConvertDataSetTojSonString(ResTableList);
                }
                // The body is sent as UTF-8 with content type application/json, whichever path
                // built it.
                responseOut.Content = new StringContent(TablesJson, Encoding.UTF8, "application/json");
            }
            return responseOut;
        }

        /// <summary>
        /// Follows the same steps as RequestTagDetails, but takes a registration number as VRN
        /// instead of a JSON body and writes no XML copies. Flag is empty here, so the check below
        /// fails and the outcome is code 404 with the ICD2.5 message. A blank VRN gives code 400.
        /// The response built in finally stays local, because the method returns nothing.
        /// </summary>
        public void GetTagDetails(string VRN)
        {
            HttpResponseMessage responseOut = null;
            string content = string.Empty, sendxml = string.Empty, responsexml = string.Empty;
            string msgid = string.Empty;
            string responsecode = string.Empty;
            string Result = string.Empty;
            string TablesJson = "";
            var year = DateTime.Now.Year.ToString();
            var month = DateTime.Now.ToString("MMM");
            var Day = DateTime.Now.Day.ToString();
            ReqRespTagDetails.Models.RequestEntity RequestEntityobj = new ReqRespTagDetails.Models.RequestEntity();
            ReqRespTagDetails.Models.XmlReq.ReqTagDetails ReqTagobj = new Models.XmlReq.ReqTagDetails();
            ReqRespTagDetails.Models.XmlResp.RespTagDetails RespTagobj = new Models.XmlResp.RespTagDetails();
            ReqRespTagDetails.Models.XmlReq.Head Headreg = new Models.XmlReq.Head();
            ReqRespTagDetails.Models.XmlReq.Txn Txnreg = new Models.XmlReq.Txn();
            ReqRespTagDetails.Models.XmlReq.TxnVehicle Vehiclereg = new Models.XmlReq.TxnVehicle();
            ReqRespTagDetails.Models.XmlResp.RespTagDetails objgenerateresponse = new ReqRespTagDetails.Models.XmlResp.RespTagDetails();
            ReqRespTagDetails.Models.ReqRespDBModels objReqRespDBModels = new ReqRespDBModels();
            ReqRespTagDetails.Models.RespErrorModels objRespErrorModels = new ReqRespTagDetails.Models.RespErrorModels();
            DataTable ResEntity = new DataTable();
            DataTable ResOther = new DataTable();
            DataSet ResTableList = new DataSet();
            DataTable dtData = new DataTable();
            try
            {
                if (Request != null)
                {
                    if (!string.IsNullOrEmpty(VRN))
                    {
                        string Flag = "";
                        // VRN is the only field set on the request entity passed to the database
                        // lookup.
                        RequestEntityobj.VehRegNo = VRN;
                        if (Flag.ToLower() == "true")
                        {
                            DataSet dsRequest = commonDB.Get_Xml_Data(RequestEntityobj);
                            if (dsRequest.Tables[0].Rows.Count != 0)
                            {
                                dtData = dsRequest.Tables[0];
                                if (dtData != null && dtData.Rows.Count > 0)
                                {
                                    Headreg.ver = Convert.ToString(dtData.Rows[0]["H_VER"]);
                                    Headreg.ts = Convert.ToString(dtData.Rows[0]["TXN_TS"]);
                                    Headreg.orgId = Convert.ToString(dtData.Rows[0]["ORG_ID"]);
                                    Headreg.msgId = Convert.ToString(dtData.Rows[0]["MDGID"]);

                                    Txnreg.id = Convert.ToString(dtData.Rows[0]["TXN_ID"]);
                                    Txnreg.note = Convert.ToString(dtData.Rows[0]["NOTE"]);
                                    Txnreg.refId = Convert.ToString(dtData.Rows[0]["REFID"]);
                                    Txnreg.refUrl = Convert.ToString(dtData.Rows[0]["REFURL"]);
                                    Txnreg.ts = Convert.ToString(dtData.Rows[0]["TXN_TS"]);
                                    Txnreg.type = Convert.ToString(dtData.Rows[0]["TYPE"]);
                                    Txnreg.orgTxnId = Convert.ToString(dtData.Rows[0]["ORG_TXNID"]);

                                    Vehiclereg.TID = Convert.ToString(dtData.Rows[0]["TID"]);
                                    Vehiclereg.vehicleRegNo = Convert.ToString(dtData.Rows[0]["VEHICLEREGNO"]);
                                    Vehiclereg.tagId = Convert.ToString(dtData.Rows[0]["TAGID"]);
                                }
                                ReqTagobj.Head = Headreg;
                                ReqTagobj.Txn = Txnreg;
                                ReqTagobj.Txn.Vehicle = Vehiclereg;

                                CreateXML createxml = new CreateXML();

                                sendxml = createxml.CreatedXML(ReqTagobj);
                                responsexml = Objsend.SendRequest(sendxml);
                                StringReader strsrdr = new StringReader(responsexml);
                                DataSet dsres = new DataSet();
                                dsres.ReadXml(strsrdr);
                                if (dsres != null)
                                {
                                    string TagID = "";
                                    string VehReg = "";
                                    string TID = "";

                                    string TagStatus = "";
                                    string ExcCode = "";
                                    // Tables["Detail"] returns null when the reply has no Detail
                                    // table. Reading Rows then throws, and the catch answers with
                                    // code 500.
                                    if (dsres.Tables["Detail"].Rows.Count > 0)
                                    {
                                        DataTable dtDetail = dsres.Tables["Detail"];
                                        if (dtDetail.Rows.Count > 0)
                                        {
                                            for (int i = 0; i < dtDetail.Rows.Count; i++)
                                            {
                                                string Name = dtDetail.Rows[i][0].ToString();
                                                string Value = dtDetail.Rows[i][1].ToString();
                                                switch (Name)
                                                {
                                                    case "TAGID":
                                                        TagID = Value;
                                                        break;

                                                    case "REGNUMBER":
                                                        VehReg = Value;
                                                        break;

                                                    case "TID":
                                                        TID = Value;
                                                        break;

                                                    case "TAGSTATUS":
                                                        TagStatus = Value;
                                                        break;

                                                    case "EXCCODE":
                                                        ExcCode = Value;
                                                        break;
                                                }
                                            }
                                        }
                                    }
                                }
                                if (!string.IsNullOrEmpty(responsexml))
                                {
                                    bool ValiStatus = ValidateValue(responsexml);
                                    bool verifyxmlstatus = VerifyXmlFile(responsexml, Certificatename);
                                    if (ValiStatus && verifyxmlstatus)
                                    {
                                        string errormsg;
                                        bool schemastatus = ValidateXML(responsexml, out errormsg);
                                        using (StringReader sr = new StringReader(responsexml))
                                        {
                                            XmlSerializer reader = new XmlSerializer(typeof(ReqRespTagDetails.Models.XmlResp.RespTagDetails));
                                            RespTagobj = (ReqRespTagDetails.Models.XmlResp.RespTagDetails)reader.Deserialize(sr);
                                        }
                                        string requestfilepath = FileSavePath + "\\" + year + "\\" + month + "\\" + Day + "\\" + Headreg.msgId + "Request.xml";
                                        string responsefilepath = FileSavePath + "\\" + year + "\\" + month + "\\" + Day + "\\" + Headreg.msgId + "Response.xml";
                                        // The stored paths are built from the date parts read at
                                        // method start, in the same layout RequestTagDetails uses.
                                        int intTxnSlNo = commonDB.SaveRequestRespose(RespTagobj, requestfilepath, responsefilepath);
                                        responsecode = RespTagobj.Txn.Resp.RespCode;
                                        Result = RespTagobj.Txn.Resp.Result;
                                        if (RespTagobj.Txn.Resp.Vehicle != null)
                                        {
                                            if (RespTagobj.Txn.Resp.Vehicle != null && RespTagobj.Txn.Resp.Vehicle.VehicleDetails != null)
                                            {
                                                #region new code

                                                JObject first = new JObject(new JProperty("ResponseCode", responsecode), new JProperty("Result", Result));

                                                JArray array = new JArray();
                                                array.Add(first);
                                                objTables = new JObject(new JProperty("Table1", array), new JProperty("Table2", JToken.FromObject(RespTagobj.Txn.Resp.Vehicle.VehicleDetails)));
                                                TablesJson = JsonConvert.SerializeObject(objTables);
                                                #endregion
                                            }
                                        }

                                        responseOut = Request.CreateResponse(HttpStatusCode.OK, "Success");

                                    }
                                    else
                                    {
                                        responsecode = System.Convert.ToString(System.Convert.ToInt32(HttpStatusCode.BadRequest));
                                        Result = ValiStatus ? "Signature verification failed for response body." : "special characters found in respose body.";
                                    }

                                }
                                else
                                {
                                    responsecode = System.Convert.ToString(System.Convert.ToInt32(HttpStatusCode.BadRequest));
                                    Result = "Response XML is null.";
                                }
                            }
                            else
                            {
                                responsecode = System.Convert.ToString(System.Convert.ToInt32(HttpStatusCode.InternalServerError));
                                Result = "Internal Server error";
                            }
                        }
                        else
                        {
                            responsecode = System.Convert.ToString(System.Convert.ToInt32(HttpStatusCode.NotFound));
                            Result = "ICD2.5 is not working.";
                        }
                    }
                    else
                    {
                        responsecode = System.Convert.ToString(System.Convert.ToInt32(HttpStatusCode.BadRequest));
                        Result = "Request is empty";
                    }
                }
            }
            catch (Exception exp)
            {
                responsecode = System.Convert.ToString(System.Convert.ToInt32(HttpStatusCode.InternalServerError));
                Result = "Internal Server Error";
                if (LogTrace == "TRUE")
                {
                    objLogtrace.WriteApplicationLog("ReqRespTagDetailAPI", "ReRespTagDetail", "RequestTagDetail", "Entered into catch block: " + exp.Message);
                }
            }
            finally
            {
                ResEntity.Columns.Add("ResponseCode");
                ResEntity.Columns.Add("Result");
                DataRow dr = ResEntity.NewRow();
                dr["ResponseCode"] = responsecode;
                dr["Result"] = Result;
                ResEntity.Rows.Add(dr);
                ResTableList.Tables.Add(ResEntity);
                if (ResOther != null && ResOther.Rows.Count > 0)
                {
                    ResTableList.Tables.Add(ResOther);
                }
                responseOut = Request.CreateResponse(HttpStatusCode.OK, "Success");
                // No DataSet fallback runs here. Unless vehicle details were returned, the content
                // is an empty string.
                responseOut.Content = new StringContent(TablesJson, Encoding.UTF8, "application/json");
            }
        }

        public ReqRespTagDetails.Models.RequestEntity getValuesFromJson(string jsonRequest)
        {
            // An empty body or the literal "null" yields null. Json.NET ignores unknown properties
            // by default.
            return JsonConvert.DeserializeObject<ReqRespTagDetails.Models.RequestEntity>(jsonRequest);
        }

        /// <summary>
        /// Returns false if the reply cannot be parsed or if it contains any configured special
        /// character. Otherwise returns true.
        /// </summary>
        public bool ValidateValue(string xmlResponse)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xmlResponse);
                XmlNode root = doc.DocumentElement;
                // The test is case-insensitive over the whole text. Any mention of "signature",
                // whether in an element, attribute or value, removes the root's last child,
                // whatever that child is.
                if (xmlResponse.ToLower().Contains("signature"))
                {
                    root.RemoveChild(root.LastChild);
                }
                string modifiedxml = doc.OuterXml;
                // For example, a setting of "#|$" gives "#" and "$". Empty entries, from "||" or a
                // trailing '|', are skipped below.
                string[] special_values = Specialchar.Split('|');
                foreach (string spval in special_values)
                {
                    if (spval != "")
                    {
                        // An ordinal substring match on the re-serialized XML. Escapes such as
                        // &amp; in OuterXml are what gets scanned, not the decoded text.
                        if (modifiedxml.Contains(spval))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                if (LogTrace == "TRUE")
                {
                    objLogtrace.WriteApplicationLog("ReqRespTagDetails", "ReqRespTagDetailsController", "ValidateValue", System.Convert.ToString(ex));
                }
                return false;
            }
        }

        /// <summary>
        /// Validates the reply against XSD\XMLSchema0.xsd under the application's base folder. The
        /// handler fires for warnings as well as errors, so either makes the result false.
        /// errorMessage keeps the last message raised.
        /// </summary>
        private bool ValidateXML(string xmlinput, out string errorMessage)
        {
            bool schemaValidation = true;
            string sError = "";
            try
            {
                XmlSchemaSet schema = new XmlSchemaSet();
                // The schema file is loaded again on every call. A missing or invalid file throws
                // and is reported through the catch.
                string path = AppDomain.CurrentDomain.BaseDirectory + @"XSD\XMLSchema0.xsd";
                schema.Add("http://npci.org/etc/schema/", path);
                XDocument xdoc = XDocument.Parse(xmlinput);
                xdoc.Validate(schema, (s, e) => { sError = e.Message; schemaValidation = false; });
                // Empty when validation raised no event.
                errorMessage = sError;
            }
            catch (Exception ex)
            {
                schemaValidation = false;
                errorMessage = "XML Schema Validation : " + ex.Message;
                if (LogTrace == "TRUE")
                {
                    objLogtrace.WriteApplicationLog("ReqRespTagDetails", "ReqRespTagDetailsController", "ValidateXML", errorMessage);
                }
            }
            return schemaValidation;
        }

        /// <summary>
        /// Loads the certificate file and checks the reply's signature with its RSA public key. A
        /// missing file, an unsupported key, a malformed document or a failed check all return
        /// false, and the failure is logged in test mode.
        /// </summary>
        public bool VerifyXmlFile(string InputXML, string CertificateName)
        {
            try
            {
                string RsaSha256Url = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256";
                // Maps the RSA-SHA256 signature method URI to a signature description class so
                // SignedXml can resolve it. The registration repeats on every call.
                CryptoConfig.AddAlgorithm(typeof(ReqRespTagDetailsAPI.XmlFileProcess.RSAPKCS1SHA256SignatureDescription), RsaSha256Url);
                X509Certificate2 cert = new X509Certificate2(SSLCertificatePath + "\\" + CertificateName);
                // The cast throws InvalidCastException when the key is not an
                // RSACryptoServiceProvider, and the catch turns that into false.
                RSACryptoServiceProvider key = (RSACryptoServiceProvider)cert.PublicKey.Key;
                XmlDocument xmlDoc = new XmlDocument();
                // Whitespace must be kept as received. Otherwise the canonical form and digests
                // differ from what was signed.
                xmlDoc.PreserveWhitespace = true;
                xmlDoc.LoadXml(InputXML);
                return VerifyXml(xmlDoc, key);
            }
            catch (Exception ex)
            {
                if (LogTrace == "TRUE")
                {
                    objLogtrace.WriteApplicationLog("ReqRespTagDetails", "ReqRespTagDetailsController", "VerifyXmlFile", System.Convert.ToString(ex));
                }
                return false;
            }
        }
        /// <summary>
        /// Requires exactly one element named Signature in the document. Zero, or two or more,
        /// throws, and VerifyXmlFile reports that as false.
        /// </summary>
        private bool VerifyXml(XmlDocument Doc, RSA key)
        {
            if (Doc == null)
                throw new ArgumentException("Doc");
            if (key == null)
                throw new ArgumentException("Key");
            SignedXml signedXml = new SignedXml(Doc);
            // GetElementsByTagName matches the qualified name, so a prefixed element such as
            // ds:Signature is not counted.
            XmlNodeList nodeList = Doc.GetElementsByTagName("Signature");
            if (nodeList.Count <= 0)
            {
                throw new CryptographicException("Verification failed: No Signature was found in the document.");
            }
            if (nodeList.Count >= 2)
            {
                throw new CryptographicException("Verification failed: More that one signature was found for the document.");
            }
            signedXml.LoadXml((XmlElement)nodeList[0]);
            // Checks the signature value with the given key and also checks the digests of the
            // references it covers.
            return signedXml.CheckSignature(key);
        }

        /// <summary>
        /// Writes FileData plus a newline to ApplicationName\year\month\day\FileName.xml, creating
        /// the folder if needed. For example, root "R" and name "M1Request" give
        /// R\&lt;year&gt;\&lt;Mmm&gt;\&lt;day&gt;\M1Request.xml. Errors are swallowed and logged
        /// only in test mode.
        /// </summary>
        public void Writexmfile(string ApplicationName, string FileName, string FileData)
        {
            FileStream File = null;
            StreamWriter Writer = null;
            try
            {
                string year = DateTime.Now.Year.ToString();
                string month = DateTime.Now.ToString("MMM");
                string day = DateTime.Now.Day.ToString();
                string CheckFolder = ApplicationName + "\\" + year + "\\" + month + "\\" + day;
                string path = CheckFolder + "\\" + FileName + ".xml";
                // If directory does not exist, create it.
                if (!Directory.Exists(CheckFolder))
                {
                    // Mono maps backslashes when it opens a file, not when it creates a folder.
                    Directory.CreateDirectory(CheckFolder.Replace('\\', Path.DirectorySeparatorChar));
                }
                // Open file for read / write.
                if (!System.IO.File.Exists(path))
                {
                    // A new file is opened with Create and an existing one with Append, so a
                    // second write under the same name adds to the file rather than replacing it.
                    // FileShare.ReadWrite lets other handles open it at the same time.
                    File = new FileStream(path, FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.ReadWrite);
                }
                else
                {
                    File = new FileStream(path, FileMode.Append, System.IO.FileAccess.Write, System.IO.FileShare.ReadWrite);
                }

                Writer = new StreamWriter(File);
                lock (objFileLock)
                {
                    // The static lock covers only this write, not the opening of the stream.
                    // Buffered text reaches the file when the writer is closed in finally, after
                    // the lock is released.
                    Writer.WriteLine(FileData);
                }
            }
            catch (Exception Ex)
            {
                if (LogTrace == "TRUE")
                {
                    objLogtrace.WriteApplicationLog("ReqRespTagDetails", "ReqRespTagDetailsController", "Writexmfile", System.Convert.ToString(Ex));
                }
            }
            finally
            {
                if (Writer != null)
                {
                    // Closing the writer flushes its buffer and also closes the stream beneath it.
                    // Closing File again afterwards does nothing more.
                    Writer.Close();
                }
                if (File != null)
                {
                    File.Close();
                }
            }
        }
        // GET api/values

        public IEnumerable<string> Get()
        {
            // Returns fixed sample values and reads no data.
            return new string[] { "value1", "value2" };
        }

        // GET api/values/5
        public string Get(int id)
        {
            // Returns the same fixed string for any id.
            return "value";
        }

        // PUT api/values/5
        public void Put(int id, [FromBody]string value)
        {
        }

        // DELETE api/values/5
        public void Delete(int id)
        {
        }
    }
}

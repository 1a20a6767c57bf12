/*
 * Stores and fetches tag request/response records in an Oracle database through stored procedures
 * named in appSettings. It also offers helpers that check input for listed characters, read SQL
 * text from Query.xml, and turn data into a DataTable or JSON. Each database method builds its
 * connection from GetConnectionString, which decrypts the connection details from an encrypted
 * file on first use and caches the result in the static connectionString. SaveRequestRespose
 * flattens a deserialized response into procedure parameters and commits them in a transaction.
 * Get_Xml_Data reads a ref cursor into a DataSet, and ExecuteConfigValue takes its SQL text from
 * GetQuery. Errors caught in the try blocks are logged and turned into a default return value (0,
 * a DataSet, false or an empty string).
 */
using CryptoXML;
using Newtonsoft.Json;
using ReqRespTagDetails.Models;
using ReqRespTagDetails.Models.XmlResp;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Data.OracleClient;
using System.Linq;
using System.Xml;

namespace ReqRespTagDetails.DBConnection
{
    public class CommonDBConnection
    {
        /// <summary>
        /// Shared by every instance and set by GetConnectionString the first time it finds the
        /// field empty. An empty decryption result leaves it empty, so the decryption runs again on
        /// the next call.
        /// </summary>
        public static string connectionString;
        /// <summary>
        /// Log writer for the catch blocks of the instance methods; the static methods below create
        /// their own because they cannot reach this instance field.
        /// </summary>
        private LOGS.ClsMaintainLog objLogtrace = new LOGS.ClsMaintainLog();
        /// <summary>
        /// During GetQuery, gets the text of each XML comment node, keyed by the SQL ID read just
        /// before it.
        /// </summary>
        private StringDictionary Queries;
        /// <summary>
        /// Decrypts only while the cache is null or empty; after one successful read, every later
        /// connection reuses the cached string.
        /// </summary>
        private static string GetConnectionString()
        {
            if (string.IsNullOrEmpty(connectionString))
            {
                connectionString = DecryptConnectionPassword();
            }

            return connectionString;
        }
        /// <summary>
        /// Builds an Oracle connection string from the first row of the decrypted DataSet, or
        /// returns an empty string when there is no row or the read throws.
        /// </summary>
        public static string DecryptConnectionPassword()
        {
            string strOracleConnection = string.Empty;
            try
            {
                XMLEncryptor obj = new XMLEncryptor("CRYPTO_KEY_PLACEHOLDER", "CRYPTO_PASSWORD_PLACEHOLDER");
                DataSet ds = obj.ReadEncryptedXML(AppDomain.CurrentDomain.BaseDirectory + "\\Connection\\EncryptedConnection.enc");
                // Only the first row of the first table is used, and columns are read by position:
                // 0 is the server, 1 the user and 2 the password. A DataSet with no tables makes
                // Tables[0] throw, which ends in the catch.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    string Server = ds.Tables[0].Rows[0][0].ToString();
                    string UserId = ds.Tables[0].Rows[0][1].ToString();
                    string Password = ds.Tables[0].Rows[0][2].ToString();
                    // For example, server DB1 and user app give "Data Source=DB1; User Id=app;
                    // Password=...;".
                    strOracleConnection = "Data Source=" + Server + "; User Id=" + UserId + "; Password=" + Password + ";";
                }
                // An empty result is logged but still returned, so GetConnectionString leaves the
                // cache empty and tries again later.
                if (strOracleConnection == string.Empty)
                {
                    LOGS.ClsMaintainLog objLogtrace = new LOGS.ClsMaintainLog();
                    objLogtrace.WriteApplicationLog("ReqRespTagDetailsAPI", "OracleDataBaseConnection", "DecryptConnectionPassword", "Connection string not found.");
                }
                return strOracleConnection;
            }
            catch
            {
                // Any exception from reading or decrypting the file is logged without its message,
                // and the method returns an empty string.
                LOGS.ClsMaintainLog objLogtrace = new LOGS.ClsMaintainLog();
                objLogtrace.WriteApplicationLog("ReqRespTagDetailsAPI", "OracleDataBaseConnection", "DecryptConnectionPassword", "Failed to read encrypted connection.");
                return "";
            }
        }

        /// <summary>
        /// Returns the serial number from p_out, or 0 when any step fails. A response without
        /// Vehicle is saved with empty vehicle details.
        /// </summary>
        public int SaveRequestRespose(RespTagDetails resp,string xmlReq, string xmlresp)
        {
            // Stays 0 on every path that ends in the catch block.
            int intTxnSlNo = 0;
            OracleTransaction obTransaction = null;
            OracleConnection objConn = new OracleConnection(GetConnectionString());
            string strQuery = Convert.ToString(ConfigurationManager.AppSettings["procToInsertDetails"]);
            OracleCommand objCmds;
            try
            {             
                objCmds = new OracleCommand();
                objCmds.Connection = objConn;
                objCmds.CommandText = strQuery;
                objCmds.CommandType = CommandType.StoredProcedure;
                // A null Head, Txn or Resp throws here, before the connection is opened, so the
                // catch returns 0 and no transaction starts.
                objCmds.Parameters.Add("p_ver", OracleType.VarChar).Value = resp.Head.Ver;
                objCmds.Parameters.Add("p_ts", OracleType.VarChar).Value = resp.Head.Ts;
                objCmds.Parameters.Add("p_orgid", OracleType.VarChar).Value = resp.Head.OrgId;
                objCmds.Parameters.Add("p_msgid", OracleType.VarChar).Value = resp.Head.MsgId;
                objCmds.Parameters.Add("p_txn_ts", OracleType.VarChar).Value = resp.Txn.Ts;
                objCmds.Parameters.Add("p_orgtxnid", OracleType.VarChar).Value = resp.Txn.OrgTxnId;
                // With no Vehicle element, all seven vehicle parameters are still bound, each as
                // an empty string.
                if (resp.Txn.Resp.Vehicle == null)
                {
                    objCmds.Parameters.Add("p_tag_id", OracleType.VarChar).Value = "";
                    objCmds.Parameters.Add("p_veh_reg_no", OracleType.VarChar).Value = "";
                    objCmds.Parameters.Add("p_tid", OracleType.VarChar).Value = "";
                    objCmds.Parameters.Add("p_veh_class", OracleType.VarChar).Value = "";
                    objCmds.Parameters.Add("p_tag_status", OracleType.VarChar).Value = "";
                    objCmds.Parameters.Add("p_exccode", OracleType.VarChar).Value = "";
                    objCmds.Parameters.Add("p_comvehicle", OracleType.VarChar).Value = "";
                }
                else
                {
                    // Each Detail name is upper-cased before matching, so "tagId" becomes "TAGID"
                    // and binds p_tag_id. A BANKID entry or an unknown name adds no parameter. A
                    // null or empty Value is bound as "". A null VehicleDetails or Detail list
                    // throws in the foreach and ends in the catch.
                    foreach (var vehicleDetails in resp.Txn.Resp.Vehicle.VehicleDetails)
                    {
                        foreach (var detail in vehicleDetails.Detail)
                        {
                            switch (detail.Name.ToUpper())
                            {
                                case "VEHICLECLASS":
                                    objCmds.Parameters.Add("p_veh_class", OracleType.VarChar).Value = string.IsNullOrEmpty(detail.Value) ? "" : detail.Value;
                                    break;
                                case "TAGID":
                                    objCmds.Parameters.Add("p_tag_id", OracleType.VarChar).Value = string.IsNullOrEmpty(detail.Value) ? "" : detail.Value;
                                    break;
                                case "TID":
                                    objCmds.Parameters.Add("p_tid", OracleType.VarChar).Value = string.IsNullOrEmpty(detail.Value) ? "" : detail.Value;
                                    break;
                                case "TAGSTATUS":
                                    objCmds.Parameters.Add("p_tag_status", OracleType.VarChar).Value = string.IsNullOrEmpty(detail.Value) ? "" : detail.Value;
                                    break;
                                case "REGNUMBER":
                                    objCmds.Parameters.Add("p_veh_reg_no", OracleType.VarChar).Value = string.IsNullOrEmpty(detail.Value) ? "" : detail.Value;
                                    break;
                                case "COMVEHICLE":
                                    objCmds.Parameters.Add("p_comvehicle", OracleType.VarChar).Value = string.IsNullOrEmpty(detail.Value) ? "" : detail.Value;
                                    break;
                                case "EXCCODE":
                                    objCmds.Parameters.Add("p_exccode", OracleType.VarChar).Value = string.IsNullOrEmpty(detail.Value) ? "" : detail.Value;
                                    break;
                                case "BANKID":
                                    break;
                            }
                        }
                    }
                }
                // Gets the same Head.Ts value already bound to p_ts.
                objCmds.Parameters.Add("p_reqs_timestamp", OracleType.VarChar).Value = resp.Head.Ts;
                objCmds.Parameters.Add("p_resp_code", OracleType.VarChar).Value = resp.Txn.Resp.RespCode;
                objCmds.Parameters.Add("p_resp_result", OracleType.VarChar).Value = resp.Txn.Resp.Result;
                // Resp.Ts is a DateTime, and Convert.ToString formats it with the current culture,
                // so the stored text follows the server's culture settings.
                objCmds.Parameters.Add("p_resp_time_stamp", OracleType.VarChar).Value = Convert.ToString(resp.Txn.Resp.Ts);
                objCmds.Parameters.Add("p_req_xml_path", OracleType.VarChar).Value = xmlReq;
                objCmds.Parameters.Add("p_resp_xml_path", OracleType.VarChar).Value = xmlresp;
                objCmds.Parameters.Add("p_txn_id", OracleType.VarChar).Value = resp.Txn.Id;
                // Output parameter that carries the serial number back once the procedure has run.
                objCmds.Parameters.Add("p_out", OracleType.Number).Direction = ParameterDirection.Output;
                // The connection opens only after every parameter is built, so a failure while
                // mapping the response never opens it.
                objConn.Open();
                obTransaction = objConn.BeginTransaction();
                objCmds.Transaction = obTransaction;
                objCmds.ExecuteNonQuery();
                // If p_out comes back null, Convert.ToString gives "" and Convert.ToInt32 throws
                // before Commit, so the method returns 0 without committing.
                intTxnSlNo = Convert.ToInt32(Convert.ToString(objCmds.Parameters["p_out"].Value));
                obTransaction.Commit();
                return intTxnSlNo;
            }
            catch (Exception ex)
            {
                objLogtrace.WriteApplicationLog("ReqRespTagDetailAPI", "CommonDBConnection", "SaveRequestRespose", "Entered into catch block: " + ex.Message);
                return 0;
            }
            finally
            {
                // Runs on success and failure alike; Close on a connection that never opened does
                // nothing.
                objConn.Close();
                objConn.Dispose();
            }
        }

        /// <summary>
        /// Fetches the stored rows for a tag id and vehicle registration number through the
        /// procedure named by procToGetTagXMLData.
        /// </summary>
        public DataSet Get_Xml_Data(RequestEntity requestEntity)
        {
            DataSet ds = new DataSet();
            OracleConnection objConn = new OracleConnection(GetConnectionString());
            string strQuery = Convert.ToString(ConfigurationManager.AppSettings["procToGetTagXMLData"]);
            // Open runs before the try, so a connection failure goes to the caller without being
            // logged.
            objConn.Open();
            try
            {
                OracleCommand objCmds = new OracleCommand() { Connection = objConn, CommandText = strQuery, CommandType = CommandType.StoredProcedure };
                objCmds.Parameters.Add("p_tag_id", OracleType.VarChar).Value = requestEntity.TagId;
                objCmds.Parameters.Add("p_veh_regno", OracleType.VarChar).Value = requestEntity.VehRegNo;
                // Ref-cursor output; the adapter reads its rows into a new table in ds.
                objCmds.Parameters.Add("p_out", OracleType.Cursor).Direction = ParameterDirection.Output;
                OracleDataAdapter adp = new OracleDataAdapter(objCmds);
                adp.Fill(ds);
                return ds;
            }
            catch (Exception ex)
            {
                objLogtrace.WriteApplicationLog("ReqRespTagDetailAPI", "CommonDBConnection", "Get_Xml_Data", "Entered into catch block: " + ex.Message);
                // Returns the DataSet as it stands, which may be empty or partly filled.
                return ds;
            }
            finally
            {
                objConn.Close();
                objConn.Dispose();
            }
        }

        /// <summary>
        /// Returns false when any entry of the pipe-separated SpecialCharList setting occurs in
        /// TagId, TID or VehRegNo, and true otherwise.
        /// </summary>
        public bool ValidateInputRequest(RequestEntity requestEntity)
        {
            try
            {
                string strCharListstr = Convert.ToString(ConfigurationManager.AppSettings["SpecialCharList"]);
                // For example, "<|>||'" splits into "<", ">", "" and "'"; the empty entry is
                // skipped, and "AB<1" as TagId returns false at "<". Entries are matched as whole
                // substrings, so "--" matches only two dashes in a row.
                string[] strCharList = strCharListstr.Split('|');
                foreach (string charValue in strCharList)
                {
                    if (!string.IsNullOrEmpty(charValue))
                    {
                        if (requestEntity.TagId.Contains(charValue))
                        {
                            return false;
                        }
                        if (requestEntity.TID.Contains(charValue))
                        {
                            return false;
                        }
                        if (requestEntity.VehRegNo.Contains(charValue))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                objLogtrace.WriteApplicationLog("ReqRespTagDetailAPI", "CommonDBConnection", "ValidateInputRequest", "Entered into catch block: " + ex.Message);
                return false;
            }
        }


        /// <summary>
        /// Runs the GetConfigValue query from Query.xml with configdesc placed into it and returns
        /// the first column of the first row as text.
        /// </summary>
        public string ExecuteConfigValue(string configdesc)
        {
            OracleConnection objConn = new OracleConnection(GetConnectionString());
            objConn.Open();
            string strQuery = GetQuery("GetConfigValue");
            string str = string.Empty;
            OracleCommand objCmds = null;
            try
            {
                objCmds = new OracleCommand();
                // Allows the command 1200 seconds, that is 20 minutes.
                objCmds.CommandTimeout = 1200;
                objCmds.Connection = objConn;
                // string.Format puts configdesc into the {0} placeholder, with each single quote
                // doubled, so "O'Neil" becomes "O''Neil". A null configdesc is formatted as empty
                // text.
                objCmds.CommandText = string.Format(strQuery, configdesc == null ? null : configdesc.Replace("'", "''"));
                // A null result, when there is no row, becomes "" through Convert.ToString.
                str = Convert.ToString(objCmds.ExecuteScalar());
                objCmds.Dispose();
                return str;
            }
            catch (Exception ex)
            {
                objLogtrace.WriteApplicationLog("ReqRespTagDetailAPI", "CommonDBConnection", "ExecuteConfigValue", "Entered into catch block: " + ex.Message);
                // An empty query text from GetQuery makes the execution throw and arrive here,
                // returning "".
                return str;
            }
            finally
            {
                if (objCmds != null)
                {
                    objCmds.Dispose();
                }
                objConn.Close();
                objConn.Dispose();
            }
        }

        /// <summary>
        /// Scans Query.xml for SQL elements and returns the text of the one whose ID attribute
        /// matches ID, ignoring case and surrounding spaces.
        /// </summary>
        public string GetQuery(string ID)
        {
            XmlTextReader xtr = null;
            try
            {
                string LPath = AppDomain.CurrentDomain.BaseDirectory + "Query.xml";
                xtr = new XmlTextReader(LPath);
                // With no resolver, DTDs and external entities named in the file are not fetched.
                xtr.XmlResolver = null;
                string str = string.Empty;
                string GetID = "";
                while (xtr.Read())
                {
                    switch (xtr.NodeType)
                    {
                        case XmlNodeType.Element:
                            if (xtr.Name.Equals("SQL"))
                            {
                                // Attributes are scanned only until the ID attribute is found; the
                                // break stops the loop there.
                                while (xtr.MoveToNextAttribute())
                                {
                                    if (xtr.Name.Equals("ID"))
                                    {
                                        GetID = xtr.Value;
                                        // Trims and lower-cases both sides, so " GetConfigValue"
                                        // matches "getconfigvalue". A later matching element
                                        // overwrites str, so the last match wins.
                                        if (GetID.Trim().ToLower() == ID.Trim().ToLower())
                                        {
                                            str = xtr.ReadString();
                                        }
                                        break;
                                    }
                                }
                            }
                            break;

                        case XmlNodeType.Comment:
                            // Stores the comment under the most recent ID, then clears the ID so
                            // the next comment does not reuse it.
                            Queries.Add(GetID, xtr.Value);
                            GetID = "";
                            break;
                    }
                }
                // Returns "" when no SQL element has a matching ID.
                return str;
            }
            catch (Exception ex)
            {
                objLogtrace.WriteApplicationLog("ReqRespTagDetailAPI", "CommonDBConnection", "GetQuery", "Entered into catch block: " + ex.Message);
                // A missing or malformed Query.xml, or a null ID, is logged and gives "".
                return "";
            }
            finally
            {
                if (xtr != null)
                {
                    xtr.Close();
                }
            }
        }

        /// <summary>
        /// Builds one column per public property of T, with that property's type, and one row per
        /// item; an empty list gives a table with columns and no rows.
        /// </summary>
        public DataTable ToDataTable<T>(IList<T> data)
        {
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(T));
            DataTable table = new DataTable();
            for (int i = 0; i < props.Count; i++)
            {
                PropertyDescriptor prop = props[i];
                // DataColumn does not accept Nullable<T> types, so a nullable property makes
                // Columns.Add throw.
                table.Columns.Add(prop.Name, prop.PropertyType);
            }
            // The buffer is reused for every item because Rows.Add copies the values into a new
            // row.
            object[] values = new object[props.Count];
            foreach (T item in data)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = props[i].GetValue(item);
                }
                table.Rows.Add(values);
            }

            return table;
        }

        /// <summary>
        /// Json.NET writes each table as an array of row objects under the table's name, indented;
        /// reference loops are skipped rather than raising an error.
        /// </summary>
        public string ConvertDataSetTojSonString(DataSet datast)
        {
            return JsonConvert.SerializeObject(datast, new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                Formatting = Newtonsoft.Json.Formatting.Indented
            });
        }
    }
}

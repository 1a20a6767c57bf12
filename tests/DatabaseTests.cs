/*
 * Runs CommonDBConnection against a live database, covering tag lookups, saving a reply, reading a
 * configuration value and checking input fields. Scalar and Saved read back through a second
 * connection opened from the same decrypted connection string, so a save is checked the way
 * another session sees it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using ReqRespTagDetails.DBConnection;
using ReqRespTagDetails.Models;
using ReqRespTagDetails.Models.XmlResp;
using Xunit;

namespace ReqRespTagDetails.Tests
{
    /// <summary>
    /// CommonDBConnection against the database that run.sh set up (stubs/db.sql).
    /// </summary>
    public class DatabaseTests
    {
        /// <summary>
        /// xUnit makes a new test class instance for each test, so each test gets a fresh instance.
        /// </summary>
        readonly CommonDBConnection commonDB = new CommonDBConnection();

        /// <summary>
        /// Both cases expect the same seeded row. The second passes only if an empty TagId does not
        /// stop the match by registration number.
        /// </summary>
        [Theory]
        [InlineData("34161FA820328E400A1A7D20", null)]
        [InlineData("", "KA01AB1234")]
        public void GetXmlDataFindsASeededTagByTagIdOrRegistrationNumber(string tagId, string vehRegNo)
        {
            DataTable rows = commonDB.Get_Xml_Data(new RequestEntity { TagId = tagId, VehRegNo = vehRegNo }).Tables[0];
            Assert.Equal(1, rows.Rows.Count);
            Assert.Equal("34161FA820328E400A1A7D20", rows.Rows[0]["TAGID"]);
            Assert.Equal("KA01AB1234", rows.Rows[0]["VEHICLEREGNO"]);
            Assert.NotEqual("", rows.Rows[0]["MDGID"]);
        }

        [Fact]
        public void GetXmlDataHasNoRowForAnUnknownTag()
        {
            // An unknown tag must still yield a table, with zero rows, rather than no table.
            Assert.Equal(0, commonDB.Get_Xml_Data(new RequestEntity { TagId = "UNKNOWN" }).Tables[0].Rows.Count);
        }

        [Fact]
        public void SaveRequestResposeStoresRepliesWithAndWithoutVehicle()
        {
            RespTagDetails failure = Reply(null);
            // The registration detail is named regNumber here, and the expected veh_reg_no below
            // comes only from it.
            RespTagDetails success = Reply(new TxnRespVehicle
            {
                VehicleDetails = new List<TxnRespVehicleDetails> { new TxnRespVehicleDetails { Detail = new List<Detail>
                {
                    new Detail { Name = "TAGID", Value = "34161FA820328E400A1A7D20" },
                    new Detail { Name = "regNumber", Value = "KA01AB1234" },
                    new Detail { Name = "BANKID", Value = "607469" }
                } } }
            });

            int failureSlNo = commonDB.SaveRequestRespose(failure, "req-f.xml", "resp-f.xml");
            int successSlNo = commonDB.SaveRequestRespose(success, "req-s.xml", "resp-s.xml");

            // In PostgreSQL, || gives NULL if any part is NULL, and Convert.ToString turns that
            // into "". So this exact string shows that the failure row's veh_reg_no was stored as
            // an empty string.
            Assert.Equal("resp-f.xml||101", Saved(failureSlNo));
            Assert.Equal("resp-s.xml|KA01AB1234|000", Saved(successSlNo));
        }

        [Fact]
        public void ExecuteConfigValueReadsTheSeededValueThroughQueryXml()
        {
            // GetQuery appends Query.xml to the base folder, which ends in a separator in the site
            // but not in the test host: the call runs in a domain based as the site is.
            AppDomain site = AppDomain.CreateDomain("site", null, new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory + "/",
                ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile
            });
            // DoCallBack's delegate returns nothing, so the value comes back through the domain's
            // data slot.
            site.DoCallBack(() => AppDomain.CurrentDomain.SetData("value", new CommonDBConnection().ExecuteConfigValue("SwitchTimeoutSeconds")));
            Assert.Equal("30", site.GetData("value"));
        }

        [Fact]
        public void ValidateInputRequestRefusesListedCharactersAndNullFields()
        {
            Assert.True(commonDB.ValidateInputRequest(new RequestEntity { TagId = "34161FA820328E400A1A7D20", TID = "E2801170", VehRegNo = "KA01AB1234" }));
            Assert.False(commonDB.ValidateInputRequest(new RequestEntity { TagId = "34161FA8", TID = "E2801170", VehRegNo = "KA01';--" }));
            // A null field is refused, not skipped, even when the other fields are valid.
            Assert.False(commonDB.ValidateInputRequest(new RequestEntity { TagId = "34161FA8", TID = null, VehRegNo = "KA01AB1234" }));
        }

        /// <summary>
        /// A null vehicle gives FAILURE with code 101, and any vehicle gives SUCCESS with 000.
        /// </summary>
        static RespTagDetails Reply(TxnRespVehicle vehicle)
        {
            return new RespTagDetails
            {
                Head = new Head { Ver = "1.0", Ts = "2026-12-13T10:00:00", OrgId = "NPCI", MsgId = "BANK0000000001" },
                Txn = new Txn
                {
                    Id = "BANK0000000001", Ts = "2026-12-13T10:00:00", OrgTxnId = "",
                    Resp = new TxnResp { Ts = DateTime.Now, Result = vehicle == null ? "FAILURE" : "SUCCESS", RespCode = vehicle == null ? "101" : "000", Vehicle = vehicle }
                }
            };
        }

        /// <summary>
        /// The response path, registration number and response code of a saved exchange, as committed.
        /// </summary>
        static string Saved(int slNo)
        {
            return Scalar("SELECT resp_xml_path || '|' || veh_reg_no || '|' || resp_code FROM tag_details WHERE sl_no = " + slNo);
        }

        internal static string Scalar(string sql)
        {
            OracleConnection connection = new OracleConnection(CommonDBConnection.DecryptConnectionPassword());
            connection.Open();
            try
            {
                // No transaction is set, so the query sees only rows that other connections have
                // committed.
                return Convert.ToString(new OracleCommand { Connection = connection, CommandText = sql }.ExecuteScalar());
            }
            finally
            {
                // Disposing in finally releases the connection even when the query throws.
                connection.Dispose();
            }
        }
    }
}

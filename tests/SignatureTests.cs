/*
 * Signs requests through CreateXML in the test process and hands them to the controller's checks,
 * so both sides read the key files that the settings point to. Each test first moves the current
 * directory to the site folder, and the controller then verifies against bank.cer.
 */
using System;
using System.IO;
using ReqRespTagDetails.Controllers;
using ReqRespTagDetails.Models.XmlReq;
using ReqRespTagDetails.XmlFileProcess;
using Xunit;

namespace ReqRespTagDetails.Tests
{
    /// <summary>
    /// CreatedXML's signature against the controller's check, in process with the keys run.sh made.
    /// </summary>
    public class SignatureTests
    {
        /// <summary>
        /// Goes four folders up from the test binaries, then into src.
        /// </summary>
        internal static readonly string SiteRoot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "src");

        public SignatureTests()
        {
            // The settings' folders are taken from the site root, as when the site runs.
            Directory.SetCurrentDirectory(SiteRoot);
        }

        /// <summary>
        /// The parameter lets a test put chosen text into the signed body.
        /// </summary>
        static string SignedRequest(string vehicleRegNo = "KA01AB1234")
        {
            return new CreateXML().CreatedXML(new ReqTagDetails
            {
                Head = new Head { ver = "1.0", ts = "2026-12-13T10:00:00", orgId = "BANK", msgId = "BANK0000000001" },
                Txn = new Txn { id = "BANK0000000001", ts = "2026-12-13T10:00:00", type = "FETCH", Vehicle = new TxnVehicle { tagId = "34161FA820328E400A1A7D20", vehicleRegNo = vehicleRegNo } }
            });
        }

        [Fact]
        public void SignedRequestPassesTheSignatureCheck()
        {
            Assert.True(new ReqRespTagDetailsController().VerifyXmlFile(SignedRequest(), "bank.cer"));
        }

        [Fact]
        public void TamperedXmlFailsTheSignatureCheck()
        {
            // The edit is made after signing, so the digest no longer matches the document; the
            // registration number appears only in vehicleRegNo.
            string tampered = SignedRequest().Replace("KA01AB1234", "KA01AB1235");
            Assert.False(new ReqRespTagDetailsController().VerifyXmlFile(tampered, "bank.cer"));
        }

        [Fact]
        public void ValidateValueRefusesListedCharactersOutsideTheSignatureAndMalformedXml()
        {
            ReqRespTagDetailsController controller = new ReqRespTagDetailsController();
            Assert.True(controller.ValidateValue(SignedRequest()));
            // This request is signed correctly, so the refusal comes from the semicolon in the
            // body.
            Assert.False(controller.ValidateValue(SignedRequest("KA01;AB1234")));
            // An unclosed element cannot be parsed, and it must be refused rather than throw.
            Assert.False(controller.ValidateValue("<RespTagDetails>"));
        }
    }
}

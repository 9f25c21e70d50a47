/*
 * Starts the built program under mono as a separate process and checks it over HTTP. The REST GET
 * answers without a login, while SOAP needs the Basic credentials of a row in tbl_ServiceUser. The
 * base address is the first baseAddress attribute found on an add element of
 * LMSWcfServices.exe.config. The score card is synced before the process starts, so the REST call
 * is expected to find the text synced for the roll number.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Xunit;
using static LMSWcfServices.Tests.TestData;

namespace LMSWcfServices.Tests
{
    public class HostTests
    {
        /// <summary>
        /// Sends a GET when soapAction is null, else a SOAP 1.1 POST with the action header and
        /// Basic credentials. An HTTP error is returned as its status number, for example "401". A
        /// WebException without a response, such as a refused connection, is not caught, and the
        /// polling loop relies on that.
        /// </summary>
        static string Send(string url, string soapAction = null, string user = null, string password = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            if (soapAction != null)
            {
                request.Method = "POST";
                request.ContentType = "text/xml; charset=utf-8";
                request.Headers["SOAPAction"] = "\"http://tempuri.org/ILMSServices/" + soapAction + "\"";
                request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
                byte[] body = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\"><s:Body><" + soapAction
                    + " xmlns=\"http://tempuri.org/\"><Param>hello</Param></" + soapAction + "></s:Body></s:Envelope>");
                using (Stream stream = request.GetRequestStream())
                    stream.Write(body, 0, body.Length);
            }
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    return reader.ReadToEnd();
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse)
            {
                return ((int)((HttpWebResponse)ex.Response).StatusCode).ToString();
            }
        }

        [Fact]
        public void TheStartedProgram_ServesSoapBehindTheLogin_AndRest()
        {
            string directory = AppDomain.CurrentDomain.BaseDirectory;
            string baseAddress = XDocument.Load(Path.Combine(directory, "LMSWcfServices.exe.config"))
                .Descendants("add").Select(a => (string)a.Attribute("baseAddress")).First(a => a != null);
            string userName = NewId("user"), testRecId = NewId("T"), rollNo = NewId("R");
            Sql("INSERT INTO Elvanex.tbl_ServiceUser (UserName, Password, RoleType) VALUES (@p0, 'Secret', 'Admin')", userName);
            AddScoreCard(testRecId, rollNo, "Hindi 70/80");
            Service(false).SyncDataAll(AccessToken, "Score", "RollNo", "Elvanex.usp_GetScoreCard", testRecId, "P", "");

            var start = new ProcessStartInfo("mono", "LMSWcfServices.exe") { WorkingDirectory = directory, UseShellExecute = false };
            using (Process host = Process.Start(start))
            {
                try
                {
                    string rest = null;
                    // Up to 60 tries 500 ms apart give the host about 30 seconds to start
                    // listening.
                    for (int i = 0; i < 60 && rest == null; i++)
                    {
                        try { rest = Send(baseAddress + "rest/GetScorDataJson?Rollno=" + rollNo); }
                        catch (WebException) { Thread.Sleep(500); }
                    }

                    Assert.Contains("Hindi 70/80", rest);
                    Assert.Contains("<GetDataTestResult>hello</GetDataTestResult>", Send(baseAddress + "soap", "GetDataTest", userName, "Secret"));
                    // The same user with a wrong password is refused by the login with HTTP 401.
                    Assert.Equal("401", Send(baseAddress + "soap", "GetDataTest", userName, "wrong"));
                }
                finally
                {
                    // Killed in finally because Program.Main sleeps forever and would otherwise
                    // outlive the test.
                    host.Kill();
                }
            }
        }
    }
}

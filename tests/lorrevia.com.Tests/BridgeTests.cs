using lorrevia.com.AWS.Common;
using lorrevia.com.Bridge.Common;
using System;
using System.IO;
using System.Net;
using System.Threading;
using Xunit;

namespace lorrevia.com.Tests
{
    [Collection("DTS")]
    public class BridgeTests
    {
        private readonly StandInFixture m_Fixture;

        public BridgeTests(StandInFixture inFixture)
        {
            m_Fixture = inFixture;
        }

        [Fact]
        public void AWSCredential_RoundTripsAndRefusesShortString()
        {
            string credential = AWSCredential.GetCredentialString("AKIA0123", "secret/key+=");
            var back = new AWSCredential(credential);
            Assert.Equal("AKIA0123", back.AccessKey);
            Assert.Equal("secret/key+=", back.SecretAccessKey);
            Assert.NotEqual(credential, AWSCredential.GetCredentialString("AKIA0123", "secret/key+="));

            string key = (string)typeof(AWSCredential).GetField("c_EncodeKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            string tooShort = Convert.ToBase64String(new CryptoP1(key, key, true).Encode(new byte[36]));
            Assert.Throws<UserException>(() => new AWSCredential(tooShort));
        }

        [Fact]
        public void WebProxyInfoLevelServer_SavesEncodedAndRefreshes()
        {
            var saved = new WebProxyInfoLevelServer();
            saved.UseProxyServer = true;
            saved.UseProxyServerSettings = true;
            saved.ProxyServerFQDN = "proxy.example";
            saved.ProxyServerPort = 8080;
            saved.UseProxyClearTextCredential = true;
            saved.ProxyServerUserCD = "user1";
            saved.ProxyServerUserPassword = "pass=1";
            saved.ProxyServerUserDomain = "DOM";
            saved.Save();

            var read = new WebProxyInfoLevelServer();
            Assert.True(read.ExistsINIFile);
            Assert.Equal(saved.EncodeString, read.EncodeString);
            string text = File.ReadAllText(new INIWebProxy().INIFilePath);
            Assert.Contains("ProxyServerFQDN=proxy.example", text);
            Assert.DoesNotContain("user1", text);
            Assert.DoesNotContain("pass=1", text);

            var other = new WebProxyInfoLevelServer();
            other.ProxyServerPort = 3128;
            other.Save();
            read.Refresh();
            Assert.Equal(3128, read.ProxyServerPort);
            Assert.Equal("user1", read.ProxyServerUserCD);
        }

        [Fact]
        public void WebProxyInfoLevelUser_SavesInRegistry()
        {
            var saved = new WebProxyInfoLevelUser();
            saved.UseProxyServer = true;
            saved.ProxyServerFQDN = "user-proxy";
            saved.ProxyServerPort = 8888;
            saved.ProxyServerUserPassword = "p\tw";
            saved.Save();

            var read = new WebProxyInfoLevelUser();
            Assert.Equal("user-proxy", read.ProxyServerFQDN);
            Assert.Equal(8888, read.ProxyServerPort);
            Assert.Equal("p\tw", read.ProxyServerUserPassword);

            read.Clear();
            read.Save();
        }

        [Fact]
        public void GetWebProxy_FollowsTheSettings()
        {
            var info = new WebProxyInfoLevelUser();
            info.Clear();
            Assert.Null(info.GetWebProxy());

            info.UseProxyServer = true;
            info.UseProxyServerSettings = true;
            info.ProxyServerFQDN = "proxy.example";
            info.ProxyServerPort = 3128;
            info.UseProxyClearTextCredential = true;
            info.ProxyServerUserCD = "u";
            info.ProxyServerUserPassword = "p";
            var fixedProxy = (WebProxy)info.GetWebProxy();
            Assert.Equal(new Uri("http://proxy.example:3128/"), fixedProxy.Address);
            var credential = (NetworkCredential)fixedProxy.Credentials;
            Assert.Equal("u", credential.UserName);
            Assert.Equal("p", credential.Password);

            info.UseProxyServerSettings = false;
            info.UseProxyDefaultCredential = true;
            IWebProxy systemProxy = info.GetWebProxy();
            Assert.False(systemProxy is WebProxy system && system.Address != null && system.Address.Host == "proxy.example");
            Assert.Same(CredentialCache.DefaultCredentials, systemProxy.Credentials);
        }

        [Fact]
        public void HttpCheck_ReportsStatusAndRoundTrip()
        {
            int port = StandInFixture.GetFreePort();
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                var server = new Thread(() =>
                {
                    for (int i = 0; i < 2; i++)
                    {
                        var context = listener.GetContext();
                        context.Response.StatusCode = context.Request.Url.AbsolutePath == "/ok" ? 200 : 404;
                        context.Response.Close();
                    }
                });
                server.Start();

                var ok = new HttpCheck("http://127.0.0.1:" + port + "/ok", 10000);
                Assert.True(ok.Check());
                Assert.True(ok.RoundTripTime >= 0);

                var missing = new HttpCheck("http://127.0.0.1:" + port + "/missing", 10000);
                Assert.False(missing.Check());
                Assert.Contains("404", missing.ResultMessage);
                server.Join();
            }

            var closed = new HttpCheck("http://127.0.0.1:" + StandInFixture.GetFreePort() + "/", 10000);
            Assert.False(closed.Check());
            Assert.Equal(-1, closed.RoundTripTime);

            var notHttp = new HttpCheck("ftp://127.0.0.1/", 10000);
            Assert.False(notHttp.Check());
            Assert.Contains("ftp://127.0.0.1/", notHttp.ResultMessage);
            var badHost = new HttpCheck("http://127.0.0.1:" + StandInFixture.GetFreePort() + "/", "bad host", "bad host", 10000, new WebProxyInfoLevelServer());
            Assert.False(badHost.Check());
            Assert.Contains("Exception", badHost.ResultMessage);
        }

        [System.Web.Services.WebServiceBinding(Name = "Test", Namespace = "http://example.test/")]
        public class SoapClient : System.Web.Services.Protocols.SoapHttpClientProtocol
        {
        }

        [Fact]
        public void SOAPClientStack_PoolsClientsByURL()
        {
            SOAPClientStack.ClearSOAPClient();
            int created = 0;
            SOAPClientStack.CreateSOAPClientDelegate create = () => { created++; return new SoapClient(); };
            var proxy = new WebProxyInfoLevelUser();
            proxy.Clear();

            var first = SOAPClientStack.GetSOAPClient(create, "http://example.test/Service.asmx", proxy);
            Assert.Equal(1, created);
            Assert.Equal("http://example.test/Service.asmx", first.Url);
            Assert.Equal(INIResource.HTTP_UserAgent, first.UserAgent);
            Assert.Null(first.Proxy);

            SOAPClientStack.SetSOAPClient(first);
            Assert.Same(first, SOAPClientStack.GetSOAPClient(create, "http://EXAMPLE.TEST/SERVICE.ASMX", proxy));
            Assert.Equal(1, created);

            SOAPClientStack.SetSOAPClient(first);
            SOAPClientStack.ClearSOAPClient();
            var second = SOAPClientStack.GetSOAPClient(create, "http://example.test/Service.asmx", proxy);
            Assert.NotSame(first, second);
            Assert.Equal(2, created);

            SOAPClientStack.ClearSOAPClient();
            SOAPClientStack.SetSOAPClient(second);
            Assert.NotSame(second, SOAPClientStack.GetSOAPClient(create, "http://example.test/Service.asmx", proxy));
            Assert.Equal(3, created);
        }

        [Fact]
        public void AWSEndpoint_ReadsTheListOrTheDefaults()
        {
            Assert.Equal(m_Fixture.S3URL, AWSEndpoint.GetAWSEndpoint("US-EAST-1").S3Endpoint);
            Assert.Equal("s3-ap-northeast-1.amazonaws.com", AWSEndpoint.GetAWSEndpoint("ap-northeast-1").S3Endpoint);
            Assert.Null(AWSEndpoint.GetAWSEndpoint("eu-west-1"));

            string path = Path.Combine(AWSEnvironments.BRGEnvironments.INIFileFolderPath, "AWSEnvironments.ini");
            File.Move(path, path + ".off");
            try
            {
                var defaults = (INIAWSEnvironments)Activator.CreateInstance(typeof(INIAWSEnvironments), true);
                Assert.Contains("EU (Ireland),eu-west-1", defaults.Endpoints);
                Assert.Equal(18, defaults.Endpoints.Length);
            }
            finally
            {
                File.Move(path + ".off", path);
            }
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common.Network.Http.Client;
using Common.Network.Rest;
using Common.Serialization;
using Common.Worker;
using Xunit;

namespace Game.Tests
{
    public class CommonTests
    {
        private const string Settings =
            "; settings\n" +
            "[application]\n" +
            "preventsleep=yes\n" +
            "\n" +
            "[resources]\n" +
            "resolutions=720,1080\n" +
            "\n" +
            "[online]\n" +
            "analytics.enabled=true\n" +
            "analytics.scheme=http\n" +
            "analytics.host=127.0.0.1\n" +
            "analytics.port=8080\n" +
            "web.mobilehomepage=\"http://127.0.0.1/home\"\n" +
            "\n" +
            "[google]\n" +
            "payment.enabled=no\n" +
            "gameservices.storage.enabled=true\n";

        private static readonly Assembly Game = typeof(JsonHandler).Assembly;
        private static readonly Type ConfigType = Game.GetType("Config", true);

        // Reads a chain of public fields or properties, e.g. "Online.Analytics.Host".
        private static object Read(object target, string path)
        {
            foreach (var name in path.Split('.'))
            {
                var type = target.GetType();
                var field = type.GetField(name);
                target = field != null ? field.GetValue(target) : type.GetProperty(name).GetValue(target);
            }
            return target;
        }

        private static void AssertSettings(object config)
        {
            Assert.Equal(true, Read(config, "Application.PreventSleep"));
            Assert.Equal(new[] { 720, 1080 }, (IEnumerable<int>)Read(config, "Resources.Resolutions"));
            Assert.Equal(true, Read(config, "Online.Analytics.Enabled"));
            Assert.Equal("http", Read(config, "Online.Analytics.Scheme"));
            Assert.Equal("127.0.0.1", Read(config, "Online.Analytics.Host"));
            Assert.Equal((ushort)8080, Read(config, "Online.Analytics.Port"));
            Assert.Equal("http://127.0.0.1/home", Read(config, "Online.Web.MobileHomepage"));
            Assert.Equal(false, Read(config, "Google.Payment.Enabled"));
            Assert.Equal(true, Read(config, "Google.GameServices.Storage.Enabled"));
        }

        [Fact]
        public void IniTextFillsConfigAndComesBack()
        {
            var ini = new IniHandler();

            // Straight into Config, as Config.GetInstance does with the decrypted settings file.
            var config = ini.Deserialize(Settings, ConfigType);
            AssertSettings(config);

            // Through the parsed sections: keys are lower case and dotted keys nest.
            IniDictionary sections = ini.Deserialize(Settings);
            var online = (DecodedDictionary)sections["online"];
            Assert.Equal("127.0.0.1", ((DecodedDictionary)online["analytics"])["host"]);
            Assert.Equal(8080L, ((DecodedDictionary)online["analytics"])["port"]);
            AssertSettings(ini.Deserialize((object)sections, ConfigType));

            // And back out: the bound members written as JSON give the same settings again.
            var json = new JsonHandler();
            string text = json.Serialize(config);
            Assert.Contains("\"host\":\"127.0.0.1\"", text);
            var copy = json.Deserialize(text, ConfigType);
            Assert.Equal("127.0.0.1", Read(copy, "Online.Analytics.Host"));
            Assert.Equal((ushort)8080, Read(copy, "Online.Analytics.Port"));
            Assert.Equal(true, Read(copy, "Google.GameServices.Storage.Enabled"));
        }

        [Fact]
        public void JsonListFillsDefinitions()
        {
            // Every definition class in the build, filled the way JsonMapper fills a definition
            // group: the group's list type handed to the handler with the JSON text.
            var baseType = Game.GetType("Life.Model.Data.EntityDefinitionBase", true);
            var definitionTypes = new List<Type>();
            foreach (var type in Game.GetTypes())
            {
                if (baseType.IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters &&
                    type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    definitionTypes.Add(type);
            }
            Assert.NotEmpty(definitionTypes);

            const string content = "[{\"i\":7,\"n\":\"castle\",\"s\":2,\"f\":3},{\"i\":8,\"n\":\"farm\"}]";
            var json = new JsonHandler();
            foreach (var definitionType in definitionTypes)
            {
                var list = (IList)json.Deserialize(content, typeof(List<>).MakeGenericType(definitionType), null);

                Assert.Equal(2, list.Count);
                Assert.IsType(definitionType, list[0]);
                Func<object, string, object> member = (item, name) => baseType.GetProperty(name).GetValue(item);
                Assert.Equal(7u, member(list[0], "Id"));
                Assert.Equal("castle", member(list[0], "Name"));
                Assert.Equal(2, member(list[0], "SortOrder"));
                Assert.Equal(3L, Convert.ToInt64(member(list[0], "Family")));
                Assert.Equal(8u, member(list[1], "Id"));
                Assert.Equal("farm", member(list[1], "Name"));
                Assert.Equal(0, member(list[1], "SortOrder"));
            }
        }

        // Answers each request with its method, path and body, then closes the connection.
        private static async Task Serve(TcpListener listener, int requests)
        {
            for (int n = 0; n < requests; n++)
            {
                using (var client = await listener.AcceptTcpClientAsync())
                using (var stream = client.GetStream())
                {
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    string requestLine = reader.ReadLine();
                    int length = 0;
                    string line;
                    while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                    {
                        if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            length = int.Parse(line.Substring(15).Trim());
                    }
                    var body = new char[length];
                    int read = 0;
                    while (read < length) read += reader.Read(body, read, length - read);

                    var parts = requestLine.Split(' ');
                    byte[] answer = Encoding.UTF8.GetBytes(parts[0] + " " + parts[1] + " " + new string(body));
                    byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + answer.Length + "\r\nX-Served: yes\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(answer, 0, answer.Length);
                }
            }
        }

        [Fact]
        public void RestClientTalksToLocalListener()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                var server = Serve(listener, 2);
                var client = new RestClient(new SocketHttpRequestFactory(5000), new Uri("http://127.0.0.1:" + port + "/api/"));

                RestResponseMessage response = client.PostUrl<string>("session", "{\"a\":1}");
                Assert.Null(response.Error);
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.True(response.IsSuccess);
                Assert.Equal("yes", response.Headers["x-served"]);
                Assert.Equal("POST /api/session {\"a\":1}", response.ReadAsText());

                RestAsyncCompletedEventArgs completed = null;
                var done = new ManualResetEventSlim();
                client.PostUrlAsync<string>("promos", "p", args => { completed = args; done.Set(); });
                Assert.True(done.Wait(10000));
                Assert.False(completed.Cancelled);
                Assert.True(completed.Response.HasContent);
                Assert.Equal("POST /api/promos p", completed.Response.Content);

                Assert.True(server.Wait(10000));
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void WorkerPoolRunsQueuedJobs()
        {
            var ran = new List<int>();
            var done = new CountdownEvent(5);
            using (var pool = new BackgroundThreadWorkerPool())
            {
                for (int i = 0; i < 5; i++)
                {
                    int number = i;
                    Assert.True(pool.Enqueue(new ActionJob(() =>
                    {
                        lock (ran) ran.Add(number);
                        done.Signal();
                    })));
                }
                Assert.True(done.Wait(10000));
            }
            // One worker takes the queue in order.
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, ran);
        }
    }
}

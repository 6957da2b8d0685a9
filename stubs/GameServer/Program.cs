// Stand-in for the game's backend: a small HTTP server on 127.0.0.1 that answers the requests RemoteClient
// sends (POST "/?name" with the JSON {cs,vc,vn,cont}; PUT "/?resource=..." with the request in the
// X-Application-Content header) and keeps accounts, uploaded progress and analytics records in memory.
// Response keys are the hidden string table's opaque keys, as the client reads them (za.bhw.RC() -> "RC").
// Usage: dotnet run --project stubs/GameServer -- PORT
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        static readonly ConcurrentDictionary<string, string> AccountCodes = new ConcurrentDictionary<string, string>();
        public static readonly ConcurrentDictionary<string, (byte[] Data, string Meta)> Resources = new ConcurrentDictionary<string, (byte[], string)>();
        // Support codes that support handed out, with the transactions they grant (upper case, as the client sends them).
        public static readonly ConcurrentDictionary<string, string> SupportCodes = new ConcurrentDictionary<string, string>();
        // Promotions booked for every player, by booking id, with the transactions they grant.
        public static readonly ConcurrentDictionary<long, string> Promos = new ConcurrentDictionary<long, string>();
        // Booking ids, unique like a database's (the client skips an id its transaction history already holds).
        static long bookings = DateTime.UtcNow.Ticks;
        // Analytics records as they arrive: account, request name, one entry of its data list.
        public static readonly ConcurrentQueue<(string Account, string Name, JsonNode Data)> Analytics = new ConcurrentQueue<(string, string, JsonNode)>();

        public static void Main( string[] args )
        {
            Start( args.Length > 0 ? int.Parse( args[0] ) : 8123 );
            Thread.Sleep( Timeout.Infinite );
        }

        public static HttpListener Start( int port )
        {
            var listener = new HttpListener();
            listener.Prefixes.Add( "http://127.0.0.1:" + port + "/" );
            listener.Start();
            Console.WriteLine( "game server stand-in on 127.0.0.1:" + port );
            // A stop (a test's end) while a request is answered ends the serving thread.
            new Thread( () => { try { Serve( listener ); } catch ( ObjectDisposedException ) { } } ) { IsBackground = true }.Start();
            return listener;
        }

        static void Serve( HttpListener listener )
        {
            while ( listener.IsListening )
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch ( HttpListenerException )
                {
                    return;
                }
                try
                {
                    Answer( context );
                }
                catch ( Exception e )
                {
                    Console.WriteLine( "request failed: " + e.Message );
                    // A client gone while its answer was written (a game that quit) gets nothing more.
                    if ( e is IOException || e is HttpListenerException )
                    {
                        context.Response.Abort();
                        continue;
                    }
                    context.Response.StatusCode = 400;
                }
                context.Response.Close();
            }
        }

        static void Answer( HttpListenerContext context )
        {
            var request = context.Request;
            var name = request.Url.Query.TrimStart( '?' );
            byte[] body;
            using ( var input = new MemoryStream() )
            {
                request.InputStream.CopyTo( input );
                body = input.ToArray();
            }
            var envelope = request.HttpMethod == "PUT"
                ? Encoding.UTF8.GetString( Convert.FromBase64String( request.Headers["X-Application-Content"] ) )
                : Encoding.UTF8.GetString( body );
            var asset = JsonNode.Parse( envelope );
            var container = JsonNode.Parse( (string)asset["cont"] );
            var data = container["data"] is JsonArray list && list.Count > 0 ? list[0] : null;
            var account = (string)container["aid"];
            Console.WriteLine( request.HttpMethod + " /?" + name + " account " + account );

            object answer;
            if ( name.StartsWith( "resource=" ) )
            {
                var key = account + "/" + name.Substring( "resource=".Length );
                if ( request.HttpMethod == "PUT" )
                {
                    Resources[key] = (body, (string)data?["nfo"]);
                    answer = new JsonObject();
                }
                else if ( Resources.TryGetValue( key, out var stored ) )
                {
                    context.Response.Headers["FV"] = stored.Meta ?? string.Empty;
                    context.Response.OutputStream.Write( stored.Data, 0, stored.Data.Length );
                    return;
                }
                else
                {
                    context.Response.StatusCode = 404;
                    return;
                }
            }
            else
            {
                switch ( name )
                {
                    case "accountnew":
                        answer = new JsonObject { ["RC"] = Guid.NewGuid().ToString( "N" ) };
                        break;
                    case "accountcode":
                        answer = new JsonObject { ["He"] = AccountCodes.GetOrAdd( account ?? string.Empty, _ => Guid.NewGuid().ToString( "N" ).Substring( 0, 8 ) ) };
                        break;
                    case "accountconnect":
                        answer = new JsonObject { ["res"] = true, ["nw"] = (string)data?["nw"], ["aid"] = account, ["cid"] = (string)data?["tok"], ["act"] = (string)data?["act"] };
                        break;
                    case "session":
                        answer = new JsonObject { ["s"] = 0, ["b"] = (int)asset["vc"], ["cvc"] = (int)asset["vc"], ["suri"] = string.Empty };
                        break;
                    case "supportcode":
                        var code = (string)data?["code"] ?? string.Empty;
                        answer = SupportCodes.TryGetValue( code, out var grant )
                            ? new JsonArray( new JsonObject { ["tid"] = Interlocked.Increment( ref bookings ), ["tc"] = grant, ["nc"] = code } )
                            : new JsonArray();
                        break;
                    case "bookingpromos":
                        answer = new JsonArray( Promos.Select( p => (JsonNode)new JsonObject { ["tid"] = p.Key, ["tc"] = p.Value, ["nc"] = "promo" + p.Key } ).ToArray() );
                        break;
                    case "friendlist":
                        answer = new JsonArray();
                        break;
                    case "purchasemandate":
                        answer = new JsonObject { ["RD"] = Guid.NewGuid().ToString( "N" ) };
                        break;
                    case "purchaseverify":
                        answer = new JsonObject { ["gr"] = false };
                        break;
                    default:
                        if ( name.StartsWith( "analytics" ) && container["data"] is JsonArray records )
                        {
                            foreach ( var record in records ) Analytics.Enqueue( (account, name, record) );
                        }
                        answer = new JsonObject();
                        break;
                }
            }
            var bytes = Encoding.UTF8.GetBytes( ( (JsonNode)answer ).ToJsonString() );
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write( bytes, 0, bytes.Length );
        }
    }
}

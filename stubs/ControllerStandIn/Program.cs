// Stand-in for the storage controllers (devices). Serves every controller and vFiler of the seed file
// on its own loopback address, port 80 (HTTP) and 443 (HTTPS, self-signed certificate made at start),
// and a control endpoint on 127.0.0.1:
//   POST /power/{controller}/off|on   power a controller off (its addresses refuse connections unless
//                                     its partner took it over) or on (which also ends a takeover of it)
//   GET  /state/{controller}          the controller's state and relationships, as JSON
//   POST /reset                       every controller back to the seed
// Usage: ControllerStandIn [seed file, default stubs/controllers-seed.xml] [control port]
using System.Net;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Microsoft.AspNetCore.Connections;
using NetApp.Ontapi;
using NetApp.Ontapi.ErrnoException;

var seedPath = args.Length > 0 ? args[0] : "stubs/controllers-seed.xml";
World world = Load();
if (args.Length > 1)
{
    world.ControlPort = int.Parse(args[1]);
}

var certificate = MakeCertificate(world.Addresses());
var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.ConfigureKestrel(kestrel =>
{
    foreach (var address in world.Addresses())
    {
        var ip = IPAddress.Parse(address);
        kestrel.Listen(ip, 80, o => o.Use(next => connection => Gate(connection, next, false)));
        kestrel.Listen(ip, 443, o =>
        {
            o.Use(next => connection => Gate(connection, next, true));
            o.UseHttps(certificate);
        });
    }
    kestrel.Listen(IPAddress.Loopback, world.ControlPort);
});
var app = builder.Build();

app.MapPost("/power/{name}/{op}", (string name, string op) =>
{
    lock (world)
    {
        var ctl = world.Find(name);
        if (ctl == null || (op != "on" && op != "off"))
        {
            return Results.NotFound();
        }
        ctl.On = op == "on";
        ctl.TakeoverAt = null;
        var partner = world.Find(ctl.Partner);
        if (ctl.On && partner != null)
        {
            partner.TakeoverAt = null;
        }
        return Results.Text(ctl.Name + " is " + op + "\n");
    }
});

app.MapPost("/reset", () =>
{
    lock (world)
    {
        var seed = Load();
        world.Controllers = seed.Controllers;
        world.Relationships = seed.Relationships;
        return Results.Text("reset\n");
    }
});

app.MapGet("/state/{name}", (string name) =>
{
    lock (world)
    {
        world.Tick();
        var ctl = world.Find(name);
        var relationships = world.Relationships.Where(r => r.Source.StartsWith(name + ":") || r.Destination.StartsWith(name + ":"));
        var options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        return ctl == null ? Results.NotFound() : Results.Text(JsonSerializer.Serialize(new { Controller = ctl, Relationships = relationships }, options), "application/json");
    }
});

app.MapPost("/api", async (HttpContext http) =>
{
    var body = new MemoryStream();
    await http.Request.Body.CopyToAsync(body);
    body.Position = 0;
    byte[] answer;
    lock (world)
    {
        var context = world.Resolve(http.Connection.LocalIpAddress.ToString());
        if (context == null)
        {
            http.Abort();
            return;
        }
        if (!Authorized(context.Data, http.Request.Headers.Authorization.ToString()))
        {
            http.Response.StatusCode = 401;
            http.Response.Headers.WWWAuthenticate = "Basic realm=\"" + context.Data.Name + "\"";
            return;
        }
        answer = Answer(context, body);
        http.Response.Headers["X-Connection-Type"] = context.Vf == null ? "FILER" : "vFiler";
    }
    http.Response.ContentType = "text/xml";
    await http.Response.Body.WriteAsync(answer);
});

Console.WriteLine("Controllers on {0}, ports 80 and 443; control on 127.0.0.1:{1}", string.Join(", ", world.Addresses()), world.ControlPort);
app.Run();

World Load()
{
    using var seed = File.OpenRead(seedPath);
    return (World)new XmlSerializer(typeof(World)).Deserialize(seed);
}

// Refuses connections to the address of a controller that is off and not taken over, and HTTPS
// connections to a vFiler that has HTTPS turned off.
Task Gate(ConnectionContext connection, ConnectionDelegate next, bool https)
{
    lock (world)
    {
        var context = world.Resolve(((IPEndPoint)connection.LocalEndPoint).Address.ToString());
        if (context == null || (https && context.Vf != null && !context.Vf.Https))
        {
            connection.Abort();
            return Task.CompletedTask;
        }
    }
    return next(connection);
}

bool Authorized(Ctl ctl, string header)
{
    if (!header.StartsWith("Basic "))
    {
        return false;
    }
    var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))).Split(':', 2);
    return pair.Length == 2 && ctl.Users.Any(u => u.Name == pair[0] && u.Password == pair[1]);
}

// Reads the request (root element = class name, XML namespace ending in its CLR namespace) and writes
// the result the same way, or <error errno="N" reason="text"/>.
byte[] Answer(Ctx context, Stream body)
{
    var result = new MemoryStream();
    try
    {
        using var reader = XmlReader.Create(body);
        reader.MoveToContent();
        var ns = reader.NamespaceURI;
        var type = typeof(NaException).Assembly.GetType(ns.Substring(ns.LastIndexOf('/') + 1) + "." + reader.LocalName)
            ?? throw new EAPINOTFOUND("No API " + reader.LocalName);
        var request = new DataContractSerializer(type).ReadObject(reader);
        world.Tick();
        var answer = Device.Handle(world, context, request);
        new DataContractSerializer(answer.GetType()).WriteObject(result, answer);
    }
    catch (Exception ex)
    {
        var error = ex as NaErrnoException ?? new NaErrnoException(14100, ex.Message);
        result.SetLength(0);
        new XElement("error", new XAttribute("errno", error.errno), new XAttribute("reason", error.Message)).Save(result);
    }
    return result.ToArray();
}

X509Certificate2 MakeCertificate(IEnumerable<string> addresses)
{
    using var key = RSA.Create(2048);
    var request = new CertificateRequest("CN=controller-stand-in", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    var names = new SubjectAlternativeNameBuilder();
    foreach (var address in addresses)
    {
        names.AddIpAddress(IPAddress.Parse(address));
    }
    request.CertificateExtensions.Add(names.Build());
    using var made = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
    return X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null);
}

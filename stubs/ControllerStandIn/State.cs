// Stand-in for the storage controllers (devices): the state of every controller, read from the seed
// file and changed by the requests (Device.cs) and the control endpoint (Program.cs).
using System.Xml.Serialization;

/// <summary>
/// All controllers, their vFilers and the SnapMirror relationships between their volumes.
/// </summary>
[XmlRoot("Controllers")]
public class World
{
    [XmlAttribute] public int ControlPort = 8099;
    [XmlElement("Controller")] public List<Ctl> Controllers = new();
    [XmlElement("Relationship")] public List<Rel> Relationships = new();

    public static bool Eq(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    public static double Since(DateTime? time) => time == null ? double.MaxValue : (DateTime.UtcNow - time.Value).TotalSeconds;

    public IEnumerable<string> Addresses() => Controllers.Select(c => c.Address).Concat(Controllers.SelectMany(c => c.Vfilers.Select(v => v.Address)));

    public Ctl Find(string name) => Controllers.FirstOrDefault(c => Eq(c.Name, name));

    /// <summary>
    /// The controller that owns a controller or vFiler, found by name or address, and the vFiler if it is one.
    /// </summary>
    public (Ctl Host, VFiler Vf) Unit(string nameOrAddress)
    {
        foreach (var c in Controllers)
        {
            if (Eq(c.Name, nameOrAddress) || c.Address == nameOrAddress)
            {
                return (c, null);
            }
            var vf = c.Vfilers.FirstOrDefault(v => Eq(v.Name, nameOrAddress) || v.Address == nameOrAddress);
            if (vf != null)
            {
                return (c, vf);
            }
        }
        return (null, null);
    }

    /// <summary>
    /// The running controller that answers for a controller: itself, or the partner that took it over; else null.
    /// </summary>
    public Ctl Server(Ctl c)
    {
        if (c == null || c.On)
        {
            return c;
        }
        var partner = Find(c.Partner);
        return partner != null && partner.On && partner.TakeoverAt != null ? partner : null;
    }

    /// <summary>
    /// Who answers on a listening address, or null when nobody does (the connection is refused).
    /// </summary>
    public Ctx Resolve(string address)
    {
        var (host, vf) = Unit(address);
        var server = Server(host);
        return server == null ? null : new Ctx(host, server, vf);
    }

    /// <summary>
    /// Finishes the transfers that have run their time.
    /// </summary>
    public void Tick()
    {
        foreach (var r in Relationships.Where(r => r.TransferStart != null && Since(r.TransferStart) >= Device.TransferSeconds))
        {
            r.TransferStart = null;
            r.State = "snapmirrored";
            r.LastTransfer = DateTime.UtcNow;
            var dv = Device.Locate(this, r.Destination).Vol;
            dv.State = "online";
            dv.Snapmirrored = dv.ReadOnly = true;
            Device.CopyLuns(this, r);
        }
    }
}

/// <summary>
/// A request's context: the controller whose data it works on, the controller that answers (its
/// partner after a takeover), and the vFiler when the request came to a vFiler's address.
/// </summary>
public record Ctx(Ctl Data, Ctl Resp, VFiler Vf);

public class Ctl
{
    [XmlAttribute] public string Name, Address, Partner, Root, Version;
    [XmlElement("Aggregate")] public List<Aggr> Aggregates = new();
    [XmlElement("Volume")] public List<Vol> Volumes = new();
    [XmlElement("Lun")] public List<Lun> Luns = new();
    [XmlElement("Igroup")] public List<Igroup> Igroups = new();
    [XmlElement("User")] public List<User> Users = new();
    [XmlElement("License")] public List<string> Licenses = new();
    [XmlElement("Option")] public List<Option> Options = new();
    [XmlElement("Vfiler")] public List<VFiler> Vfilers = new();
    [XmlElement("Ems")] public List<string> Ems = new();
    [XmlIgnore] public bool On = true;
    /// <summary>When this controller took over its partner; null when it did not.</summary>
    [XmlIgnore] public DateTime? TakeoverAt;
}

public class Aggr
{
    [XmlAttribute] public string Name, MirrorStatus;
}

public class Vol
{
    [XmlAttribute] public string Name, Aggregate, State = "online", Type = "flex", SpaceReserve = "volume", Owner;
    [XmlAttribute] public long Size, SnapReserve = 5;
    [XmlAttribute] public bool Snapmirrored, ReadOnly;
}

public class Lun
{
    [XmlAttribute] public string Path;
    [XmlElement("Map")] public List<LunMapping> Maps = new();
}

public class LunMapping
{
    [XmlAttribute] public string Igroup;
    [XmlAttribute] public long Id;
}

public class Igroup
{
    [XmlAttribute] public string Name, Type;
    [XmlElement("Initiator")] public List<string> Initiators = new();
}

public class User
{
    [XmlAttribute] public string Name, Password;
    [XmlElement("Capability")] public List<string> Capabilities = new();
}

public class Option
{
    [XmlAttribute] public string Name, Value;
}

public class VFiler
{
    [XmlAttribute] public string Name, Address;
    [XmlAttribute] public bool Https = true;
}

/// <summary>
/// A SnapMirror relationship, "controller:volume" to "controller:volume".
/// </summary>
public class Rel
{
    [XmlAttribute] public string Source, Destination, State, Schedule, Error;
    [XmlIgnore] public DateTime? LastTransfer = DateTime.UtcNow, TransferStart;
}

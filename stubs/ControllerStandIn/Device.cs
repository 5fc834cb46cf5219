// Stand-in for the storage controllers (devices): answers each request from the state in State.cs.
using System.Globalization;
using NetApp.Ontapi;
using NetApp.Ontapi.ErrnoException;
using NetApp.Ontapi.Filer.Cf;
using NetApp.Ontapi.Filer.Ems;
using NetApp.Ontapi.Filer.License;
using NetApp.Ontapi.Filer.Lun73;
using NetApp.Ontapi.Filer.Net733;
using NetApp.Ontapi.Filer.Options;
using NetApp.Ontapi.Filer.Snapmirror73;
using NetApp.Ontapi.Filer.Snapshot73;
using NetApp.Ontapi.Filer.System801;
using NetApp.Ontapi.Filer.Useradmin;
using NetApp.Ontapi.Filer.Vfiler73;
using A73 = NetApp.Ontapi.Filer.Aggr73;
using V = NetApp.Ontapi.Filer.Volume;
using V801 = NetApp.Ontapi.Filer.Volume801;
using IgroupListInfo = NetApp.Ontapi.Filer.Igroup.IgroupListInfo;
using IgroupListInfoResult = NetApp.Ontapi.Filer.Igroup.IgroupListInfoResult;
using IgroupInfo = NetApp.Ontapi.Filer.Lun.InitiatorGroupInfo;
using InitiatorInfo = NetApp.Ontapi.Filer.Lun.InitiatorInfo;

public static class Device
{
    /// <summary>Seconds an initial transfer takes.</summary>
    public const double TransferSeconds = 1.5;
    /// <summary>Seconds the volumes of a taken-over partner take to come online.</summary>
    private const double OnliningSeconds = 1;
    /// <summary>Errno of every error that has no class of its own.</summary>
    private const int GeneralErrno = 14100;

    private static NaErrnoException Fail(string reason) => new NaErrnoException(GeneralErrno, reason);

    private static IEnumerable<Vol> Vols(Ctx c) => c.Vf == null ? c.Data.Volumes : c.Data.Volumes.Where(v => v.Owner == c.Vf.Name);

    private static Vol FindVol(Ctx c, string name) =>
        Vols(c).FirstOrDefault(v => World.Eq(v.Name, name)) ?? throw new EVOLUMEDOESNOTEXIST("No volume named " + name);

    private static IEnumerable<Vol> Listed(Ctx c, string name) => name == null ? Vols(c) : new[] { FindVol(c, name) };

    private static string VolOf(string path) => path.Split('/').Length > 3 ? path.Split('/')[2] : null;

    private static IEnumerable<Lun> Luns(Ctx c) => c.Data.Luns.Where(l => Vols(c).Any(v => v.Name == VolOf(l.Path)));

    private static Lun FindLun(Ctx c, string path) => Luns(c).FirstOrDefault(l => l.Path == path) ?? throw Fail("No LUN " + path);

    private static bool Onlining(Ctx c) => c.Resp != c.Data && World.Since(c.Resp.TakeoverAt) < OnliningSeconds;

    private static IEnumerable<Aggr> Aggrs(World w, Ctx c, string name)
    {
        var all = c.Data.Aggregates.Where(a => name == null || World.Eq(a.Name, name)).ToList();
        if (all.Count == 0)
        {
            throw Fail("No aggregate named " + name);
        }
        // Each aggregate mirrors to a plex at the partner's site, so it is degraded while the partner is off.
        var partner = w.Find(c.Data.Partner);
        var degraded = partner != null && !partner.On;
        return all.Select(a => new Aggr { Name = a.Name, MirrorStatus = degraded && a.MirrorStatus == "mirrored" ? "mirror degraded" : a.MirrorStatus });
    }

    private static string RaidStatus(Vol v) => "raid_dp" + (v.Snapmirrored ? ", snapmirrored" : "") + (v.ReadOnly ? ", read-only" : "");

    /// <summary>
    /// The controller and volume of a "controller:volume" location.
    /// </summary>
    public static (Ctl Host, Vol Vol) Locate(World w, string location)
    {
        var parts = (location ?? "").Split(':');
        var (host, vf) = w.Unit(parts[0]);
        var vol = host?.Volumes.FirstOrDefault(v => parts.Length == 2 && World.Eq(v.Name, parts[1]) && (vf == null || v.Owner == vf.Name));
        return vol == null ? throw new EVOLUMEDOESNOTEXIST("No volume at " + location) : (host, vol);
    }

    /// <summary>
    /// Gives the destination volume a copy of each LUN of the source volume that it lacks.
    /// </summary>
    public static void CopyLuns(World w, Rel r)
    {
        var (sh, sv) = Locate(w, r.Source);
        var (dh, dv) = Locate(w, r.Destination);
        foreach (var lun in sh.Luns.Where(l => VolOf(l.Path) == sv.Name).ToList())
        {
            var path = "/vol/" + dv.Name + lun.Path.Substring(sv.Name.Length + 5);
            if (!dh.Luns.Any(l => l.Path == path))
            {
                dh.Luns.Add(new Lun { Path = path });
            }
        }
    }

    private static Rel FindRel(World w, string destination) =>
        w.Relationships.FirstOrDefault(r => World.Eq(r.Destination, destination)) ?? throw new ESNAPMIRRORERROR("No relationship to " + destination);

    private static void CheckSource(World w, string source)
    {
        if (w.Server(Locate(w, source).Host) == null)
        {
            throw new ESNAPMIRRORERROR("Source " + source + " cannot be reached");
        }
    }

    private static SnapmirrorStatusInfo Status(World w, Rel r) => new SnapmirrorStatusInfo
    {
        SourceLocation = r.Source,
        DestinationLocation = r.Destination,
        State = r.State,
        LagTimeTS = r.LastTransfer == null ? null : DateTime.UtcNow - r.LastTransfer.Value,
        TransferProgress = r.TransferStart == null ? null : (long)(Locate(w, r.Source).Vol.Size * World.Since(r.TransferStart) / TransferSeconds),
        CurrentTransferError = r.Error,
    };

    /// <summary>
    /// IsEnabled is always true in this stub, whereas ONTAP's cf-status reports whether controller
    /// failover is actually enabled.
    /// </summary>
    private static CfStatusResult Cf(World w, Ctl r)
    {
        if (r.TakeoverAt != null)
        {
            var state = World.Since(r.TakeoverAt) < OnliningSeconds ? "TAKEOVER STARTED" : "TAKEOVER";
            return new CfStatusResult { State = state, IsInterconnectUp = false, IsEnabled = true };
        }
        var up = w.Find(r.Partner)?.On == true;
        return new CfStatusResult { State = up ? "CONNECTED" : "ERROR", IsInterconnectUp = up, IsEnabled = true };
    }

    /// <summary>
    /// Answers one request; errors are thrown as NaErrnoException.
    /// </summary>
    public static object Handle(World w, Ctx c, object request)
    {
        var d = c.Data;
        var now = DateTime.UtcNow;
        switch (request)
        {
            case CfStatus:
                return Cf(w, c.Resp);
            case CfForceTakeover:
                c.Resp.TakeoverAt = now;
                return new CfForceTakeoverResult();
            case EmsAutosupportLog e:
                // This stub only appends the event to an in-memory list, whereas ONTAP's
                // ems-autosupport-log writes it to the controller's event log and can trigger an
                // AutoSupport.
                d.Ems.Add(string.Format("{0:u} level {1} {2} {3}: {4} ({5}, {6}, {7}, autosupport {8})",
                    now, e.LogLevel, e.Category, e.EventId, e.EventDescription, e.EventSource, e.ComputerName, e.AppVersion, e.AutoSupport));
                return new EmsAutosupportLogResult();
            case OptionsGet o:
                var option = d.Options.FirstOrDefault(x => x.Name == o.Name) ?? throw Fail("No option " + o.Name);
                return new OptionsGetResult { Value = option.Value };
            case LunListInfo:
                var onlining = Onlining(c);
                var luns = onlining ? new LunInfo[0] : Luns(c).Select(l => new LunInfo { Path = l.Path, Mapped = l.Maps.Count > 0 }).ToArray();
                return new LunListInfoResult { AreVolsOnlining = onlining, Luns = luns };
            case LunMap m:
                var lun = FindLun(c, m.Path);
                var igroup = d.Igroups.FirstOrDefault(g => g.Name == m.InitiatorGroup) ?? throw Fail("No igroup " + m.InitiatorGroup);
                if (lun.Maps.Any(x => x.Igroup == igroup.Name))
                {
                    throw new EVDISK_ERROR_INITGROUP_HAS_VDISK(m.Path + " is already mapped to " + igroup.Name);
                }
                var used = d.Luns.SelectMany(l => l.Maps).Where(x => x.Igroup == igroup.Name).Select(x => x.Id).ToList();
                var id = Enumerable.Range(0, 4096).First(i => !used.Contains(i));
                lun.Maps.Add(new LunMapping { Igroup = igroup.Name, Id = id });
                return new LunMapResult { LunIdAssigned = id };
            case LunMapListInfo ml:
                var maps = FindLun(c, ml.Path).Maps.Select(x => new InitiatorGroupInfo { InitiatorGroupName = x.Igroup });
                return new LunMapListInfoResult { InitiatorGroups = maps.ToArray() };
            case IgroupListInfo:
                return new IgroupListInfoResult
                {
                    InitiatorGroups = d.Igroups.Select(g => new IgroupInfo
                    {
                        InitiatorGroupName = g.Name,
                        InitiatorGroupType = g.Type,
                        Initiators = g.Initiators.Select(i => new InitiatorInfo { InitiatorName = i }).ToArray(),
                    }).ToArray(),
                };
            case V.VolumeGetRootName:
                return new V.VolumeGetRootNameResult { Volume = d.Root };
            case V.VolumeListInfo vl:
                return new V.VolumeListInfoResult
                {
                    Volumes = Listed(c, vl.Volume).Select(v => new V.VolumeInfo
                    {
                        ContainingAggregate = v.Type == "trad" ? null : v.Aggregate,
                        Type = v.Type,
                        State = v.State,
                        RaidStatus = RaidStatus(v),
                    }).ToArray(),
                };
            case V801.VolumeListInfo vl:
                return new V801.VolumeListInfoResult
                {
                    Volumes = Listed(c, vl.Volume).Select(v => new V801.VolumeInfo
                    {
                        Name = v.Name,
                        State = v.State,
                        SpaceReserve = v.SpaceReserve,
                        SnapshotPercentReserved = v.SnapReserve,
                    }).ToArray(),
                };
            case V801.VolumeCreate vc:
                if (c.Vf != null)
                {
                    throw new EAPINOTFOUND("volume-create is not available on vFiler " + c.Vf.Name);
                }
                if (d.Volumes.Any(v => World.Eq(v.Name, vc.Volume)))
                {
                    throw Fail("Volume " + vc.Volume + " already exists");
                }
                var aggr = Aggrs(w, c, vc.ContainingAggrName).First();
                d.Volumes.Add(new Vol { Name = vc.Volume, Aggregate = aggr.Name, Size = long.Parse(vc.Size), SpaceReserve = vc.SpaceReserve ?? "volume" });
                return new V801.VolumeCreateResult();
            case V801.VolumeRestrict vr:
                FindVol(c, vr.Name).State = "restricted";
                return new V801.VolumeRestrictResult();
            case V801.VolumeSize vs:
                var kilobytes = FindVol(c, vs.Volume).Size / 1024m;
                return new V801.VolumeSizeResult { VolumeSize = kilobytes.ToString(CultureInfo.InvariantCulture) + "k" };
            case SnapshotSetReserve sr:
                var vol = FindVol(c, sr.Volume);
                vol.SnapReserve = sr.Percentage ?? vol.SnapReserve;
                return new SnapshotSetReserveResult();
            case A73.AggrListInfo al:
                var aggrs = Aggrs(w, c, al.Aggregate);
                return new A73.AggrListInfoResult { Aggregates = aggrs.Select(a => new A73.AggrInfo { Name = a.Name, MirrorStatus = a.MirrorStatus }).ToArray() };
            case SnapmirrorGetStatus sg:
                // The relationships this controller is source or destination of, filtered by location.
                var mine = w.Relationships.Where(r => w.Unit(r.Source.Split(':')[0]).Host == d || w.Unit(r.Destination.Split(':')[0]).Host == d)
                    .Where(r => sg.Location == null || World.Eq(r.Source, sg.Location) || World.Eq(r.Destination, sg.Location));
                return new SnapmirrorGetStatusResult { SnapmirrorStatus = mine.Select(r => Status(w, r)).ToArray() };
            case SnapmirrorInitialize si:
                CheckSource(w, si.SourceLocation);
                if (Locate(w, si.DestinationLocation).Vol.State != "restricted")
                {
                    throw new ESNAPMIRRORERROR("Destination " + si.DestinationLocation + " is not restricted");
                }
                var old = w.Relationships.FirstOrDefault(r => World.Eq(r.Destination, si.DestinationLocation));
                if (old != null && old.State != "uninitialized")
                {
                    throw new ESNAPMIRRORERROR(si.DestinationLocation + " is already initialized");
                }
                w.Relationships.Remove(old);
                w.Relationships.Add(new Rel
                {
                    Source = si.SourceLocation,
                    Destination = si.DestinationLocation,
                    State = "uninitialized",
                    LastTransfer = null,
                    TransferStart = now,
                });
                return new SnapmirrorInitializeResult();
            case SnapmirrorUpdate su:
                var rel = FindRel(w, su.DestinationLocation);
                if (rel.State != "snapmirrored")
                {
                    throw new ESNAPMIRRORERROR(rel.Destination + " is " + rel.State);
                }
                CheckSource(w, rel.Source);
                // This stub finishes the update at once, copying the LUNs and stamping the
                // transfer time, whereas ONTAP's snapmirror-update only starts a transfer that
                // completes later.
                rel.LastTransfer = now;
                CopyLuns(w, rel);
                return new SnapmirrorUpdateResult();
            case SnapmirrorQuiesce sq:
                rel = FindRel(w, sq.DestinationLocation);
                rel.State = rel.State == "snapmirrored" ? "quiesced" : rel.State;
                return new SnapmirrorQuiesceResult();
            case SnapmirrorResume sm:
                rel = FindRel(w, sm.DestinationLocation);
                rel.State = rel.State == "quiesced" ? "snapmirrored" : rel.State;
                return new SnapmirrorResumeResult();
            case SnapmirrorBreak sb:
                rel = FindRel(w, sb.DestinationLocation);
                if (rel.State == "uninitialized")
                {
                    throw new ESNAPMIRRORERROR(rel.Destination + " is not initialized");
                }
                rel.State = "broken-off";
                vol = Locate(w, rel.Destination).Vol;
                vol.Snapmirrored = vol.ReadOnly = false;
                return new SnapmirrorBreakResult();
            case SnapmirrorResync rs:
                // Either the relationship to this destination, or its reverse, which is then turned around.
                rel = w.Relationships.FirstOrDefault(r => World.Eq(r.Destination, rs.DestinationLocation))
                    ?? w.Relationships.FirstOrDefault(r => World.Eq(r.Source, rs.DestinationLocation) && World.Eq(r.Destination, rs.SourceLocation))
                    ?? throw new ESNAPMIRRORERROR("No relationship between " + rs.SourceLocation + " and " + rs.DestinationLocation);
                CheckSource(w, rs.SourceLocation);
                if (!World.Eq(rel.Destination, rs.DestinationLocation))
                {
                    w.Relationships.Add(rel = new Rel { Destination = rs.DestinationLocation });
                }
                rel.Source = rs.SourceLocation;
                // This stub marks the relationship snapmirrored and copies the LUNs immediately,
                // whereas ONTAP's snapmirror-resync starts a resync transfer and returns before it
                // completes.
                rel.State = "snapmirrored";
                rel.LastTransfer = now;
                rel.Error = null;
                vol = Locate(w, rel.Destination).Vol;
                vol.State = "online";
                vol.Snapmirrored = vol.ReadOnly = true;
                CopyLuns(w, rel);
                return new SnapmirrorResyncResult();
            case SnapmirrorRelease rl:
                rel = w.Relationships.FirstOrDefault(r => World.Eq(r.Source, rl.SourceLocation) && World.Eq(r.Destination, rl.DestinationLocation))
                    ?? throw new ESNAPMIRRORERROR("No relationship from " + rl.SourceLocation + " to " + rl.DestinationLocation);
                w.Relationships.Remove(rel);
                return new SnapmirrorReleaseResult();
            case SnapmirrorSetSchedule ss:
                FindRel(w, ss.DestinationLocation).Schedule = string.Format("async {0} {1} {2} {3} {4}KB/s",
                    ss.Minutes ?? "-", ss.Hours ?? "-", ss.DaysOfWeek ?? "-", ss.DaysOfMonth ?? "-", ss.MaxTransferRate);
                return new SnapmirrorSetScheduleResult();
            case SnapmirrorSetSyncSchedule sy:
                FindRel(w, sy.DestinationLocation).Schedule = string.Format("sync {0} {1}", sy.SyncMode, sy.VisibilityFrequency);
                return new SnapmirrorSetSyncScheduleResult();
            case SnapmirrorDeleteSchedule sd:
                DeleteSchedule(w, sd.DestinationLocation, "async ");
                return new SnapmirrorDeleteScheduleResult();
            case SnapmirrorDeleteSyncSchedule sds:
                DeleteSchedule(w, sds.DestinationLocation, "sync ");
                return new SnapmirrorDeleteSyncScheduleResult();
            case NetPing p:
                if (w.Server(w.Unit(p.HostNameOrIpAddress).Host) == null)
                {
                    throw Fail("Host " + p.HostNameOrIpAddress + " does not answer");
                }
                return new NetPingResult();
            case UseradminUserList ul:
                var users = d.Users.Where(u => ul.UserName == null || u.Name == ul.UserName);
                // This stub fills in only the capabilities, whereas ONTAP's useradmin-user-list
                // also returns each user's name and groups.
                return new UseradminUserListResult
                {
                    UseradminUsers = users.Select(u => new UseradminUserInfo
                    {
                        AllowedCapabilities = u.Capabilities.Select(n => new UseradminCapabilityInfo { Name = n }).ToArray(),
                    }).ToArray(),
                };
            case SystemGetInfo:
                // This stub sets only the partner name, unlike ONTAP's system-get-info, which also
                // gives the system's own name, id and model.
                return new SystemGetInfoResult { SystemInfo = new SystemInfo { PartnerSystemName = c.Vf == null ? d.Partner ?? "" : "" } };
            case SystemGetVersion:
                return new SystemGetVersionResult { Version = d.Version };
            case VfilerListInfo vfl:
                var vfilers = d.Vfilers.Where(v => (vfl.Vfiler == null || World.Eq(v.Name, vfl.Vfiler)) && (c.Vf == null || v == c.Vf)).ToList();
                if (vfl.Vfiler != null && vfilers.Count == 0)
                {
                    throw new EVFILERNOTFOUND("No vFiler named " + vfl.Vfiler);
                }
                // Each vFiler comes back as an empty VfilerInfo in this stub, unlike ONTAP, whose
                // vfiler-list-info gives each vFiler's name and details.
                return new VfilerListInfoResult { Vfilers = vfilers.Select(v => new VfilerInfo()).ToArray() };
            case VfilerAddStorage va:
                var vfiler = d.Vfilers.FirstOrDefault(v => World.Eq(v.Name, va.Vfiler)) ?? throw new EVFILERNOTFOUND("No vFiler named " + va.Vfiler);
                FindVol(c, VolOf(va.StoragePath + "/") ?? "").Owner = vfiler.Name;
                return new VfilerAddStorageResult();
            case LicenseListInfo:
                // Every listed service is reported as licensed in this stub, whereas ONTAP's
                // license-list-info also lists unlicensed services with is-licensed set to false.
                return new LicenseListInfoResult { Licenses = d.Licenses.Select(l => new LicenseInfo { Service = l, IsLicensed = true }).ToArray() };
            default:
                // Any request type this stub does not handle fails with EAPINOTFOUND, an error
                // ONTAP gives only for an API it does not have.
                throw new EAPINOTFOUND("No API " + request.GetType().Name);
        }
    }

    private static void DeleteSchedule(World w, string destination, string kind)
    {
        var rel = FindRel(w, destination);
        if (rel.Schedule == null || !rel.Schedule.StartsWith(kind))
        {
            throw new ESNAPMIRRORERROR("No " + kind + "schedule for " + destination);
        }
        rel.Schedule = null;
    }
}

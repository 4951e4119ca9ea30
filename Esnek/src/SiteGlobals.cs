using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;

/// <summary>
/// Process-wide caches shared by every request. Each dictionary is read and written under a lock
/// on itself; single entries are never removed, ContentDataAccess.ResetCache clears whole caches.
/// </summary>
public static class SiteGlobals
{
    static SiteGlobals()
    {
        // Filled in the static constructor, so the caches exist before any Get or Add call runs.
        ZoneCache = new Dictionary<string, ZoneCache>();
        ChildZonesCache = new Dictionary<string, ChildZonesCache>();
        BoundIDCache = new Dictionary<string, BoundIDCache>();
        ConvertedZones = new Dictionary<string, Esnek.BLL.Zone>();
    }

    public static Dictionary<string, ZoneCache> ZoneCache;
    public static Dictionary<string, ChildZonesCache> ChildZonesCache;
    public static Dictionary<string, BoundIDCache> BoundIDCache;
    public static Dictionary<string, Esnek.BLL.Zone> ConvertedZones;

    public static DataTable clone;

    /// <summary>
    /// The SubSonic provider (connection string name) the zone queries run through, the same one
    /// CommonMethods.IsUserInRole uses.
    /// </summary>
    public const string ProviderName = "sitesqlprovider";

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static DataRow[] GetZoneFromCache(string ZoneID)
    {
        DataRow[] zone = null;

        // A missing key gives null, not an exception. Callers have to treat null as a cache miss
        // and load the data themselves.
        lock (ZoneCache)
        {
            if (ZoneCache.ContainsKey(ZoneID) == false)
            {
                zone = null;
            }
            else
            {
                zone = ZoneCache[ZoneID].Zone;
            }
        }

        return zone;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void AddToZoneCache(string ZoneID, DataRow[] zone)
    {
        // Only LastAccess is stamped here. Frequency stays at 0, and no read updates either field.
        ZoneCache newZoneCache;

        newZoneCache = new ZoneCache();

        newZoneCache.LastAccess = DateTime.Now.Ticks;
        newZoneCache.Zone = zone;

        // Two requests that both missed the same zone both add it; the later entry replaces the
        // earlier one.
        lock (ZoneCache)
            ZoneCache[ZoneID] = newZoneCache;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static DataRow[] GetChildZonesFromCache(string ZoneID)
    {
        DataRow[] ChildZones = null;

        lock (ChildZonesCache)
        {
            if (ChildZonesCache.ContainsKey(ZoneID) == false)
            {
                ChildZones = null;
            }
            else
            {
                ChildZones = ChildZonesCache[ZoneID].ChildZones;
            }
        }

        return ChildZones;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void AddToChildZonesCache(string ZoneID, DataRow[] childZones)
    {
        ChildZonesCache NewChildZonesCache;

        NewChildZonesCache = new ChildZonesCache();

        NewChildZonesCache.LastAccess = DateTime.Now.Ticks;
        NewChildZonesCache.ChildZones = childZones;

        // A second add of the same ZoneID replaces the entry, as in AddToZoneCache.
        lock (ChildZonesCache)
            ChildZonesCache[ZoneID] = NewChildZonesCache;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void AddToBoundIDsCache(string pageID, string boundIDs)
    {
        BoundIDCache NewBoundIDCache;

        NewBoundIDCache = new BoundIDCache();

        NewBoundIDCache.LastAccess = DateTime.Now.Ticks;
        NewBoundIDCache.BoundIDs = boundIDs;

        // A second add of the same pageID replaces the entry. The entry stores the bound IDs as
        // one string, so the value is kept exactly as passed.
        lock (BoundIDCache)
            BoundIDCache[pageID] = NewBoundIDCache;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public static string GetBoundIDsFromCache(string PageID)
    {
        string boundIDs = null;

        lock (BoundIDCache)
        {
            if (BoundIDCache.ContainsKey(PageID) == false)
            {
                boundIDs = null;
            }
            else
            {
                boundIDs = BoundIDCache[PageID].BoundIDs;
            }
        }

        return boundIDs;
    }

    public static bool CacheEnabled
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            // Caching counts as enabled whenever the resource exists at all. Its value is never
            // read, so even "false" turns caching on.
            return CommonMethods.GetGlobalResource("CacheEnabled") != null;
        }
    }
}

/// <summary>
/// Holds one cached zone and its rows. LastAccess is in DateTime.Now ticks, which are local-time
/// units of 100 ns.
/// </summary>
public class ZoneCache
{
    public int Frequency;
    public long LastAccess;
    public DataRow[] Zone;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ZoneCache()
    {
        Frequency = 0;
        LastAccess = 0L;
        Zone = null;
    }
}

public class BoundIDCache
{
    public int Frequency;
    public long LastAccess;
    public string BoundIDs;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public BoundIDCache()
    {
        Frequency = 0;
        LastAccess = 0L;
        BoundIDs = null;
    }
}

public class ChildZonesCache
{
    public int Frequency;
    public long LastAccess;
    public DataRow[] ChildZones;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ChildZonesCache()
    {
        Frequency = 0;
        LastAccess = 0L;
        ChildZones = null;
    }
}

/*
 * Runs the realm exporter end to end and checks the XML it writes. Two loopback realm servers are
 * started once for the class, one serving the full sample description and one a small realm
 * outside any cluster. Export invokes the exporter constructor with the server's URL, a temporary
 * output path and the switches under test, then reads the file back through XmlSerializer into
 * NirvanaRealm. It also keeps the console text and raw XML in fields, which some tests read after
 * the call. Only the usage test runs the exporter in a separate process, so that it can check the
 * exit code.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml.Serialization;
using com.lanritro.nirvana.nAdminAPI;
using com.lanritro.nirvana.nAdminAPI.apps;
using com.lanritro.nirvana.nAdminAPI.xml;
using Xunit;

// Each test starts from Main's path: new XMLExport(args) against the stand-in realm server,
// then reads the file written.
public class ExportTests
{
    /// <summary>
    /// Static initializers run once for the class. Port 0 lets each server pick a free loopback
    /// port, which Start returns, so tests select a description by the port they pass to Export.
    /// </summary>
    private static readonly int sample = nRealmServer.Start("realm.xml", 0);
    private static readonly int small = nRealmServer.Start("small.xml", 0);

    /// <summary>
    /// xUnit builds a new instance for each test, so output and xml hold only the latest Export
    /// call of the current test. Tests that call Export twice overwrite them.
    /// </summary>
    private string output;
    private string xml;

    /// <summary>
    /// Returns null when no file was written, so failure tests can assert on that while output
    /// still holds what the exporter printed.
    /// </summary>
    private NirvanaRealm Export(int port, params string[] switches)
    {
        // GetTempFileName creates an empty file. Deleting it leaves a unique path that does not
        // exist, so the File.Exists check below is true only if the exporter wrote it. An empty
        // leftover file would make deserialization throw instead.
        string file = Path.GetTempFileName();
        File.Delete(file);
        StringWriter console = new StringWriter();
        TextWriter previous = Console.Out;
        // Console.Out is process-wide. The finally block restores it even if the exporter throws,
        // so later tests keep normal console output.
        Console.SetOut(console);
        try
        {
            // The URL comes first and the file path second, matching the usage line "<rname>
            // <export_file_location>", and the switches follow in the order given.
            new XMLExport(new[] { "nsp://localhost:" + port, file }.Concat(switches).ToArray());
        }
        finally
        {
            Console.SetOut(previous);
        }
        output = console.ToString();
        if (!File.Exists(file))
        {
            return null;
        }
        xml = File.ReadAllText(file);
        // The raw text stays in xml after the file is removed, for assertions that the
        // deserialized object cannot answer.
        File.Delete(file);
        return (NirvanaRealm)new XmlSerializer(typeof(NirvanaRealm)).Deserialize(new StringReader(xml));
    }

    [Fact]
    public void FewerThanTwoArgumentsPrintUsageAndExitWithOne()
    {
        // The one argument "x" is fewer than the two required. Running the built assembly in a
        // child process lets the test read a real exit code without touching the test host's own.
        // The path is quoted so a location with spaces stays a single argument.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(XMLExport).Assembly.Location + "\" x");
        start.RedirectStandardOutput = true;
        using (Process process = Process.Start(start))
        {
            // Standard output is read to the end before WaitForExit, so the child cannot block on
            // a full pipe while the test waits for it to exit.
            string usage = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Equal(1, process.ExitCode);
            Assert.Contains("nexportrealmxml <rname> <export_file_location>", usage);
            Assert.Contains(" -channelacls ", usage);
        }
    }

    [Fact]
    public void NoSwitchesWriteTheRealmHeader()
    {
        // The one-second margin lets an export date stored to the whole second still fall in
        // range. For example, a call starting at 10:00:00.700 that writes 10:00:00 passes against
        // the lower bound of 09:59:59.700.
        DateTime before = DateTime.Now.AddSeconds(-1);
        NirvanaRealm realm = Export(sample);
        Assert.Equal("sample", realm.name);
        Assert.Equal("Realm configuration from nsp://localhost:" + sample, realm.comment);
        Assert.InRange(realm.exportDate, before, DateTime.Now);
        // With no switches only the header is written, so section arrays remain null after
        // deserializing.
        Assert.Null(realm.ChannelSet);
        Assert.Null(realm.ClusterSet);
    }

    [Fact]
    public void NoServerPrintsTheMessageWritesNoFileAndFails()
    {
        // Binding to port 0 and stopping straight away yields a port number that no listener
        // holds, so the exporter's connection attempt is refused.
        TcpListener unused = new TcpListener(IPAddress.Loopback, 0);
        unused.Start();
        int port = ((IPEndPoint)unused.LocalEndpoint).Port;
        unused.Stop();
        try
        {
            Assert.Null(Export(port));
            Assert.Contains("refused", output);
            // The exporter reports failure by setting Environment.ExitCode rather than throwing.
            // Since that value is process-wide, the finally block resets it so it does not carry
            // into other tests or the test run's own exit status.
            Assert.Equal(1, Environment.ExitCode);
        }
        finally
        {
            Environment.ExitCode = 0;
        }
    }

    [Fact]
    public void RealmsExportSecurityGroupsButEveryoneAndConnectedRealms()
    {
        NirvanaRealm realm = Export(sample, "-realms");
        // Only operators then admins are expected, in that order, so the description's group order
        // is kept and any other group is dropped.
        Assert.Equal(new[] { "operators", "admins" }, realm.RealmSecurityGroupSet.Select(g => g.RealmSecurityGroupEntry.groupname));
        RealmSecurityGroup operators = realm.RealmSecurityGroupSet[0];
        // A member that is itself a group is exported as a reference by name. A plain subject is
        // split at '@' as nSubject does, so a subject named alice@opshost gives name alice and
        // host opshost.
        Assert.Equal("admins", operators.SecurityGroupReferenceEntry.Single().groupname);
        Assert.Equal("alice", operators.SecurityGroupSubjectEntry.Single().name);
        Assert.Equal("opshost", operators.SecurityGroupSubjectEntry.Single().host);
        // The admins group has no member groups, so no reference elements are written and the
        // deserialized array is null rather than empty.
        Assert.Null(realm.RealmSecurityGroupSet[1].SecurityGroupReferenceEntry);
        Assert.Equal(new[] { "pricing", "reporting" }, realm.RealmSet.Select(r => r.name));
        Assert.Equal("nsp://pricing:9000", realm.RealmSet[0].rname);
        Assert.Equal("/remote/reporting", realm.RealmSet[1].mountpoint);
    }

    [Fact]
    public void ClusterExportsMembersAndSites()
    {
        // Single also asserts that exactly one cluster entry is written.
        ClusterEntry cluster = Export(sample, "-cluster").ClusterSet.Single();
        Assert.Equal("salescluster", cluster.name);
        // Members keep their order and include the exporting realm itself. canBeMaster comes from
        // each member realm's own flag.
        Assert.Equal(new[] { "sample", "replica" }, cluster.ClusterMember.Select(m => m.name));
        Assert.Equal("nsp://node2:9000", cluster.ClusterMember[1].rname);
        Assert.Equal(new[] { true, false }, cluster.ClusterMember.Select(m => m.canBeMaster));
        Assert.Equal(new[] { "london", "paris" }, cluster.ClusterSite.Select(s => s.name));
        Assert.Equal(new[] { true, false }, cluster.ClusterSite.Select(s => s.isPrime));
        // Site members are listed by realm name, and the prime flag is exported for each site.
        Assert.Equal("replica", cluster.ClusterSite[1].SiteMember.Single().name);
    }

    [Fact]
    public void ClusterOnARealmInNoClusterIsReportedAndLeftOut()
    {
        // The export still succeeds when the realm has no cluster: it prints the message and omits
        // the section, so Export returns a realm rather than null.
        NirvanaRealm realm = Export(small, "-cluster");
        Assert.Contains("Cluster export selected, however this realm is not part of a cluster", output);
        Assert.Null(realm.ClusterSet);
    }

    [Fact]
    public void RealmAclExportsUserAndGroupEntries()
    {
        RealmPermissionSet acl = Export(sample, "-realmacl").RealmPermissionSet;
        // User entries and group entries go into separate arrays, each carrying one boolean for
        // every permission.
        Assert.Equal(new[] { "admin", "monitor" }, acl.RealmACLEntry.Select(e => e.name));
        Assert.Equal("adminhost", acl.RealmACLEntry[0].host);
        Assert.True(acl.RealmACLEntry[0].publishDatagroups);
        Assert.True(acl.RealmACLEntry[1].useAdminAPI);
        Assert.False(acl.RealmACLEntry[1].changeRealmConfig);
        Assert.Equal(new[] { "operators", "publishers" }, acl.RealmGroupACLEntry.Select(e => e.groupname));
        Assert.True(acl.RealmGroupACLEntry[0].addremoveJoins);
        Assert.False(acl.RealmGroupACLEntry[0].fullControl);
    }

    [Fact]
    public void RealmCfgExportsConfigGroupsWithItems()
    {
        ConfigGroup[] groups = Export(sample, "-realmcfg").RealmConfiguration;
        Assert.Equal(new[] { "Global Values", "Event Storage" }, groups.Select(g => g.name));
        Assert.Equal(new[] { "MaxNoOfConnections", "SendPubEventsImmediately" }, groups[0].ConfigItem.Select(i => i.name));
        // Configuration values are exported as text, so the numeric setting is compared as the
        // string "86400000".
        Assert.Equal("86400000", groups[1].ConfigItem.Single().value);
    }

    [Fact]
    public void ChannelsExportAttributesStoreDifferencesAndKeys()
    {
        // -channels alone leaves QueueSet null. Channel names are the full namespace paths, in
        // namespace order.
        NirvanaRealm realm = Export(sample, "-channels");
        Assert.Null(realm.QueueSet);
        Assert.Equal(new[] { "/sales/orders", "/sales/archive/orderaudit", "/prices" }, realm.ChannelSet.Select(c => c.ChannelAttributesEntry.name));
        ChannelEntry orders = realm.ChannelSet[0];
        Assert.Equal(60000, orders.ChannelAttributesEntry.TTL);
        Assert.Equal(5000, orders.ChannelAttributesEntry.capacity);
        Assert.Equal(ChannelAttributesEntryType.PERSISTENT, orders.ChannelAttributesEntry.type);
        Assert.True(orders.ChannelAttributesEntry.clusterWide);
        // Store properties appear only on channels that have them: orders has none, while the
        // audit channel carries an entry.
        Assert.Null(orders.StorePropertiesEntry);
        Assert.Equal(new[] { "region", "customer" }, orders.ChannelKeySet.Select(k => k.keyName));
        Assert.Equal(2, orders.ChannelKeySet[0].keyDepth);
        ChannelEntry audit = realm.ChannelSet[1];
        Assert.Equal(0, audit.ChannelAttributesEntry.EID);
        Assert.Equal(7, audit.StorePropertiesEntry.Priority);
        Assert.False(audit.StorePropertiesEntry.EnableCaching);
        Assert.Equal("/archive/orders", audit.StorePropertiesEntry.FanoutArchiveTarget);
        // This is checked on the raw text, because after deserializing, an element that was never
        // written looks the same as one left at its default.
        Assert.DoesNotContain("<CacheOnReload>", xml);
        Assert.Null(audit.ChannelKeySet);
    }

    [Fact]
    public void ChannelAclsAloneExportChannelNamesAndEntries()
    {
        // With -channelacls alone each channel entry carries only its name plus its permissions.
        // TTL and keys are absent, so they deserialize as null.
        ChannelEntry orders = Export(sample, "-channelacls").ChannelSet[0];
        Assert.Equal("/sales/orders", orders.ChannelAttributesEntry.name);
        Assert.Null(orders.ChannelAttributesEntry.TTL);
        Assert.Null(orders.ChannelKeySet);
        ChannelACLEntry user = orders.ChannelPermissionSet.ChannelACLEntry.Single();
        Assert.Equal("trader", user.name);
        Assert.Equal("desk1", user.host);
        // useNamedSubcription is spelled as the export schema's property name.
        Assert.True(user.useNamedSubcription);
        Assert.False(user.purgeEvents);
        ChannelGroupACLEntry group = orders.ChannelPermissionSet.ChannelGroupACLEntry.Single();
        Assert.Equal("operators", group.groupname);
        Assert.True(group.fullControl);
        Assert.False(group.getLastEID);
    }

    [Fact]
    public void ChannelsWithQueueAclsNameOnlyTheQueues()
    {
        // Combining switches keeps each one's own scope. Channels get full attributes, while
        // queues, requested only for ACLs, carry just their name and permission set, with no TTL
        // or store properties.
        NirvanaRealm realm = Export(sample, "-channels", "-queueacls");
        Assert.Equal(60000, realm.ChannelSet[0].ChannelAttributesEntry.TTL);
        QueueEntry returns = realm.QueueSet[0];
        Assert.Equal("/sales/archive/returns", returns.ChannelAttributesEntry.name);
        Assert.Null(returns.ChannelAttributesEntry.TTL);
        Assert.Null(returns.StorePropertiesEntry);
        Assert.Equal("clerk", returns.QueuePermissionSet.QueueACLEntry.Single().name);
    }

    [Fact]
    public void JoinsUseFullNamesInAClusterAndPathsOtherwise()
    {
        // Joins are written on the source channel's entry. With the clustered sample realm, both
        // ends are the plain namespace paths used as channel names.
        ChannelJoinEntry join = Export(sample, "-joins").ChannelSet[0].ChannelJoinSet.Single();
        Assert.Equal("/sales/orders", join.from);
        Assert.Equal("/sales/archive/orderaudit", join.to);
        Assert.Equal("region = 'EU'", join.filter);
        Assert.Equal(5, join.hopcount);
        Assert.True(join.allowPurge);
        // The small realm is outside any cluster, so there the join ends are expected with a
        // leading /small segment instead.
        join = Export(small, "-joins").ChannelSet[0].ChannelJoinSet.Single();
        Assert.Equal("/small/feeds/in", join.from);
        Assert.Equal("/small/feeds/out", join.to);
    }

    [Fact]
    public void QueuesExportAttributesAndStoreProperties()
    {
        // -queues alone leaves ChannelSet null and lists queues by full path, in namespace order.
        NirvanaRealm realm = Export(sample, "-queues");
        Assert.Null(realm.ChannelSet);
        Assert.Equal(new[] { "/sales/archive/returns", "/tasks" }, realm.QueueSet.Select(q => q.ChannelAttributesEntry.name));
        QueueEntry returns = realm.QueueSet[0];
        Assert.Equal(3600000, returns.ChannelAttributesEntry.TTL);
        Assert.Equal(ChannelAttributesEntryType.NONPERSISTENT, returns.ChannelAttributesEntry.type);
        Assert.True(returns.StorePropertiesEntry.SyncOnEachWrite);
        Assert.True(returns.StorePropertiesEntry.HonorCapacityWhenFull);
        // Only the store properties the queue has are filled, so Priority stays null here while
        // the two flags are set.
        Assert.Null(returns.StorePropertiesEntry.Priority);
        // Queue permissions are written only when -queueacls is also given.
        Assert.Null(returns.QueuePermissionSet);
    }

    [Fact]
    public void QueueAclsExportUserAndGroupEntries()
    {
        QueuePermissionSet acl = Export(sample, "-queueacls").QueueSet[0].QueuePermissionSet;
        QueueACLEntry user = acl.QueueACLEntry.Single();
        Assert.Equal("clerk", user.name);
        Assert.Equal("shop2", user.host);
        Assert.True(user.pop);
        Assert.False(user.purge);
        QueueGroupACLEntry group = acl.QueueGroupACLEntry.Single();
        Assert.Equal("operators", group.groupname);
        Assert.True(group.purge);
        Assert.False(group.push);
    }

    [Fact]
    public void InterfacesExportEachKindWithItsSettings()
    {
        // Interfaces are grouped by kind into separate arrays. Shared-memory and multicast
        // settings are exported in the same set.
        RealmInterfaceSet set = Export(sample, "-interfaces").RealmInterfaces;
        Assert.Equal(new[] { "nsp0", "nsp1" }, set.RealmNSPInterface.Select(i => i.RealmInterface.name));
        Assert.Equal("local", set.RealmNSPInterface[1].RealmInterface.alias);
        // Without -via no interface gets a permission set.
        Assert.Null(set.RealmNSPInterface[0].InterfacePermissionSet);
        RealmNSPSInterfaceEntry ssl = set.RealmNSPSInterface.Single();
        Assert.Equal(9443, ssl.RealmInterface.port);
        Assert.Equal(new[] { "TLS_AES_128_GCM_SHA256", "TLS_AES_256_GCM_SHA384" }, ssl.RealmInterfaceSupportedCipherSet.Select(c => c.name));
        Assert.True(ssl.RealmInterfaceSSLConfig.enableClientValidation);
        Assert.Equal("/certs/revoked.crl", ssl.RealmInterfaceSSLConfig.CRLFile);
        RealmNHPInterfaceEntry http = set.RealmNHPInterface.Single();
        Assert.Equal(25000, http.JavascriptConfigEntry.AjaxLPIdleDelay);
        Assert.Equal("Access-Control-Allow-Origin", http.JavascriptConfigEntry.CustomHeadersConfig.Single().Key);
        // Without -plugins, plugin entries are left out even for interface kinds that have them.
        Assert.Null(http.RealmInterfacePlugin);
        RealmNHPSInterfaceEntry https = set.RealmNHPSInterface.Single();
        Assert.True(https.EnableNativeComet);
        Assert.Equal("", https.RealmInterfaceSupportedCipherSet.Single().name);
        Assert.Equal("webcert", https.RealmInterfaceSSLConfig.certificateAlias);
        Assert.Equal("/dev/shm/sample", set.RealmSHMConfiguration.Single().directory);
        RealmMulticastConfigurationEntry[] multicast = set.RealmMulticastConfiguration;
        Assert.Equal(new[] { "mcast0", "mcast1" }, multicast.Select(m => m.RealmMulticastBasicConfigurationEntry.Name));
        Assert.Equal(RealmMulticastSecurityConfigurationEntryCRCtype.HASH, multicast[1].RealmMulticastSecurityConfigurationEntry.CRCtype);
        Assert.Equal(RealmMulticastSecurityConfigurationEntryEncryptionlevel.MEDIUM, multicast[0].RealmMulticastSecurityConfigurationEntry.encryptionlevel);
        Assert.Equal(30, multicast[0].RealmMulticastSecurityConfigurationEntry.RotateEnryptionKeyWait);
        Assert.Equal(RealmMulticastAdvancedConfigurationEntryACKmode.MANUAL, multicast[1].RealmMulticastAdvancedConfigurationEntry.ACKmode);
        Assert.Equal(1400, multicast[0].RealmMulticastAdvancedConfigurationEntry.PacketSize);
    }

    [Fact]
    public void PluginsExportTypeMountPointAndSettings()
    {
        // Plugins need -interfaces as well, because they are written inside the interface entries.
        RealmInterfaceSet set = Export(sample, "-interfaces", "-plugins").RealmInterfaces;
        Assert.Equal("File Plugin", set.RealmNHPInterface[0].RealmInterfacePlugin.Single().type);
        RealmInterfacePluginEntry[] plugins = set.RealmNHPSInterface[0].RealmInterfacePlugin;
        Assert.Equal("Realm Status Plugin", plugins[0].type);
        Assert.Equal("/status", plugins[0].mountPoint);
        Assert.Equal(new[] { "RefreshInterval", "ShowChannels" }, plugins[0].PluginConfigEntry.Select(s => s.name));
        Assert.Equal("Milliseconds between updates", plugins[0].PluginConfigEntry[0].description);
        // The second plugin is expected to carry a name but no type.
        Assert.Equal("Custom Plugin", plugins[1].name);
        Assert.Null(plugins[1].type);
    }

    [Fact]
    public void ViaExportsUsersAndGroups()
    {
        RealmInterfaceSet set = Export(sample, "-interfaces", "-via").RealmInterfaces;
        // User and group entries share one array. Group entries come back as the
        // InterfaceGroupACLEntry subtype, which IsType checks exactly.
        InterfaceACLEntry[] via = set.RealmNSPInterface[0].InterfacePermissionSet.InterfaceACLEntry;
        Assert.Equal(2, via.Length);
        Assert.Equal("trader", via[0].name);
        Assert.Equal("desk1", via[0].host);
        Assert.Equal("operators", Assert.IsType<InterfaceGroupACLEntry>(via[1]).groupname);
        // An interface without ACL entries gets no permission set, even with -via.
        Assert.Null(set.RealmNSPInterface[1].InterfacePermissionSet);
    }

    [Fact]
    public void DataGroupsExportAttributesConflationPublishersAndNestedGroups()
    {
        DataGroupEntry[] groups = Export(sample, "-datagroups").DataGroupSet;
        DataGroupAttributesEntry attributes = groups[0].DataGroupAttributesEntry;
        // The attributes are compared as one string array so that a single assertion covers all
        // four values.
        Assert.Equal(new[] { "dg1", "eu-prices", "True", "5" }, new[] { attributes.id, attributes.name, attributes.multicastenabled.ToString(), attributes.priority.ToString() });
        Assert.Equal(ConflationAttributesEntryType.INTERVAL, groups[0].ConflationAttributesEntry.type);
        Assert.Equal(250, groups[0].ConflationAttributesEntry.interval);
        Assert.Equal(new[] { "feed", "backup" }, groups[0].DataGroupPublisherEntry.Select(p => p.name));
        Assert.Equal("pricehost2", groups[0].DataGroupPublisherEntry[1].host);
        // A nested group is referenced by name, and gb-prices also appears as its own top-level
        // entry.
        Assert.Equal("gb-prices", groups[0].NestedGroupEntry.Single().name);
        Assert.Equal("gb-prices", groups[1].DataGroupAttributesEntry.name);
        // A data group without conflation settings gets no conflation entry.
        Assert.Null(groups[1].ConflationAttributesEntry);
    }

    [Fact]
    public void AllExportsEverySectionButDataGroups()
    {
        // -all turns on every section except data groups, which still need their own switch.
        NirvanaRealm realm = Export(sample, "-all");
        Assert.NotNull(realm.RealmSecurityGroupSet);
        Assert.NotNull(realm.ClusterSet);
        Assert.Equal(2, realm.RealmPermissionSet.RealmGroupACLEntry.Length);
        Assert.Equal(2, realm.RealmConfiguration.Length);
        Assert.Equal(60000, realm.ChannelSet[0].ChannelAttributesEntry.TTL);
        Assert.NotNull(realm.ChannelSet[0].ChannelPermissionSet.ChannelACLEntry);
        Assert.NotNull(realm.ChannelSet[0].ChannelJoinSet);
        Assert.NotNull(realm.QueueSet[0].StorePropertiesEntry);
        Assert.NotNull(realm.QueueSet[0].QueuePermissionSet);
        Assert.NotNull(realm.RealmInterfaces.RealmNHPSInterface[0].RealmInterfacePlugin);
        Assert.NotNull(realm.RealmInterfaces.RealmNSPInterface[0].InterfacePermissionSet);
        Assert.Null(realm.DataGroupSet);
        // The second call shows that adding -datagroups to -all brings in both data groups.
        Assert.Equal(2, Export(sample, "-all", "-datagroups").DataGroupSet.Length);
    }
}

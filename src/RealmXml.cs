/*
 * Models a realm as plain classes whose public fields XmlSerializer writes out, with NirvanaRealm
 * as the root. Each field becomes a child element named exactly like the field and written in
 * declaration order, so renaming or reordering a field changes the file. Value-type fields (bool,
 * int, long, DateTime, enums) are always written, even at their defaults. The nullable fields of
 * the channel and store entries are written only when their ShouldSerialize method allows it. A
 * subclass writes its base class's fields first, then its own.
 */
using System;
using System.Xml.Serialization;

// The export file's schema: the XML model that XMLExport fills and hands to XmlSerializer.
// An array named for its entries (...Entry, ...Item, ...Member, ...Site) is written as repeated
// elements; any other array is written as a wrapper element around its entries. Null slots are
// not written.
namespace com.lanritro.nirvana.nAdminAPI.xml
{
    /// <summary>
    /// Serialized as the root, this becomes a &lt;NirvanaRealm&gt; element: name, comment and
    /// exportDate come first, then one element per set, and a set left null is not written.
    /// </summary>
    public class NirvanaRealm
    {
        public string name;
        public string comment;
        /// <summary>
        /// exportDate is a value type, so it is always written as an xs:dateTime string; if never
        /// assigned it holds DateTime.MinValue.
        /// </summary>
        public DateTime exportDate;
        /// <summary>
        /// Two clusters come out as
        /// &lt;ClusterSet&gt;&lt;ClusterEntry&gt;…&lt;/ClusterEntry&gt;&lt;ClusterEntry&gt;…&lt;/ClusterEntry&gt;&lt;/ClusterSet&gt;;
        /// an empty array still writes an empty &lt;ClusterSet/&gt;.
        /// </summary>
        public ClusterEntry[] ClusterSet;
        public RealmSecurityGroup[] RealmSecurityGroupSet;
        public RealmEntry[] RealmSet;
        /// <summary>
        /// A single object rather than an array, so this is one element with both ACL lists
        /// directly inside it.
        /// </summary>
        public RealmPermissionSet RealmPermissionSet;
        /// <summary>
        /// Items are named for their type, giving
        /// &lt;RealmConfiguration&gt;&lt;ConfigGroup&gt;…&lt;/ConfigGroup&gt;&lt;/RealmConfiguration&gt;.
        /// </summary>
        public ConfigGroup[] RealmConfiguration;
        /// <summary>
        /// The element takes the field's name, RealmInterfaces, not the type's name,
        /// RealmInterfaceSet.
        /// </summary>
        public RealmInterfaceSet RealmInterfaces;
        public ChannelEntry[] ChannelSet;
        public QueueEntry[] QueueSet;
        public DataGroupEntry[] DataGroupSet;
    }

    public class ClusterSet
    {
        public ClusterEntry[] ClusterEntry;
    }

    public class ClusterEntry
    {
        public string name;
        /// <summary>
        /// A cluster with three members writes three &lt;ClusterMember&gt; elements straight after
        /// &lt;name&gt;, then its &lt;ClusterSite&gt; elements, with no wrapper around either list.
        /// </summary>
        [XmlElement] public ClusterMember[] ClusterMember;
        [XmlElement] public ClusterSite[] ClusterSite;
    }

    public class ClusterMember
    {
        public string name;
        public string rname;
        public bool canBeMaster;
    }

    public class ClusterSite
    {
        public string name;
        public bool isPrime;
        [XmlElement] public SiteMember[] SiteMember;
    }

    public class SiteMember
    {
        public string name;
    }

    public class RealmSet
    {
        public RealmEntry[] RealmEntry;
    }

    public class RealmEntry
    {
        public string name;
        public string rname;
        public string mountpoint;
    }

    public class RealmSecurityGroupSet
    {
        public RealmSecurityGroup[] RealmSecurityGroup;
    }

    public class RealmSecurityGroup
    {
        /// <summary>
        /// The group's own name sits in a nested &lt;RealmSecurityGroupEntry&gt;&lt;groupname&gt;
        /// element, followed by the repeated reference entries and then the repeated subject
        /// entries.
        /// </summary>
        public RealmSecurityGroupEntry RealmSecurityGroupEntry;
        [XmlElement] public SecurityGroupReferenceEntry[] SecurityGroupReferenceEntry;
        [XmlElement] public SecurityGroupSubjectEntry[] SecurityGroupSubjectEntry;
    }

    public class RealmSecurityGroupEntry
    {
        public string groupname;
    }

    public class SecurityGroupReferenceEntry
    {
        public string groupname;
    }

    public class SecurityGroupSubjectEntry
    {
        public string name;
        public string host;
    }

    public class RealmPermissionSet
    {
        /// <summary>
        /// Both lists sit directly inside &lt;RealmPermissionSet&gt;, and every user entry is
        /// written before every group entry, whatever their order elsewhere, because fields are
        /// written in declaration order.
        /// </summary>
        [XmlElement] public RealmACLEntry[] RealmACLEntry;
        [XmlElement] public RealmGroupACLEntry[] RealmGroupACLEntry;
    }

    /// <summary>
    /// Flag block shared by the user and group realm ACL entries; every flag is a bool, so it is
    /// written as true or false even when never set.
    /// </summary>
    public class RealmPermissions
    {
        public bool connectToRealm;
        public bool changeRealmConfig;
        public bool addremoveChannels;
        public bool addremoveJoins;
        public bool overrideConnectionCount;
        public bool addremoveRealms;
        public bool fullControl;
        public bool listACLEntries;
        public bool modifyACLEntries;
        public bool useAdminAPI;
        public bool manageDatagroups;
        public bool ownDatagroups;
        public bool publishDatagroups;
    }

    /// <summary>
    /// Base members come first, so the thirteen permission flags are written before name and host.
    /// </summary>
    public class RealmACLEntry : RealmPermissions
    {
        public string name;
        public string host;
    }

    public class RealmGroupACLEntry : RealmPermissions
    {
        public string groupname;
    }

    public class RealmConfiguration
    {
        public ConfigGroup[] ConfigGroup;
    }

    public class ConfigGroup
    {
        public string name;
        [XmlElement] public ConfigItem[] ConfigItem;
    }

    public class ConfigItem
    {
        public string name;
        public string value;
    }

    public class RealmInterfaceSet
    {
        /// <summary>
        /// Each array is wrapped under the field's name, with items named for their type, e.g.
        /// &lt;RealmNSPSInterface&gt;&lt;RealmNSPSInterfaceEntry&gt;…. An entry of a derived type
        /// placed in the plain socket array makes XmlSerializer throw InvalidOperationException,
        /// because no derived type is declared for that array.
        /// </summary>
        public RealmNSPInterfaceEntry[] RealmNSPInterface;
        public RealmNSPSInterfaceEntry[] RealmNSPSInterface;
        public RealmNHPInterfaceEntry[] RealmNHPInterface;
        public RealmNHPSInterfaceEntry[] RealmNHPSInterface;
        public RealmSHMConfigurationEntry[] RealmSHMConfiguration;
        public RealmMulticastConfigurationEntry[] RealmMulticastConfiguration;
    }

    public class RealmInterfaceEntry
    {
        public string name;
        public string adapter;
        /// <summary>
        /// Every number and flag here is written even when 0 or false, so a missing setting shows
        /// up as 0 or false instead of a missing element.
        /// </summary>
        public int port;
        public string alias;
        public int acceptThreads;
        public int authtime;
        public int backlog;
        public int receivebuffersize;
        public int sendbuffersize;
        public bool advertise;
        public bool autostart;
        public bool allowforinterrealm;
        public bool allowclientconnections;
    }

    public class InterfacePermissionSet
    {
        /// <summary>
        /// The second attribute lets the array hold group entries beside user entries. Each entry
        /// is written in array order as an element for its own type. Without that attribute, a
        /// group entry in the array would make XmlSerializer throw InvalidOperationException.
        /// </summary>
        [XmlElement(typeof(InterfaceACLEntry)), XmlElement(typeof(InterfaceGroupACLEntry))]
        public InterfaceACLEntry[] InterfaceACLEntry;
    }

    public class InterfaceACLEntry
    {
        public string name;
        public string host;
    }

    // A group via entry is kept in the same list as the user entries.
    public class InterfaceGroupACLEntry : InterfaceACLEntry
    {
        /// <summary>
        /// A group entry also inherits name and host; these are written before groupname when set
        /// and left out when null.
        /// </summary>
        public string groupname;
    }

    public class RealmNSPInterfaceEntry
    {
        /// <summary>
        /// All four interface entry types derive from this one, so each writes
        /// &lt;RealmInterface&gt; and &lt;InterfacePermissionSet&gt; first and then its own fields.
        /// </summary>
        public RealmInterfaceEntry RealmInterface;
        public InterfacePermissionSet InterfacePermissionSet;
    }

    public class RealmNSPSInterfaceEntry : RealmNSPInterfaceEntry
    {
        /// <summary>
        /// Written as &lt;RealmInterfaceSupportedCipherSet&gt; with one
        /// &lt;RealmInterfaceSupportedCipher&gt;&lt;name&gt;…&lt;/name&gt;&lt;/RealmInterfaceSupportedCipher&gt;
        /// per cipher; a null array leaves the whole element out.
        /// </summary>
        public RealmInterfaceSupportedCipher[] RealmInterfaceSupportedCipherSet;
        public RealmInterfaceSSLConfig RealmInterfaceSSLConfig;
    }

    public class RealmNHPInterfaceEntry : RealmNSPInterfaceEntry
    {
        /// <summary>
        /// The HTTP entry nests its web settings in &lt;JavascriptConfigEntry&gt;, together with
        /// its custom headers.
        /// </summary>
        public JavascriptConfigEntryType JavascriptConfigEntry;
        public RealmInterfacePluginEntry[] RealmInterfacePlugin;
    }

    /// <summary>
    /// Derives from the SSL socket entry, not the HTTP one, so it carries the cipher set and SSL
    /// config and declares its own plugin list. The four web settings are direct children here and
    /// there are no custom headers. Elements come out as RealmInterface, InterfacePermissionSet,
    /// RealmInterfaceSupportedCipherSet, RealmInterfaceSSLConfig, then EnableWebSockets through
    /// RealmInterfacePlugin.
    /// </summary>
    public class RealmNHPSInterfaceEntry : RealmNSPSInterfaceEntry
    {
        public bool EnableWebSockets;
        public bool EnableNativeComet;
        public long AjaxLPActiveDelay;
        public long AjaxLPIdleDelay;
        public RealmInterfacePluginEntry[] RealmInterfacePlugin;
    }

    public class RealmInterfaceSupportedCipherSet
    {
        public RealmInterfaceSupportedCipher[] RealmInterfaceSupportedCipher;
    }

    public class RealmInterfaceSupportedCipher
    {
        public string name;
    }

    public class RealmInterfaceSSLConfig
    {
        public bool enableClientValidation;
        public string certificateAlias;
        public string keyStorePath;
        public string trustStorePath;
        public string CRLFile;
    }

    public class JavascriptConfigEntryType
    {
        public bool EnableWebSockets;
        public bool EnableNativeComet;
        public long AjaxLPActiveDelay;
        public long AjaxLPIdleDelay;
        /// <summary>
        /// Without [XmlElement] the items are named for their type:
        /// &lt;CustomHeadersConfig&gt;&lt;CustomHeadersConfigEntryType&gt;…&lt;/CustomHeadersConfigEntryType&gt;&lt;/CustomHeadersConfig&gt;.
        /// </summary>
        public CustomHeadersConfigEntryType[] CustomHeadersConfig;
    }

    public class CustomHeadersConfigEntryType
    {
        public string Key;
        public string Value;
        public string UserAgents;
    }

    public class RealmInterfacePluginEntry
    {
        public string name;
        public string type;
        public string mountPoint;
        /// <summary>
        /// With [XmlElement] each element takes the field's name, so a setting is written as
        /// &lt;PluginConfigEntry&gt;, not under its type name PluginConfigEntryType.
        /// </summary>
        [XmlElement] public PluginConfigEntryType[] PluginConfigEntry;
    }

    public class PluginConfigEntryType
    {
        public string name;
        public string value;
        public string description;
    }

    public class RealmSHMConfigurationEntry
    {
        public string name;
        public string directory;
        public int buffersize;
        public long timeout;
    }

    public class RealmMulticastConfigurationEntry
    {
        /// <summary>
        /// Each of the three parts is left out when null; inside a part that is present, every
        /// number, flag and enum is written.
        /// </summary>
        public RealmMulticastBasicConfigurationEntry RealmMulticastBasicConfigurationEntry;
        public RealmMulticastSecurityConfigurationEntry RealmMulticastSecurityConfigurationEntry;
        public RealmMulticastAdvancedConfigurationEntry RealmMulticastAdvancedConfigurationEntry;
    }

    public class RealmMulticastBasicConfigurationEntry
    {
        public string Name;
        public string AdapterAddress;
        public string MulticastAddress;
        public int AdapterBufferSize;
        public long Clientestablishmenttimeout;
        public bool useforClusters;
        public bool useforDatagroups;
        public bool useforStatusUpdates;
    }

    /// <summary>
    /// Members are written by name, e.g. &lt;CRCtype&gt;CRC64&lt;/CRCtype&gt;; an unset field gives
    /// NONE, the first member. An int cast to this enum that matches no member makes XmlSerializer
    /// throw InvalidOperationException while writing.
    /// </summary>
    public enum RealmMulticastSecurityConfigurationEntryCRCtype
    {
        NONE,
        CRC32,
        CRC64,
        HASH
    }

    public enum RealmMulticastSecurityConfigurationEntryEncryptionlevel
    {
        NONE,
        LOW,
        MEDIUM,
        HIGH
    }

    public class RealmMulticastSecurityConfigurationEntry
    {
        public RealmMulticastSecurityConfigurationEntryCRCtype CRCtype;
        public RealmMulticastSecurityConfigurationEntryEncryptionlevel encryptionlevel;
        public long RotateEncryptionKeyTime;
        public long RotateEnryptionKeyWait;
    }

    /// <summary>
    /// An unset ACKmode field is written as OFF, the first member.
    /// </summary>
    public enum RealmMulticastAdvancedConfigurationEntryACKmode
    {
        OFF,
        AUTO,
        MANUAL
    }

    public class RealmMulticastAdvancedConfigurationEntry
    {
        public RealmMulticastAdvancedConfigurationEntryACKmode ACKmode;
        public long KeepAliveInterval;
        public int PacketTTL;
        public int TrafficClass;
        public long FlusherInterval;
        public int AckWindowsize;
        public int UnackedWindowsize;
        public int PacketSize;
        public int ReceiverOutstandingPacketSize;
        public int SenderOutstandingPacketSize;
        public int PeakDetectionRate;
    }

    public enum ChannelAttributesEntryType
    {
        MIXED,
        PERSISTENT,
        NONPERSISTENT
    }

    // Only the name is set when ACLs are exported without the stores, so every other attribute
    // is written only when set.
    public class ChannelAttributesEntry
    {
        public string name;
        public long? TTL;
        public long? capacity;
        public long? EID;
        public bool? jmsEngine;
        public bool? mergeEngine;
        public ChannelAttributesEntryType? type;
        public bool? clusterWide;

        /// <summary>
        /// XmlSerializer finds these methods by name: ShouldSerialize plus the exact field name,
        /// case included (hence ShouldSerializecapacity). If a field is renamed without its method,
        /// a null value is written as an empty element marked xsi:nil="true" instead of being left
        /// out.
        /// </summary>
        public bool ShouldSerializeTTL() => TTL.HasValue;
        public bool ShouldSerializecapacity() => capacity.HasValue;
        public bool ShouldSerializeEID() => EID.HasValue;
        public bool ShouldSerializejmsEngine() => jmsEngine.HasValue;
        public bool ShouldSerializemergeEngine() => mergeEngine.HasValue;
        public bool ShouldSerializetype() => type.HasValue;
        public bool ShouldSerializeclusterWide() => clusterWide.HasValue;
    }

    // A store property is written only when it differs from the default.
    public class StorePropertiesEntry
    {
        public bool? CacheOnReload;
        /// <summary>
        /// The two string properties have no ShouldSerialize method because a null string is left
        /// out anyway, so null means "not written" for them too.
        /// </summary>
        public string ClientMergeEngineClassname;
        public string FanoutArchiveTarget;
        public bool? EnableCaching;
        public bool? EnableReadBuffering;
        public int? SyncMaxBatchSize;
        public bool? HonorCapacityWhenFull;
        public bool? PerformAutomaticMaintenance;
        public int? ReadBufferSize;
        public long? SyncBatchTime;
        public bool? SyncOnEachWrite;
        public int? Priority;
        public int? StampDictionary;

        public bool ShouldSerializeCacheOnReload() => CacheOnReload.HasValue;
        public bool ShouldSerializeEnableCaching() => EnableCaching.HasValue;
        public bool ShouldSerializeEnableReadBuffering() => EnableReadBuffering.HasValue;
        public bool ShouldSerializeSyncMaxBatchSize() => SyncMaxBatchSize.HasValue;
        public bool ShouldSerializeHonorCapacityWhenFull() => HonorCapacityWhenFull.HasValue;
        public bool ShouldSerializePerformAutomaticMaintenance() => PerformAutomaticMaintenance.HasValue;
        public bool ShouldSerializeReadBufferSize() => ReadBufferSize.HasValue;
        public bool ShouldSerializeSyncBatchTime() => SyncBatchTime.HasValue;
        public bool ShouldSerializeSyncOnEachWrite() => SyncOnEachWrite.HasValue;
        public bool ShouldSerializePriority() => Priority.HasValue;
        public bool ShouldSerializeStampDictionary() => StampDictionary.HasValue;
    }

    public class ChannelKeySet
    {
        public ChannelKeyEntry[] ChannelKeyEntry;
    }

    public class ChannelKeyEntry
    {
        public string keyName;
        public int keyDepth;
    }

    public class ChannelJoinSet
    {
        public ChannelJoinEntry[] ChannelJoinEntry;
    }

    public class ChannelJoinEntry
    {
        public string from;
        public string to;
        public string filter;
        public int hopcount;
        public bool allowPurge;
    }

    public class ChannelEntry
    {
        public ChannelAttributesEntry ChannelAttributesEntry;
        public StorePropertiesEntry StorePropertiesEntry;
        /// <summary>
        /// &lt;ChannelKeySet&gt; wraps one &lt;ChannelKeyEntry&gt; per key and
        /// &lt;ChannelJoinSet&gt; one &lt;ChannelJoinEntry&gt; per join; a null array leaves its
        /// wrapper out.
        /// </summary>
        public ChannelKeyEntry[] ChannelKeySet;
        public ChannelJoinEntry[] ChannelJoinSet;
        public ChannelPermissionSet ChannelPermissionSet;
    }

    public class ChannelPermissions
    {
        public bool listACLEntries;
        public bool modifyACLEntries;
        public bool fullControl;
        public bool getLastEID;
        public bool publish;
        public bool subscribe;
        public bool purgeEvents;
        public bool useNamedSubcription;
    }

    public class ChannelACLEntry : ChannelPermissions
    {
        public string name;
        public string host;
    }

    public class ChannelGroupACLEntry : ChannelPermissions
    {
        public string groupname;
    }

    public class ChannelPermissionSet
    {
        /// <summary>
        /// As with realm permissions, every user entry is written before every group entry.
        /// </summary>
        [XmlElement] public ChannelACLEntry[] ChannelACLEntry;
        [XmlElement] public ChannelGroupACLEntry[] ChannelGroupACLEntry;
    }

    public class QueueEntry
    {
        /// <summary>
        /// Shares the attribute and store types with ChannelEntry, but a queue entry has no key set
        /// and no join set.
        /// </summary>
        public ChannelAttributesEntry ChannelAttributesEntry;
        public StorePropertiesEntry StorePropertiesEntry;
        public QueuePermissionSet QueuePermissionSet;
    }

    public class QueuePermissions
    {
        public bool listACLEntries;
        public bool modifyACLEntries;
        public bool fullControl;
        public bool peek;
        public bool pop;
        public bool push;
        public bool purge;
    }

    public class QueueACLEntry : QueuePermissions
    {
        public string name;
        public string host;
    }

    public class QueueGroupACLEntry : QueuePermissions
    {
        public string groupname;
    }

    public class QueuePermissionSet
    {
        [XmlElement] public QueueACLEntry[] QueueACLEntry;
        [XmlElement] public QueueGroupACLEntry[] QueueGroupACLEntry;
    }

    public enum ConflationAttributesEntryType
    {
        INTERVAL,
        BYTES
    }

    public class DataGroupEntry
    {
        public DataGroupAttributesEntry DataGroupAttributesEntry;
        /// <summary>
        /// Left out when null, so a data group without conflation writes no
        /// &lt;ConflationAttributesEntry&gt;.
        /// </summary>
        public ConflationAttributesEntry ConflationAttributesEntry;
        [XmlElement] public DataGroupPublisherEntry[] DataGroupPublisherEntry;
        [XmlElement] public NestedGroupEntry[] NestedGroupEntry;
    }

    public class DataGroupAttributesEntry
    {
        public string id;
        public string name;
        public bool multicastenabled;
        public int priority;
    }

    public class ConflationAttributesEntry
    {
        /// <summary>
        /// An entry that is created but not filled in still writes
        /// &lt;type&gt;INTERVAL&lt;/type&gt; and &lt;interval&gt;0&lt;/interval&gt;, since both are
        /// value types.
        /// </summary>
        public ConflationAttributesEntryType type;
        public long interval;
    }

    public class DataGroupPublisherEntry
    {
        public string name;
        public string host;
    }

    public class NestedGroupEntry
    {
        /// <summary>
        /// A nested group is written by name only; its own publishers and groups are not repeated
        /// inside it.
        /// </summary>
        public string name;
    }
}

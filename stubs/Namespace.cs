// Stand-in for the realm server's admin API: the namespace nodes, their ACLs and joins, as the
// realm description gives them.
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using com.lanritro.nirvana.client;

namespace com.lanritro.nirvana.nAdminAPI
{
    public class nNode
    {
        public string Name;
        public nACL ACLs = new nACL();
        internal nRealmNode realm;

        public virtual nRealmNode getRealm() => realm;
        public nACL getACLs() => ACLs;
    }

    public class nContainer : nNode
    {
        [XmlElement("Container", typeof(nContainer)), XmlElement("Leaf", typeof(nLeafNode)), XmlElement("Realm", typeof(nRealmNode))]
        public List<nNode> Nodes = new List<nNode>();

        public IEnumerator getNodes() => Nodes.GetEnumerator();
    }

    // A channel, or a queue where Queue is set.
    public class nLeafNode : nNode
    {
        public bool Queue;
        public long LastEID;
        public nChannelAttributes Attributes = new nChannelAttributes();
        [XmlElement("Join")] public List<nJoinDetails> Joins = new List<nJoinDetails>();

        public bool isChannel() => !Queue;
        public nChannelAttributes getAttributes() => Attributes;
        public long getLastEID() => LastEID;
        // The path from the top of the admin tree, the realm node: /realm/container/leaf
        public string getAbsolutePath() => "/" + realm.Name + Attributes.getFullName();
        public int getOutboundJoinCount() => Joins.Count;
        public IEnumerator getOutboundJoins() => Joins.GetEnumerator();
    }

    public class nJoinDetails
    {
        // The absolute path of the remote end.
        public string Remote;
        public string Selector;
        public int HopCount;
        public bool AllowPurge;
        internal nLeafNode remoteNode;

        public nLeafNode getRemoteNode() => remoteNode;
        public string getSelector() => Selector;
        public int getHopCount() => HopCount;
        public bool allowPurgeRequests() => AllowPurge;
    }

    public class nACL
    {
        [XmlElement("RealmEntry", typeof(nRealmACLEntry)), XmlElement("ChannelEntry", typeof(nChannelACLEntry)), XmlElement("ViaEntry", typeof(nInterfaceViaEntry))]
        public List<nACLEntry> Entries = new List<nACLEntry>();

        public IEnumerator getEntries() => Entries.GetEnumerator();
        public int size() => Entries.Count;
    }

    // A user entry names the user and its host; a group entry names the group.
    public class nACLEntry
    {
        public string Name;
        public string Host;
        public bool Group;
        public bool ListACL;
        public bool ModifyACL;
        public bool FullPrivileges;

        public bool isGroup() => Group;
        public string getHost() => Host;
        public bool canList() => ListACL;
        public bool canModify() => ModifyACL;
        public bool hasFullPrivileges() => FullPrivileges;
    }

    public class nInterfaceViaEntry : nACLEntry
    {
    }

    public class nChannelACLEntry : nACLEntry
    {
        public bool Read;
        public bool Write;
        public bool Pop;
        public bool Purge;
        public bool GetLastEID;
        public bool NamedSubscription;

        public bool canRead() => Read;
        public bool canWrite() => Write;
        public bool canPop() => Pop;
        public bool canPurge() => Purge;
        public bool canGetLastEID() => GetLastEID;
        public bool canUseNamedSubscription() => NamedSubscription;
    }

    public class nRealmACLEntry : nACLEntry
    {
        public bool AccessTheRealm;
        public bool ConfigureRealm;
        public bool ManageChannels;
        public bool ManageJoins;
        public bool OverrideConnectionCount;
        public bool ManageRealm;
        public bool UseAdminAPI;
        public bool ManageDataGroups;
        public bool OwnDataGroups;
        public bool PublishToGlobalDataGroup;

        public bool canAccessTheRealm() => AccessTheRealm;
        public bool canConfigureRealm() => ConfigureRealm;
        public bool canManageChannels() => ManageChannels;
        public bool canManageJoins() => ManageJoins;
        public bool canOverrideConnectionCount() => OverrideConnectionCount;
        public bool canManageRealm() => ManageRealm;
        public bool canUseAdminAPI() => UseAdminAPI;
        public bool canManageDataGroups() => ManageDataGroups;
        public bool canTakeOwnershipOfDataGroup() => OwnDataGroups;
        public bool canPublishToGlobalDataGroup() => PublishToGlobalDataGroup;
    }
}

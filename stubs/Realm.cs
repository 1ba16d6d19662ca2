// Stand-in for the realm server's admin API: the realm node, which connects to the stand-in
// realm server and builds the realm from the description it hands over, and the realm's
// cluster, security groups and configuration.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Xml.Serialization;
using com.lanritro.nirvana.client;

namespace com.lanritro.nirvana.nAdminAPI
{
    [XmlRoot("Realm")]
    public class nRealmNode : nContainer
    {
        public string MountPoint;
        [XmlArrayItem("URL")] public List<string> Connections = new List<string>();
        public bool CanBeMaster;
        public nClusterNode Cluster;
        [XmlArrayItem("Realm")] public List<nRealmNode> Realms = new List<nRealmNode>();
        public nSecurityGroupManager SecurityGroupManager = new nSecurityGroupManager();
        [XmlArrayItem("ConfigGroup")] public List<nConfigGroup> ConfigGroups = new List<nConfigGroup>();
        public nInterfaceManager InterfaceManager = new nInterfaceManager();
        public nMulticastManager MulticastManager = new nMulticastManager();
        [XmlArrayItem("DataGroup")] public List<nDataGroup> DataGroups = new List<nDataGroup>();
        // Every leaf of the namespace by its absolute path.
        private Dictionary<string, nLeafNode> leaves = new Dictionary<string, nLeafNode>();

        public nRealmNode()
        {
        }

        // Connects to the realm server at the first connection detail and takes the realm
        // description it hands over.
        public nRealmNode(nSessionAttributes attrs)
        {
            System.Uri url = new System.Uri(attrs.getConnectionDetail(0));
            using (TcpClient client = new TcpClient(url.Host, url.Port))
            {
                object loaded = new XmlSerializer(typeof(nRealmNode)).Deserialize(client.GetStream());
                foreach (FieldInfo field in typeof(nRealmNode).GetFields())
                {
                    field.SetValue(this, field.GetValue(loaded));
                }
            }
            resolve(this, "");
            foreach (nLeafNode leaf in leaves.Values)
            {
                foreach (nJoinDetails join in leaf.Joins)
                {
                    join.remoteNode = leaves[join.Remote];
                }
            }
        }

        private void resolve(nContainer container, string path)
        {
            foreach (nNode child in container.Nodes)
            {
                child.realm = this;
                if (child is nContainer)
                {
                    resolve((nContainer)child, path + "/" + child.Name);
                }
                else
                {
                    nLeafNode leaf = (nLeafNode)child;
                    leaf.Attributes.fullName = path + "/" + leaf.Name;
                    leaves.Add(leaf.getAbsolutePath(), leaf);
                }
            }
        }

        // The whole namespace arrives with the description.
        public void waitForEntireNameSpace()
        {
        }

        /// <summary>
        /// close does nothing in this stub, and the connection was already closed when the
        /// constructor finished. The real nRealmNode.close ends the node's connection to the realm.
        /// </summary>
        public void close()
        {
        }

        public override nRealmNode getRealm() => this;
        public string getName() => Name;
        public List<string> getConnections() => Connections;
        public string getMountPoint() => MountPoint;
        public nSession getSession() => new nSession(new nSessionAttributes(string.Join(",", Connections)), DataGroups);
        public nClusterNode getCluster() => Cluster;
        public ArrayList getRealmList() => new ArrayList(Realms);
        public nSecurityGroupManager getSecurityGroupManager() => SecurityGroupManager;
        public IEnumerator getConfigGroups() => ConfigGroups.GetEnumerator();
        public int getConfigGroupsLength() => ConfigGroups.Count;
        public nInterfaceManager getInterfaceManager() => InterfaceManager;
        public nMulticastManager getMulticastManager() => MulticastManager;
        public int getNoOfChannels() => leaves.Values.Count(leaf => leaf.isChannel());
        public int getNoOfQueues() => leaves.Values.Count(leaf => !leaf.isChannel());
    }

    // Its nodes are the member realms.
    public class nClusterNode : nContainer
    {
        [XmlArrayItem("Site")] public List<nClusterSite> Sites = new List<nClusterSite>();

        public List<nNode> getClusterConnectionStatus() => Nodes;
        public bool canBeMaster(nRealmNode member) => member.CanBeMaster;
        public IEnumerator getSites() => Sites.GetEnumerator();
        public int getNoOfSites() => Sites.Count;
    }

    public class nClusterSite
    {
        public string Name;
        public bool Prime;
        [XmlElement("Member")] public List<string> Members = new List<string>();

        public bool isPrime() => Prime;
        public int getNoOfMembers() => Members.Count;
        public IEnumerator getEnumerator() => Members.GetEnumerator();
    }

    public class nSecurityGroupManager
    {
        [XmlElement("Group")] public List<nSecurityGroup> Groups = new List<nSecurityGroup>();

        public IList<nSecurityGroup> getGroups() => Groups;
    }

    // A user subject is named user@host.
    public class nSubject
    {
        public string Name;

        public string getName() => Name;
        public string getUser() => Name.Substring(0, Name.IndexOf('@'));
        public string getHost() => Name.Substring(Name.IndexOf('@') + 1);
    }

    public class nSecurityGroup : nSubject
    {
        [XmlElement("Subject", typeof(nSubject)), XmlElement("Group", typeof(nSecurityGroup))]
        public Collection<nSubject> Members = new Collection<nSubject>();

        public Collection<nSubject> getMembers() => Members;
    }

    public class nConfigGroup
    {
        public string Name;
        [XmlElement("Item")] public List<nConfigEntry> Items = new List<nConfigEntry>();

        public IEnumerator getItems() => Items.GetEnumerator();
        public int Length() => Items.Count;
    }

    public class nConfigEntry
    {
        public string Name;
        public string Value;
    }
}

// Stand-in for the realm server's admin API: the realm's interfaces and multicast
// configurations, as the realm description gives them.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace com.lanritro.nirvana.nAdminAPI
{
    public class nInterfaceManager
    {
        [XmlElement("Socket", typeof(nSocketInterface)), XmlElement("SSL", typeof(nSSLInterface))]
        [XmlElement("HTTP", typeof(nHTTPInterface)), XmlElement("HTTPS", typeof(nHTTPSInterface))]
        [XmlElement("SharedMemory", typeof(nSharedMemoryInterface))]
        public List<nInterface> Interfaces = new List<nInterface>();

        public ArrayList getInterfaces() => new ArrayList(Interfaces.Select(i => new nInterfaceStatus(i)).ToList());
        // An SSL interface is a socket interface too, and an HTTPS one an HTTP interface: each
        // is counted once, under the first type that the export tests it for.
        public int getNumberOfNSPS() => Interfaces.Count(i => i is nSSLInterface);
        public int getNumberOfNSP() => Interfaces.Count(i => i is nSocketInterface && !(i is nSSLInterface));
        public int getNumberOfNHPS() => Interfaces.Count(i => i is nHTTPSInterface);
        public int getNumberOfNHP() => Interfaces.Count(i => i is nHTTPInterface && !(i is nHTTPSInterface));
    }

    public class nInterfaceStatus
    {
        private nInterface inf;

        public nInterfaceStatus(nInterface inf)
        {
            this.inf = inf;
        }

        public nInterface getInterface() => inf;
    }

    public class nInterface
    {
        public string Name;
        public string Adapter;
        public int Port;
        public string AdapterAlias;
        public int ThreadCount;
        public int AuthTimeOut;
        public int Backlog;
        public int RecvBufferSize;
        public int SendBufferSize;
        public bool Advertise;
        public bool Autostart;
        public bool InterRealmAllow;
        public bool ClientConnectionsAllowed;
        public nACL ViaList = new nACL();

        public string getAdapter() => Adapter;
        public int getPort() => Port;
        public string getAdapaterAlias() => AdapterAlias;
        public int getThreadCount() => ThreadCount;
        public int getAuthTimeOut() => AuthTimeOut;
        public int getBacklog() => Backlog;
        public int getRecvBufferSize() => RecvBufferSize;
        public int getSendBufferSize() => SendBufferSize;
        public bool canAdvertise() => Advertise;
        public bool willAutostart() => Autostart;
        public bool isInterRealmAllow() => InterRealmAllow;
        public bool isClientConnectionsAllowed() => ClientConnectionsAllowed;
        public nACL getViaList() => ViaList;
    }

    public class nSocketInterface : nInterface
    {
    }

    // No enabled ciphers: getEnabledCiphers returns null.
    public class nSSLInterface : nSocketInterface
    {
        [XmlArrayItem("Cipher")] public string[] EnabledCiphers;
        public bool CertRequired;
        public string Alias;
        public string KeyStore;
        public string TrustStore;
        public string CRLFile;

        public string[] getEnabledCiphers() => EnabledCiphers;
        public bool getCertRequired() => CertRequired;
        public string getAlias() => Alias;
        public string getKeyStore() => KeyStore;
        public string getTrustStore() => TrustStore;
        public string getCRLFile() => CRLFile;
    }

    public class nHTTPInterface : nInterface
    {
        public bool WebSocketEnabled;
        public bool NativeCometAllowed;
        public long AjaxLPActiveDelay;
        public long AjaxLPIdleDelay;
        [XmlArrayItem("Header")] public List<nCustomHeader> CustomHeaders = new List<nCustomHeader>();
        [XmlArrayItem("Plugin")] public List<nPluginConfiguration> Plugins = new List<nPluginConfiguration>();

        public bool isWebSocketEnabled() => WebSocketEnabled;
        public bool isNativeCometAllowed() => NativeCometAllowed;
        public long getAjaxLPActiveDelay() => AjaxLPActiveDelay;
        public long getAjaxLPIdleDelay() => AjaxLPIdleDelay;
        public List<nCustomHeader> getCustomHeaders() => CustomHeaders;
        public ArrayList getPlugin() => new ArrayList(Plugins);
    }

    // The SSL settings of nSSLInterface, on an HTTP interface.
    public class nHTTPSInterface : nHTTPInterface
    {
        [XmlArrayItem("Cipher")] public string[] EnabledCiphers;
        public bool CertRequired;
        public string Alias;
        public string KeyStore;
        public string TrustStore;
        public string CRLFile;

        public string[] getEnabledCiphers() => EnabledCiphers;
        public bool getCertRequired() => CertRequired;
        public string getAlias() => Alias;
        public string getKeyStore() => KeyStore;
        public string getTrustStore() => TrustStore;
        public string getCRLFile() => CRLFile;
    }

    public class nSharedMemoryInterface : nInterface
    {
        public int BufferSize;
        public string DirectoryPath;
        public long Timeout;

        public int getBufferSize() => BufferSize;
        public string getDirectoryPath() => DirectoryPath;
        public long getTimeout() => Timeout;
    }

    public class nCustomHeader
    {
        public string Key;
        public string Value;
        public string UserAgents;

        public string getKey() => Key;
        public string getValue() => Value;
        public string getUserAgents() => UserAgents;
    }

    public class nPluginConfiguration
    {
        public string Name;
        public string MountPoint;
        [XmlElement("Setting")] public List<nPluginConfigEntry> Settings = new List<nPluginConfigEntry>();

        public string getMountPoint() => MountPoint;
        public int size() => Settings.Count;
        public nPluginConfigEntry elementAt(int i) => Settings[i];
    }

    public class nPluginConfigEntry
    {
        public string Name;
        public string Value;
        public string Description;
    }

    public class nMulticastManager
    {
        [XmlElement("Configuration")] public List<nMulticastConfiguration> Configurations = new List<nMulticastConfiguration>();

        public nMulticastConfiguration[] getMulticastConfigurations() => Configurations.ToArray();
    }

    // CRCType 0 to 3: none, CRC32, CRC64, hash; EncryptionLevel 0 to 3: none, low, medium,
    // high; Mode 0 to 2: ACK off, auto, manual.
    public class nMulticastConfiguration
    {
        public string Name;
        public string Adapter;
        public string MulticastAddress;
        public int AdapterBufferSize;
        public long ClientEstablishmentTimeout;
        public bool UseForCluster;
        public bool UseForDataGroups;
        public bool UseForStatusUpdate;
        public int CRCType;
        public int EncryptionLevel;
        public long RotateEncryptionKeyTime;
        public long RotateEncryptionKeyWait;
        public int Mode;
        public long KeepAliveInterval;
        public int TTL;
        public int TrafficClass;
        public long FlusherInterval;
        public int AckWindowSize;
        public int UnAckedWindowSize;
        public int PacketSize;
        public int MaxOutstandingPackets;
        public int OutstandingPacketsQueueSize;
        public int PeakRate;

        public string getAdapter() => Adapter;
        public string getMulticastAddress() => MulticastAddress;
        public int getAdapterBufferSize() => AdapterBufferSize;
        public long getClientEstablishmentTimeout() => ClientEstablishmentTimeout;
        public bool isUseForCluster() => UseForCluster;
        public bool isUseForDataGroups() => UseForDataGroups;
        public bool isUseForStatusUpdate() => UseForStatusUpdate;
        public int getCRCType() => CRCType;
        public int getEncryptionLevel() => EncryptionLevel;
        public long getRotateEncryptionKeyTime() => RotateEncryptionKeyTime;
        public long getRotateEncryptionKeyWait() => RotateEncryptionKeyWait;
        public int getMode() => Mode;
        public long getKeepAliveInterval() => KeepAliveInterval;
        public int getTTL() => TTL;
        public int getTrafficClass() => TrafficClass;
        public long getFlusherInterval() => FlusherInterval;
        public int getAckWindowSize() => AckWindowSize;
        public int getUnAckedWindowSize() => UnAckedWindowSize;
        public int getPacketSize() => PacketSize;
        public int getMaxOutstandingPackets() => MaxOutstandingPackets;
        public int getOutstandingPacketsQueueSize() => OutstandingPacketsQueueSize;
        public int getPeakRate() => PeakRate;
    }
}

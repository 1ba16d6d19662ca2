// Stand-in for the realm server's client API: the members that the export calls, answering
// from the realm description that the stand-in realm server hands over.
using System.Collections.Generic;
using System.Xml.Serialization;

namespace com.lanritro.nirvana.client
{
    public class nSessionAttributes
    {
        private string[] details;

        // One URL, or several separated by commas: nsp://host:port
        public nSessionAttributes(string url)
        {
            details = url.Split(',');
        }

        public string getConnectionDetail(int i) => details[i];
    }

    public class nSession
    {
        private nSessionAttributes attributes;
        private List<nDataGroup> dataGroups;

        public nSession(nSessionAttributes attributes, List<nDataGroup> dataGroups)
        {
            this.attributes = attributes;
            this.dataGroups = dataGroups;
        }

        public nSessionAttributes getAttributes() => attributes;
        public IEnumerable<nDataGroup> getDataGroups() => dataGroups;
    }

    public class nChannelAttributes
    {
        public long TTL;
        public long MaxEvents;
        public int Type = 2;
        public bool JMSEngine;
        public bool MergeEngine;
        public bool ClusterWide;
        public nStoreProperties Properties = new nStoreProperties();
        [XmlArrayItem("Key")] public nChannelPublishKeys[] PublishKeys;
        internal string fullName;

        public string getFullName() => fullName;
        public long getTTL() => TTL;
        public long getMaxEvents() => MaxEvents;
        public int getType() => Type;
        public bool isJMSEngine() => JMSEngine;
        public bool isMergeEngine() => MergeEngine;
        public bool isClusterWide() => ClusterWide;
        public nStoreProperties getProperties() => Properties;
        public nChannelPublishKeys[] getPublishKeys() => PublishKeys;
    }

    // The initial values are the stand-in's default store properties; a store in the
    // description overrides only the properties it names.
    public class nStoreProperties
    {
        public bool CacheOnReload = true;
        public string ClientMergeEngineClassname;
        public string FanoutArchiveTarget;
        public bool EnableCaching = true;
        public bool EnableReadBuffering = true;
        public int SyncMaxBatchSize = 100;
        public bool HonorCapacityWhenFull;
        public bool PerformAutomaticMaintenance = true;
        public int ReadBufferSize = 10240;
        public long SyncBatchTime;
        public bool SyncOnEachWrite;
        public int Priority = 4;
        public int StampDictionary;

        public bool getCacheOnReload() => CacheOnReload;
        public string getClientMergeEngineClassname() => ClientMergeEngineClassname;
        public string getFanoutArchiveTarget() => FanoutArchiveTarget;
        public bool getEnableCaching() => EnableCaching;
        public bool getEnableReadBuffering() => EnableReadBuffering;
        public int getSyncMaxBatchSize() => SyncMaxBatchSize;
        public bool getHonorCapacityWhenFull() => HonorCapacityWhenFull;
        public bool getPerformAutomaticMaintenance() => PerformAutomaticMaintenance;
        public int getReadBufferSize() => ReadBufferSize;
        public long getSyncBatchTime() => SyncBatchTime;
        public bool canSyncOnEachWrite() => SyncOnEachWrite;
        public int getPriority() => Priority;
        public int getStampDictionary() => StampDictionary;
    }

    public class nChannelPublishKeys
    {
        public string Name;
        public int Depth;

        public string getName() => Name;
        public int getDepth() => Depth;
    }

    public class nDataGroup
    {
        public string ID;
        public string Name;
        public bool MulticastEnabled;
        public int Priority;
        public nConflationAttributes Conflation;
        [XmlArrayItem("Publisher")] public List<string> Publishers = new List<string>();
        [XmlArrayItem("Group")] public List<nDataGroup> Groups = new List<nDataGroup>();

        public string getID() => ID;
        public bool isMulticastEnabled() => MulticastEnabled;
        public int getPriority() => Priority;
        public nConflationAttributes getConflationAttributes() => Conflation;
        public IEnumerable<string> getPublishers() => Publishers;
        public IEnumerable<nDataGroup> getGroups() => Groups;
    }

    public class nConflationAttributes
    {
        // 0: interval, 1: bytes
        public int Action;
        public long Interval;

        public int getAction() => Action;
        public long getInterval() => Interval;
    }
}

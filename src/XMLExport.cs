/*
 * Reads a live messaging realm over an admin connection and writes the chosen parts of its
 * configuration to one XML file. Main builds the exporter, and its constructor does all the work.
 * getOptions sets the realm URL, the output path and one flag per section, and the connected node
 * waits for the whole namespace. The builder methods then fill one root object in a fixed order:
 * cluster, linked realms, ACLs with channels, queues and data groups, configuration, then
 * interfaces. XmlSerializer then writes that object to the file. Every builder reads the flags,
 * and counter fields index into arrays sized from server counts, so each builder runs once per
 * process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using System.IO;
using System.Linq;
using com.lanritro.nirvana.nAdminAPI.xml;
namespace com.lanritro.nirvana.nAdminAPI
{
	using com.lanritro.nirvana.client;
	using com.lanritro.nirvana.nAdminAPI;

	namespace apps
	{
		/// <summary>
		/// All export state lives in instance fields, so one instance serves one export. The
		/// constructor is the only entry point, and the create methods rely on the order in which
		/// it calls them.
		/// </summary>
		public class XMLExport
		{

            /// <summary>
            /// Realm URL taken from the first argument. It is used to open the session and also
            /// appears in the progress line and in the root object's comment.
            /// </summary>
            private string realmUrl;
            /// <summary>
            /// Admin connection shared by every builder. createDataGroups and createRealm read it
            /// through this field rather than a parameter, so it must be set before they run. The
            /// constructor closes it in its finally block, even after a failure.
            /// </summary>
            private nRealmNode node;
            /// <summary>
            /// Output path from the second argument. It is only opened after every builder has
            /// finished.
            /// </summary>
            private string fileName;
            /// <summary>
            /// Root object that every builder fills and XmlSerializer writes. The cluster builder
            /// that takes a ClusterSet writes to this field directly, so the field must be created
            /// before that call.
            /// </summary>
            private NirvanaRealm realm;
            /// <summary>
            /// Section flags. All are false until getOptions turns them on. Each builder tests its
            /// own flag, and several test more than one: createChannelAttributes looks at channels,
            /// channelAcls, queues and queueAcls together.
            /// </summary>
            private bool realms;
            private bool cluster;
            private bool realmAcl;
            private bool realmCfg;
            private bool channels;
            private bool channelAcls;
            private bool joins;
            private bool queues;
            private bool queueAcls;
            private bool interfaces;
            private bool iplugins;
            private bool via;
            private bool datagroups;
            /// <summary>
            /// Write cursors for ChannelSet and QueueSet. Each starts at zero and moves on once per
            /// stored leaf, so the n-th channel met in the namespace walk lands at index n of
            /// ChannelSet.
            /// </summary>
            private int numChannels;
            private int numQueues;
            /// <summary>
            /// Write cursors for the four interface arrays built in createInterfaces. They are
            /// never reset, so they only match those arrays on the single call the constructor
            /// makes.
            /// </summary>
            private int numNSP;
            private int numNHP;
            private int numNSPS;
            private int numNHPS;
            

            /// <summary>
            /// Runs the whole export as a side effect of construction: parse arguments, connect,
            /// build, serialise. Any exception inside try is reduced to its message on the console
            /// plus a non-zero exit code. The connection is closed whatever happened.
            /// </summary>
            public XMLExport(string[] args)
            {
                try
                {
                    // Must run first, because the URL, the output path and every section flag come
                    // from it. On missing arguments it ends the process before any connection
                    // exists.
                    getOptions(args);
                    report("Connecting to " + this.realmUrl);

                    // Session attributes are built from the URL alone. The node created from them
                    // is the single connection used for the whole export.
                    nSessionAttributes sessAttrs = new nSessionAttributes(this.realmUrl);

                    this.node = new nRealmNode(sessAttrs);
                    // Blocks until the node has loaded the full namespace. The walks over channels
                    // and queues, and the counts used to size arrays, therefore see every store
                    // rather than a partial tree.
                    node.waitForEntireNameSpace();

                    realm = new NirvanaRealm();
                    realm.comment = "Realm configuration from " + this.realmUrl;
                    realm.name = node.getRealm().getName();
                    // Local time of this run, stored on the root object and serialised with it.
                    realm.exportDate = DateTime.Now;

                    // The cluster and realm-list sections come first, then createObjects builds
                    // ACLs, channels, queues and data groups. Each step writes a different
                    // property of the root object, so the order of sections in the file comes from
                    // the serialised type, not from these calls.
                    if (cluster)
                    {
                        createCluster(realm, this.node);
                    }

                    if (realms)
                    {
                        createRealms(realm, node);
                    }

                    // Runs whatever the flags are. Inside it, each section is decided on its own,
                    // and the realm permission set is always replaced.
                    createObjects(realm, node);

                    if (realmCfg)
                    {
                        createConfiguration(realm, node);
                    }

                    if (interfaces)
                    {
                        createInterfaces(realm, node);
                    }
                    

                    //Serialise the entire structure

                    XmlSerializer serializer = new XmlSerializer(typeof(NirvanaRealm));
                    // The StreamWriter creates or overwrites the file only after every builder has
                    // finished. A failure in any builder therefore happens before the file is
                    // opened.
                    TextWriter writer = new StreamWriter(fileName);
                    serializer.Serialize(writer, realm);
                    writer.Close();

                }
                catch (Exception e)
                {
                    // The failure exit code lets a caller tell that the export failed.
                    Console.WriteLine(e.Message);
                    Environment.ExitCode = 1;
                }
                finally
                {
                    //Close connections and we're done
                    if (this.node != null)
                        this.node.close();
                    
                }

            }

			
			/// <summary>
			/// Entry point. The constructor performs the export, so the new instance is discarded.
			/// The process exit code is whatever the constructor left in Environment.ExitCode.
			/// </summary>
			private static void Main(string[] args)
			{
			    new XMLExport(args);
            }
			
			/// <summary>
			/// Reads two positional arguments, then scans every argument, the positional ones
			/// included, for flags. Flags are matched case-sensitively as exact strings and may
			/// appear in any order or more than once. Example: "url out.xml -channels -joins" sets
			/// only channels and joins. Unknown arguments are ignored.
			/// </summary>
			public virtual void  getOptions(string[] args)
			{
				
				// With no arguments there is no URL to connect to, so usage is printed and the
				// process ends with code 1.
				if (args == null || args.Length == 0)
				{
					Usage();
					System.Environment.Exit(1);
				}
				// The URL is taken as given. Its format is only checked when the session is opened
				// in the constructor.
				realmUrl = args[0];
				
				if (realmUrl == null)
				{
					Usage();
					System.Environment.Exit(1);
				}
				
				// The output path is the second argument. With only one argument, fileName stays
				// null and the check that follows ends the process.
				fileName = args.Length > 1 ? args[1] : null;
				
				if (fileName == null)
				{
					Usage();
					System.Environment.Exit(1);
				}
				
				if (args == null)
				{
					Usage();
					System.Environment.Exit(1);
				}
				
				// The loop starts at index zero, so the URL and the path are compared as well.
				// That only matters if one of them is spelled exactly like a flag.
				for (int i = 0; i < args.Length; i++)
				{
					// -all turns on twelve flags but not datagroups. Data groups are exported only
					// when -datagroups is also given, in any position.
					if (args[i].Equals("-all"))
					{
						realms = true;
						cluster = true;
						realmAcl = true;
						realmCfg = true;
						channels = true;
						channelAcls = true;
						joins = true;
						queues = true;
						queueAcls = true;
						interfaces = true;
						iplugins = true;
						via = true;
					}
					
					if(args[i].Equals("-realmacl"))
					{
						realmAcl = true;
					}
					if(args[i].Equals("-realms"))
					{
						realms = true;
					}
					if(args[i].Equals("-cluster"))
					{
						cluster = true;
					}
					if(args[i].Equals("-realmcfg"))
					{
						realmCfg = true;
					}
					if(args[i].Equals("-channels"))
					{
						channels = true;
					}
					if(args[i].Equals("-channelacls"))
					{
						channelAcls = true;
					}
					if(args[i].Equals("-joins"))
					{
						joins = true;
					}
					if(args[i].Equals("-queues"))
					{
						queues = true;
					}
					if(args[i].Equals("-queueacls"))
					{
						queueAcls = true;
					}
					if(args[i].Equals("-interfaces"))
					{
						interfaces = true;
					}
					if(args[i].Equals("-plugins"))
					{
						iplugins = true;
					}
					if(args[i].Equals("-via"))
					{
						via = true;
					}
					if (args[i].Equals("-datagroups"))
					{
						datagroups = true;
					}
				}
			}

            /// <summary>
            /// Builds the realm ACL, then walks the top level of the namespace. Leaves go to
            /// createLeafACL and containers to createContainerACL, which recurses, so channels and
            /// queues are appended to the realm in walk order.
            /// </summary>
            private void createObjects(NirvanaRealm realm, nRealmNode node)
            {
                try
                {
                    //Create the nacls if required
                    RealmPermissionSet realmpermset= new RealmPermissionSet();
                    // Without -realmacl the local set keeps its unset arrays, and those are what
                    // gets copied onto the realm below.
                    if (realmAcl)
                    {
                        createRealmACL(realmpermset, node.getACLs());
                    }

                    // Only the top-level nodes are enumerated here. Deeper levels are reached
                    // through createContainerACL.
                    IEnumerator e = node.getNodes();
                    while (e.MoveNext())
                    {
                        nNode item = (nNode)e.Current;
                        // Leaves are channels or queues. Any node that is neither a leaf nor a
                        // container is skipped.
                        if (item is nLeafNode)
                        {
                            //Create the leafnodes
                            createLeafACL(realm, (nLeafNode) item);
                          
                        }
                        else if (item is nContainer)
                        {
                            createContainerACL(realm, (nContainer) item);
                        }
                    }

                    //Yuk! but I need to reinit the object
                    realm.RealmPermissionSet = new RealmPermissionSet();
                    // The user and group arrays filled by createRealmACL move onto a fresh set.
                    // Any other state on the local set is left behind.
                    realm.RealmPermissionSet.RealmACLEntry = realmpermset.RealmACLEntry;
                    realm.RealmPermissionSet.RealmGroupACLEntry = realmpermset.RealmGroupACLEntry;
                    
                    // Data groups are read from the session, not from the namespace. They are
                    // built after the walk and do not depend on the channel or queue flags.
                    if (datagroups)
                    {
                        createDataGroups(realm);
                    }

                }
                catch (Exception e)
                {
                    // Passes the exception up to the constructor, which prints only its message
                    // and sets exit code 1. Every try block below follows the same pattern.
                    throw e;
                }
            }

            /// <summary>
            /// Turns each data group the session knows into a DataGroupEntry. When the realm has no
            /// DataGroupSet yet, the entries collect in a list that becomes the array, so three
            /// groups give a three-element array. When an array already exists, entries are written
            /// into it by position, starting at zero.
            /// </summary>
            private void createDataGroups(NirvanaRealm realm)
            {
                
                // Uses the shared node field rather than a parameter, so the constructor must have
                // connected before this runs.
                IEnumerable<nDataGroup> allGroups = this.node.getSession().getDataGroups();
                DataGroupEntry[] temp = realm.DataGroupSet;
                List<DataGroupEntry> tempList = new List<DataGroupEntry>();

                // Counts the groups handled so far. It is only used as the write position when an
                // existing array is being filled.
                int count = 0;
                foreach (nDataGroup dataGroup in allGroups)
                {
                    DataGroupEntry dataGroupDetails = createDataGroupDetails(dataGroup);
                    if(temp== null)
                    {
                        tempList.Add(dataGroupDetails);
                    }
                    else
                    {
                        temp[count] = dataGroupDetails;
                    }
                    count++;
                }
                if(temp==null)
                {
                    temp = tempList.ToArray();
                }
                realm.DataGroupSet = temp;


            }

            /// <summary>
            /// Copies one data group: id, name, multicast flag and priority, its conflation
            /// settings if it has any, its publishers, and the names of its directly nested groups.
            /// </summary>
            private DataGroupEntry createDataGroupDetails(nDataGroup dataGroup)
            {
                DataGroupEntry dge = new DataGroupEntry();
                DataGroupAttributesEntry attr = new DataGroupAttributesEntry();
                attr.id = dataGroup.getID();
                attr.name = dataGroup.Name;
                attr.multicastenabled = dataGroup.isMulticastEnabled();
                attr.priority = dataGroup.getPriority();
                dge.DataGroupAttributesEntry = attr;

                // Without conflation attributes, no conflation element is created for the group.
                if (dataGroup.getConflationAttributes() != null)
                {
                    nConflationAttributes cAttr = dataGroup.getConflationAttributes();
                    ConflationAttributesEntry cfa = new ConflationAttributesEntry();
                    // Conflation action 0 maps to INTERVAL and 1 maps to BYTES. Any other value
                    // leaves type at its default, while the interval is copied in every case.
                    if (cAttr.getAction() == 0)
                    {
                        cfa.type = ConflationAttributesEntryType.INTERVAL;
                    }
                    else if (cAttr.getAction() == 1)
                    {
                        cfa.type = ConflationAttributesEntryType.BYTES;
                    }
                    cfa.interval = cAttr.getInterval();
                    dge.ConflationAttributesEntry = cfa;
                }


                IEnumerable<string> pubs = dataGroup.getPublishers();
                List<DataGroupPublisherEntry> dgpList;
                // The entry is new, so this starts from any publishers its type already holds,
                // otherwise from an empty list. The nested groups below use the same pattern.
                if (dge.DataGroupPublisherEntry != null)
                {
                    dgpList = new List<DataGroupPublisherEntry>(dge.DataGroupPublisherEntry);
                }
                else
                {
                    dgpList = new List<DataGroupPublisherEntry>();
                }

                foreach (string s in pubs)
                {
                    // Each publisher is one string split at the first '@'. "user1@hostA" gives
                    // name "user1" and host "hostA", and any later '@' stays in the host part. A
                    // string with no '@' makes IndexOf return -1 and Substring throw, which ends
                    // the whole export.
                    string name = s.Substring(0, s.IndexOf("@"));
                    string host = s.Substring(s.IndexOf("@") + 1);
                    DataGroupPublisherEntry pub = new DataGroupPublisherEntry();
                    pub.name = name;
                    pub.host = host;
                    dgpList.Add(pub);
                }
                // Publishers are stored in the order getPublishers yields them.
                dge.DataGroupPublisherEntry = dgpList.ToArray();


                // Only the nested groups' names are recorded, not their members or settings.
                IEnumerable<nDataGroup> nestedGroups = dataGroup.getGroups();
                List<NestedGroupEntry> ngList;
                if (dge.NestedGroupEntry == null)
                {
                    ngList = new List<NestedGroupEntry>();
                }
                else
                {
                    ngList = new List<NestedGroupEntry>(dge.NestedGroupEntry);
                }

                foreach (nDataGroup ng in nestedGroups)
                {
                    NestedGroupEntry nge = new NestedGroupEntry();
                    nge.name = ng.Name;
                    ngList.Add(nge);
                }
                dge.NestedGroupEntry = ngList.ToArray();

                return dge;
            }

            //Create a list of realms
            private void createRealms(NirvanaRealm realm, nRealmNode node)
            {
                // Creates the container for linked realms and passes it the node's realm list.
                // createRealm also exports the security groups, so those only appear in the file
                // with -realms.
                RealmSet realmset=new RealmSet();
                
                try
                {
                    if (realms)
                    {
                        createRealm(realm, realmset, node.getRealmList());
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            /// <summary>
            /// Exports the cluster only when this realm belongs to one. Otherwise it logs a
            /// progress line and leaves ClusterSet unset, without failing the export.
            /// </summary>
            private void createCluster(NirvanaRealm realm, nRealmNode node)
            {
                ClusterSet clusterSet = new ClusterSet();
                try
                {
                    if (cluster)
                    {
                        // A null cluster node is how a realm outside any cluster shows up here.
                        nClusterNode clusterNode = node.getCluster();
                        if (clusterNode != null)
                        {
                            createCluster(clusterSet, clusterNode);
                            // This stores the same single-entry array that the inner builder
                            // already put on the realm field.
                            realm.ClusterSet = clusterSet.ClusterEntry;
                        }
                        else
                        {
                            report("Cluster export selected, however this realm is not part of a cluster");
                        } 
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            //Create the cluster members and sites
            private void createCluster(ClusterSet clusters, nClusterNode cluster)
            {
                // Builds exactly one ClusterEntry holding the members and sites, stores it in the
                // given set, and also places it on the realm field.
                try
                {


                    IEnumerator e = cluster.getNodes();

                    // A node has at most one cluster, so the set always holds a single entry.
                    clusters.ClusterEntry = new ClusterEntry[1];
                    ClusterEntry ce = new ClusterEntry();
                    // The members array is sized from the count of connection statuses and filled
                    // in the order getNodes yields nodes. With three members, slots 0 to 2 are
                    // filled in that order, so the two counts must agree.
                    ce.ClusterMember = new ClusterMember[cluster.getClusterConnectionStatus().Count];
                    int i = 0;

                    while (e.MoveNext())
                    {
                        nRealmNode realmNode = (nRealmNode)e.Current;
                        ClusterMember cm = new ClusterMember();
                        cm.name = realmNode.Name;
                        // rname is the first connection detail of the member's own session
                        // attributes.
                        cm.rname = realmNode.getSession().getAttributes().getConnectionDetail(0);
                        // Master eligibility is asked of the cluster node for each member, not
                        // read from the member itself.
                        cm.canBeMaster = cluster.canBeMaster(realmNode);
                        ce.ClusterMember[i] = cm;

                        i++;
                    }

                    // The counter i is reused for sites after the member loop.
                    IEnumerator iter = cluster.getSites();
                    i = 0;
                    // Each site is stored before its member array is filled. Because it is the
                    // same object, the members still appear in the output.
                    ce.ClusterSite = new ClusterSite[cluster.getNoOfSites()];
                    while (iter.MoveNext())
                    {
                        nClusterSite site = (nClusterSite)iter.Current;
                        ClusterSite s = new ClusterSite();
                        s.name = site.Name;
                        s.isPrime = site.isPrime();
                        ce.ClusterSite[i] = s;
                        // Site members are plain name strings. Their array is sized by
                        // getNoOfMembers and filled in enumerator order.
                        s.SiteMember = new SiteMember[site.getNoOfMembers()];
                        IEnumerator eSiteMembers = site.getEnumerator();
                        int count = 0;
                        while (eSiteMembers.MoveNext())
                        {
                            string name = (string)eSiteMembers.Current;
                            SiteMember sm = new SiteMember();
                            sm.name = name;
                            s.SiteMember[count] = sm;
                            count++;
                        }
                        i++;
                    }

                    ce.name = cluster.Name;
                    clusters.ClusterEntry[0] = ce;

                    realm.ClusterSet = clusters.ClusterEntry;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            /// <summary>
            /// Exports the security groups first, then the realms linked to this one. The security
            /// groups always go out here, so they depend on -realms. They come from the shared node
            /// field, not from the list passed in.
            /// </summary>
            private void createRealm(NirvanaRealm realm, RealmSet realmset, ArrayList realms)
            {
                //This list is for any realms the main realm is connected to
                try
                {
                    RealmSecurityGroupSet rsgs=new RealmSecurityGroupSet();

                    
                    // The set was just created, so this list begins empty.
                    List<RealmSecurityGroup> tempSecurityGroupList = rsgs.RealmSecurityGroup==null ?new List<RealmSecurityGroup>() : rsgs.RealmSecurityGroup.ToList();
                    IList<nSecurityGroup> groups = node.getSecurityGroupManager().getGroups();
                    List<SecurityGroupReferenceEntry> tempSecurityGroupRefList = new List<SecurityGroupReferenceEntry>();
                    List<SecurityGroupSubjectEntry> tempSecurityGroupSubList = new List<SecurityGroupSubjectEntry>();

                    foreach (nSecurityGroup group in groups)
                    {
                        RealmSecurityGroup rsg = new RealmSecurityGroup();
                        
                        // The group named Everyone, in any letter case, is left out. Every other
                        // group is added with its name, its nested group references and its user
                        // members.
                        if (!group.getName().Equals("Everyone", StringComparison.InvariantCultureIgnoreCase))
                        {
                            RealmSecurityGroupEntry rsge = new RealmSecurityGroupEntry();
                            rsge.groupname = group.getName();
                            rsg.RealmSecurityGroupEntry = rsge;
                            // The reference and subject lists are rebuilt for each exported group
                            // and written back onto that group once its members are sorted.
                            tempSecurityGroupRefList =rsg.SecurityGroupReferenceEntry==null? new List<SecurityGroupReferenceEntry>():rsg.SecurityGroupReferenceEntry.ToList();
                            tempSecurityGroupSubList = rsg.SecurityGroupSubjectEntry==null? new List<SecurityGroupSubjectEntry>():rsg.SecurityGroupSubjectEntry.ToList();
                            Collection<nSubject> members = group.getMembers();
                            foreach (nSubject item in members)
                            {
                                // Members that are themselves security groups become references by
                                // name. Every other subject is stored as a user and host pair.
                                if (item is nSecurityGroup)
                                {
                                    SecurityGroupReferenceEntry entry = new SecurityGroupReferenceEntry();
                                    entry.groupname = item.getName();
                                    tempSecurityGroupRefList.Add(entry);
                                }
                                else
                                {
                                    SecurityGroupSubjectEntry entry = new SecurityGroupSubjectEntry();
                                    entry.name = item.getUser();
                                    entry.host = item.getHost();
                                    tempSecurityGroupSubList.Add(entry);
                                }
                            }
                            // A group is added to the export list before its member arrays are
                            // written. It is the same object, so they are still serialised with
                            // it.
                            tempSecurityGroupList.Add(rsg);
                        }


                        rsg.SecurityGroupReferenceEntry = tempSecurityGroupRefList.ToArray();
                        rsg.SecurityGroupSubjectEntry = tempSecurityGroupSubList.ToArray();
                    }


                    realm.RealmSecurityGroupSet = tempSecurityGroupList.ToArray();


                    // With no linked realms, the method stops after the security groups and
                    // RealmSet stays unset.
                    if (realms.Count == 0)
                        return;

                    // One RealmEntry slot per linked realm, filled in list order.
                    realmset.RealmEntry = new RealmEntry[realms.Count];

                    for (int i = 0; i < realms.Count; i++)
                    {
                        RealmEntry re = new RealmEntry();

                        nRealmNode rNode = (nRealmNode)realms[i];

                        re.name = rNode.Name;
                        List<string> connectionList = rNode.getRealm().getConnections();
                        // Only the first connection string of each linked realm is kept as rname.
                        // The mount point is copied as is.
                        re.rname = connectionList[0];
                        string mp = rNode.getRealm().getMountPoint();
                        re.mountpoint = mp;

                        realmset.RealmEntry[i] = re;
                    }


                    realm.RealmSet = realmset.RealmEntry;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            /// <summary>
            /// Copies every configuration group with all of its name and value items. Both levels
            /// of arrays are sized from the server's counts and filled in enumerator order, so the
            /// i-th group enumerated becomes ConfigGroup[i].
            /// </summary>
            private void createConfiguration(NirvanaRealm realm, nRealmNode node)
			{
                RealmConfiguration conset = new RealmConfiguration();
				
				try
				{
					IEnumerator e = node.getConfigGroups();

                    // The group count and the enumerator must agree. Slots left unfilled would
                    // stay null in the output.
                    conset.ConfigGroup = new ConfigGroup[node.getConfigGroupsLength()];
					
					int i = 0;
					while (e.MoveNext())
					{
						nConfigGroup conG = (nConfigGroup) e.Current;
						ConfigGroup cg = new ConfigGroup();
						cg.name = conG.Name;
						
						IEnumerator item = conG.getItems();
						
						int count = 0;
						// Item values are copied as given, with no conversion.
						cg.ConfigItem = new ConfigItem[conG.Length()];
						while (item.MoveNext())
						{
							nConfigEntry conEntry = (nConfigEntry) item.Current;
							ConfigItem ci = new ConfigItem();
							ci.name = conEntry.Name;
							ci.value = conEntry.Value;
							
							cg.ConfigItem[count] = ci;
							count++;
						}

                        conset.ConfigGroup[i] = cg;
						i++;
					}

                    realm.RealmConfiguration = conset.ConfigGroup;
				}
				catch (Exception e)
				{
					throw e;
				}
			}

            /// <summary>
            /// Builds the basic, security and advanced sections of one multicast configuration.
            /// Each section is reused if the new entry already holds one, otherwise it is created
            /// and attached. The fields below are therefore set on the objects the entry refers to.
            /// </summary>
            private RealmMulticastConfigurationEntry createMulticastConfiguration(nMulticastConfiguration mconfig)
            {
                RealmMulticastConfigurationEntry config = new RealmMulticastConfigurationEntry();
                RealmMulticastBasicConfigurationEntry bc = config.RealmMulticastBasicConfigurationEntry;
                if (bc == null)
                {
                    bc = new RealmMulticastBasicConfigurationEntry();
                    config.RealmMulticastBasicConfigurationEntry = bc;
                }
                bc.Name = mconfig.Name;
                bc.AdapterAddress = mconfig.getAdapter();
                bc.MulticastAddress = mconfig.getMulticastAddress();
                bc.AdapterBufferSize = mconfig.getAdapterBufferSize();
                bc.Clientestablishmenttimeout = mconfig.getClientEstablishmentTimeout();
                bc.useforClusters = mconfig.isUseForCluster();
                bc.useforDatagroups = mconfig.isUseForDataGroups();
                bc.useforStatusUpdates = mconfig.isUseForStatusUpdate();

                RealmMulticastSecurityConfigurationEntry sc = config.RealmMulticastSecurityConfigurationEntry;
                if (sc == null)
                {
                    sc = new RealmMulticastSecurityConfigurationEntry();
                    config.RealmMulticastSecurityConfigurationEntry = sc;
                }
                // Maps the numeric CRC type to the enum: 1 is CRC32, 2 is CRC64, 3 is HASH. Zero
                // and any unlisted value give NONE, so a value of 7 exports as NONE.
                switch (mconfig.getCRCType())
                {
                    case 0:
                    default:
                        {
                            sc.CRCtype = RealmMulticastSecurityConfigurationEntryCRCtype.NONE;
                            break;
                        }
                    case 1:
                        {
                            sc.CRCtype = RealmMulticastSecurityConfigurationEntryCRCtype.CRC32;
                            break;
                        }
                    case 2:
                        {
                            sc.CRCtype = RealmMulticastSecurityConfigurationEntryCRCtype.CRC64;
                            break;
                        }
                    case 3:
                        {
                            sc.CRCtype = RealmMulticastSecurityConfigurationEntryCRCtype.HASH;
                            break;
                        }
                }

                // Encryption levels 1, 2 and 3 become LOW, MEDIUM and HIGH. Zero or any other
                // value becomes NONE.
                switch (mconfig.getEncryptionLevel())
                {
                    case 0:
                    default:
                        {
                            sc.encryptionlevel = RealmMulticastSecurityConfigurationEntryEncryptionlevel.NONE;
                            break;
                        }
                    case 1:
                        {
                            sc.encryptionlevel = RealmMulticastSecurityConfigurationEntryEncryptionlevel.LOW;
                            break;
                        }
                    case 2:
                        {
                            sc.encryptionlevel = RealmMulticastSecurityConfigurationEntryEncryptionlevel.MEDIUM;
                            break;
                        }
                    case 3:
                        {
                            sc.encryptionlevel = RealmMulticastSecurityConfigurationEntryEncryptionlevel.HIGH;
                            break;
                        }
                }
                // Both key rotation settings are copied as returned, whatever the encryption
                // level.
                sc.RotateEncryptionKeyTime = mconfig.getRotateEncryptionKeyTime();
                sc.RotateEnryptionKeyWait = mconfig.getRotateEncryptionKeyWait();

                RealmMulticastAdvancedConfigurationEntry ac = config.RealmMulticastAdvancedConfigurationEntry;
                if (ac == null)
                {
                    ac = new RealmMulticastAdvancedConfigurationEntry();
                    config.RealmMulticastAdvancedConfigurationEntry = ac;
                }
                // Mode 1 is AUTO and 2 is MANUAL. Zero and anything else export as OFF.
                switch (mconfig.getMode())
                {
                    case 0:
                    default:
                        {
                            ac.ACKmode = RealmMulticastAdvancedConfigurationEntryACKmode.OFF;
                            break;
                        }
                    case 1:
                        {
                            ac.ACKmode = RealmMulticastAdvancedConfigurationEntryACKmode.AUTO;
                            break;
                        }
                    case 2:
                        {
                            ac.ACKmode = RealmMulticastAdvancedConfigurationEntryACKmode.MANUAL;
                            break;
                        }
                }
                ac.KeepAliveInterval = mconfig.getKeepAliveInterval();
                ac.PacketTTL = mconfig.getTTL();
                ac.TrafficClass = mconfig.getTrafficClass();
                ac.FlusherInterval = mconfig.getFlusherInterval();
                ac.AckWindowsize = mconfig.getAckWindowSize();
                ac.UnackedWindowsize = mconfig.getUnAckedWindowSize();
                ac.PacketSize = mconfig.getPacketSize();
                // The receiver side takes the maximum outstanding packets; the sender side takes
                // the outstanding packet queue size.
                ac.ReceiverOutstandingPacketSize = mconfig.getMaxOutstandingPackets();
                ac.SenderOutstandingPacketSize = mconfig.getOutstandingPacketsQueueSize();
                ac.PeakDetectionRate = mconfig.getPeakRate();

                return config;
            }

            /// <summary>
            /// Exports the multicast configurations, the shared-memory interfaces and four network
            /// interface kinds. The four arrays are sized from the interface manager's counts and
            /// filled through the numNSP, numNSPS, numNHP and numNHPS fields. The manager's counts
            /// must therefore match the kinds actually found.
            /// </summary>
            private void createInterfaces(NirvanaRealm realm, nRealmNode node)
            {
                try
                {
                    nInterfaceManager im = node.getInterfaceManager();
                    ArrayList al = im.getInterfaces();
                    RealmInterfaceSet set = new RealmInterfaceSet();
                    // Each array is sized once, up front. Every interface of a kind is written at
                    // its counter, which then moves on, so the second socket interface met lands
                    // at index 1.
                    set.RealmNSPInterface = new RealmNSPInterfaceEntry[im.getNumberOfNSP()];
                    set.RealmNHPInterface = new RealmNHPInterfaceEntry[im.getNumberOfNHP()];
                    set.RealmNHPSInterface = new RealmNHPSInterfaceEntry[im.getNumberOfNHPS()];
                    set.RealmNSPSInterface = new RealmNSPSInterfaceEntry[im.getNumberOfNSPS()];
                    // The set was just created, so the shared-memory and multicast lists both
                    // begin empty.
                    List<RealmSHMConfigurationEntry> tempSHM = null;
                    if (set.RealmSHMConfiguration == null)
                    {
                        tempSHM = new List<RealmSHMConfigurationEntry>();
                    }
                    else
                    {
                        tempSHM = set.RealmSHMConfiguration.ToList();
                    }
                    List<RealmMulticastConfigurationEntry> tempMulticast = null;
                    if (set.RealmMulticastConfiguration == null)
                    {
                        tempMulticast = new List<RealmMulticastConfigurationEntry>();
                    }
                    else
                    {
                        tempMulticast = set.RealmMulticastConfiguration.ToList();
                    }

                    

                    nMulticastManager mm = node.getMulticastManager();

                    // Multicast configurations come from their own manager and are added before
                    // any interface is looked at.
                    nMulticastConfiguration[] configs = mm.getMulticastConfigurations();
                    for (int i = 0; i < configs.Length; i++)
                    {
                        nMulticastConfiguration mconfig = configs[i];
                        RealmMulticastConfigurationEntry config = createMulticastConfiguration(mconfig);
                        tempMulticast.Add(config);
                    }


                    // Each status wraps one interface. Shared-memory interfaces are exported apart
                    // from the network kinds and take no slot in the four typed arrays.
                    for (int i = 0; i < al.Count; i++)
                    {
                        nInterfaceStatus status = (nInterfaceStatus)al[i];
                        nInterface inf = status.getInterface();

                        //Create shm configuration
                        if (inf is nSharedMemoryInterface)
                        {
                            nSharedMemoryInterface shminf = (nSharedMemoryInterface)inf;
                            RealmSHMConfigurationEntry shmconfig = new RealmSHMConfigurationEntry();
                            shmconfig.name = shminf.Name;
                            shmconfig.buffersize = shminf.getBufferSize();
                            shmconfig.directory = shminf.getDirectoryPath();
                            shmconfig.timeout = shminf.getTimeout();
                            tempSHM.Add(shmconfig);
                        }
                        else
                        {
                            // Holds the settings common to all four network kinds. The same entry
                            // object is attached to whichever typed entry is chosen below.
                            RealmInterfaceEntry entry = new RealmInterfaceEntry();
                            entry.acceptThreads = inf.getThreadCount();
                            entry.adapter = inf.getAdapter();
                            entry.authtime = inf.getAuthTimeOut();
                            entry.advertise = inf.canAdvertise();
                            entry.autostart = inf.willAutostart();
                            entry.name = inf.Name;
                            entry.port = inf.getPort();
                            entry.backlog = inf.getBacklog();
                            entry.allowforinterrealm = inf.isInterRealmAllow();
                            entry.receivebuffersize = inf.getRecvBufferSize();
                            entry.sendbuffersize = inf.getSendBufferSize();
                            entry.alias = inf.getAdapaterAlias();
                            entry.allowclientconnections = inf.isClientConnectionsAllowed();

                            nACL viaList = null;
                            InterfacePermissionSet ipermset = null;
                            // Via lists are only read with -via. Otherwise viaList and ipermset
                            // stay null, and the later tests of via together with viaList.size()
                            // stop before size is called.
                            if (via)
                            {
                                viaList = inf.getViaList();
                                ipermset = new InterfacePermissionSet();
                                createViaPermissions(ipermset, viaList);
                            }

                            // The kind checks run in this order and the first match wins, so each
                            // interface goes into exactly one array. An interface matching none of
                            // them is not exported.
                            if (inf is nSSLInterface)
                            {
                                RealmNSPSInterfaceEntry ssl = new RealmNSPSInterfaceEntry();

                                ssl.RealmInterface = entry;
                                // The permission set is attached only when the via list has
                                // entries, so an empty list adds no element.
                                if (via && viaList.size() > 0)
                                {
                                    ssl.InterfacePermissionSet = ipermset;
                                }

                                RealmInterfaceSupportedCipherSet cipherSet = new RealmInterfaceSupportedCipherSet();
                                string[] ciphers = ((nSSLInterface)inf).getEnabledCiphers();
                                // One slot per enabled cipher, or a single slot when the interface
                                // returns null. Three ciphers give three entries; null gives one
                                // entry with an empty name.
                                cipherSet.RealmInterfaceSupportedCipher = new RealmInterfaceSupportedCipher[ciphers != null ? ciphers.Length : 1];
                                if (ciphers != null)
                                {
                                    for (int j = 0; j < ciphers.Length; j++)
                                    {
                                        RealmInterfaceSupportedCipher internalCipher = new RealmInterfaceSupportedCipher();
                                        internalCipher.name = ciphers[j];
                                        cipherSet.RealmInterfaceSupportedCipher[j] = internalCipher;
                                    }
                                }
                                else
                                {
                                    RealmInterfaceSupportedCipher internalCipher = new RealmInterfaceSupportedCipher();
                                    internalCipher.name = "";
                                    cipherSet.RealmInterfaceSupportedCipher[0] = internalCipher;
                                }

                                ssl.RealmInterfaceSupportedCipherSet = cipherSet.RealmInterfaceSupportedCipher;

                                RealmInterfaceSSLConfig config = new RealmInterfaceSSLConfig();
                                nSSLInterface sslInterface = (nSSLInterface)inf;
                                // Client certificate validation, alias, keystore and truststore
                                // paths are copied as returned.
                                config.enableClientValidation = sslInterface.getCertRequired();
                                config.certificateAlias = sslInterface.getAlias();
                                config.keyStorePath = sslInterface.getKeyStore();
                                config.trustStorePath = sslInterface.getTrustStore();

                                ssl.RealmInterfaceSSLConfig= config;

                                // The CRL file is set after the config was attached. It is the
                                // same object, so the path still appears in the output.
                                if (sslInterface.getCRLFile() != null)
                                {
                                    config.CRLFile = sslInterface.getCRLFile();
                                }
                                // Written at the SSL socket counter, then the counter moves on for
                                // the next interface of this kind.
                                set.RealmNSPSInterface[numNSPS] = ssl;
                                numNSPS++;
                            }
                            else if (inf is nSocketInterface)
                            {
                                RealmNSPInterfaceEntry nsp = new RealmNSPInterfaceEntry();
                                nsp.RealmInterface = entry;
                                if (via && viaList.size() > 0)
                                {
                                    nsp.InterfacePermissionSet = ipermset;
                                }
                                set.RealmNSPInterface[numNSP] = nsp;
                                numNSP++;
                            }
                            else if (inf is nHTTPSInterface)
                            {
                                RealmNHPSInterfaceEntry nhps = new RealmNHPSInterfaceEntry();
                                nhps.RealmInterface = entry;
                                if (via && viaList.size() > 0)
                                {
                                    nhps.InterfacePermissionSet = ipermset;
                                }
                                nHTTPSInterface http = (nHTTPSInterface)inf;
                                // Unlike the plain HTTP kind, these web settings are stored
                                // directly on the HTTPS entry.
                                nhps.EnableWebSockets = http.isWebSocketEnabled();
                                nhps.EnableNativeComet = http.isNativeCometAllowed();
                                nhps.AjaxLPActiveDelay = http.getAjaxLPActiveDelay();
                                nhps.AjaxLPIdleDelay = http.getAjaxLPIdleDelay();

                                // Plugins are exported only with -plugins, and only when the
                                // interface has at least one.
                                if (this.iplugins)
                                {
                                    ArrayList plugins = http.getPlugin();
                                    if (plugins != null && plugins.Count > 0)
                                    {
                                        createPlugins(nhps, plugins);
                                    }
                                }

                                RealmInterfaceSupportedCipherSet cipherSet = new RealmInterfaceSupportedCipherSet();
                                string[] ciphers = http.getEnabledCiphers();
                                // Same cipher rule as for the SSL socket: a null list still yields
                                // one entry with an empty name.
                                cipherSet.RealmInterfaceSupportedCipher = new RealmInterfaceSupportedCipher[ciphers != null ? ciphers.Length : 1];
                                if (ciphers != null)
                                {
                                    for (int j = 0; j < ciphers.Length; j++)
                                    {
                                        RealmInterfaceSupportedCipher internalCipher = new RealmInterfaceSupportedCipher();
                                        internalCipher.name = ciphers[j];
                                        cipherSet.RealmInterfaceSupportedCipher[j] = internalCipher;
                                    }
                                }
                                else
                                {
                                    RealmInterfaceSupportedCipher internalCipher = new RealmInterfaceSupportedCipher();
                                    internalCipher.name = "";
                                    cipherSet.RealmInterfaceSupportedCipher[0] = internalCipher;
                                }

                                nhps.RealmInterfaceSupportedCipherSet = cipherSet.RealmInterfaceSupportedCipher;

                                RealmInterfaceSSLConfig config = new RealmInterfaceSSLConfig();
                                config.enableClientValidation = http.getCertRequired();
                                config.certificateAlias = http.getAlias();
                                config.keyStorePath = http.getKeyStore();
                                config.trustStorePath = http.getTrustStore();

                                if (http.getCRLFile() != null)
                                {
                                    config.CRLFile = http.getCRLFile();
                                }
                                nhps.RealmInterfaceSSLConfig = config;
                                set.RealmNHPSInterface[numNHPS] = nhps;
                                numNHPS++;
                            }
                            else if (inf is nHTTPInterface)
                            {
                                RealmNHPInterfaceEntry nhp = new RealmNHPInterfaceEntry();

                                nHTTPInterface http = (nHTTPInterface)inf;
                                // For plain HTTP, the web settings go into a nested JavaScript
                                // configuration object rather than onto the entry itself.
                                JavascriptConfigEntryType javascriptConfig = new JavascriptConfigEntryType();
                                
                                javascriptConfig.EnableWebSockets = http.isWebSocketEnabled();
                                javascriptConfig.EnableNativeComet = http.isNativeCometAllowed();
                                javascriptConfig.AjaxLPActiveDelay = http.getAjaxLPActiveDelay();
                                javascriptConfig.AjaxLPIdleDelay = http.getAjaxLPIdleDelay();

                                CustomHeadersConfigEntryType[] cheadersNet = javascriptConfig.CustomHeadersConfig;

                                List<CustomHeadersConfigEntryType> chList;
                                if (cheadersNet != null)
                                {
                                    chList = new List<CustomHeadersConfigEntryType>(cheadersNet);
                                }
                                else
                                {
                                    chList = new List<CustomHeadersConfigEntryType>();
                                }

                                List<nCustomHeader> headers = http.getCustomHeaders();
                                // CustomHeadersConfig is only replaced when the interface has
                                // headers. Each header copies its key, its value and its user
                                // agents.
                                if (headers != null && headers.Count > 0)
                                {
                                    for (int j = 0; j < headers.Count; j++)
                                    {
                                        nCustomHeader ch = headers[j];
                                        CustomHeadersConfigEntryType nethead = new CustomHeadersConfigEntryType();
                                        nethead.Key = ch.getKey();
                                        nethead.Value = ch.getValue();
                                        nethead.UserAgents = ch.getUserAgents();
                                        chList.Add(nethead);
                                    }
                                    javascriptConfig.CustomHeadersConfig = chList.ToArray();
                                }

                                nhp.JavascriptConfigEntry = javascriptConfig;

                                nhp.RealmInterface = entry;

                                if (via && viaList.size() > 0)
                                {
                                    nhp.InterfacePermissionSet = ipermset;
                                }

                                if (this.iplugins)
                                {
                                    ArrayList plugins = http.getPlugin();
                                    if (plugins != null && plugins.Count > 0)
                                    {
                                        createPlugins(nhp, plugins);
                                    }
                                }

                                // Written at the HTTP counter, after the plugins and the
                                // permission set are attached.
                                set.RealmNHPInterface[numNHP] = nhp;
                                numNHP++;
                            }
                        }
                    }

                    // The lists become arrays only after every interface is handled, so
                    // shared-memory and multicast entries keep their discovery order.
                    set.RealmSHMConfiguration = tempSHM.ToArray();
                    set.RealmMulticastConfiguration = tempMulticast.ToArray();
                    realm.RealmInterfaces = set;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            /// <summary>
            /// Copies each plugin's mount point, name and configuration entries. type is set only
            /// when the name equals one of seven known plugin names, and then to that same string.
            /// Any other plugin keeps its name but gets no type.
            /// </summary>
            private void createPlugins(RealmNHPInterfaceEntry entry, ArrayList plugins)
            {
                try
                {
                    // One slot per plugin, in list order. Each slot is created before any of its
                    // fields is set.
                    entry.RealmInterfacePlugin = new RealmInterfacePluginEntry[plugins.Count];
                    for (int i = 0; i < plugins.Count; i++)
                    {
                        nPluginConfiguration pc = (nPluginConfiguration)plugins[i];
                        //Is it a nirvana plugin?
                        string pname = pc.Name;
                        entry.RealmInterfacePlugin[i] =new RealmInterfacePluginEntry();
                        if (pname.Equals("File Plugin"))
                        {
                            entry.RealmInterfacePlugin[i].type = "File Plugin";
                        }
                        else if (pname.Equals("Nirvana XML Plugin"))
                        {
                            entry.RealmInterfacePlugin[i].type = "Nirvana XML Plugin";
                        }
                        else if (pname.Equals("Proxy Pass through Plugin"))
                        {
                            entry.RealmInterfacePlugin[i].type = "Proxy Pass through Plugin";
                        }
                        else if (pname.Equals("Nirvana REST Plugin"))
                        {
                            entry.RealmInterfacePlugin[i].type = "Nirvana REST Plugin";
                        }
                        else if (pname.Equals("Realm Status Plugin"))
                        {
                            entry.RealmInterfacePlugin[i].type = "Realm Status Plugin";
                        }
                        else if (pname.Equals("ServletPlugin"))
                        {
                            entry.RealmInterfacePlugin[i].type = "ServletPlugin";
                        }
                        else if (pname.Equals("Change Password Plugin"))
                        {
                            entry.RealmInterfacePlugin[i].type = "Change Password Plugin";
                        }


                        // Configuration entries are built from the same plugin object by
                        // createPluginConfig.
                        entry.RealmInterfacePlugin[i].PluginConfigEntry = createPluginConfig(pc);
                        entry.RealmInterfacePlugin[i].mountPoint = pc.getMountPoint();
                        entry.RealmInterfacePlugin[i].name = pc.Name;
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            /// <summary>
            /// Same steps as the overload above, but for the HTTPS interface entry type, which
            /// holds its own plugin array.
            /// </summary>
            private void createPlugins(RealmNHPSInterfaceEntry entry, ArrayList plugins)
            {
                try
                {
                    entry.RealmInterfacePlugin = new RealmInterfacePluginEntry[plugins.Count];
                    for (int i = 0; i < plugins.Count; i++)
                    {
                        nPluginConfiguration pc = (nPluginConfiguration)plugins[i];
                        //Is it a nirvana plugin?
                        string pname = pc.Name;
                        entry.RealmInterfacePlugin[i] = new RealmInterfacePluginEntry(); 
                        if (pname.Equals("File Plugin"))
                        {
                            entry.RealmInterfacePlugin[i].type = "File Plugin";
                        }
                        else if (pname.Equals("Nirvana XML Plugin"))
                        {
                            entry.RealmInterfacePlugin[i].type = "Nirvana XML Plugin";
                        }
                        else if (pname.Equals("Proxy Pass through Plugin"))
                        {
                            entry.RealmInterfacePlugin[i].type = "Proxy Pass through Plugin";
                        }
                        else if (pname.Equals("Nirvana REST Plugin"))
                        {
                            entry.RealmInterfacePlugin[i].type = "Nirvana REST Plugin";
                        }
                        else if (pname.Equals("Realm Status Plugin"))
                        {
                            entry.RealmInterfacePlugin[i].type = "Realm Status Plugin";
                        }
                        else if (pname.Equals("ServletPlugin"))
                        {
                            entry.RealmInterfacePlugin[i].type = "ServletPlugin";
                        }
                        else if (pname.Equals("Change Password Plugin"))
                        {
                            entry.RealmInterfacePlugin[i].type = "Change Password Plugin";
                        }


                        entry.RealmInterfacePlugin[i].PluginConfigEntry = createPluginConfig(pc);
                        entry.RealmInterfacePlugin[i].mountPoint = pc.getMountPoint();
                        entry.RealmInterfacePlugin[i].name = pc.Name;
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            /// <summary>
            /// Adds each via entry of the interface to the permission set. Group entries go through
            /// createInterfaceGroupACLEntry; the others are stored with name and host. Objects that
            /// are not via entries are skipped.
            /// </summary>
            private void createViaPermissions(InterfacePermissionSet ipermset, nACL entries)
            {
                // Starts from any entries the set already holds. The set is new at its only call
                // site, so the list starts empty.
                IList tempList = ipermset.InterfaceACLEntry==null ? new List<InterfaceACLEntry>() : ipermset.InterfaceACLEntry.ToList();
                IEnumerator e = entries.getEntries();

                while (e.MoveNext())
                {
                    object o = e.Current;
                    if (o is nInterfaceViaEntry)
                    {
                        nInterfaceViaEntry entry = (nInterfaceViaEntry)o;
                        if (entry.isGroup())
                        {
                            InterfaceGroupACLEntry ge = createInterfaceGroupACLEntry(entry);
                            tempList.Add(ge);
                        }
                        else
                        {
                            InterfaceACLEntry ie = createInterfaceACLEntry(entry);
                            tempList.Add(ie);
                        }
                    }
                }
                // The collected list is turned into the array the permission set holds, keeping
                // enumeration order.
                ipermset.InterfaceACLEntry = tempList.Cast<InterfaceACLEntry>().ToArray();
            }

            /// <summary>
            /// Recursive depth-first walk. Leaves are exported at once and containers are entered
            /// as they are met, so the order of channels and queues follows the namespace tree.
            /// </summary>
            private void createContainerACL(NirvanaRealm realm, nContainer node)
            {
                try
                {
                    IEnumerator e = node.getNodes();
                    while (e.MoveNext())
                    {
                        nNode item = (nNode)e.Current;
                        if (item is nLeafNode)
                        {
                            //Create the leafnodes
                            createLeafACL(realm, (nLeafNode) item);

                        }
                        else if (item is nContainer)
                        {
                            createContainerACL(realm, (nContainer) item);
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            /// <summary>
            /// A leaf counts as a channel when isChannel says so, and as a queue in every other
            /// case.
            /// </summary>
            private void createLeafACL(NirvanaRealm realm, nLeafNode node)
            {
                if (node.isChannel())
                {
                    createChannelACL(realm, node);
                }
                else
                {
                    createQueueACL(realm, node);
                }
            }

            /// <summary>
            /// Returns null when none of the four store flags is set, so the store then gets no
            /// attributes element.
            /// </summary>
            private ChannelAttributesEntry createChannelAttributes(nLeafNode node)
            {
                //If the node is not requested return null

                if (!channels && !channelAcls && !queues && !queueAcls)
                {
                    return null;
                }

                ChannelAttributesEntry entry = null;
                nChannelAttributes attribs = null;

                // Decided for the leaf's own kind: a channel with channel ACLs but not -channels, or a
                // queue with queue ACLs but not -queues. In that case only the name is exported,
                // since the ACLs need it to identify the store.
                if (node.isChannel() ? !channels && channelAcls : !queues && queueAcls)
                {
                    entry = new ChannelAttributesEntry();
                    attribs = node.getAttributes();
                    entry.name = attribs.getFullName();
                }
                else if (channels || queues)
                {

                    // This branch tests the two flags together, so either one gives a leaf of
                    // either kind the full attribute set.
                    entry = new ChannelAttributesEntry();
                    attribs = node.getAttributes();

                    entry.name = attribs.getFullName();
                    entry.TTL = attribs.getTTL();
                    entry.capacity = attribs.getMaxEvents();
                    // A negative last event id becomes 0, so -1 exports as EID 0.
                    long eid = node.getLastEID();
                    if (eid < 0)
                    {
                        eid = 0;
                    }
                    entry.EID = eid;

                    entry.jmsEngine = attribs.isJMSEngine();
                    entry.mergeEngine = attribs.isMergeEngine();

                    // Store type 1 is MIXED, 2 is PERSISTENT and 3 is NONPERSISTENT. Any other
                    // value leaves type at its default.
                    switch (attribs.getType())
                    {
                        case 1:
                            {
                                entry.type = ChannelAttributesEntryType.MIXED;
                                break;
                            }
                        case 2:
                            {
                                entry.type = ChannelAttributesEntryType.PERSISTENT;
                                break;
                            }
                        case 3:
                            {
                                entry.type = ChannelAttributesEntryType.NONPERSISTENT;
                                break;
                            }

                    }
                    // Copied for every store that reaches this branch, channel or queue alike.
                    entry.clusterWide = attribs.isClusterWide();
                }

                return entry;
            }

            /// <summary>
            /// Writes only the store properties that differ from a freshly built
            /// nChannelAttributes, plus two string properties whenever they are set. The entry is
            /// created at the first difference, so a store on all defaults returns null and gets no
            /// element. Example: if only caching differs, the entry holds just EnableCaching.
            /// </summary>
            private StorePropertiesEntry createStoreProperties(nLeafNode node)
            {
                StorePropertiesEntry entry = null;
                nStoreProperties attribs = null;

                // Only the flag for the leaf's own kind counts: a queue needs -queues and a
                // channel needs -channels.
                if (node.isChannel() ? channels : queues)
                {

                    attribs = node.getAttributes().getProperties();

                    // Defaults come from a new attributes object, so the comparison follows
                    // whatever the client library treats as the default at run time.
                    nChannelAttributes defChannelAtts = new nChannelAttributes();
                    nStoreProperties defAtts = defChannelAtts.getProperties();

                    if (defAtts.getCacheOnReload() != attribs.getCacheOnReload())
                    {
                        entry = new StorePropertiesEntry();
                        entry.CacheOnReload = attribs.getCacheOnReload();
                    }


                    // These two strings have no default to compare against and are written
                    // whenever they are not null.
                    if (attribs.getClientMergeEngineClassname() != null)
                    {
                        if (entry == null)
                        {
                            entry = new StorePropertiesEntry();
                        }
                        entry.ClientMergeEngineClassname = attribs.getClientMergeEngineClassname();
                    }

                    if (attribs.getFanoutArchiveTarget() != null)
                    {
                        if (entry == null)
                        {
                            entry = new StorePropertiesEntry();
                        }
                        entry.FanoutArchiveTarget = attribs.getFanoutArchiveTarget();
                    }

                    if (defAtts.getEnableCaching() != attribs.getEnableCaching())
                    {
                        if (entry == null)
                        {
                            entry = new StorePropertiesEntry();
                        }
                        entry.EnableCaching = attribs.getEnableCaching();
                    }

                    if (defAtts.getEnableReadBuffering() != attribs.getEnableReadBuffering())
                    {
                        if (entry == null)
                        {
                            entry = new StorePropertiesEntry();
                        }
                        entry.EnableReadBuffering = attribs.getEnableReadBuffering();
                    }

                    if (defAtts.getSyncMaxBatchSize() != attribs.getSyncMaxBatchSize())
                    {
                        if (entry == null)
                        {
                            entry = new StorePropertiesEntry();
                        }
                        entry.SyncMaxBatchSize = attribs.getSyncMaxBatchSize();
                    }

                    if (defAtts.getHonorCapacityWhenFull() != attribs.getHonorCapacityWhenFull())
                    {
                        if (entry == null)
                        {
                            entry = new StorePropertiesEntry();
                        }
                        entry.HonorCapacityWhenFull = attribs.getHonorCapacityWhenFull();
                    }

                    if (defAtts.getPerformAutomaticMaintenance() != attribs.getPerformAutomaticMaintenance())
                    {
                        if (entry == null)
                        {
                            entry = new StorePropertiesEntry();
                        }
                        entry.PerformAutomaticMaintenance = attribs.getPerformAutomaticMaintenance();
                    }

                    if (defAtts.getReadBufferSize() != attribs.getReadBufferSize())
                    {
                        if (entry == null)
                        {
                            entry = new StorePropertiesEntry();
                        }
                        entry.ReadBufferSize = attribs.getReadBufferSize();
                    }

                    if (defAtts.getSyncBatchTime() != attribs.getSyncBatchTime())
                    {
                        if (entry == null)
                        {
                            entry = new StorePropertiesEntry();
                        }
                        entry.SyncBatchTime = attribs.getSyncBatchTime();
                    }

                    if (defAtts.canSyncOnEachWrite() != attribs.canSyncOnEachWrite())
                    {
                        if (entry == null)
                        {
                            entry = new StorePropertiesEntry();
                        }
                        entry.SyncOnEachWrite = attribs.canSyncOnEachWrite();
                    }

                    if (defAtts.getPriority() != attribs.getPriority())
                    {
                        if (entry == null)
                        {
                            entry = new StorePropertiesEntry();
                        }
                        entry.Priority = attribs.getPriority();
                    }

                    if (defAtts.getStampDictionary() != attribs.getStampDictionary())
                    {
                        if (entry == null)
                        {
                            entry = new StorePropertiesEntry();
                        }
                        entry.StampDictionary = attribs.getStampDictionary();
                    }
                }
                return entry;
            }

            /// <summary>
            /// Returns null without -channels. Otherwise it gives one key entry per publish key,
            /// with name and depth, in the order the attributes return them.
            /// </summary>
            private ChannelKeySet createChannelKeySet(nLeafNode node)
            {
                if (!channels)
                {
                    return null;
                }

                nChannelAttributes attribs = null;
                nChannelPublishKeys[] pubKeys = null;
                ChannelKeySet cKeys=new ChannelKeySet();

                attribs = node.getAttributes();
                pubKeys = attribs.getPublishKeys();
                
                cKeys.ChannelKeyEntry = new ChannelKeyEntry[pubKeys.Length];

                if (pubKeys != null && pubKeys.Length > 0)
                {
                    for (int i = 0; i < pubKeys.Length; i++)
                    {
                        nChannelPublishKeys key = pubKeys[i];
                        ChannelKeyEntry kEntry = new ChannelKeyEntry();
                        kEntry.keyName = key.getName();
                        kEntry.keyDepth = key.getDepth();
                        cKeys.ChannelKeyEntry[i] = kEntry;
                    }
                }
                


                return cKeys;
            }

            /// <summary>
            /// Lists the channel's outbound joins with target, filter, hop count and purge flag.
            /// Returns null when no join was written, so a channel with no joins, or a run without
            /// -joins, gets no join element.
            /// </summary>
            private ChannelJoinSet createChannelJoinSet(nLeafNode node)
            {
                if (!channels && !joins)
                {
                    return null;
                }

                IEnumerator joinDetails = null;
                 ChannelJoinSet jset=new ChannelJoinSet();
                
                // When the realm is in a cluster, full store names replace absolute paths on both
                // ends of each join.
                bool clusterMode = (node.getRealm().getCluster() != null);

                int count = 0;
                if (joins)
                {



                    // Sized from the outbound join count and filled in enumerator order. count
                    // records how many slots were written.
                    jset.ChannelJoinEntry = new ChannelJoinEntry[node.getOutboundJoinCount()];
                    joinDetails = node.getOutboundJoins();
                    if (joinDetails != null)
                    {
                        while (joinDetails.MoveNext())
                        {
                            nJoinDetails jDetails = (nJoinDetails)joinDetails.Current;
                            
                            // The absolute path is the default identity of both ends; the cluster
                            // case below overrides it.
                            string fromPath = node.getAbsolutePath();
                            string toPath = jDetails.getRemoteNode().getAbsolutePath();
                            if (clusterMode)
                            {
                                fromPath = node.getAttributes().getFullName();
                                toPath = jDetails.getRemoteNode().getAttributes().getFullName();
                            }

                            ChannelJoinEntry jentry = new ChannelJoinEntry();
                            jentry.to = toPath;
                            jentry.filter = jDetails.getSelector();
                            jentry.hopcount = jDetails.getHopCount();
                            jentry.allowPurge = jDetails.allowPurgeRequests();
                            jentry.from = fromPath;
                            jset.ChannelJoinEntry[count] = jentry;
                            count++;
                            
                        }
                    }
                }
                if (count > 0)
                {
                    return jset;
                }
                return null;
            }

            /// <summary>
            /// Appends one queue entry with its attributes, its store properties and, with
            /// -queueacls, its ACL. The QueueSet array is sized on the first queue from the realm's
            /// queue count and filled at numQueues.
            /// </summary>
            private void createQueueACL(NirvanaRealm realm, nLeafNode node)
            {
                if (!queues && !queueAcls)
                {
                    return;
                }

                if (realm.QueueSet == null)
                {
                    realm.QueueSet = new QueueEntry[node.getRealm().getNoOfQueues()];
                }

                //Make sure we do the attributes
                QueueEntry entry = new QueueEntry();
                // Either of these can be null when its flags do not cover queues, and the queue is
                // then stored without that element.
                entry.ChannelAttributesEntry = createChannelAttributes(node);
                entry.StorePropertiesEntry = createStoreProperties(node);

                if (queueAcls)
                {
                    QueuePermissionSet pset = new QueuePermissionSet();
                    // Two enumerators are needed because GetNumberOfGroups consumes the one it is
                    // given.
                    IEnumerator e = node.getACLs().getEntries();
                    int numGroups = GetNumberOfGroups(node.getACLs().getEntries());

                    // With 5 entries of which 2 are groups, there are 3 user slots and 2 group
                    // slots. Each ACL entry fills the next slot of its own array.
                    pset.QueueACLEntry = new QueueACLEntry[node.getACLs().size() - numGroups];
                    pset.QueueGroupACLEntry = new QueueGroupACLEntry[numGroups];
                    // The working lists start from the sized arrays, and entries fill their slots by
                    // the counters. The arrays written back below are replaced by these lists.
                    List<QueueGroupACLEntry> groupEntries = pset.QueueGroupACLEntry.ToList();
                    List<QueueACLEntry> userEntries = pset.QueueACLEntry.ToList();

                    int groupCount = 0;
                    int userCount = 0;
                    while (e.MoveNext())
                    {
                        nChannelACLEntry tempACL = (nChannelACLEntry)e.Current;
                        if (tempACL.isGroup())
                        {
                            QueueGroupACLEntry entryACL = new QueueGroupACLEntry();
                            entryACL.groupname = tempACL.Name;
                            entryACL.listACLEntries = tempACL.canList();
                            entryACL.modifyACLEntries = tempACL.canModify();
                            entryACL.fullControl = tempACL.hasFullPrivileges();
                            // Queue rights are mapped as read to peek and write to push, with pop
                            // and purge copied alongside.
                            entryACL.peek = tempACL.canRead();
                            entryACL.pop = tempACL.canPop();
                            entryACL.push = tempACL.canWrite();
                            entryACL.purge = tempACL.canPurge();
                            groupEntries[groupCount] = entryACL;
                            groupCount++;
                        }
                        else
                        {
                            QueueACLEntry entryACL = new QueueACLEntry();
                            entryACL.host = tempACL.getHost();
                            entryACL.name = tempACL.Name;
                            entryACL.listACLEntries = tempACL.canList();
                            entryACL.modifyACLEntries = tempACL.canModify();
                            entryACL.fullControl = tempACL.hasFullPrivileges();
                            entryACL.peek = tempACL.canRead();
                            entryACL.pop = tempACL.canPop();
                            entryACL.push = tempACL.canWrite();
                            entryACL.purge = tempACL.canPurge();
                            userEntries[userCount] = entryACL;
                            userCount++;
                        }
                    }

                    // The filled lists become the set's arrays, in the same order as the ACL.
                    pset.QueueGroupACLEntry = groupEntries.ToArray();
                    pset.QueueACLEntry = userEntries.ToArray();
                    entry.QueuePermissionSet = pset;
                }

                // A queue is stored even without -queueacls, carrying only what the attribute
                // builders returned.
                realm.QueueSet[numQueues] = entry;
                numQueues++;
            }

            /// <summary>
            /// Appends one channel entry when any of -channels, -channelacls or -joins is set.
            /// ChannelSet is sized on the first channel from the realm's channel count and filled
            /// at numChannels. The permission set is always present and stays empty unless
            /// -channelacls fills it.
            /// </summary>
            private void createChannelACL(NirvanaRealm realm, nLeafNode node)
            {
                if (!channels && !channelAcls && !joins)
                {
                    return;
                }

                if (realm.ChannelSet == null)
                {
                    realm.ChannelSet = new ChannelEntry[node.getRealm().getNoOfChannels()];
                }

                //Make sure we do the attributes
                ChannelEntry entry = new ChannelEntry();
                entry.ChannelPermissionSet = new ChannelPermissionSet();
                entry.ChannelAttributesEntry = createChannelAttributes(node);
                entry.StorePropertiesEntry = createStoreProperties(node);

                // The key set is built only with -channels and when the channel has publish keys, so
                // channels without keys get no key element.
                if (channels && node.getAttributes().getPublishKeys() != null && node.getAttributes().getPublishKeys().Length > 0)
                {
                    entry.ChannelKeySet = createChannelKeySet(node).ChannelKeyEntry;
                    
                }
                // Only with -joins. A null result from createChannelJoinSet leaves ChannelJoinSet
                // unset.
                if (joins)
                {
                    ChannelJoinSet jset = createChannelJoinSet(node);
                    if (jset != null)
                    {
                        entry.ChannelJoinSet = jset.ChannelJoinEntry;
                    }
                }
                if (channelAcls)
                {
                    ChannelPermissionSet pset = new ChannelPermissionSet();
                    // Groups are counted on a second enumerator, because counting consumes the
                    // first. The user array gets the ACL size minus the group count.
                    IEnumerator e = node.getACLs().getEntries();
                    int numGroups = GetNumberOfGroups(node.getACLs().getEntries());

                    int groupCount = 0;
                    int userCount = 0;

                    pset.ChannelACLEntry = new ChannelACLEntry[node.getACLs().size() - numGroups];
                    pset.ChannelGroupACLEntry = new ChannelGroupACLEntry[numGroups];

                    while (e.MoveNext())
                    {
                        nChannelACLEntry tempACL = (nChannelACLEntry)e.Current;
                        if (tempACL.isGroup())
                        {
                            ChannelGroupACLEntry entryACL = new ChannelGroupACLEntry();
                            entryACL.groupname = tempACL.Name;
                            entryACL.listACLEntries = tempACL.canList();
                            entryACL.modifyACLEntries = tempACL.canModify();
                            entryACL.fullControl = tempACL.hasFullPrivileges();
                            // Channel rights are mapped as write to publish and read to subscribe,
                            // plus last event id, purge and named subscriptions.
                            entryACL.getLastEID = tempACL.canGetLastEID();
                            entryACL.publish = tempACL.canWrite();
                            entryACL.subscribe = tempACL.canRead();
                            entryACL.purgeEvents = tempACL.canPurge();
                            entryACL.useNamedSubcription = tempACL.canUseNamedSubscription();
                            pset.ChannelGroupACLEntry[groupCount] = entryACL;
                            groupCount++;
                        }
                        else
                        {
                            ChannelACLEntry entryACL = new ChannelACLEntry();
                            entryACL.host = tempACL.getHost();
                            entryACL.name = tempACL.Name;
                            entryACL.listACLEntries = tempACL.canList();
                            entryACL.modifyACLEntries = tempACL.canModify();
                            entryACL.fullControl = tempACL.hasFullPrivileges();
                            entryACL.getLastEID = tempACL.canGetLastEID();
                            entryACL.publish = tempACL.canWrite();
                            entryACL.subscribe = tempACL.canRead();
                            entryACL.purgeEvents = tempACL.canPurge();
                            entryACL.useNamedSubcription = tempACL.canUseNamedSubscription();
                            pset.ChannelACLEntry[userCount] = entryACL;
                            userCount++;
                        }
                    }
                    // Only the arrays are moved onto the entry's permission set, which was created
                    // earlier.
                    entry.ChannelPermissionSet.ChannelGroupACLEntry = pset.ChannelGroupACLEntry;
                    entry.ChannelPermissionSet.ChannelACLEntry = pset.ChannelACLEntry;
                }

                realm.ChannelSet[numChannels] = entry;
                numChannels++;
            }

            /// <summary>
            /// Fills the realm ACL arrays that createRealmACL has already sized. Null entries are
            /// skipped and take no slot.
            /// </summary>
            private void createRealmACLList(RealmPermissionSet rpermset, IEnumerator entries)
            {

                int groupCount = 0;
                int userCount = 0;

                // Each array has its own cursor, and each only advances when an entry is written
                // to its own array.
                while (entries.MoveNext())
                {
                    nRealmACLEntry entry = (nRealmACLEntry)entries.Current;
                    if (entry != null)
                    {
                        if (entry.isGroup())
                        {
                            RealmGroupACLEntry gr = createRealmGroupACLEntry(entry);
                            rpermset.RealmGroupACLEntry[groupCount] = gr;
                            groupCount++;
                        }
                        else
                        {
                            RealmACLEntry re = createRealmACLEntry(entry);
                            rpermset.RealmACLEntry[userCount] = re;
                            userCount++;
                        }
                    }
                }
            }

            /// <summary>
            /// Counts group entries by running the enumerator to its end. The enumerator cannot be
            /// reused afterwards, so callers pass a fresh one to their filling loop.
            /// </summary>
            private int GetNumberOfGroups(IEnumerator e)
            {
                int numGroups = 0;
                while (e.MoveNext())
                {
                    if (((nACLEntry)e.Current).isGroup())
                    {
                        numGroups++;
                    }
                }
                return numGroups;
            }

            /// <summary>
            /// Sizes the user and group arrays from the ACL, then fills them. Four entries with one
            /// group give three user slots and one group slot. The second getEntries call supplies
            /// the enumerator used for filling, because the first one is used up by the count.
            /// </summary>
            private void createRealmACL(RealmPermissionSet rpermset, nACL acl)
            {
                IEnumerator e = acl.getEntries();

                int numGroups = GetNumberOfGroups(e);
                rpermset.RealmACLEntry= new RealmACLEntry[acl.size()-numGroups];
                rpermset.RealmGroupACLEntry= new RealmGroupACLEntry[numGroups];
                createRealmACLList(rpermset, acl.getEntries());
            }

            /// <summary>
            /// A user entry: name and host, plus every realm right as a boolean.
            /// </summary>
            private RealmACLEntry createRealmACLEntry(nRealmACLEntry entry)
            {
                RealmACLEntry re = new RealmACLEntry();

                re.name = entry.Name;
                re.host = entry.getHost();
                re.connectToRealm = entry.canAccessTheRealm();
                re.changeRealmConfig = entry.canConfigureRealm();
                re.addremoveChannels = entry.canManageChannels();
                re.addremoveJoins = entry.canManageJoins();
                re.overrideConnectionCount = entry.canOverrideConnectionCount();
                re.addremoveRealms = entry.canManageRealm();
                re.fullControl = entry.hasFullPrivileges();
                re.listACLEntries = entry.canList();
                re.modifyACLEntries = entry.canModify();
                re.useAdminAPI = entry.canUseAdminAPI();
                re.manageDatagroups = entry.canManageDataGroups();
                re.ownDatagroups = entry.canTakeOwnershipOfDataGroup();
                re.publishDatagroups = entry.canPublishToGlobalDataGroup();
                return re;
            }
            /// <summary>
            /// The group form carries the same rights as createRealmACLEntry, but with a groupname
            /// and no host.
            /// </summary>
            private RealmGroupACLEntry createRealmGroupACLEntry(nRealmACLEntry entry)
            {
                RealmGroupACLEntry re = new RealmGroupACLEntry();

                re.groupname = entry.Name;
                re.connectToRealm = entry.canAccessTheRealm();
                re.changeRealmConfig = entry.canConfigureRealm();
                re.addremoveChannels = entry.canManageChannels();
                re.addremoveJoins = entry.canManageJoins();
                re.overrideConnectionCount = entry.canOverrideConnectionCount();
                re.addremoveRealms = entry.canManageRealm();
                re.fullControl = entry.hasFullPrivileges();
                re.listACLEntries = entry.canList();
                re.modifyACLEntries = entry.canModify();
                re.useAdminAPI = entry.canUseAdminAPI();
                re.manageDatagroups = entry.canManageDataGroups();
                re.ownDatagroups = entry.canTakeOwnershipOfDataGroup();
                re.publishDatagroups = entry.canPublishToGlobalDataGroup();
                return re;
            }

            /// <summary>
            /// User via entries keep name and host; the group form below keeps only the group name.
            /// </summary>
            private InterfaceACLEntry createInterfaceACLEntry(nInterfaceViaEntry entry)
            {
                InterfaceACLEntry ie = new InterfaceACLEntry();
                ie.name = entry.Name;
                ie.host = entry.getHost();
                return ie;
            }
            private InterfaceGroupACLEntry createInterfaceGroupACLEntry(nInterfaceViaEntry entry)
            {
                InterfaceGroupACLEntry ie = new InterfaceGroupACLEntry();
                ie.groupname = entry.Name;
                return ie;
            }

            /// <summary>
            /// One element per configuration entry, read by index with elementAt, copying name,
            /// value and description. A plugin with no entries gives an empty array.
            /// </summary>
            private PluginConfigEntryType[] createPluginConfig(nPluginConfiguration configurations)
            {
                try
                {
                    PluginConfigEntryType[] ec = new PluginConfigEntryType[configurations.size()];
                    for (int i = 0; i < configurations.size(); i++)
                    {
                        nPluginConfigEntry entry = configurations.elementAt(i);
                        PluginConfigEntryType ee = new PluginConfigEntryType();
                        ee.name = entry.Name;
                        ee.value = entry.Value;
                        ee.description = entry.Description;
            
                        ec[i] = ee;
                    }
                    return ec;
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            /// <summary>
            /// Printed before the process exits on missing arguments. Flags are then taken from any
            /// position after the two positional arguments.
            /// </summary>
            private static void Usage()
            {
                Console.WriteLine("Usage ...\n");
                Console.WriteLine("nexportrealmxml <rname> <export_file_location>\n");
                Console.WriteLine("<Optional Arguments> -all -realms -cluster -realmacl -realmcfg -channels -channelacls -joins -queues -queueacls -interfaces -plugins -via\n");
            }

            /// <summary>
            /// Prefixes each progress line with the local time, in the current culture's default
            /// format.
            /// </summary>
            public static void report(string line)
            {
                Console.WriteLine(DateTime.Now.ToString() + " > " + line);
            }

		}
	
	}
}

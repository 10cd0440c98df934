/*
 * Connects to a Team Foundation Server entirely through reflection and dynamic binding, so it
 * works with whichever Team Explorer version (13.0 down to 10.0) the registry shows as installed.
 * InitializeURI must run first. It probes the registry for the version, loads four client
 * assemblies named with that version and caches several version control types. It then builds the
 * project collection, the work item store and the version control server in that order, each step
 * depending on the one before. The public methods use these shared objects to check in pending
 * changes with work items and a check-in note, to add or remove a changeset link on a work item,
 * and to list work items as quoted, tab-separated rows. Most failures come back as an integer or
 * string code, with the detail kept in lastError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

namespace TFSWorkItemLink
{
    public class TFSWorkItem
    {
        #region Local Variables

        static string TeamFoundationWorkItemTrackingClientLib = "Microsoft.TeamFoundation.WorkItemTracking.Client, Version={0}, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
        static string TeamFoundationClientLib = "Microsoft.TeamFoundation.Client, Version={0}, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
        static string TeamFoundationCommonLib = "Microsoft.TeamFoundation.Common, Version={0}, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";
        static string TeamFoundationVersionControlLib = "Microsoft.TeamFoundation.VersionControl.Client, Version={0}, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a";

        /// <summary>
        /// Set to true only when every step of InitializeURI succeeds. Nothing sets it back to
        /// false after a success, even if a later InitializeURI call fails.
        /// </summary>
        bool urlInitialized = false;
        /// <summary>
        /// Parsed from the URI argument before the server objects are built. The project collection
        /// is constructed with this Uri, and the work item store with its AbsoluteUri string.
        /// </summary>
        private Uri tfsConnectionURI = null;
        /// <summary>
        /// Holds the caller's URI string only after a fully successful InitializeURI. Until then
        /// ConnectionURI returns the empty string set by the constructor.
        /// </summary>
        private string connectionURI = null;

        /// <summary>
        /// Late-bound TfsTeamProjectCollection. While it is null, the store and version control
        /// factories do nothing, and CheckInRevisionWithWorkItems returns 0 without acting.
        /// </summary>
        private dynamic tfs = null;
        /// <summary>
        /// Built from the URI string and used for GetWorkItem, RegisteredLinkTypes, the query
        /// hierarchy and WIQL queries.
        /// </summary>
        private dynamic workItemStore = null; // WorkItemStore
        /// <summary>
        /// Obtained through the collection's GetService. It supplies workspaces, the authorized
        /// user and changesets.
        /// </summary>
        private dynamic versionControlServer = null; // Version Control Server

        /// <summary>
        /// Starts null. InitializeURI and loadTFSAssemblies reset it to "". ValidateInstall and
        /// loadAssembly read its Length and append to it with " : " separators, so they depend on
        /// that reset having happened first.
        /// </summary>
        private string lastError = null;

        /// <summary>
        /// Set by ValidateInstall to "N.0.0.0" for the newest Visual Studio key found. It always
        /// has a value after probing, so it cannot signal failure on its own.
        /// </summary>
        private string teamFoundationVersion = null;
        /// <summary>
        /// A non-null value means an InstallDir value was found. InitializeURI stops at once when
        /// this is null.
        /// </summary>
        private string teamFoundationInstallPath = null;

        /// <summary>
        /// Version control types looked up by full name once all assemblies are loaded. Only
        /// CheckInRevisionWithWorkItems uses them: to create typed arrays and objects, parse enum
        /// values and select the CheckIn overload.
        /// </summary>
        private Type WorkItemCheckinInfoType = null;
        private Type CheckInNoteType = null;
        private Type CheckInNoteFieldValueType = null;
        private Type PendingChangesType = null;
        private Type WorkspaceType = null;
        private Type recurseType = null;
        private Type wiAssociateType = null;
        private Type PolicyOverrideType = null;

        /// <summary>
        /// Each assembly is loaded at most once per instance. The load methods skip loading while
        /// the field is non-null, so a later InitializeURI reuses assemblies that are already
        /// loaded, whatever version it detects.
        /// </summary>
        private Assembly teamFoundationCommonAssembly = null;
        private Assembly teamFoundationClientAssembly = null;
        private Assembly teamFoundationVersionControlAssembly = null;
        private Assembly teamFoundationWorkItemTrackingAssembly = null;


        #endregion


        #region LoadAssemblies
        // This is the main routine used to load all of the necessary
        // assemblies for the Team Foundation Server in order to create
        // dynamic variables.
        // Dynamic variables are required since we are using reflection to
        // be compatible with the installed Team Explorer version.
        // When this code is loaded into the actual system, the
        // system must also have Team Explorer installed.

        void loadTeamFoundationCommonAssembly(string assemblyString = "")
        {
            // An empty argument selects the default template. A non-empty one goes to loadAssembly
            // as given and is still formatted with teamFoundationVersion. A failed load leaves the
            // field null, so the next call tries again.
            if (teamFoundationCommonAssembly == null)
            {
                if (assemblyString.Length == 0)
                {
                    // set up the library
                    assemblyString = TeamFoundationCommonLib;
                }
                // create an instance of the teamFoundationCommonAssembly
                teamFoundationCommonAssembly = loadAssembly(assemblyString);
            }
        }
        void loadTeamFoundationClientAssembly(string assemblyString = "")
        {
            // Same caching and default-template rule, for the client library. That library
            // supplies TfsTeamProjectCollection and its GetService overloads.
            if (teamFoundationClientAssembly == null)
            {
                if (assemblyString.Length == 0)
                {
                    // set up the library
                    assemblyString = TeamFoundationClientLib;
                }
                // create an instance of the teamFoundationClientAssembly
                teamFoundationClientAssembly = loadAssembly(assemblyString);
            }
        }
        void loadTeamFoundationVersionControlAssembly(string assemblyString = "")
        {
            // Same caching rule, for the version control library. All of the cached check-in types
            // come from this assembly.
            if (teamFoundationVersionControlAssembly == null)
            {
                if (assemblyString.Length == 0)
                {
                    // set up the library
                    assemblyString = TeamFoundationVersionControlLib;
                }
                // create an instance of the teamFoundationVersionControlAssembly
                teamFoundationVersionControlAssembly = loadAssembly(assemblyString);
            }
        }
        void loadTeamFoundationWorkItemTrackingAssembly(string assemblyString = "")
        {
            // Same caching rule, for the work item tracking library. That library supplies
            // WorkItemStore, CoreField and ExternalLink.
            if (teamFoundationWorkItemTrackingAssembly == null)
            {
                if (assemblyString.Length == 0)
                {
                    // set up the library
                    assemblyString = TeamFoundationWorkItemTrackingClientLib;
                }
                // create an instance of the teamFoundationWorkItemTrackingAssembly
                teamFoundationWorkItemTrackingAssembly = loadAssembly(assemblyString);
            }
        }
        /// <summary>
        /// Attempts all four loads before checking any of them, so lastError collects every failed
        /// load and not just the first. Returns true only when all four are present. The names are
        /// formatted with teamFoundationVersion, so ValidateInstall must run first.
        /// </summary>
        bool loadTFSAssemblies()
        {
            // Cleared so that loadAssembly's Length check works and the final message lists only
            // this round's load errors.
            lastError = "";
            bool loadSuccess = false;

            // Load client Assembly
            loadTeamFoundationClientAssembly();
            // Load Common Assembly
            loadTeamFoundationCommonAssembly();
            // Load Version Control Assembly
            loadTeamFoundationVersionControlAssembly();
            // Load Work Item Tracking Assembly
            loadTeamFoundationWorkItemTrackingAssembly();

            // Type lookups happen only when all four loads succeed. Assembly.GetType returns null
            // rather than throwing when a name is absent.
            if ((teamFoundationClientAssembly != null) && (teamFoundationCommonAssembly != null) && (teamFoundationVersionControlAssembly != null) && (teamFoundationWorkItemTrackingAssembly != null))
            {
                // all successful - we can continue
                loadSuccess = true;

                // Load TFS Version Control Client Assembly 
                WorkItemCheckinInfoType = teamFoundationVersionControlAssembly.GetType("Microsoft.TeamFoundation.VersionControl.Client.WorkItemCheckinInfo");
                CheckInNoteType = teamFoundationVersionControlAssembly.GetType("Microsoft.TeamFoundation.VersionControl.Client.CheckinNote");
                CheckInNoteFieldValueType = teamFoundationVersionControlAssembly.GetType("Microsoft.TeamFoundation.VersionControl.Client.CheckinNoteFieldValue");
                PendingChangesType = teamFoundationVersionControlAssembly.GetType("Microsoft.TeamFoundation.VersionControl.Client.PendingChange");
                WorkspaceType = teamFoundationVersionControlAssembly.GetType("Microsoft.TeamFoundation.VersionControl.Client.Workspace");
                recurseType = teamFoundationVersionControlAssembly.GetType("Microsoft.TeamFoundation.VersionControl.Client.RecursionType");
                wiAssociateType = teamFoundationVersionControlAssembly.GetType("Microsoft.TeamFoundation.VersionControl.Client.WorkItemCheckinAction");
                PolicyOverrideType = teamFoundationVersionControlAssembly.GetType("Microsoft.TeamFoundation.VersionControl.Client.PolicyOverrideInfo");
            }
            else
            {
                // fail
                lastError = "Failed to load TFS Assemblies : " + lastError;
            }

            return loadSuccess;
        }
        #endregion LoadAssemblies



        #region Private Methods
        /// <summary>
        /// Returns the loaded assembly or null. A load exception is not rethrown; it is appended to
        /// lastError together with the fully formatted name, so the message shows which version was
        /// requested.
        /// </summary>
        private Assembly loadAssembly(String assemblyString)
        {
            Assembly assemblyInstance;

            // Load Assembly using specifed assembly string
            if (assemblyString.Length != 0)
            {
                // string library
                try
                {
                    // Load the assembly for the detected version
                    assemblyInstance = Assembly.Load(string.Format(assemblyString, teamFoundationVersion));
                }
                catch (Exception loadException)
                {
                    // something bad happened
                    if (lastError.Length != 0)
                    {
                        // The separator keeps several failures readable in one string while
                        // loadTFSAssemblies tries all four assemblies.
                        lastError += " : ";
                    }
                    lastError += "Error loading assembly: " + string.Format(assemblyString, teamFoundationVersion) + " : " + loadException.Message;
                    assemblyInstance = null;
                }
            }
            else
            {
                // nothing to do!
                lastError = "Assembly name not set";
                // An empty template replaces lastError instead of appending to it.
                return null;
            }

            return assemblyInstance;
        }
        private void ValidateInstall()
        {
            // what version of software do we have installed?

            teamFoundationInstallPath = null;
            // The path is reset on every call so a repeated InitializeURI does not reuse the
            // previous probe's result. The default version is overwritten only when a key is
            // found.
            teamFoundationVersion = "13.0.0.0"; // default

            // 64-bit operatiing systems
            if (Environment.Is64BitOperatingSystem)
            {
                // On a 64-bit OS the Wow6432Node path is read, which is the 32-bit view of HKLM
                // where these keys are looked up.
                teamFoundationInstallPath = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\VisualStudio\13.0\", "InstallDir", null);
                // Each later probe runs only while the path is still null, so the newest installed
                // version wins.
                if (teamFoundationInstallPath != null)
                    teamFoundationVersion = "13.0.0.0";
                if (teamFoundationInstallPath == null)
                {
                    teamFoundationInstallPath = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\VisualStudio\12.0\", "InstallDir", null);
                    if (teamFoundationInstallPath != null)
                        teamFoundationVersion = "12.0.0.0";
                }
                if (teamFoundationInstallPath == null)
                {
                    teamFoundationInstallPath = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\VisualStudio\11.0\", "InstallDir", null);
                    if (teamFoundationInstallPath != null)
                        teamFoundationVersion = "11.0.0.0";
                }
                if (teamFoundationInstallPath == null)
                {
                    teamFoundationInstallPath = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Microsoft\VisualStudio\10.0\", "InstallDir", null);
                    if (teamFoundationInstallPath != null)
                        teamFoundationVersion = "10.0.0.0";
                }
            }
            else
            {
                // 32 bit systems
                teamFoundationInstallPath = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\VisualStudio\13.0\", "InstallDir", null);
                // Same newest-first order as the 64-bit branch, but reading the native registry
                // path.
                if (teamFoundationInstallPath != null)
                    teamFoundationVersion = "13.0.0.0";
                if (teamFoundationInstallPath == null)
                {
                    teamFoundationInstallPath = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\VisualStudio\12.0\", "InstallDir", null);
                    if (teamFoundationInstallPath != null)
                        teamFoundationVersion = "12.0.0.0";
                }
                if (teamFoundationInstallPath == null)
                {
                    teamFoundationInstallPath = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\VisualStudio\11.0\", "InstallDir", null);
                    if (teamFoundationInstallPath != null)
                        teamFoundationVersion = "11.0.0.0";
                }
                if (teamFoundationInstallPath == null)
                {
                    teamFoundationInstallPath = (string)Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\VisualStudio\10.0\", "InstallDir", null);
                    if (teamFoundationInstallPath != null)
                        teamFoundationVersion = "10.0.0.0";
                }
            }
            // teamFoundationVersion was defaulted above, so in practice only a null install
            // path gets this message appended, on either branch.
            if (teamFoundationVersion == null || teamFoundationInstallPath == null)
            {
                if (lastError.Length != 0)
                {
                    lastError += " : ";
                }
                // Appended rather than assigned. InitializeURI then adds its own generic failure
                // text after it.
                lastError += "Team Explorer or Visual Studio (2011 or 2012) version not found. Check the Visual Studio installation. : ";
            }
        }
        // Dependant upon loaded assemblies and TFS, when a specific target method is not found,
        // just skip the method and continue on with the next. 

        private dynamic InstanceOfTfsTeamProjectCollection()
        {
            // we have a Microsoft.TeamFoundation.Client assembly
            // we obtained a URI for the Team Foundation server
            // Build dynamic version of -> tfs = new TfsTeamProjectCollection(tfsConnectionURI);
            Type tfsTeamProjectCollection;
            // Activator.CreateInstance picks the TfsTeamProjectCollection constructor that accepts
            // the Uri. If the assembly or URI is missing, nothing is built and the current tfs
            // field is returned, which is null on a first initialization. A constructor failure
            // replaces lastError and yields null.
            try
            {
                if ((teamFoundationClientAssembly != null) && (tfsConnectionURI != null))
                {
                    tfsTeamProjectCollection = teamFoundationClientAssembly.GetType("Microsoft.TeamFoundation.Client.TfsTeamProjectCollection");
                    tfs = Activator.CreateInstance(tfsTeamProjectCollection, tfsConnectionURI);
                }
                return tfs;
            }
            catch (Exception instanceException)
            {
                lastError = "Failed to create Team Project Collection instance. : " + instanceException.Message;
                return null;
            }
        }
        private dynamic InstanceOfWorkItemStore()
        {
            // we have Team Project Collection 
            // we obtained a URI for the Team Foundation server
            // Build dynamic version of -> workItemStore = new WorkItemStore(tfsConnectionURI.AbsoluteUri);
            Type workItemStoreType;
            try
            {
                // Gated on tfs even though only the URI string is passed. The store is therefore
                // built only after the collection exists, and InitializeURI calls the factories in
                // that order.
                if ((teamFoundationWorkItemTrackingAssembly != null) && (tfs != null))
                {
                    workItemStoreType = teamFoundationWorkItemTrackingAssembly.GetType("Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItemStore");
                    workItemStore = Activator.CreateInstance(workItemStoreType, tfsConnectionURI.AbsoluteUri);
                }
                return workItemStore;
            }
            catch (Exception instanceException)
            {
                lastError = "Failed to create Work Item Store instance. : " + instanceException.Message;
                return null;
            }
        }
        /// <summary>
        /// Calls the collection's GetService with the VersionControlServer type. The overload is
        /// found by scanning the collection's methods for a parameter type rather than by a fixed
        /// signature, because the loaded client version decides which overloads exist.
        /// </summary>
        private dynamic InstanceOfVersionControlServer()
        {
            // we have created Team Project Collection and Work Item Store information
            // we have a Microsoft.TeamFoundation.VersionControl.Client assembly
            // we obtained a URI for the team foundation server
            // Build dynamic version of -> versionControlServer = (VersionControlServer)tfs.GetService(typeof(VersionControlServer));
            bool foundMethod = false;
            Type versionControlServerType = null;
            Type tfsTeamProjectCollection = null;
            MethodInfo getServiceMethod = null;
            string parameterTypeValue;
            object[] args;

            try
            {
                if ((teamFoundationVersionControlAssembly != null) && (tfs != null))
                {
                    // versionControlServerType = Microsoft.TeamFoundation.VersionControl
                    versionControlServerType = teamFoundationVersionControlAssembly.GetType("Microsoft.TeamFoundation.VersionControl.Client.VersionControlServer");

                    // tfsTeamProjectCollection = TfsTeamProjectCollection
                    tfsTeamProjectCollection = teamFoundationClientAssembly.GetType("Microsoft.TeamFoundation.Client.TfsTeamProjectCollection");

                    // find the getService method from the Team Project Collection that takes a type as a parameter
                    // because we are loading assemblies dynamically, we may have different versions
                    // with different templates - we need to find the target one!
                    foreach (MethodInfo targetMethod in tfsTeamProjectCollection.GetMethods())
                    {
                        // Overloads with no parameters are passed over by the inner loop. The
                        // first overload with any parameter whose type is named "Type" is chosen,
                        // and the outer break ends the scan there.
                        if (targetMethod.Name == "GetService")
                        {
                            foreach (ParameterInfo parameter in targetMethod.GetParameters())
                            {
                                parameterTypeValue = parameter.ParameterType.Name;
                                if (parameterTypeValue == "Type")
                                {
                                    foundMethod = true;
                                    getServiceMethod = targetMethod;
                                    break;
                                }
                            }
                        }
                        if (foundMethod)
                        {
                            break;
                        }
                    }

                    // If no overload matched, versionControlServer keeps its current value and no
                    // error text is set here. InitializeURI then reports only its generic failure.
                    if (foundMethod)
                    {
                        // we have the method we need - execute it!
                        args = new object[] { versionControlServerType };
                        // Invoke returns object. It is stored in the dynamic field so that later
                        // calls such as GetWorkspace and GetChangeset bind at run time.
                        versionControlServer = getServiceMethod.Invoke(tfs, args);
                    }
                }
                return versionControlServer;
            }
            catch (Exception instanceException)
            {
                lastError = "Failed to create Version Control Server instance. : " + instanceException.Message;
                return null;
            }
        }
        #endregion


        #region Public Methods
        /// <summary>
        /// Sets connectionURI to empty so ConnectionURI does not return null. lastError stays null
        /// until some method sets it.
        /// </summary>
        public TFSWorkItem()
        {
            // default constructor
            connectionURI = "";
            urlInitialized = false;
        }
        public bool URLInitialized()
        {
            return urlInitialized;
        }
        /// <summary>
        /// Checks in the pending changes under the comma-separated FileNames in the named
        /// workspace, attaching a note built from Name=Value pairs and associating the
        /// comma-separated WorkItemIDs. Returns the new changeset id, or -1 when the CheckIn call
        /// throws. Returns 0 when InitializeURI has not succeeded, when no workspace is found, when
        /// nothing is pending, or when no matching CheckIn overload exists.
        /// </summary>
        public int CheckInRevisionWithWorkItems(string FileNames, string WorkSpaceName, string UserName, string Comment, string WorkItemIDs, string CheckinNote, string PolicyOverrideInfo)
        {
            int changesetId = 0;
            int i = 0;

            if (tfs != null && versionControlServer != null)
            {
                // A blank user falls back to versionControlServer.AuthorizedUser. The same name is
                // used to look up the workspace and is passed to CheckIn.
                if (String.IsNullOrWhiteSpace(UserName))
                {
                    UserName = versionControlServer.AuthorizedUser;
                }
                var ws = versionControlServer.GetWorkspace(WorkSpaceName, UserName);
                dynamic pendingChanges = null;
                dynamic checkinNote = null;

                if (ws != null)
                {
                    dynamic policyOverrideInfo = null;

                    // Each comma-separated path is queried with Full recursion, so a folder path
                    // includes the pending changes beneath it. A single path cannot contain a
                    // comma.
                    string[] cwFiles = FileNames.Split(',');
                    dynamic recurseOption = Enum.Parse(recurseType, "Full");
                    dynamic defaultCheckinAction = Enum.Parse(wiAssociateType, "Associate");
                    bool NonBatched = false;
                    pendingChanges = ws.GetPendingChanges(cwFiles, recurseOption, NonBatched);

                    // Length is read through dynamic binding on the returned array. With nothing
                    // pending, changesetId stays 0 and no error text is set.
                    if (pendingChanges != null && pendingChanges.Length > 0)
                    {
                        // we have items to check in - let's prepare a note if we have one
                        string cwCheckinNote = CheckinNote;
                        // A null or empty note is replaced by a single default Name=Value pair, so
                        // a CheckinNote is always built.
                        if (String.IsNullOrEmpty(cwCheckinNote))
                        {
                            // no note set - default it
                            cwCheckinNote = "Note=Checked in from Toad";
                        }
                        // build a check-in note from Name=Value pairs
                        string[] cwCheckinItems = cwCheckinNote.Split(',');
                        // One slot is created per comma-separated item. A slot is filled only when
                        // stripping double quotes leaves exactly one '='. Example: A=1,"B"="2",C
                        // gives three slots holding (A,1), (B,2) and null, because C splits into
                        // one token while i still advances.
                        int slotCount = Math.Max(1, cwCheckinItems.Length);
                        Array noteFieldValues = Array.CreateInstance(CheckInNoteFieldValueType, slotCount);
                        if (cwCheckinItems.Length > 0)
                        {
                            i = 0;
                            foreach (string itemString in cwCheckinItems)
                            {
                                string s = itemString.Replace("\"", "");
                                string[] tokens = s.Split('=');
                                if (tokens.Length == 2)
                                {
                                    // The two tokens become the constructor arguments, name first
                                    // and value second.
                                    dynamic cnfv = Activator.CreateInstance(CheckInNoteFieldValueType, (object[])tokens);
                                    noteFieldValues.SetValue(cnfv, i);
                                }
                                i++;
                            }
                            // The whole field-value array is passed as the single constructor
                            // argument of CheckinNote.
                            checkinNote = Activator.CreateInstance(CheckInNoteType, new object[] { noteFieldValues });
                        }

                        // Empty entries are skipped, so an empty string checks in with no work
                        // items. int.Parse throws on a non-numeric entry, and a null WorkItemIDs
                        // throws as well. Nothing in this method catches these exceptions, so they
                        // reach the caller.
                        int[] workItemIDs = Array.ConvertAll<string, int>(WorkItemIDs.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), new Converter<string, int>(int.Parse));
                        // At least one slot is allocated, even when there are no IDs. i advances
                        // only for work items the store returns, so found items are packed at the
                        // front. Example: "12,,34" parses to [12, 34]; if the store returns null
                        // for 12, slot 0 holds item 34 and slot 1 stays null.
                        slotCount = Math.Max(1, workItemIDs.Length);
                        Array workItemInfo = Array.CreateInstance(WorkItemCheckinInfoType, slotCount);
                        i = 0;
                        foreach (int wiID in workItemIDs)
                        {
                            var workItemInstance = workItemStore.GetWorkItem(wiID);
                            if (workItemInstance != null)
                            {
                                // Each work item is paired with the Associate value parsed from
                                // WorkItemCheckinAction.
                                object[] args = new object[] { workItemInstance, defaultCheckinAction };
                                dynamic wiInstance = Activator.CreateInstance(WorkItemCheckinInfoType, args);
                                workItemInfo.SetValue(wiInstance, i);
                                i++;
                            }
                        }
                        // Created only so that GetType yields the PendingChange[] type for the
                        // overload lookup. The pendingChanges returned by the workspace are what
                        // is actually passed.
                        Array pendingChangesArray = Array.CreateInstance(PendingChangesType, 1);
                        // workspace.CheckIn(pendingChanges, UserName, Comment, checkinNote, workItemInfo, policyOverrideInfo);
                        MethodInfo checkInMethod = WorkspaceType.GetMethod("CheckIn", new Type[] { pendingChangesArray.GetType(), typeof(string), typeof(string), CheckInNoteType, workItemInfo.GetType(), PolicyOverrideType });
                        if (checkInMethod != null)
                        {
                            try
                            {
                                // The argument order must match the Type array used in the lookup
                                // above.
                                object[] args = new object[] { pendingChanges, UserName, Comment, checkinNote, workItemInfo, policyOverrideInfo };
                                object result = checkInMethod.Invoke((object)ws, args);
                                // CheckIn returns the new changeset number as a boxed int, which
                                // is unboxed here.
                                changesetId = (int)result;
                            }
                            catch (Exception ex)
                            {
                                lastError = "Error checking in changeset with workitems in TFSWorkitemLink.dll : " + ex.Message;
                                return -1;
                            }
                        }
                        else
                        {
                            lastError = "Error getting Checkin method for Workspace in TFSWorkitemLink.dll";
                        }
                    }
                }
                else
                {
                    lastError = "There are no pending changes to check in";
                    return 0;
                }
            }
            return changesetId;
        }
        /// <summary>
        /// Adds a "Fixed in Changeset" external link from the work item to the changeset's artifact
        /// URI and saves it with a history entry. Returns 1 when the link is added, WorkItemID when
        /// it already exists, and -1 when the work item or changeset is missing or any exception is
        /// thrown. lastError is set on every result except 1.
        /// </summary>
        public int LinkWorkItemToChangeset(int WorkItemID, int ChangeSetID, bool Resolve, string Comment)
        {
            try
            {
                dynamic workItemStoreInstance = this.workItemStore; // WorkItemStore
                dynamic workItem = workItemStoreInstance.GetWorkItem(WorkItemID);
                if (workItem != null)
                {
                    dynamic versionControlServerInstance = this.versionControlServer; // VersionControlServer
                    dynamic changeSet = versionControlServerInstance.GetChangeset(ChangeSetID, true, true);
                    if (changeSet != null)
                    {
                        Type artifactLinkIds = this.teamFoundationCommonAssembly.GetType("Microsoft.TeamFoundation.ArtifactLinkIds");
                        FieldInfo changeSetLinkId = artifactLinkIds.GetField("Changeset");

                        // The link type is taken by name from the store's registered link types,
                        // so the link uses the type the server has registered.
                        dynamic changesetLinkType = workItemStoreInstance.RegisteredLinkTypes["Fixed in Changeset"];

                        Type externalLinkType = this.teamFoundationWorkItemTrackingAssembly.GetType("Microsoft.TeamFoundation.WorkItemTracking.Client.ExternalLink");
                        // ExternalLink is built from that link type and the changeset's
                        // ArtifactUri, which identifies the changeset to work item tracking.
                        object[] args = { changesetLinkType, changeSet.ArtifactUri.AbsoluteUri };
                        dynamic externalChangeSetLink = Activator.CreateInstance(externalLinkType, args);
                        if (externalChangeSetLink != null)
                        {
                            dynamic fixedInChangesetType = workItemStoreInstance.RegisteredLinkTypes["Fixed in Changeset"];
                            dynamic linkedChangeSet = versionControlServerInstance.GetChangeset(ChangeSetID);

                            // If the item's links already contain this link, WorkItemID is
                            // returned instead of adding a duplicate.
                            if (!workItem.Links.Contains(externalChangeSetLink))
                            {
                                workItem.Links.Add(externalChangeSetLink);
                                // Link is added, so update the work item
                                workItem.History = "Automatically associated with changeset " + ChangeSetID;
                                // History is assigned before Save, so the new link and its note
                                // are stored by the same save.
                                workItem.Save();
                                return 1;
                            }
                            else
                            {
                                lastError = "Changeset " + ChangeSetID + " is already associated with WorkItem " + WorkItemID;
                                // Returning WorkItemID rather than -1 lets callers tell "already
                                // linked" apart from a failure.
                                return WorkItemID;
                            }
                        }
                        else
                        {
                            lastError = "Failed to add work item link for changeset";
                            return -1;
                        }
                    }
                    else
                    {
                        lastError = "ChangeSet " + ChangeSetID + " does not exist.";
                        return -1;
                    }
                }
                else
                {
                    lastError = "WorkItem " + WorkItemID + " does not exist.";
                    return -1;
                }
            }
            catch (Exception ex)
            {
                // Also catches binding failures from calls on the store or server while those
                // fields are still null, so an uninitialized instance returns -1.
                lastError = string.Format("Error linking Work Item Id: {0} to Changeset Id: {1} in TFSWorkitemLink.dll : {2}", WorkItemID, ChangeSetID, ex.Message);
                return -1;
            }
        }
        /// <summary>
        /// Runs the stored query QueryName of Folder ("Team Queries" when empty) in each project of
        /// the '|'-separated TeamProject, with @project standing for that project, and returns all
        /// rows in GetWorkItems' format. A failure returns the error text and sets lastError.
        /// </summary>
        public string GetWorkItems(string TeamProject, string Folder, string QueryName)
        {
            // Projects are processed in order and each project's rows are appended to the result.
            // Empty segments are dropped, so "A||B" runs for A and B. An error in any project
            // discards the rows collected so far and returns only the error text.
            string returnValue = "";
            dynamic workItemStoreInstance = this.workItemStore;
            string[] projects = TeamProject.Split(new Char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (String project in projects)
            {
                if (workItemStoreInstance != null)
                {
                    // Folder is replaced on the first pass and stays "Team Queries" for the later
                    // projects.
                    if (Folder.Equals("")) Folder = "Team Queries";
                    string rows;
                    try
                    {
                        dynamic queryDefinition = workItemStoreInstance.Projects[project].QueryHierarchy[Folder][QueryName];
                        string queryText = queryDefinition.QueryText;
                        // Quotes the project name for WIQL by doubling single quotes. For example,
                        // Q'1 becomes 'Q''1' wherever @project appears in the stored query.
                        rows = QueryWorkItems(queryText.Replace("@project", "'" + project.Replace("'", "''") + "'"));
                    }
                    catch (Exception ex)
                    {
                        returnValue = "Error retrieving work item list";
                        lastError = returnValue + " : " + ex.Message;
                        return returnValue;
                    }
                    // A comma is added only between two non-empty parts, so a project whose query
                    // returns no rows adds nothing.
                    if (rows.Length > 0 && returnValue.Length > 0)
                    {
                        returnValue = returnValue + ",";
                    }
                    returnValue = returnValue + rows;
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Builds WIQL that excludes Closed items, ANDs each comma-separated Filter entry onto the
        /// WHERE clause and sorts by ID. Example: State='Active',System.WorkItemType='Bug' gives
        /// "... where not (State = 'Closed') and State='Active' and System.WorkItemType='Bug' Order
        /// by ID". Entries are inserted verbatim, so a single condition cannot contain a comma.
        /// </summary>
        public string GetWorkItems(string Filter)
        {
            string sFilter = "Select ID, Title, System.TeamProject, System.AssignedTo, System.WorkItemType from WorkItem where not (State = 'Closed')";
            if (!String.IsNullOrWhiteSpace(Filter))
            {
                string[] FilterCondition = Filter.Split(',');
                foreach (string condition in FilterCondition)
                {
                    sFilter = sFilter + " and " + condition;
                }
            }

            sFilter = sFilter + " Order by ID";

            return QueryWorkItems(sFilter);
        }
        /// <summary>
        /// Runs the WIQL on the work item store and returns its rows in GetWorkItems' format.
        /// </summary>
        private string QueryWorkItems(string sFilter)
        {
            string returnValue = "";

            // Query(string) is found by exact signature and invoked on the shared workItemStore.
            // This happens before the try, so a query that fails to parse or run throws to the
            // caller instead of returning error text.
            Type workItemStoreType = teamFoundationWorkItemTrackingAssembly.GetType("Microsoft.TeamFoundation.WorkItemTracking.Client.WorkItemStore");
            Type coreFieldType = teamFoundationWorkItemTrackingAssembly.GetType("Microsoft.TeamFoundation.WorkItemTracking.Client.CoreField");
            MethodInfo queryMethod = workItemStoreType.GetMethod("Query", new Type[] { typeof(String) });
            object[] queryArgs = new object[] { sFilter };
            System.Collections.IEnumerable items = (System.Collections.IEnumerable)queryMethod.Invoke((object)workItemStore, queryArgs);

            // Each item's Fields collection is indexed with CoreField enum values, so the six
            // columns are read by field identity and not by the select list of the query.
            dynamic CoreFieldIdValue = Enum.Parse(coreFieldType, "Id");
            dynamic CoreFieldTitleValue = Enum.Parse(coreFieldType, "Title");
            dynamic CoreFieldProjectValue = Enum.Parse(coreFieldType, "TeamProject");
            dynamic CoreFieldWorkItemTypeValue = Enum.Parse(coreFieldType, "WorkItemType");
            dynamic CoreFieldStateValue = Enum.Parse(coreFieldType, "State");
            dynamic CoreFieldAssignedToValue = Enum.Parse(coreFieldType, "AssignedTo");

            try
            {
                foreach (dynamic item in items)
                {
                    if (returnValue.Length > 0)
                    {
                        returnValue = returnValue + ",";
                    }
                    // Each row is six values joined by tabs and wrapped in double quotes, and rows
                    // are separated by commas. Example: two items give "7<tab>Fix
                    // login<tab>Proj<tab>Bug<tab>Active<tab>","9<tab>...". Values are not escaped,
                    // so a tab or quote inside a title reaches the caller as it is.
                    returnValue = returnValue + "\"" + item.Fields[CoreFieldIdValue].Value + "\t"
                                 + item.Fields[CoreFieldTitleValue].Value + "\t"
                                 + item.Fields[CoreFieldProjectValue].Value + "\t"
                                 + item.Fields[CoreFieldWorkItemTypeValue].Value + "\t"
                                 + item.Fields[CoreFieldStateValue].Value + "\t"
                                 + item.Fields[CoreFieldAssignedToValue].Value + "\"";
                }
                return returnValue;
            }
            catch (Exception ex)
            {
                // An error while enumerating returns this text in place of the rows gathered so
                // far.
                returnValue = "Error retrieving work item list";
                lastError = returnValue + " : " + ex.Message;
                return returnValue;
            }
        }
        public string GetWorkItems(string TeamProject, bool AllUsers)
        {
            string filter = "";
            // A null TeamProject throws here, because Length is read directly.
            if (TeamProject.Length != 0 && TeamProject != "*")
            {
                // select project
                filter = "(System.TeamProject='" + TeamProject.Replace("'", "''") + "')";
            }
            if (AllUsers == false)
            {
                // add conditinal operatior AND if not first entry
                if (filter.Length > 0)
                {
                    // The conditions are joined with " and " inside one string rather than with a
                    // comma, so GetWorkItems(Filter) keeps them as one condition.
                    filter = filter + " and ";
                }
                // filter on user name
                filter = filter + "(System.AssignedTo=@me)";
            }
            // now get the work items
            return GetWorkItems(filter);
        }
        /// <summary>
        /// Returns the text from the most recent failing call. Only InitializeURI and
        /// loadTFSAssemblies clear it, so after later successes it can still describe an older
        /// error.
        /// </summary>
        public string LastError()
        {
            return lastError;
        }
        public string ConnectionURI()
        {
            return connectionURI;
        }
        /// <summary>
        /// Connects to the server at URI and must succeed before the other methods are used. The
        /// steps run in a fixed order: ValidateInstall sets the version that loadTFSAssemblies
        /// formats into assembly names, and the project collection must exist before the work item
        /// store and version control server can be built. Returns 1 on success. Otherwise it
        /// returns -1, with each step's errors in lastError followed by a generic message.
        /// </summary>
        public int InitializeURI(string URI)
        {
            // Reset first, because ValidateInstall reads lastError's Length and appends to it.
            lastError = "";
            bool success = false;

            try
            {
                ValidateInstall();

                // The version always has a default, so this check depends only on whether a
                // registry key was found.
                success = (teamFoundationInstallPath != null) && (teamFoundationVersion != null);

                if (success)
                {
                    // success
                    success = loadTFSAssemblies();
                }

                if (success)
                {
                    // success - instantiate TFS objects
                    tfsConnectionURI = new Uri(URI);
                    // Each factory assigns its own field as well as returning a value. If the
                    // collection is null, the next two factories skip creation because their
                    // guards test tfs.
                    tfs = InstanceOfTfsTeamProjectCollection();
                    workItemStore = InstanceOfWorkItemStore();
                    versionControlServer = InstanceOfVersionControlServer();

                    // All four objects must be non-null. new Uri throws on a malformed string, and
                    // the catch turns that into -1 with the exception's message.
                    success = ((tfsConnectionURI != null) && (tfs != null) && (workItemStore != null) && (versionControlServer != null));
                }
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                success = false;
            }

            if (success)
            {
                // connectionURI and urlInitialized change only here, so a failed call keeps the
                // values from an earlier success.
                connectionURI = URI;
                urlInitialized = true;
                return 1;
            }
            else
            {
                if (lastError.Length != 0)
                {
                    lastError += " : ";
                }
                lastError += "Failed to intiatialize Team Foundation Server URL in TFSWorkItemLin.dll";
                return -1;
            }
        }
        public int NewWorkItem()
        {
            return -1;
        }
        /// <summary>
        /// Returns 1 when the changeset's link is removed and saved, WorkItemID when there is no
        /// such link, and -1 when the work item or changeset is missing or any exception is thrown.
        /// </summary>
        public int UnLinkWorkItemFromChangeset(int WorkItemID, int ChangeSetID)
        {
            try
            {
                dynamic workItemStoreInstance = this.workItemStore; // WorkItemStore
                dynamic workItem = workItemStoreInstance.GetWorkItem(WorkItemID);
                if (workItem == null)
                {
                    lastError = "WorkItem " + WorkItemID + " does not exist.";
                    return -1;
                }
                dynamic changeSet = this.versionControlServer.GetChangeset(ChangeSetID, true, true);
                if (changeSet == null)
                {
                    lastError = "ChangeSet " + ChangeSetID + " does not exist.";
                    return -1;
                }
                Type externalLinkType = this.teamFoundationWorkItemTrackingAssembly.GetType("Microsoft.TeamFoundation.WorkItemTracking.Client.ExternalLink");
                // The link is rebuilt from the same link type and artifact URI that
                // LinkWorkItemToChangeset uses, so Contains and Remove match a link that method
                // created.
                object[] args = { workItemStoreInstance.RegisteredLinkTypes["Fixed in Changeset"], changeSet.ArtifactUri.AbsoluteUri };
                dynamic externalChangeSetLink = Activator.CreateInstance(externalLinkType, args);
                if (!workItem.Links.Contains(externalChangeSetLink))
                {
                    lastError = "Changeset " + ChangeSetID + " is not associated with WorkItem " + WorkItemID;
                    return WorkItemID;
                }
                // History is assigned before Save, so the removal and its note are stored by the
                // same save.
                workItem.Links.Remove(externalChangeSetLink);
                // Link is removed, so update the work item
                workItem.History = "Automatically disassociated from changeset " + ChangeSetID;
                workItem.Save();
                return 1;
            }
            catch (Exception ex)
            {
                lastError = string.Format("Error unlinking Work Item Id: {0} from Changeset Id: {1} in TFSWorkitemLink.dll : {2}", WorkItemID, ChangeSetID, ex.Message);
                return -1;
            }
        }
        #endregion
    }
}

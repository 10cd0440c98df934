// Stand-in for the Team Foundation client's VersionControl.Client assembly: workspaces with their
// pending changes, check-ins and changesets, over the collection's data file (see
// Microsoft.TeamFoundation.Common).
using System;
using System.Linq;
using System.Xml.Linq;
using Microsoft.TeamFoundation.Client;
using Microsoft.TeamFoundation.WorkItemTracking.Client;

namespace Microsoft.TeamFoundation.VersionControl.Client
{
    /// <summary>
    /// Each Workspace and PendingChange wraps an element of the shared data document. CheckIn moves
    /// a workspace's pending elements into a new changeset element, adds its note and work item
    /// rows, and links each work item to the changeset and saves it. It then saves the whole
    /// document. A new changeset id is one more than the largest stored, or 1 when none is stored.
    /// </summary>
    public enum RecursionType
    {
        None,
        OneLevel,
        Full
    }

    public enum WorkItemCheckinAction
    {
        None,
        Resolve,
        Associate
    }

    public class VersionControlServer
    {
        internal VersionControlServer(TfsTeamProjectCollection collection)
        {
        }

        public string AuthorizedUser
        {
            get { return (string)CollectionData.Root.Attribute("authorizedUser"); }
        }

        /// <summary>
        /// Null when the user has no workspace of that name.
        /// </summary>
        public Workspace GetWorkspace(string workspaceName, string workspaceOwner)
        {
            XElement element = CollectionData.Root.Elements("workspace").FirstOrDefault(workspace =>
                (string)workspace.Attribute("name") == workspaceName
                && string.Equals((string)workspace.Attribute("owner"), workspaceOwner, StringComparison.OrdinalIgnoreCase));
            return element == null ? null : new Workspace(element);
        }

        public Changeset GetChangeset(int changesetId)
        {
            return GetChangeset(changesetId, false, false);
        }

        /// <summary>
        /// Null when the collection has no changeset with this id.
        /// </summary>
        public Changeset GetChangeset(int changesetId, bool includeChanges, bool includeDownloadInfo)
        {
            XElement element = CollectionData.Root.Elements("changeset").FirstOrDefault(changeset => (int)changeset.Attribute("id") == changesetId);
            // The returned Changeset holds only its id, whatever includeChanges asks; the client
            // library's changeset also carries its changes, comment, owner and date.
            return element == null ? null : new Changeset(changesetId);
        }
    }

    public class Changeset
    {
        internal Changeset(int changesetId)
        {
            ChangesetId = changesetId;
        }

        public int ChangesetId { get; private set; }

        public Uri ArtifactUri
        {
            get { return new Uri("vstfs:///VersionControl/Changeset/" + ChangesetId); }
        }
    }

    public class PendingChange
    {
        internal PendingChange(XElement element)
        {
            Element = element;
        }

        internal readonly XElement Element;

        public string ServerItem
        {
            get { return (string)Element.Attribute("serverItem"); }
        }

        public string LocalItem
        {
            get { return (string)Element.Attribute("localItem"); }
        }
    }

    public class Workspace
    {
        private readonly XElement m_Element;

        internal Workspace(XElement element)
        {
            m_Element = element;
        }

        /// <summary>
        /// The pending changes at or (with full recursion) below the given server or local paths.
        /// </summary>
        public PendingChange[] GetPendingChanges(string[] items, RecursionType recursion, bool includeDownloadInfo)
        {
            // OneLevel matches here only as None does, the exact path; in the client library it
            // also takes the items directly below the path.
            Func<string, string, bool> under = (path, item) => path != null && (path == item
                || (recursion == RecursionType.Full && path.StartsWith(item.TrimEnd('/') + "/", StringComparison.Ordinal)));
            return m_Element.Elements("pending")
                .Where(pending => items.Any(item => under((string)pending.Attribute("serverItem"), item.Trim())
                                                    || under((string)pending.Attribute("localItem"), item.Trim())))
                .Select(pending => new PendingChange(pending)).ToArray();
        }

        /// <summary>
        /// Records a changeset of the changes with the note and associated work items, links each
        /// work item to it, and returns its id.
        /// </summary>
        public int CheckIn(PendingChange[] changes, string author, string comment, CheckinNote checkinNote,
                           WorkItemCheckinInfo[] workItemChanges, PolicyOverrideInfo policyOverride)
        {
            // Unlike the client library, no check-in policy is evaluated, so policyOverride is
            // ignored, and no file content is read from the local items or stored.
            XElement root = CollectionData.Root;
            int id = root.Elements("changeset").Select(changeset => (int)changeset.Attribute("id")).DefaultIfEmpty(0).Max() + 1;
            XElement changesetElement = new XElement("changeset", new XAttribute("id", id), new XAttribute("owner", author ?? ""),
                new XAttribute("comment", comment ?? ""), new XAttribute("date", DateTime.Now.ToString("s")));
            foreach (PendingChange change in changes)
            {
                changesetElement.Add(new XElement("item", new XAttribute("serverItem", change.ServerItem ?? "")));
                change.Element.Remove();
            }
            if (checkinNote != null)
            {
                foreach (CheckinNoteFieldValue value in checkinNote.Values.Where(value => value != null))
                {
                    changesetElement.Add(new XElement("note", new XAttribute("name", value.Name), new XAttribute("value", value.Value)));
                }
            }
            root.Add(changesetElement);
            foreach (WorkItemCheckinInfo info in (workItemChanges ?? new WorkItemCheckinInfo[0]).Where(info => info != null))
            {
                changesetElement.Add(new XElement("workitem", new XAttribute("id", info.WorkItem.Id), new XAttribute("action", info.CheckinAction)));
                info.WorkItem.Links.Add(new ExternalLink(new RegisteredLinkType(ArtifactLinkIds.Changeset), new Changeset(id).ArtifactUri.AbsoluteUri));
                info.WorkItem.History = "Associated with changeset " + id;
                info.WorkItem.Save();
            }
            CollectionData.Save();
            return id;
        }
    }

    public class WorkItemCheckinInfo
    {
        public WorkItemCheckinInfo(WorkItem workItem, WorkItemCheckinAction checkinAction)
        {
            WorkItem = workItem;
            CheckinAction = checkinAction;
        }

        public WorkItem WorkItem { get; private set; }

        public WorkItemCheckinAction CheckinAction { get; private set; }
    }

    public class CheckinNote
    {
        public CheckinNote(CheckinNoteFieldValue[] values)
        {
            Values = values;
        }

        public CheckinNoteFieldValue[] Values { get; private set; }
    }

    public class CheckinNoteFieldValue
    {
        public CheckinNoteFieldValue(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }

    public class PolicyOverrideInfo
    {
    }
}

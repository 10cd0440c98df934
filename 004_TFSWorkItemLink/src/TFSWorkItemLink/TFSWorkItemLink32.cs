/*
 * Exposes work-item operations to COM clients by forwarding each interface call, arguments and
 * result unchanged, to one TFSWorkItem instance made by the constructor, so every call on an
 * object works against that same instance. Only WorkItemFields is answered locally, from a fixed
 * list. Deriving from MarshalByRefObject lets code in another application domain call the object
 * through a proxy instead of receiving a copy.
 */
using System;

namespace TFSWorkItemLink
{

    [System.Runtime.InteropServices.GuidAttribute("01554AB9-8BE1-404C-AED2-322013CEDEB0")]
    [System.Runtime.InteropServices.ComVisible(true)]

    public class TFSWorkItemLink32 : MarshalByRefObject ,ITFSWorkItemLink32
    {
        /// <summary>
        /// Assigned once in the constructor and never replaced, so every forwarding method below
        /// reaches the same instance.
        /// </summary>
        private TFSWorkItem tfsWorkItem;    
        /// <summary>
        /// Column names in a fixed order, from ID to AssignedTo; WorkItemFields returns this same
        /// array instance rather than a new one.
        /// </summary>
        public readonly string[] workItemFields = new string[] { "ID", "Title", "TeamProject", "WorkItemType", "State", "AssignedTo" };
        /// <summary>
        /// COM activation needs this public parameterless constructor, and it is the only place the
        /// inner instance is created.
        /// </summary>
        public TFSWorkItemLink32()
        {
            tfsWorkItem = new TFSWorkItem();
        }

        public string[] WorkItemFields()
        {
            return workItemFields;
        }


        public bool URLInitialized()
        {
            return tfsWorkItem.URLInitialized();
        }

        public int CheckInRevisionWithWorkItems(string FileNames, string WorkSpaceName, string UserName, string Comment, string WorkItemIDs, string CheckinNote, string PolicyOverrideInfo)
        {
            return tfsWorkItem.CheckInRevisionWithWorkItems(FileNames, WorkSpaceName, UserName, Comment, WorkItemIDs, CheckinNote, PolicyOverrideInfo);
        }
        public int LinkWorkItemToChangeset(int WorkItemID, int ChangeSetID, bool Resolve, string Comment)
        {
            return tfsWorkItem.LinkWorkItemToChangeset(WorkItemID, ChangeSetID, Resolve,Comment);
        }

        public string GetWorkItems(string TeamProject, bool AllUsers)
        {
            return tfsWorkItem.GetWorkItems(TeamProject,AllUsers);
        }

        public string GetWorkItems(string TeamProject, string Folder, string QueryName)
        {            
            return tfsWorkItem.GetWorkItems(TeamProject, Folder, QueryName);
        }

        public string GetWorkItems(string Filter)
        {
            return tfsWorkItem.GetWorkItems(Filter);
        }
        public string LastError()
        {
            return tfsWorkItem.LastError();
        }

        public string ConnectionURI()
        {
            return tfsWorkItem.ConnectionURI();
        }

        public int InitializeURI(string URI)
        {
            return tfsWorkItem.InitializeURI(URI);
        }

        public int NewWorkItem()
        {
            return tfsWorkItem.NewWorkItem();
        }

        public int UnLinkWorkItemFromChangeset(int WorkItemID, int ChangeSetID)
        {
            return tfsWorkItem.UnLinkWorkItemFromChangeset(WorkItemID, ChangeSetID);
        }
    }
}

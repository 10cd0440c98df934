using System;

namespace TFSWorkItemLink
{

    /// <summary>
    /// The fixed GUID is the class identity COM clients register and create by, so changing it
    /// breaks existing callers.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("01554AB9-8BE1-404C-AED2-322013CEDEB0")]
    [System.Runtime.InteropServices.ComVisible(true)]

    public class TFSWorkItemLink32 : MarshalByRefObject ,ITFSWorkItemLink32
    {
        private TFSWorkItem tfsWorkItem;    
        /// <summary>
        /// The array is returned by reference, so a caller that writes into it changes the list
        /// every later caller sees.
        /// </summary>
        public readonly string[] workItemFields = new string[] { "ID", "Title", "TeamProject", "WorkItemType", "State", "AssignedTo" };
        public TFSWorkItemLink32()
        {
            // Each COM instance gets its own TFSWorkItem, so a URI set through one instance is not
            // seen by another.
            tfsWorkItem = new TFSWorkItem();
        }

        public string[] WorkItemFields()
        {
            return workItemFields;
        }


        public bool URLInitialized()
        {
            var result = tfsWorkItem.URLInitialized();           
            return result;
        }

        public int CheckInRevisionWithWorkItems(string FileNames, string WorkSpaceName, string UserName, string Comment, string WorkItemIDs, string CheckinNote, string PolicyOverrideInfo)
        {
            var result = tfsWorkItem.CheckInRevisionWithWorkItems(FileNames, WorkSpaceName, UserName, Comment, WorkItemIDs, CheckinNote, PolicyOverrideInfo);
            return result;
        }
        public int LinkWorkItemToChangeset(int WorkItemID, int ChangeSetID, bool Resolve, string Comment)
        {
            var result = tfsWorkItem.LinkWorkItemToChangeset(WorkItemID, ChangeSetID, Resolve,Comment);
            return result;
        }

        public string GetWorkItems(string TeamProject, bool AllUsers)
        {
            var result = tfsWorkItem.GetWorkItems(TeamProject,AllUsers);
            return result;
        }

        public string GetWorkItems(string TeamProject, string Folder, string QueryName)
        {            
            var result = tfsWorkItem.GetWorkItems(TeamProject, Folder, QueryName);
            return result;
        }

        /// <summary>
        /// The interface names this parameter QueryText; COM binds by position and vtable slot, so
        /// only the order matters.
        /// </summary>
        public string GetWorkItems(string Filter)
        {
            var result = tfsWorkItem.GetWorkItems(Filter);
            return result;
        }
        public string LastError()
        {
            var result = tfsWorkItem.LastError();
            return result;
        }

        public string ConnectionURI()
        {
            var result = tfsWorkItem.ConnectionURI();
            return result;
        }

        public int InitializeURI(string URI)
        {
            var result = tfsWorkItem.InitializeURI(URI);
            return result;
        }

        public int NewWorkItem()
        {
            var result = tfsWorkItem.NewWorkItem();
            return result;
        }

        public int UnLinkWorkItemFromChangeset(int WorkItemID, int ChangeSetID)
        {
            var result = tfsWorkItem.UnLinkWorkItemFromChangeset(WorkItemID, ChangeSetID);
            return result;
        }
    }
}

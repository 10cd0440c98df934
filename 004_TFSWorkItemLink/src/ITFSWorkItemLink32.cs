/// <summary>
/// Declares the COM-visible contract, under a fixed interface GUID, for work-item operations:
/// setting and reading a connection URI, querying work items three ways, creating work items,
/// checking in files with work-item IDs, linking and unlinking changesets, and reading error text.
/// </summary>
[System.Runtime.InteropServices.GuidAttribute("43902877-A173-4BE5-A5B7-08469DDB32A9")]
[System.Runtime.InteropServices.ComVisible(true)]

public interface ITFSWorkItemLink32
{
    bool URLInitialized();
    int CheckInRevisionWithWorkItems(string FileNames, string WorkSpaceName, string UserName, string Comment, string WorkItemIDs, string CheckinNote, string PolicyOverrideInfo);
    int InitializeURI(string URI);
    int LinkWorkItemToChangeset(int WorkItemID, int ChangeSetID, bool Resolve, string Comment);
    int NewWorkItem();
    int UnLinkWorkItemFromChangeset(int WorkItemID, int ChangeSetID);
    string ConnectionURI();
    string GetWorkItems(string TeamProject, bool AllUsers);
    string GetWorkItems(string QueryText);
    string GetWorkItems(string TeamProject, string Folder, string QueryName);
    string LastError();
    string[] WorkItemFields();
}

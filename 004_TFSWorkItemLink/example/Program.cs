// Example of the work item link library: does the COM caller's part, creating TFSWorkItemLink32
// and calling its methods in the order a caller would, printing each answer.
//   mono TFSWorkItemLinkExample.exe <collection URI> <team project> <workspace> <files> <work item ids>
using System;
using TFSWorkItemLink;

internal static class Program
{
    private static void Main(string[] args)
    {
        string uri = args[0], project = args[1], workspace = args[2], files = args[3], workItemIds = args[4];
        ITFSWorkItemLink32 link = new TFSWorkItemLink32();
        Console.WriteLine("InitializeURI: " + link.InitializeURI(uri));
        Console.WriteLine("URLInitialized: " + link.URLInitialized());
        Console.WriteLine("ConnectionURI: " + link.ConnectionURI());
        Console.WriteLine("LastError: " + link.LastError());
        if (!link.URLInitialized())
        {
            // A caller stops here: the other methods need the connection.
            Environment.Exit(1);
        }
        Console.WriteLine("WorkItemFields: " + string.Join(", ", link.WorkItemFields()));
        Console.WriteLine("GetWorkItems(project, mine): " + link.GetWorkItems(project, false));
        Console.WriteLine("GetWorkItems(project, all users): " + link.GetWorkItems(project, true));
        Console.WriteLine("GetWorkItems(every project, all users): " + link.GetWorkItems("*", true));
        Console.WriteLine("GetWorkItems(filter): " + link.GetWorkItems("System.WorkItemType = 'Bug'"));
        Console.WriteLine("GetWorkItems(stored query): " + link.GetWorkItems(project, "", "Active Bugs"));
        int changeset = link.CheckInRevisionWithWorkItems(files, workspace, "", "Checked in by the example", workItemIds, "Code Reviewer=jdoe,Performance Reviewer=", "");
        Console.WriteLine("CheckInRevisionWithWorkItems: " + changeset + " " + link.LastError());
        int workItem = int.Parse(workItemIds.Split(',')[0]);
        Console.WriteLine("UnLinkWorkItemFromChangeset: " + link.UnLinkWorkItemFromChangeset(workItem, changeset) + " " + link.LastError());
        Console.WriteLine("LinkWorkItemToChangeset: " + link.LinkWorkItemToChangeset(workItem, changeset, false, "") + " " + link.LastError());
        Console.WriteLine("LinkWorkItemToChangeset again: " + link.LinkWorkItemToChangeset(workItem, changeset, false, "") + " " + link.LastError());
    }
}

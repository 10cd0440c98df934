// Stand-in for the Team Foundation client's Common assembly, and for the server: the collection's
// data (projects and their stored queries, work items with fields, links and history, workspaces
// with pending changes, changesets) is kept in an XML file that the TFS_STANDIN_DATA environment
// variable names. The user writes it; check-ins, links and history are written back to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

namespace Microsoft.TeamFoundation
{
    public static class ArtifactLinkIds
    {
        public const string Changeset = "Fixed in Changeset";
    }

    /// <summary>
    /// The collection's data file, shared by the stand-in assemblies.
    /// </summary>
    internal static class CollectionData
    {
        private static readonly Dictionary<string, XDocument> Documents = new Dictionary<string, XDocument>();

        public static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("TFS_STANDIN_DATA");
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    throw new InvalidOperationException("TF30063: the collection's data file (TFS_STANDIN_DATA) was not found: " + path);
                }
                return Path.GetFullPath(path);
            }
        }

        public static XElement Root
        {
            get
            {
                lock (Documents)
                {
                    string path = FilePath;
                    XDocument document;
                    if (!Documents.TryGetValue(path, out document))
                    {
                        document = XDocument.Load(path);
                        Documents[path] = document;
                    }
                    return document.Root;
                }
            }
        }

        public static void Save()
        {
            lock (Documents)
            {
                Root.Document.Save(FilePath);
            }
        }
    }
}

// Stand-in for the Team Foundation client's WorkItemTracking.Client assembly: the work item store
// over the collection's data file (see Microsoft.TeamFoundation.Common), with a WIQL evaluator for
// the queries the work item link library builds and stored queries hold.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.TeamFoundation.WorkItemTracking.Client
{
    public enum CoreField
    {
        Id,
        Title,
        TeamProject,
        WorkItemType,
        State,
        AssignedTo
    }

    public class WorkItemStore
    {
        /// <summary>
        /// The URL is ignored and nothing is connected; the client library's constructor connects
        /// to the server at that URL.
        /// </summary>
        public WorkItemStore(string teamFoundationServerUrl)
        {
            RegisteredLinkTypes = new RegisteredLinkTypeCollection();
            Projects = new ProjectCollection();
        }

        public RegisteredLinkTypeCollection RegisteredLinkTypes { get; private set; }

        public ProjectCollection Projects { get; private set; }

        /// <summary>
        /// Null when the collection has no work item with this id.
        /// </summary>
        public WorkItem GetWorkItem(int id)
        {
            XElement element = CollectionData.Root.Elements("workitem").FirstOrDefault(item => (int)item.Attribute("id") == id);
            return element == null ? null : new WorkItem(element);
        }

        public WorkItemCollection Query(string wiql)
        {
            return new WorkItemCollection(Wiql.Run(wiql, CollectionData.Root.Elements("workitem").Select(item => new WorkItem(item)),
                (string)CollectionData.Root.Attribute("authorizedUser")));
        }
    }

    public class WorkItemCollection : IEnumerable
    {
        private readonly List<WorkItem> m_Items;

        internal WorkItemCollection(List<WorkItem> items)
        {
            m_Items = items;
        }

        public int Count
        {
            get { return m_Items.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }
    }

    /// <summary>
    /// A work item of the data file: its fields are the element's attributes (id, title, project,
    /// type, state, assignedTo), its links and history its child elements.
    /// </summary>
    public class WorkItem
    {
        private static readonly Dictionary<CoreField, string> Attributes = new Dictionary<CoreField, string>
        {
            { CoreField.Id, "id" }, { CoreField.Title, "title" }, { CoreField.TeamProject, "project" },
            { CoreField.WorkItemType, "type" }, { CoreField.State, "state" }, { CoreField.AssignedTo, "assignedTo" }
        };

        internal readonly XElement Element;

        internal WorkItem(XElement element)
        {
            Element = element;
            Fields = new FieldCollection(this);
            Links = new LinkCollection(element);
        }

        public int Id
        {
            get { return (int)Element.Attribute("id"); }
        }

        public FieldCollection Fields { get; private set; }

        public LinkCollection Links { get; private set; }

        /// <summary>
        /// The history entry written at the next Save.
        /// </summary>
        public string History { get; set; }

        internal string this[CoreField field]
        {
            get { return (string)Element.Attribute(Attributes[field]) ?? string.Empty; }
        }

        internal static CoreField? FieldNamed(string name)
        {
            name = name.Trim('[', ']');
            if (name.StartsWith("System.", StringComparison.OrdinalIgnoreCase))
            {
                name = name.Substring(7);
            }
            foreach (CoreField field in Enum.GetValues(typeof(CoreField)))
            {
                if (string.Equals(field.ToString(), name, StringComparison.OrdinalIgnoreCase))
                {
                    return field;
                }
            }
            return null;
        }

        /// <summary>
        /// Nothing is validated before writing, whereas the client library's Save throws a
        /// ValidationException for a work item with invalid fields.
        /// </summary>
        public void Save()
        {
            if (!string.IsNullOrEmpty(History))
            {
                Element.Add(new XElement("history", new XAttribute("date", DateTime.Now.ToString("s")), History));
                History = null;
            }
            CollectionData.Save();
        }
    }

    public class FieldCollection
    {
        private readonly WorkItem m_WorkItem;

        internal FieldCollection(WorkItem workItem)
        {
            m_WorkItem = workItem;
        }

        public Field this[CoreField id]
        {
            get { return new Field(id == CoreField.Id ? (object)m_WorkItem.Id : m_WorkItem[id]); }
        }
    }

    public class Field
    {
        internal Field(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    public abstract class Link
    {
    }

    public class ExternalLink : Link
    {
        public ExternalLink(RegisteredLinkType registeredType, string artifactUri)
        {
            ArtifactLinkType = registeredType;
            LinkedArtifactUri = artifactUri;
        }

        public RegisteredLinkType ArtifactLinkType { get; private set; }

        public string LinkedArtifactUri { get; private set; }
    }

    /// <summary>
    /// The work item's links, kept as its link elements; changes are written at Save.
    /// </summary>
    public class LinkCollection
    {
        private readonly XElement m_Owner;

        internal LinkCollection(XElement owner)
        {
            m_Owner = owner;
        }

        private XElement Find(Link link)
        {
            ExternalLink external = (ExternalLink)link;
            return m_Owner.Elements("link").FirstOrDefault(element => (string)element.Attribute("type") == external.ArtifactLinkType.Name
                                                                      && (string)element.Attribute("uri") == external.LinkedArtifactUri);
        }

        public bool Contains(Link link)
        {
            return Find(link) != null;
        }

        public int Add(Link link)
        {
            ExternalLink external = (ExternalLink)link;
            m_Owner.Add(new XElement("link", new XAttribute("type", external.ArtifactLinkType.Name), new XAttribute("uri", external.LinkedArtifactUri)));
            return m_Owner.Elements("link").Count() - 1;
        }

        public void Remove(Link link)
        {
            XElement element = Find(link);
            if (element != null)
            {
                element.Remove();
            }
        }
    }

    public class RegisteredLinkType
    {
        internal RegisteredLinkType(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class RegisteredLinkTypeCollection
    {
        public RegisteredLinkType this[string linkTypeName]
        {
            get { return new RegisteredLinkType(linkTypeName); }
        }
    }

    public class ProjectCollection
    {
        public Project this[string projectName]
        {
            get
            {
                XElement element = CollectionData.Root.Elements("project").FirstOrDefault(project => (string)project.Attribute("name") == projectName);
                if (element == null)
                {
                    throw new ArgumentException("TF26027: the team project does not exist: " + projectName);
                }
                return new Project(element);
            }
        }
    }

    public class Project
    {
        internal Project(XElement element)
        {
            Name = (string)element.Attribute("name");
            QueryHierarchy = new QueryFolder(element);
        }

        public string Name { get; private set; }

        public QueryFolder QueryHierarchy { get; private set; }
    }

    public abstract class QueryItem
    {
        public string Name { get; protected set; }
    }

    /// <summary>
    /// A folder of stored queries; the project's hierarchy holds the folders, a folder element
    /// its query elements.
    /// </summary>
    public class QueryFolder : QueryItem
    {
        private readonly XElement m_Element;

        internal QueryFolder(XElement element)
        {
            m_Element = element;
            Name = (string)element.Attribute("name");
        }

        public QueryItem this[string name]
        {
            get
            {
                XElement child = m_Element.Elements().FirstOrDefault(element => (element.Name == "folder" || element.Name == "query")
                                                                               && (string)element.Attribute("name") == name);
                if (child == null)
                {
                    throw new KeyNotFoundException("No query item named " + name);
                }
                return child.Name == "folder" ? (QueryItem)new QueryFolder(child) : new QueryDefinition(child);
            }
        }
    }

    public class QueryDefinition : QueryItem
    {
        internal QueryDefinition(XElement element)
        {
            Name = (string)element.Attribute("name");
            QueryText = element.Value.Trim();
        }

        public string QueryText { get; private set; }
    }
}

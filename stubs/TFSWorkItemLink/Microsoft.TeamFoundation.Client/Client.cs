// Stand-in for the Team Foundation client's Client assembly: the project collection, whose
// services are made for it on request.
using System;
using System.Reflection;

namespace Microsoft.TeamFoundation.Client
{
    public class TfsTeamProjectCollection
    {
        public TfsTeamProjectCollection(Uri uri)
        {
            Uri = uri;
            // Connecting reads the collection's data.
            if (CollectionData.Root == null)
            {
                throw new InvalidOperationException("TF30063: the collection has no data.");
            }
        }

        public Uri Uri { get; private set; }

        /// <summary>
        /// The service of the given type for this collection (such as the version control server).
        /// </summary>
        public object GetService(Type serviceType)
        {
            return Activator.CreateInstance(serviceType, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { this }, null);
        }
    }
}

/*
 * Keeps loaded policies in the order they were added. GetPolicies returns the live list itself, so
 * callers see later additions and can change it.
 */
using System.Collections.Generic;
using CertifiedVersionEngine.DataModel.HttpApi;

namespace CertifiedVersionEngine.PolicyHandler
{
    public class PolicyDataStore : IPolicyDataStore
    {
        private readonly List<Policy> _policies;

        public PolicyDataStore()
        {
            _policies = new List<Policy>();
        }

        public List<Policy> GetPolicies()
        {
            return _policies;
        }

        public void AddPolicy(Policy policy)
        {
            _policies.Add(policy);
        }
    }
}

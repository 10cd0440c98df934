/*
 * Holds the policies that ComplianceController evaluates, in the order GetPolicies returns them.
 */
using CertifiedVersionEngine.DataModel.HttpApi;
using System.Collections.Generic;

namespace CertifiedVersionEngine.PolicyHandler
{
    public interface IPolicyDataStore
    {
        List<Policy> GetPolicies();
        void AddPolicy(Policy policy);
    }
}

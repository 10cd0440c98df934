// Example of the policy library: reads a policy JSON file, validates it with all its annotations
// and prints each error, or that it is valid.
//   dotnet run --project 001_CertifiedVersionEngineDataModel/example -- <policy.json>
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using CertifiedVersionEngine.DataModel.HttpApi;
using CertifiedVersionEngine.DataModel.Validators;
using Newtonsoft.Json;

var policy = JsonConvert.DeserializeObject<Policy>(File.ReadAllText(args[0]));
var results = new List<ValidationResult>();
if (Validator.TryValidateObject(policy, new ValidationContext(policy), results, true))
{
    Console.WriteLine("valid");
}

void Print(IEnumerable<ValidationResult> validationResults, string indent)
{
    foreach (var result in validationResults)
    {
        Console.WriteLine(indent + result.ErrorMessage);
        if (result is CompositeValidationResult composite)
        {
            Print(composite.Results, indent + "  ");
        }
    }
}

Print(results, "");

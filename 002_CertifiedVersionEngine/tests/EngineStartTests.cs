/*
 * Runs the engine end to end through the CallingProduct program, which is started with dotnet and
 * given an endpoint and an InitializeData file. The child's standard output is the only result:
 * tests look in it for the runtime config line, the HTTP status and parts of the JSON body. Every
 * call also checks that the engine exited with code 0 and that its config file is gone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json;
using Xunit;

namespace CertifiedVersionEngine.Tests
{
    /// <summary>
    /// The engine as the calling product starts it: through the calling-product stand-in, which
    /// holds the session mutex, calls one endpoint over HTTPS and then releases the mutex.
    /// </summary>
    public class EngineStartTests : IDisposable
    {
        private readonly EngineTestEnvironment _environment = new EngineTestEnvironment();

        public void Dispose() => _environment.Dispose();

        private string CallThroughCallingProduct(string endpoint, string defaultPolicyPath)
        {
            var initializeDataFile = Path.Combine(_environment.Folder, "initialize-data.json");
            File.WriteAllText(initializeDataFile, JsonConvert.SerializeObject(_environment.InitializeData(defaultPolicyPath)));
            var startInfo = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true };
            startInfo.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "CallingProduct.dll"));
            startInfo.ArgumentList.Add(endpoint);
            startInfo.ArgumentList.Add(initializeDataFile);
            foreach (KeyValuePair<string, string> setting in _environment.Settings())
            {
                // Configuration keys use ':' and environment variables spell it '__', so the
                // settings are passed as environment variables. For example, Stubs:RegistryFile
                // becomes Stubs__RegistryFile.
                startInfo.Environment[setting.Key.Replace(":", "__")] = setting.Value;
            }
            using var callingProduct = System.Diagnostics.Process.Start(startInfo);
            // Reading all output before waiting keeps the pipe drained. The wait then allows up to
            // two minutes for the calling product to exit.
            var output = callingProduct.StandardOutput.ReadToEnd();
            Assert.True(callingProduct.WaitForExit(120000));
            Assert.Contains("engine exit code: 0; config file left: False", output);
            return output;
        }

        [Fact]
        public void EngineServesWhileTheSessionMutexIsHeldThenExits()
        {
            var output = CallThroughCallingProduct("/ping", null);
            // The line must hold a numeric port, a 40-digit upper-case hex thumbprint and a mutex
            // id made of "cve-" plus 32 lower-case hex digits.
            Assert.Matches("runtime config: {\"webServerPort\":[0-9]+,\"certificateThumbprint\":\"[0-9A-F]{40}\",\"engineMutexId\":\"cve-[0-9a-f]{32}\"}", output);
            Assert.Contains("status: 204", output);
        }

        [Fact]
        public void EngineAnswersOverHttpsWithTheEnumsJsonTexts()
        {
            var output = CallThroughCallingProduct("/dbcompliance?platform=Oracle&version=19.3.0.0", null);
            Assert.Contains("status: 200", output);
            // With no default policy path the no-policy answer comes back, and the enum values
            // appear in the JSON as camel-case texts such as notActionable.
            Assert.Contains("\"message\":\"No valid policy found.\",\"action\":\"notActionable\"", output);

            var policy = _environment.MakeCab(EngineTestEnvironment.ExamplePolicy(), "policy.cab");
            output = CallThroughCallingProduct("/oscompliance", policy);
            Assert.Contains("\"message\":\"Windows 10 22H2 is not supported.\",\"action\":\"block\"", output);

            // A platform the engine lacks gets an error answer; the engine keeps running until released.
            output = CallThroughCallingProduct("/dbcompliance?platform=Foo&version=19.3.0.0", policy);
            Assert.Contains("status: 500", output);
        }
    }
}

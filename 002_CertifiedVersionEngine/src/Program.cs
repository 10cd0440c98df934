/*
 * Starts the engine as an HTTPS web service on the loopback address. Main reads the InitializeData
 * file named by the first argument, picks a free port and makes a fresh certificate, then wires
 * the services through AddEngineServices. It loads the policies once through IProductPolicyClient
 * and then blocks in Run. AddEngineServices is public so tests can build the same object graph
 * without a web host. Depending on the platform, it picks Windows implementations or file-backed
 * ones configured from the Stubs section.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using CertifiedVersionEngine.APIClient;
using CertifiedVersionEngine.Client.UsageData;
using CertifiedVersionEngine.Configuration;
using CertifiedVersionEngine.Credentials;
using CertifiedVersionEngine.FileSystem;
using CertifiedVersionEngine.Models;
using CertifiedVersionEngine.Mutex;
using CertifiedVersionEngine.PolicyHandler;
using CertifiedVersionEngine.Process;
using CertifiedVersionEngine.Runtime;
using CertifiedVersionEngine.Stubs;
using CertifiedVersionEngine.VersionHandler;
using CertifiedVersionEngine.WindowsRegistry;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Serilog;
using Serilog.Events;

namespace CertifiedVersionEngine
{
    /// <summary>
    /// Started by the calling product with the path of its InitializeData JSON file; serves HTTPS on
    /// a free loopback port until the calling product's session mutex goes away.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Microsoft and System sources are raised to Warning, so only the engine's own events
            // are logged at Debug.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .MinimumLevel.Override("Microsoft", LogEventLevel.Warning)
                .MinimumLevel.Override("System", LogEventLevel.Warning)
                .WriteTo.Console()
                .CreateLogger();

            // args[0] is required; if the argument is missing or the file is unreadable, an
            // exception ends the process before any host is built.
            var initializeData = JsonConvert.DeserializeObject<InitializeData>(File.ReadAllText(args[0]));
            // The port and certificate are chosen before the builder exists because the Kestrel
            // listen options and the WebServerConfiguration singleton must share the same values.
            var webServerConfiguration = new WebServerConfiguration { Port = GetFreeLoopbackPort(), Certificate = CreateCertificate() };

            // Setting the content root to the executable's folder makes appsettings files load
            // from there, whatever the working directory is.
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Host.UseSerilog();
            builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, webServerConfiguration.Port,
                listenOptions => listenOptions.UseHttps(webServerConfiguration.Certificate)));

            AddEngineServices(builder.Services, builder.Configuration, initializeData, webServerConfiguration);

            var app = builder.Build();
            app.MapControllers();

            // Policies are loaded before Run, so they are already in place when the first request
            // arrives.
            app.Services.GetRequiredService<IProductPolicyClient>().LoadPolicies(initializeData.InternetAccessRestricted,
                initializeData.DefaultPolicyPath,
                initializeData.UserFilesPath,
                initializeData.ProductId,
                initializeData.ProductVersion);

            app.Run();
        }

        /// <summary>
        /// Wires the engine's classes; the stand-ins for Windows and the vendor are picked only off
        /// Windows.
        /// </summary>
        public static void AddEngineServices(IServiceCollection services, IConfiguration configuration,
            InitializeData initializeData, WebServerConfiguration webServerConfiguration)
        {
            // InitializeData, the runtime configuration and the web server configuration are
            // registered as ready-made instances, so every consumer shares the values read at
            // start.
            services.AddSingleton(initializeData);
            services.AddSingleton(new RuntimeConfiguration(initializeData.SessionId));
            services.AddSingleton(webServerConfiguration);
            // The options are bound once at wiring time from the ProductPolicyClient section.
            services.AddSingleton(configuration.GetSection("ProductPolicyClient").Get<ProductPolicyClientOptions>());
            services.AddSingleton<IServiceStatusMonitor, ServiceStatusMonitor>();
            // A factory is used because the proxy manager needs the credentials handler, which is
            // registered further down depending on the platform. Resolution happens only when the
            // service is requested, so the order of registration does not matter.
            services.AddSingleton<IProxySettingsManager>(provider =>
                new ProxySettingsManager(initializeData.ProxyConfig, provider.GetRequiredService<ICredentialsHandler>()));
            // Requests from the named client "apiClient" go through ApiClientHttpHandler, which
            // takes its proxy settings from the manager. The client is wrapped by the policy that
            // ApiPolicy.GetHttpRetryPolicy builds from the ApiPolicy section.
            services.AddHttpClient("apiClient")
                .ConfigurePrimaryHttpMessageHandler(provider => new ApiClientHttpHandler(provider.GetRequiredService<IProxySettingsManager>()))
                .AddPolicyHandler(ApiPolicy.GetHttpRetryPolicy(configuration.GetSection("ApiPolicy").Get<ApiPolicyOptions>()));
            services.AddSingleton<IApiClient, ApiClient>();
            services.AddSingleton<IPolicyDataStore, PolicyDataStore>();
            // The license model and type come from InitializeData, so they stay fixed for the life
            // of the process.
            services.AddSingleton(new RuleEvaluationSettings(initializeData.LicenseModel, initializeData.LicenseType));
            services.AddSingleton<IRuleEvaluator, RuleEvaluator>();
            services.AddSingleton<IProductPolicyClient, ProductPolicyClient>();
            services.AddSingleton<IProcessClient, ProcessClient>();
            services.AddSingleton<IMutexHandler, MutexHandler>();
            services.AddSingleton<IShutdown, Shutdown>();
            services.AddSingleton<IRuntimeInfo, RuntimeInfo>();
            services.AddSingleton<IVersionEngine, WindowsVersionEngine>();
            services.AddSingleton<IUsageDataService, LoggingUsageDataService>();
            // On Windows the registry, credentials and file-system clients work against the
            // machine itself. On other platforms the same interfaces are served from the files
            // named in the Stubs section.
            if (System.OperatingSystem.IsWindows())
            {
                services.AddSingleton<IOsInfo, OsInfo>();
                services.AddSingleton<IWindowsRegistryClient, WindowsRegistryClient>();
                services.AddSingleton<ICredentialsHandler, WindowsCredentialsHandler>();
                services.AddSingleton<IFileSystemClient, FileSystemClient>();
            }
            else
            {
                var stubs = configuration.GetSection("Stubs");
                services.AddSingleton<IOsInfo, WindowsOsInfo>();
                services.AddSingleton<IWindowsRegistryClient>(new FileRegistryClient(stubs["RegistryFile"]));
                services.AddSingleton<ICredentialsHandler>(new FileCredentialsHandler(stubs["CredentialsFile"]));
                // A factory is needed because the inner FileSystemClient takes the registered
                // IProcessClient. The outer client is also given the trusted-roots file.
                services.AddSingleton<IFileSystemClient>(provider =>
                    new OsslsigncodeFileSystemClient(new FileSystemClient(provider.GetRequiredService<IProcessClient>()), stubs["TrustedRootsFile"]));
            }
            services.AddHostedService<Watchdog>();
            services.AddControllers().AddNewtonsoftJson();
        }

        /// <summary>
        /// Binding to port 0 lets the operating system assign a free port, which is read back
        /// before the listener is released.
        /// </summary>
        private static int GetFreeLoopbackPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// A self-signed certificate for localhost, made at each start; the calling product accepts
        /// it by the thumbprint written to the runtime config file.
        /// </summary>
        private static X509Certificate2 CreateCertificate()
        {
            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var subjectAlternativeNames = new SubjectAlternativeNameBuilder();
            subjectAlternativeNames.AddDnsName("localhost");
            subjectAlternativeNames.AddIpAddress(IPAddress.Loopback);
            request.CertificateExtensions.Add(subjectAlternativeNames.Build());
            // The validity period starts five minutes in the past, so small clock differences do
            // not make the certificate look not yet valid.
            using var certificate = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddMinutes(-5), DateTimeOffset.UtcNow.AddYears(1));
            // Exporting to PKCS#12 and loading it again gives a certificate that carries its own
            // private key, independent of the disposed key and temporary certificate, which
            // Kestrel needs in order to serve HTTPS.
            return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pkcs12), null);
        }
    }
}

/*
 * Runs as a hosted background service that keeps the engine alive only while its triggering
 * application runs. It first takes the engine's named mutex and writes a config file holding the
 * mutex id, web server port and certificate thumbprint. It then polls the triggering application's
 * mutex at a fixed interval. When that application stops holding its mutex, or the host stops, it
 * deletes the config file, releases the engine mutex and exits the process with Ok. A debugger
 * being attached keeps the loop running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CertifiedVersionEngine.Configuration;
using CertifiedVersionEngine.FileSystem;
using CertifiedVersionEngine.Models;
using CertifiedVersionEngine.Mutex;
using Microsoft.Extensions.Hosting;
using Serilog;

namespace CertifiedVersionEngine.Runtime
{
    public class Watchdog : BackgroundService
    {
        private readonly IFileSystemClient _fileSystemClient;
        private readonly IMutexHandler _mutexHandler;
        private readonly IShutdown _shutdown;
        private readonly RuntimeConfiguration _runtimeConfiguration;
        private readonly string _runtimeConfigFilePath;
        private readonly WebServerConfiguration _webServerConfiguration;

        public Watchdog(IFileSystemClient fileSystemClient,
            IMutexHandler mutexHandler,
            IShutdown shutdown,
            InitializeData initializeData, 
            RuntimeConfiguration runtimeConfiguration,
            WebServerConfiguration webServerConfiguration)
        {
            _fileSystemClient = fileSystemClient;
            // The config file is named after the engine mutex id inside the user files directory.
            // For example, path "U" and id "M" give "U/M.config".
            _runtimeConfigFilePath = Path.Combine(initializeData.UserFilesPath, $"{runtimeConfiguration.EngineMutexId}.config");
            _mutexHandler = mutexHandler;
            _shutdown = shutdown;
            _runtimeConfiguration = runtimeConfiguration;
            _webServerConfiguration = webServerConfiguration;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            var engineAppMutex = _mutexHandler.CreateMutex(_runtimeConfiguration.EngineMutexId);
            try
            {
                if (engineAppMutex == null)
                {
                    // Thrown inside the try block so the finally block still runs. Disposal is
                    // skipped there because the mutex is null.
                    throw new InvalidOperationException("Unable to set up engine mutex.");
                }

                _fileSystemClient.SaveConfigFile(_runtimeConfigFilePath, 
                    _runtimeConfiguration.EngineMutexId, 
                    _webServerConfiguration.Port, 
                    _webServerConfiguration.Certificate.Thumbprint);

                while (!stoppingToken.IsCancellationRequested)
                {
                    var triggeringAppRunning = _mutexHandler.TriggeringAppRunning(_runtimeConfiguration.TriggeringAppMutexId);
                    // TriggeringAppRunning is false once the engine can briefly acquire the
                    // triggering mutex, meaning nobody else holds it.
                    if (!triggeringAppRunning && !Debugger.IsAttached)
                    {
                        break;
                    }

                    // Cancellation during the delay (the host stopping) ends the loop, so the
                    // cleanup below still runs.
                    try
                    {
                        // The interval is given in seconds. Cancelling the token ends the wait
                        // early, and the loop condition then exits.
                        await Task.Delay(TimeSpan.FromSeconds(WatchdogConfig.TriggeringAppMutexCheckInterval), stoppingToken);
                    }
                    catch (OperationCanceledException)
                    {
                    }
                }

                Log.Debug("CertifiedVersionEngine.exe will shut down.");

                // The config file is deleted before the mutex is released. A new engine instance
                // can only take the mutex afterwards, so its freshly written file at the same path
                // is not deleted by this instance.
                RemoveConfigFile();

                _mutexHandler.ReleaseMutex(engineAppMutex);

                // The process ends here, so the finally block mainly matters on the paths that
                // throw before this point.
                _shutdown.Exit((int)ExitCode.Ok);
            }
            finally
            {
                engineAppMutex?.Dispose();
            }
        }

        /// <summary>
        /// Only IOException is logged and ignored. Any other exception from DeleteFile propagates
        /// out of ExecuteAsync before the mutex is released.
        /// </summary>
        private void RemoveConfigFile()
        {
            try
            {
                _fileSystemClient.DeleteFile(_runtimeConfigFilePath);
            }
            catch (IOException)
            {
                Log.Information($"Couldn't delete config file: '{_runtimeConfigFilePath}'");
            }
        }
    }
}

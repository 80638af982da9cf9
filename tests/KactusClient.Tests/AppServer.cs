/*
 * Starts AppServer.dll from the test output folder under dotnet with port 0, so the OS picks a
 * free port, then reads the chosen address back from the process output.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace KactusClient.Tests
{
    // Runs stubs/AppServer on a free loopback port until disposed.
    public sealed class AppServer : IDisposable
    {
        private readonly Process proceso;

        public string Direccion { get; }

        public AppServer(int inactivo = 600)
        {
            string programa = Path.Combine(AppContext.BaseDirectory, "AppServer.dll");
            proceso = Process.Start(new ProcessStartInfo("dotnet", $"\"{programa}\" 0 {inactivo}") { RedirectStandardOutput = true });
            Direccion = "127.0.0.1:" + proceso.StandardOutput.ReadLine().Split(':')[1];
            // Keeps reading the rest of the output so the redirected pipe never fills and blocks
            // the server.
            proceso.StandardOutput.ReadToEndAsync();
        }

        public void Dispose()
        {
            proceso.Kill();
            proceso.WaitForExit();
        }
    }
}

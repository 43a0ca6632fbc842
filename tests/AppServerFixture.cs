/*
 * Test fixture that launches AppServer.exe under mono as a child process on a loopback port,
 * gathers every line the process writes to standard output, and lets tests block until a matching
 * line appears. Start returns only after a line containing "listening" has arrived, so callers can
 * connect at once. Stop kills the process and clears the gathered lines, so a later WaitForLine
 * sees only the next run's output.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace KRlParrlBD.Tests
{
    /// <summary>
    /// Runs the stand-in application server as its own process on a free loopback port and
    /// keeps the lines it prints.
    /// </summary>
    public class AppServerFixture : IDisposable
    {
        readonly List<string> lines = new List<string>();
        Process process;

        public string Port { get; }

        public AppServerFixture()
        {
            // Binding port 0 makes the system choose a free port, which is read and then released
            // so the server process can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            Start();
        }

        public void Start()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppServer.exe");
            process = new Process
            {
                StartInfo = new ProcessStartInfo("mono", "\"" + exe + "\" " + Port)
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                }
            };
            // Output events are raised on another thread, so every access to lines takes the same
            // lock.
            process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            process.Start();
            process.BeginOutputReadLine();
            WaitForLine("listening");
        }

        public void Stop()
        {
            process.Kill();
            process.WaitForExit();
            lock (lines) lines.Clear();
        }

        /// <summary>Waits until the server has printed a line holding every one of the given parts.</summary>
        public string WaitForLine(params string[] parts)
        {
            // Polls up to 200 times, 50 ms apart, about ten seconds in all, before timing out.
            for (int i = 0; i < 200; i++)
            {
                lock (lines)
                {
                    string line = lines.FirstOrDefault(l => parts.All(l.Contains));
                    if (line != null)
                        return line;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("The server printed no line with " + string.Join(" ", parts));
        }

        public void Dispose()
        {
            Stop();
        }
    }
}

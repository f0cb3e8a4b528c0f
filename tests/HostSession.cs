/*
 * HostSession starts the host's build output with dotnet on every Run call, writes each command on
 * its own line followed by quit, and returns everything the host printed. ContentServer binds a
 * loopback port, then serves files from a folder over HTTP on one background thread and counts
 * every request. Both give the app tests a separate home folder and a separate server for each
 * test instance; disposing removes the home and stops the listener.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace FenriVex.Tests
{
    /// <summary>
    /// Runs the app as the README starts it, the host program on the Android stand-in, with a HOME
    /// of its own, and returns what the host printed for a script of commands.
    /// </summary>
    internal sealed class HostSession : IDisposable
    {
        /// <summary>
        /// Created on the first Run and deleted by Dispose.
        /// </summary>
        public readonly string Home = Path.Combine(Path.GetTempPath(), "fenrivex-home-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The Documents folder under Home is where the app keeps DWContent.
        /// </summary>
        public string Personal { get { return Path.Combine(Home, "Documents"); } }

        public string Run(params string[] commands)
        {
            // The host's own build output, of the same configuration as these tests.
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
            // The last two folders of the test output path, the configuration and the one under
            // it, are reused to find the host's matching build.
            string configuration = output.Parent.Name;
            var root = output;
            while (!File.Exists(Path.Combine(root.FullName, "FenriVex.sln"))) root = root.Parent;
            string host = Path.Combine(root.FullName, "stubs", "AndroidHost", "bin", configuration, output.Name, "AndroidHost.dll");
            var start = new ProcessStartInfo("dotnet", "\"" + host + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = Path.GetTempPath(),
            };
            Directory.CreateDirectory(Home);
            // Pointing HOME at this session's folder keeps the app's files apart from the user's
            // own.
            start.Environment["HOME"] = Home;

            using (var process = Process.Start(start))
            {
                // Both streams are read asynchronously before any command is written, so a host
                // that prints a lot never blocks on a full pipe.
                var error = process.StandardError.ReadToEndAsync();
                var printed = process.StandardOutput.ReadToEndAsync();
                // The quit appended last makes the host exit once the script is done.
                foreach (string command in commands.Concat(new[] { "quit" }))
                {
                    process.StandardInput.WriteLine(command);
                }
                process.StandardInput.Close();
                // Two minutes at most; Kill(true) ends the whole process tree before the timeout
                // is thrown.
                if (!process.WaitForExit(120000))
                {
                    process.Kill(true);
                    throw new TimeoutException("the host did not quit");
                }
                // Stderr follows stdout, so errors the host printed there also reach the asserted
                // text.
                return printed.Result + error.Result;
            }
        }

        public void Dispose()
        {
            // An IOException from a file still held open is ignored.
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// A content server on this machine's loopback that serves a folder and counts the requests.
    /// </summary>
    internal sealed class ContentServer : IDisposable
    {
        private readonly HttpListener mListener = new HttpListener();
        private readonly string mFolder;
        private int mRequests;

        /// <summary>
        /// Port 0 lets the system pick a free port; the TcpListener is bound only to learn its
        /// number and is released before HttpListener takes it.
        /// </summary>
        public ContentServer(string folder, int port = 0)
        {
            mFolder = folder;
            var probe = new TcpListener(IPAddress.Loopback, port);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            mListener.Prefixes.Add("http://localhost:" + Port + "/");
            mListener.Start();
            // A background thread does not keep the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get; private set; }

        public int Requests { get { return mRequests; } }

        /// <summary>
        /// Requests for paths that end with it are answered two seconds late.
        /// </summary>
        public string Slow;

        /// <summary>
        /// URLs use the same localhost host name as the listener prefix.
        /// </summary>
        public string Url(string path) { return "http://localhost:" + Port + "/" + path; }

        private void Serve()
        {
            while (mListener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once the listener is closed, which ends the loop.
                try { context = mListener.GetContext(); } catch (Exception) { return; }
                // Every request is counted, including those answered 404.
                Interlocked.Increment(ref mRequests);
                // The URL path is unescaped and resolved under the served folder.
                string path = Path.Combine(mFolder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/')));
                // The sleep holds the only serving thread, so requests queued behind a slow one
                // wait too.
                if (Slow != null && path.EndsWith(Slow)) Thread.Sleep(2000);
                if (File.Exists(path))
                {
                    byte[] bytes = File.ReadAllBytes(path);
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                else
                {
                    // A missing file gets a 404 with no body.
                    context.Response.StatusCode = 404;
                }
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            // Closing the listener makes the pending GetContext throw, which stops the serving
            // thread.
            mListener.Close();
        }
    }
}

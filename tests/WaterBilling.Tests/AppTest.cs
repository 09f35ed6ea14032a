/*
 * Sets up each UI test: it starts the billing web service on a free loopback port, points the app
 * at it and at a new temporary data folder through environment variables, and lets tests drive the
 * app through a Screen that renders it as numbered text lines. Tap finds an element by its text in
 * that render and acts on it by number, while Dispose stops the service and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Phone;

namespace WaterBilling.Tests
{
    // Each test: its own service stand-in on a free loopback port, its own app data folder, the app on the phone stand-in.
    public abstract class AppTest : IDisposable
    {
        readonly WebApplication service;
        /// <summary>
        /// xUnit creates a new instance for each test, so each test starts with an empty data
        /// folder.
        /// </summary>
        readonly string data = Directory.CreateTempSubdirectory("waterbills").FullName;
        protected Screen Phone;

        protected AppTest()
        {
            // Port 0 lets the OS choose a free port, and the listener is stopped at once so the
            // service can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            service = WaterBillingService.Program.Create($"http://127.0.0.1:{port}");
            service.StartAsync().GetAwaiter().GetResult();
            // These variables are process-wide, and the assembly turns off parallel test runs so
            // that tests do not overwrite each other's values.
            Environment.SetEnvironmentVariable("WATERBILLING_METHOD_NAME", $"http://127.0.0.1:{port}/WaterBillingService.asmx");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            Environment.SetEnvironmentVariable("WATERBILLING_OFFLINE", null);
        }

        public void Dispose()
        {
            service.StopAsync().GetAwaiter().GetResult();
            Directory.Delete(data, true);
        }

        protected void Start() => Phone = Screen.Start();

        protected string Shown => Phone.Render();

        // Acts on the first numbered element whose line holds `what`, as a person would: a tap, or typing `text` into it.
        protected void Tap(string what, string text = null)
        {
            // For the line "  [3] button: Choose File...", group 1 is "3" and group 2 is "button:
            // Choose File...". Tap("Choose File") then sends "3", or "3 text" when text is given.
            var line = Shown.Split('\n').Select(l => Regex.Match(l, @"^\s*\[(\d+)\] (.*)$"))
                .FirstOrDefault(m => m.Success && m.Groups[2].Value.Contains(what))
                ?? throw new InvalidOperationException($"nothing to act on with '{what}' on:\n{Shown}");
            Phone.Do(line.Groups[1].Value + (text == null ? "" : " " + text));
        }

        protected void Answer(bool yes) => Phone.Do(yes ? "y" : "n");

        protected string LastAlert => Phone.Log.LastOrDefault(l => l.StartsWith("!"));

        protected void SignIn(string mobile)
        {
            Start();
            Tap("button: Login");
            Tap("Enter Mobile Number", mobile);
            Tap("Confirm Mobile Number", mobile);
            Tap("button: Sign In");
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Xml;

namespace AppWebcUpdate.Tests
{
    /// <summary>
    /// One run's machine: a temporary folder with the stand-in Windows host (stubs/windows-host),
    /// the built exe and its setting file, and the launcher stand-in. The product and web keys are
    /// unique, so the products folder (/GaltenexProducts under Mono, windir "/") is not shared.
    /// </summary>
    public sealed class Sandbox : IDisposable
    {
        public static readonly string Stubs = FindStubs();
        public const string ProductsFolder = "/GaltenexProducts";

        public readonly string Root;
        public readonly string App;
        public readonly string RipKey;
        public readonly string WebKey;
        public readonly Dictionary<string, string> Env = new Dictionary<string, string>();

        public Sandbox(params string[] hostVariables)
        {
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            Root = Path.Combine(Path.GetTempPath(), "awu-" + id);
            App = Path.Combine(Root, "app");
            RipKey = "Rip" + id;
            WebKey = "Web" + id;
            Directory.CreateDirectory(App);

            string built = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string pattern in new[] { "AppWebcUpdate.exe*", "Localize.xml" })
            {
                foreach (string file in Directory.GetFiles(built, pattern))
                {
                    File.Copy(file, Path.Combine(App, Path.GetFileName(file)));
                }
            }
            Exe = Path.Combine(App, "AppWebcUpdate.exe");
            Standin(Launcher);

            var host = new List<string> { "RIP_KEY=" + RipKey, "WEB_KEY=" + WebKey };
            host.AddRange(hostVariables);
            Assert0(Exec("env", string.Join(" ", host) + " " + Path.Combine(Stubs, "windows-host") + " " + Root, Root));
        }

        /// <summary>The exe that Run starts: the built one, copied into the sandbox.</summary>
        public string Exe;

        public string Launcher { get { return Path.Combine(Root, "AppMIWSLauncher.exe"); } }
        public string Rip { get { return Path.Combine(Root, "rip"); } }
        public string Web { get { return Path.Combine(Root, "web"); } }
        public string Backup { get { return Path.Combine(Root, "backup", "data.zip"); } }

        public string Marker(string key)
        {
            return Path.Combine(ProductsFolder, key, "ProductVersion");
        }

        /// <summary>Copies the stand-in program to path.</summary>
        public void Standin(string path)
        {
            File.Copy(Path.Combine(Stubs, "standin"), path, true);
            Assert0(Exec("chmod", "+x " + path, Root));
        }

        /// <summary>Copies the stand-in program to path, behind a first step that writes more to
        /// its output than a pipe holds.</summary>
        public void ChattyStandin(string path)
        {
            Standin(path);
            File.WriteAllText(path, "#!/bin/sh\nhead -c 200000 /dev/zero | tr '\\0' x\n. " + Path.Combine(Stubs, "standin") + "\n");
        }

        public void Write(string path, string text)
        {
            string full = Path.Combine(Root, path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, text);
        }

        public int Run(params string[] args)
        {
            return RunWith(null, args);
        }

        /// <summary>Runs the exe as a user does, under this host, and what the user does while it
        /// runs (a bash script, run in the sandbox); -1 comes back as -1.</summary>
        public int RunWith(string user, params string[] args)
        {
            var info = new ProcessStartInfo("mono", Exe + " " + string.Join(" ", args));
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(Root, "registry");
            info.EnvironmentVariables["HOME"] = Path.Combine(Root, "home");
            info.EnvironmentVariables["TMPDIR"] = Root;
            info.EnvironmentVariables["windir"] = "/";
            info.EnvironmentVariables["SystemDrive"] = "C:";
            info.EnvironmentVariables["LANG"] = "C";
            info.EnvironmentVariables["LC_ALL"] = "C";
            info.WorkingDirectory = Root;
            foreach (var pair in Env)
            {
                info.EnvironmentVariables[pair.Key] = pair.Value;
            }
            return unchecked((sbyte)Exec(info, user));
        }

        /// <summary>A value of Mono's registry store of this host, or null.</summary>
        public string Registry(bool localMachine, string key, string name)
        {
            string dir = localMachine ? Path.Combine(Root, "registry", "LocalMachine") : Path.Combine(Root, "home", ".mono", "registry", "CurrentUser");
            string file = Path.Combine(dir, key.ToLowerInvariant().Replace('\\', '/'), "values.xml");
            if (!File.Exists(file))
            {
                return null;
            }
            var doc = new XmlDocument();
            doc.Load(file);
            XmlNode node = doc.SelectSingleNode("/values/value[@name='" + name + "']");
            return node == null ? null : node.InnerText;
        }

        /// <summary>The stand-ins' log in a folder, once it holds the text (or after 10 s): the
        /// launcher is started without waiting.</summary>
        public string Log(string folder, string wanted = "")
        {
            string file = Path.Combine(folder, "standin.log");
            string text = "";
            for (int i = 0; i < 100; i++)
            {
                text = File.Exists(file) ? File.ReadAllText(file) : "";
                if (text.Contains(wanted))
                {
                    break;
                }
                Thread.Sleep(100);
            }
            return text;
        }

        public void Dispose()
        {
            foreach (string dir in new[] { Root, Path.Combine(ProductsFolder, RipKey), Path.Combine(ProductsFolder, WebKey) })
            {
                if (Directory.Exists(dir))
                {
                    Directory.Delete(dir, true);
                }
            }
        }

        private static int Exec(string file, string args, string dir)
        {
            return Exec(new ProcessStartInfo(file, args) { WorkingDirectory = dir });
        }

        private static int Exec(ProcessStartInfo info, string user = null)
        {
            info.UseShellExecute = false;
            using (Process process = Process.Start(info))
            {
                if (user != null)
                {
                    File.WriteAllText(Path.Combine(info.WorkingDirectory, "user.sh"), user);
                    Assert0(Exec("timeout", "60 bash user.sh", info.WorkingDirectory));
                }
                if (!process.WaitForExit(120000))
                {
                    process.Kill();
                    throw new TimeoutException(info.FileName + " " + info.Arguments);
                }
                return process.ExitCode;
            }
        }

        private static void Assert0(int code)
        {
            if (code != 0)
            {
                throw new InvalidOperationException("exit " + code);
            }
        }

        private static string FindStubs()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return Path.Combine(dir, "stubs");
        }
    }
}

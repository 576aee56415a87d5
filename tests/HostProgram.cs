using System;
using System.Diagnostics;
using System.IO;

namespace Belmevex.Suite.Tests
{
    /// <summary>Runs a host program (AcadHost.exe, RevitHost.exe) of the tests' output folder, through mono under Mono.</summary>
    internal static class HostProgram
    {
        /// <summary>Runs the program with the arguments in the folder given; returns what it printed and its exit code.</summary>
        internal static (string Output, int ExitCode) Run(string exe, string args, string dir)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe);
            bool mono = Type.GetType("Mono.Runtime") != null;
            var psi = new ProcessStartInfo(mono ? "mono" : path, (mono ? $"\"{path}\" " : "") + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = dir
            };
            using (var p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return (output, p.ExitCode);
            }
        }
    }
}

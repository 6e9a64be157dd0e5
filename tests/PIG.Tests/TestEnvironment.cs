using System;
using System.IO;
using Xunit;

// The tests set process environment variables (USERPROFILE, XDG_CONFIG_HOME, PIG_BACKEND_URL),
// which is not safe while other threads read them, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PIG.Tests
{
    /// <summary>
    /// Points the add-in's application data folder at a temporary folder of this run, and its
    /// backend at this machine, before any PIG class reads them.
    /// </summary>
    internal static class TestEnvironment
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "PIG.Tests." + Guid.NewGuid().ToString("N"));

        static TestEnvironment()
        {
            Directory.CreateDirectory(Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("PIG_BACKEND_URL", "http://localhost:8085");
        }

        public static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Root, Guid.NewGuid().ToString("N"))).FullName;
        }
    }
}

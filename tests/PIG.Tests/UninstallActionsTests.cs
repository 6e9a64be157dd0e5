/*
 * Checks that uninstalling removes the PIG folder under every profile of a temporary users folder
 * while leaving other application data untouched. The test builds two fake profiles, points
 * USERPROFILE at one of them, runs the uninstall with an empty argument table, restores the
 * variable and then checks both profiles.
 */
using System;
using System.Collections;
using System.IO;
using PIGUninstallActions;
using Xunit;

namespace PIG.Tests
{
    public class UninstallActionsTests
    {
        [Fact]
        public void Uninstall_DeletesThePIGFolderOfEveryProfileAndNothingElse()
        {
            string users = Path.Combine(Path.GetTempPath(), "PIG.Tests.Users." + Guid.NewGuid().ToString("N"));
            // Two profiles, so the assertions show that the uninstall also reaches a profile other
            // than the one USERPROFILE names.
            string[] profiles = { "current", "other" };
            foreach (string profile in profiles)
            {
                Directory.CreateDirectory(Path.Combine(users, profile, "Appdata", "Roaming", "PIG", "Images"));
                File.WriteAllText(Path.Combine(users, profile, "Appdata", "Roaming", "PIG", "user.info"), "user@docs.example");
                Directory.CreateDirectory(Path.Combine(users, profile, "Appdata", "Roaming", "Other"));
                File.WriteAllText(Path.Combine(users, profile, "Appdata", "Roaming", "Other", "keep.txt"), "keep");
            }
            string userProfile = Environment.GetEnvironmentVariable("USERPROFILE");
            // The finally block restores the old value even if Uninstall throws, so later tests in
            // this process see the original USERPROFILE.
            Environment.SetEnvironmentVariable("USERPROFILE", Path.Combine(users, "current"));
            try
            {
                new UninstallActions().Uninstall(new Hashtable());
            }
            finally
            {
                Environment.SetEnvironmentVariable("USERPROFILE", userProfile);
            }

            foreach (string profile in profiles)
            {
                Assert.False(Directory.Exists(Path.Combine(users, profile, "Appdata", "Roaming", "PIG")));
                Assert.True(File.Exists(Path.Combine(users, profile, "Appdata", "Roaming", "Other", "keep.txt")));
            }
            Directory.Delete(users, true);
        }
    }
}

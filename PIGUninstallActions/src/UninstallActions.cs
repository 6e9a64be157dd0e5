/*
 * Runs as an installer class during uninstall. After the base uninstall it looks at every folder
 * beside the current user's profile folder and deletes each one's Appdata\Roaming\PIG folder, with
 * its contents, where it exists. Errors in a single profile folder or deletion are swallowed, so
 * one locked or inaccessible profile does not stop the others.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Security.Permissions;

namespace PIGUninstallActions
{
    /// <summary>
    /// Custom uninstall operations for Pokémon Infinity Garden.
    /// </summary>
    [RunInstaller(true)]
    public class UninstallActions : Installer
    {
        /// <summary>
        /// Created in InitializeComponent and released in Dispose.
        /// </summary>
        private IContainer components;

        public UninstallActions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Executes custom uninstall (cleanup) operations for Pokémon Infinity Garden.
        /// </summary>
        /// <param name="savedState">An <see cref="T:System.Collections.IDictionary"/> used to save information needed to perform a commit, rollback, or uninstall operation.</param>
        [SecurityPermissionAttribute(SecurityAction.Demand)]
        public override void Uninstall(IDictionary savedState)
        {
            // Call original uninstall method.
            base.Uninstall(savedState);

            // The parent of the current profile, so C:\Users\Name gives C:\Users, where the
            // profile folders sit.
            string userDirectory = GetWindowsUsersFolder();

            foreach (string dir in Directory.GetDirectories(userDirectory, "*", SearchOption.TopDirectoryOnly))
            {
                try
                {
                    // GetDirectories returns full paths, and Path.Combine returns the second path
                    // when it is rooted, so this is dir plus the suffix, e.g.
                    // C:\Users\Name\Appdata\Roaming\PIG\.
                    string pigFolderToDelete = Path.Combine(userDirectory, dir) + "\\Appdata\\Roaming\\PIG\\";
                    if (!String.IsNullOrWhiteSpace(pigFolderToDelete) && Directory.Exists(pigFolderToDelete))
                    {
                        SafeDeleteDirectory(pigFolderToDelete);
                    }
                }
                catch
                {
                    // Ignored
                }
            }
        }

        private static string GetWindowsUsersFolder()
        {
            try
            {
                // An unset variable or a root path makes this throw, which yields an empty string.
                return Directory.GetParent(Environment.GetEnvironmentVariable("USERPROFILE")).FullName;
            }
            catch
            {
                return String.Empty;
            }
        }

        private static void SafeDeleteFile(string file)
        {
            try
            {
                File.Delete(file);
            }
            catch
            {
                // Ignored
            }
        }

        private static void SafeDeleteDirectory(string directory)
        {
            try
            {
                // Recursive delete of the folder and everything under it.
                Directory.Delete(directory, true);
            }
            catch (Exception)
            {
                // Ignored
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Managed members are released only on an explicit Dispose, not from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}

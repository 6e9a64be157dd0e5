using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Linq;
using System.Reflection;

namespace UninstallHost
{
    /// <summary>
    /// Does the installer's part of an uninstall: loads the custom action assembly, creates each
    /// class marked [RunInstaller(true)] and calls its Uninstall.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: UninstallHost.exe <custom action assembly>");
                return 2;
            }

            Assembly assembly = Assembly.LoadFrom(args[0]);
            foreach (Type type in assembly.GetTypes().Where(t => t.GetCustomAttributes<RunInstallerAttribute>().Any(a => a.RunInstaller)))
            {
                using (Installer installer = (Installer)Activator.CreateInstance(type))
                {
                    installer.Uninstall(new Hashtable());
                }
                Console.WriteLine("Uninstalled: " + type.FullName);
            }
            return 0;
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RevitHost
{
    /// <summary>
    /// Does Revit's part for an add-in, over the Revit stand-in: reads the .addin manifest, loads
    /// the assembly it names, creates the application class and starts it; given a command class
    /// and a family file, opens the family and runs the command on it; then shuts the add-in down.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1 && args.Length != 3)
            {
                Console.Error.WriteLine("usage: RevitHost.exe <manifest.addin> [<command class> <family.rfa>]");
                return 2;
            }

            string manifestFolder = Path.GetDirectoryName(Path.GetFullPath(args[0]));
            XElement addIn = XDocument.Load(args[0]).Root.Elements("AddIn").First(a => (string)a.Attribute("Type") == "Application");
            Assembly assembly = Assembly.LoadFrom(Path.Combine(manifestFolder, (string)addIn.Element("Assembly")));

            Application application = new Application("2024");
            UIControlledApplication controlledApplication = new UIControlledApplication(application);
            Console.WriteLine("Loaded " + assembly.FullName);
            IExternalApplication externalApplication = (IExternalApplication)Activator.CreateInstance(assembly.GetType((string)addIn.Element("FullClassName"), true), true);
            Console.WriteLine("OnStartup: " + externalApplication.OnStartup(controlledApplication));

            if (args.Length == 3)
            {
                application.OpenDocumentFile(args[2]);
                ExternalCommandData commandData = new ExternalCommandData { Application = new UIApplication(application) };
                IExternalCommand command = (IExternalCommand)Activator.CreateInstance(assembly.GetType(args[1], true), true);
                string message = string.Empty;
                Result result = command.Execute(commandData, ref message, new ElementSet());
                Console.WriteLine(args[1] + ": " + result + " " + message);
            }

            Console.WriteLine("OnShutdown: " + externalApplication.OnShutdown(controlledApplication));
            return 0;
        }
    }
}

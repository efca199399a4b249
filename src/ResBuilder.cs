/*
 * Converts XML files of name/text pairs into binary .NET resource files from the command line.
 * Main picks the mode by argument count: none prints usage, a single "-all" converts every XML
 * file beside the executable, and two arguments convert one named file. Both conversion paths go
 * through GenerateResourceFile, which parses the XML, adds each entry to a ResourceWriter and then
 * writes it out. Errors are reported on the console instead of being thrown.
 */
using System;
using System.Xml;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Diagnostics;

namespace ResBuilder
{
	class ResBuilder
	{
        static void Main(string[] args)
        {
            // The argument counts are checked independently, so any count above two, or a single
            // argument other than "-all", does nothing.
            if (args.Length == 0)
            {
                ShowUsage();
            }

            if (args.Length == 1)
            {
                if (args[0] == "-all")
                    GenerateResourceFiles();
            }

            if (args.Length == 2)
            {
                GenerateResourceFile(args[0], args[1]);
            }
        }

        static void ShowUsage()
        {
            Assembly exe = Assembly.GetExecutingAssembly();
            // The name and version shown come from the executable's file version resource.
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(exe.Location);

            Console.WriteLine("{0} {1} - build resource files.", fvi.InternalName, fvi.FileVersion);
            Console.WriteLine("\n{0} [-all]", fvi.InternalName);
            Console.WriteLine("\tConvert all XML file in the directory to resource. On error continue with next file.");
            Console.WriteLine("\n{0} [file.xml] [output.resource]", fvi.InternalName);
            Console.WriteLine("\tConvert the specified XML file to a resource file.");
        }

        static void GenerateResourceFiles()
        {
            Assembly application = Assembly.GetExecutingAssembly();
            // Files are searched in the executable's directory, not the current working directory.
            string appPath = Path.GetDirectoryName(application.Location);
            DirectoryInfo di = new DirectoryInfo(appPath);
            FileInfo[] files = di.GetFiles("*.xml");
            foreach (FileInfo file in files)
            {
                // For example, strings.xml becomes strings.resource, written in the same directory
                // as the input file.
                string resFileName = Path.GetFileNameWithoutExtension(file.FullName) + ".resource";
                Console.WriteLine("ResBuilder: processing {0} -> {1}", file.Name, resFileName);
                GenerateResourceFile(file.FullName, Path.Combine(appPath, resFileName));
                Console.WriteLine("");
            }
        }

        static void GenerateResourceFile(string xmlFile, string resFile)
        {
            ResourceWriter resWriter;
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, the loader does not fetch external DTDs or entities.
                doc.XmlResolver = null;
                doc.Load(xmlFile);

                resWriter = new ResourceWriter(resFile);

                // Each direct child element of the root becomes one string resource, with its name
                // attribute as the key and its inner text as the value.
                foreach (XmlElement el in doc.DocumentElement.SelectNodes("*"))
                {
                    // A missing name attribute or a duplicate key throws, which the catch below
                    // reports as a load error and stops processing this file.
                    string resName = el.Attributes["name"].InnerText;
                    string resText = el.InnerText;
                    Console.WriteLine("\tWriting resource: {0} = {1}", resName, resText);
                    resWriter.AddResource(resName, resText);
                }
            }
            catch (Exception)
            {
                Console.WriteLine("Xml load error.");
                return;
            }

            //Write resource file.
            try
            {   
                // Generate writes the collected entries to the output, and Close then releases the
                // file.
                resWriter.Generate();
                resWriter.Close();
            }
            catch (Exception)
            {
                Console.WriteLine("Error writing the resource file.");
            }
        }
	}
}

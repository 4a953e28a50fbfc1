// Stand-in for the viewer's plug-in API, not the viewer's own: only what the ShipWeight plug-in
// uses. A plug-in is a class derived from AddInPlugin and marked with PluginAttribute; the host
// runs its Execute with the command's parameters. The open document keeps the files added to it.
using System;
using System.Collections.Generic;

namespace Autodesk.Navisworks.Api.Plugins
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginAttribute : Attribute
    {
        public PluginAttribute(string name, string developerId)
        {
            Name = name;
            DeveloperId = developerId;
        }

        public string Name { get; private set; }
        public string DeveloperId { get; private set; }
    }

    public abstract class AddInPlugin
    {
        public abstract int Execute(params string[] parameters);
    }
}

namespace Autodesk.Navisworks.Api
{
    public class Document
    {
        public readonly List<string> Files = new List<string>();

        public bool AppendFile(string fileName)
        {
            Files.Add(fileName);
            return true;
        }
    }

    public static class Application
    {
        public static Document ActiveDocument = new Document();
    }
}

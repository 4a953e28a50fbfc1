// Stand-in for the viewer, not the viewer itself: loads a plug-in dll, finds its plug-in class,
// runs its command with the parameters given after the dll's path, and prints the files that the
// command added to the open document.
using System;
using System.Linq;
using System.Reflection;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;

class Program
{
    static int Main(string[] args)
    {
        Type pluginClass = Assembly.LoadFrom(args[0]).GetTypes()
            .First(t => typeof(AddInPlugin).IsAssignableFrom(t) && t.IsDefined(typeof(PluginAttribute), false));
        var plugin = (AddInPlugin)Activator.CreateInstance(pluginClass);
        int result = plugin.Execute(args.Skip(1).ToArray());
        foreach (string file in Application.ActiveDocument.Files)
            Console.WriteLine("Added to the document: " + file);
        return result;
    }
}

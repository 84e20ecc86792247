// Stand-in for Spring.NET's XML application context, which no registry here serves. It reads an
// objects file, creates each object, sets its properties and starts the objects that implement
// ILifecycle. Only what DotNetServiceLib and its spring-objects.xml use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Spring.Context
{
    /// <summary>
    /// A loaded context.
    /// </summary>
    public interface IApplicationContext
    {
        /// <summary>
        /// Ids of the objects the context defined, in file order.
        /// </summary>
        string[] GetObjectDefinitionNames();
    }

    /// <summary>
    /// An object that the context starts once every object's properties are set.
    /// </summary>
    public interface ILifecycle
    {
        void Start();
    }
}

namespace Spring.Context.Support
{
    /// <summary>
    /// Context read from an objects file:
    /// &lt;object id type="Namespace.Type, Assembly"&gt; with &lt;property name value&gt; or ref,
    /// a &lt;list&gt; of &lt;ref object&gt; or a &lt;dictionary&gt; of &lt;entry key value&gt;.
    /// </summary>
    public class XmlApplicationContext : Spring.Context.IApplicationContext
    {
        private readonly List<string> names = new List<string>();
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        /// <summary>
        /// Creates every object of the file, sets their properties, then starts them.
        /// </summary>
        /// <param name="configurationLocation">Path to the objects file.</param>
        public XmlApplicationContext(string configurationLocation)
        {
            XDocument document;
            using (Stream stream = File.OpenRead(configurationLocation))
            {
                document = XDocument.Load(stream);
            }
            XElement[] definitions = Children(document.Root, "object").ToArray();

            foreach (XElement definition in definitions)
            {
                string id = (string)definition.Attribute("id");
                names.Add(id);
                objects.Add(id, Activator.CreateInstance(Type.GetType((string)definition.Attribute("type"), true)));
            }

            foreach (XElement definition in definitions)
            {
                object target = objects[(string)definition.Attribute("id")];
                foreach (XElement property in Children(definition, "property"))
                {
                    string name = (string)property.Attribute("name");
                    PropertyInfo info = target.GetType().GetProperty(name)
                        ?? throw new ArgumentException(string.Format("{0} has no property '{1}'.", target.GetType(), name));
                    info.SetValue(target, ValueOf(property, info.PropertyType));
                }
            }

            foreach (Spring.Context.ILifecycle lifecycle in objects.Values.OfType<Spring.Context.ILifecycle>())
            {
                lifecycle.Start();
            }
        }

        public string[] GetObjectDefinitionNames()
        {
            return names.ToArray();
        }

        private object ValueOf(XElement property, Type type)
        {
            if (property.Attribute("ref") != null)
            {
                return objects[(string)property.Attribute("ref")];
            }
            if (property.Attribute("value") != null)
            {
                string text = (string)property.Attribute("value");
                return type == typeof(Type) ? Type.GetType(text, true) : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
            }

            XElement collection = property.Elements().First();
            if (collection.Name.LocalName == "list")
            {
                return new ArrayList(Children(collection, "ref").Select(r => objects[(string)r.Attribute("object")]).ToArray());
            }
            return Children(collection, "entry").ToDictionary(e => (string)e.Attribute("key"), e => (object)(string)e.Attribute("value"));
        }

        private static IEnumerable<XElement> Children(XElement parent, string name)
        {
            return parent.Elements().Where(e => e.Name.LocalName == name);
        }
    }
}

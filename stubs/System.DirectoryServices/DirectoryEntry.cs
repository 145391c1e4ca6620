// Stand-in for System.DirectoryServices over the IIS metabase (IIS://localhost/W3SVC/1/Root), which Mono's
// System.DirectoryServices cannot reach (it speaks LDAP only). It keeps the tree under W3SVC/1/Root in a plain XML
// file: the path in the environment variable METABASE_FILE, or metabase.xml in the current folder. Each entry is an
// element named after its schema class, with its name and its properties as attributes. Only the members that
// Telerik.SystemTools.VirtualDirectory and DeploymentInstaller call are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace System.DirectoryServices
{
	public class DirectoryEntry : IDisposable
	{
		internal const string RootPath = "IIS://localhost/W3SVC/1/Root";

		// names from the root: empty for the root itself
		internal readonly string[] path;
		internal readonly string schemaClassName;
		private Dictionary<string, PropertyValueCollection> cache;

		public DirectoryEntry(string adsPath) : this(ToNames(adsPath), "IIsWebVirtualDir")
		{
		}

		internal DirectoryEntry(string[] path, string schemaClassName)
		{
			this.path = path;
			this.schemaClassName = schemaClassName;
			RefreshCache();
		}

		private static string[] ToNames(string adsPath)
		{
			return Split(adsPath.Substring(RootPath.Length));
		}

		internal static string[] Split(string names)
		{
			return names.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
		}

		internal static string FileName
		{
			get { return Environment.GetEnvironmentVariable("METABASE_FILE") ?? "metabase.xml"; }
		}

		internal static XmlDocument Load()
		{
			XmlDocument doc = new XmlDocument();
			if (File.Exists(FileName))
				doc.Load(FileName);
			else
				doc.AppendChild(doc.CreateElement("Root"));
			return doc;
		}

		// the element at the given names below the root, or null
		internal static XmlElement Find(XmlDocument doc, string[] names)
		{
			XmlElement element = doc.DocumentElement;
			foreach (string name in names)
				if (element != null)
					element = ChildNamed(element, name);
			return element;
		}

		private static XmlElement ChildNamed(XmlElement element, string name)
		{
			foreach (XmlNode child in element.ChildNodes)
				if (child is XmlElement && ((XmlElement)child).GetAttribute("name") == name)
					return (XmlElement)child;
			return null;
		}

		internal string[] Child(string names)
		{
			List<string> childPath = new List<string>(path);
			childPath.AddRange(Split(names));
			return childPath.ToArray();
		}

		public string Name
		{
			get { return path.Length == 0 ? "Root" : path[path.Length - 1]; }
		}

		public DirectoryEntries Children
		{
			get { return new DirectoryEntries(this); }
		}

		public PropertyCollection Properties
		{
			get { return new PropertyCollection(cache); }
		}

		/// <summary>Reads the entry's properties again from the metabase; changes not committed are lost.</summary>
		public void RefreshCache()
		{
			cache = new Dictionary<string, PropertyValueCollection>();
			XmlElement element = Find(Load(), path);
			if (element != null)
				foreach (XmlAttribute attribute in element.Attributes)
					if (attribute.Name != "name")
						cache[attribute.Name] = new PropertyValueCollection(attribute.Value);
		}

		/// <summary>Writes the entry, with its properties, to the metabase; a new entry is created there.</summary>
		public void CommitChanges()
		{
			XmlDocument doc = Load();
			XmlElement element = doc.DocumentElement;
			foreach (string name in path)
			{
				XmlElement child = ChildNamed(element, name);
				if (child == null)
				{
					child = doc.CreateElement(schemaClassName);
					child.SetAttribute("name", name);
					element.AppendChild(child);
				}
				element = child;
			}
			foreach (KeyValuePair<string, PropertyValueCollection> property in cache)
			{
				if (property.Value.Value == null)
					element.RemoveAttribute(property.Key);
				else
					element.SetAttribute(property.Key, Convert.ToString(property.Value.Value));
			}
			doc.Save(FileName);
		}

		/// <summary>Calls an IIS ADSI method: AppCreate, AppUnload and AppDelete on the entry, Delete of a child.</summary>
		public object Invoke(string methodName, params object[] args)
		{
			switch (methodName)
			{
				case "AppCreate":
					Properties["AppRoot"].Value = "/LM/W3SVC/1/Root/" + string.Join("/", path);
					Properties["AppIsolated"].Value = (args != null && args.Length > 0 && (bool)args[0]) ? 0 : 2;
					break;
				case "AppDelete":
					Properties["AppRoot"].Value = null;
					Properties["AppIsolated"].Value = null;
					break;
				case "AppUnload":
					break;
				case "Delete":
					XmlDocument doc = Load();
					XmlElement element = Find(doc, Child((string)args[1]));
					if (element == null)
						throw new DirectoryNotFoundException("No entry " + args[1]);
					element.ParentNode.RemoveChild(element);
					doc.Save(FileName);
					break;
				default:
					throw new NotSupportedException(methodName);
			}
			return null;
		}

		public void Close()
		{
		}

		public void Dispose()
		{
		}
	}

	public class DirectoryEntries : IEnumerable
	{
		private DirectoryEntry parent;

		internal DirectoryEntries(DirectoryEntry parent)
		{
			this.parent = parent;
		}

		/// <summary>Finds an entry below this one; nested names such as "telerik/product" go down the tree.</summary>
		public DirectoryEntry Find(string name, string schemaClassName)
		{
			string[] names = parent.Child(name);
			XmlElement element = DirectoryEntry.Find(DirectoryEntry.Load(), names);
			if (element == null)
				throw new DirectoryNotFoundException("No entry " + name + " below " + parent.Name);
			return new DirectoryEntry(names, element.Name);
		}

		/// <summary>A new entry below this one; it is written to the metabase by its CommitChanges.</summary>
		public DirectoryEntry Add(string name, string schemaClassName)
		{
			return new DirectoryEntry(parent.Child(name), schemaClassName);
		}

		public IEnumerator GetEnumerator()
		{
			ArrayList children = new ArrayList();
			XmlElement element = DirectoryEntry.Find(DirectoryEntry.Load(), parent.path);
			if (element != null)
				foreach (XmlNode child in element.ChildNodes)
					if (child is XmlElement)
						children.Add(new DirectoryEntry(parent.Child(((XmlElement)child).GetAttribute("name")), child.Name));
			return children.GetEnumerator();
		}
	}

	public class PropertyCollection
	{
		private Dictionary<string, PropertyValueCollection> cache;

		internal PropertyCollection(Dictionary<string, PropertyValueCollection> cache)
		{
			this.cache = cache;
		}

		public PropertyValueCollection this[string propertyName]
		{
			get
			{
				if (!cache.ContainsKey(propertyName))
					cache[propertyName] = new PropertyValueCollection(null);
				return cache[propertyName];
			}
		}
	}

	public class PropertyValueCollection
	{
		private ArrayList values = new ArrayList();

		internal PropertyValueCollection(object value)
		{
			Value = value;
		}

		public object Value
		{
			get { return values.Count == 0 ? null : values[0]; }
			set
			{
				values.Clear();
				if (value != null)
					values.Add(value);
			}
		}

		public object this[int index]
		{
			get { return values[index]; }
			set
			{
				if (index == values.Count)
					values.Add(value);
				else
					values[index] = value;
			}
		}

		public void Insert(int index, object value)
		{
			values.Insert(index, value);
		}
	}
}

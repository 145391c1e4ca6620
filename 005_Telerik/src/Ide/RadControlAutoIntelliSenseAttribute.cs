using System;

namespace Telerik.WebControls.Ide.IntelliSense.RadRotator
{
	/// <summary>
	/// Names the IntelliSense schema of a RadControl for Visual Studio.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class RadControlAutoIntelliSenseAttribute : Attribute
	{
		private string _schemaNamespace;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="schemaNamespace">The namespace of the control's IntelliSense schema.</param>
		public RadControlAutoIntelliSenseAttribute(string schemaNamespace)
		{
			_schemaNamespace = schemaNamespace;
		}

		/// <summary>
		/// The namespace of the control's IntelliSense schema.
		/// </summary>
		public string SchemaNamespace
		{
			get
			{
				return _schemaNamespace;
			}
		}
	}
}

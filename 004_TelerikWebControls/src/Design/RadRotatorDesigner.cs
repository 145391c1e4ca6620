using System;
using System.Web.UI.Design;

namespace Telerik.WebControls.Design
{
	/// <summary>
	/// The Visual Studio designer of RadRotator: in design mode the rotator builds no frames, so a placeholder stands for it.
	/// </summary>
	public class RadRotatorDesigner : ControlDesigner
	{
		/// <summary>
		/// Returns the placeholder HTML shown on the design surface.
		/// </summary>
		public override string GetDesignTimeHtml()
		{
			return CreatePlaceHolderDesignTimeHtml("The frames are built from the ContentFile or the DataSource at run time.");
		}
	}
}

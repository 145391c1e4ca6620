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
		/// Returns the placeholder HTML shown on the design surface, as large as the rotator.
		/// </summary>
		public override string GetDesignTimeHtml()
		{
			RadRotator rotator = (RadRotator)Component;
			return string.Format("<div style=\"width:{0};height:{1};border:1px dashed gray;\">RadRotator - {2}: the frames are built from the ContentFile or the DataSource at run time.</div>",
				rotator.Width, rotator.Height, rotator.ID);
		}
	}
}

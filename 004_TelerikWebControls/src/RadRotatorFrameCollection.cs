using System;
using System.Collections;

namespace Telerik.WebControls
{
	/// <summary>
	/// The read-only collection of the frames that a RadRotator builds.
	/// </summary>
	public class RadRotatorFrameCollection : ReadOnlyCollectionBase
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="frames">The RadRotatorFrame objects.</param>
		public RadRotatorFrameCollection(ArrayList frames)
		{
			InnerList.AddRange(frames);
		}
	}
}

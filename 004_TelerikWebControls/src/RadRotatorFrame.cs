using System;
using System.ComponentModel;
using System.Web.UI;

namespace Telerik.WebControls
{
	/// <summary>
	/// The template container of one RadRotator frame.
	/// </summary>
	[ToolboxItem(false)]
	public class RadRotatorFrame : Control, INamingContainer
	{
		#region Fields

		private int _itemIndex;
		private object _dataItem;

		#endregion

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="itemIndex">The index of the frame in the rotator.</param>
		/// <param name="dataItem">The data item the frame is bound to.</param>
		public RadRotatorFrame(int itemIndex, object dataItem)
		{
			_itemIndex = itemIndex;
			_dataItem = dataItem;
		}

		#region Properties

		/// <summary>
		/// The index of the frame in the rotator.
		/// </summary>
		public int ItemIndex
		{
			get
			{
				return _itemIndex;
			}
		}

		/// <summary>
		/// The data item the frame is bound to.
		/// </summary>
		public object DataItem
		{
			get
			{
				return _dataItem;
			}
		}

		#endregion
	}
}

using System;
using System.Web;
using System.Web.UI;
using System.Drawing.Design;
using System.Xml.Serialization;

namespace Telerik.WebControls
{
	/// <summary>
	/// Arguments for the ItemDataBound event.
	/// </summary>
	public class RadRotatorItemEventArgs: EventArgs
	{
		RadRotatorFrame _item;

		/// <summary>
		/// Constructor.
		/// </summary>
		public RadRotatorItemEventArgs (RadRotatorFrame item)
		{
			_item = item;
		}

		/// <summary>
		/// The RadRotatorFrame control associated with the event.
		/// </summary>
		public RadRotatorFrame Item
		{
			get
			{
				return _item;
			}
		}
	}

	/// <summary>
	/// Arguments for the FrameClick event.
	/// </summary>
	public class RadRotatorClickEventArgs: EventArgs
	{
		RadRotatorFrame _item;

		/// <summary>
		/// Constructor.
		/// </summary>
		public RadRotatorClickEventArgs(RadRotatorFrame _item)
		{
			// The parameter shadows the field, so "this." is required.
			this._item = _item;
		}

		/// <summary>
		/// The RadRotatorFrame control associated with the event.
		/// </summary>
		public RadRotatorFrame Item
		{
			get
			{
				return _item;
			}
		}
	}

	/// <summary>
	/// A ticker line whose text is taken from its literal markup.
	/// </summary>
	public class RadTickerLine: IParserAccessor
	{
		string _text;

		/// <summary>
		/// Constructor.
		/// </summary>
		public RadTickerLine(): this("") {}

		/// <summary>
		/// Constructor.
		/// </summary>
		public RadTickerLine(string _text)
		{
			this._text = _text;
		}

		/// <summary>
		/// HTML to be displayed for this item.
		/// </summary>
		public string Text
		{
			get
			{
				return _text;
			}
			set
			{
				_text = value;
			}
		}

		/// <summary>
		/// The page parser hands each piece of the line's inner markup here, so literal text
		/// written between the tags becomes Text.
		/// </summary>
		void IParserAccessor.AddParsedSubObject(object obj)
		{
			if (obj is LiteralControl)
			{
				// Each literal replaces the previous one, so only the last is kept; any other
				// child object is ignored.
				_text = ((LiteralControl)obj).Text;
			}
		}
	}
}

using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Collections;
using System.Web.UI.Design;
using System.Web.UI.HtmlControls;
using System.Text;
using System.Data;
using System.Xml;
using System.Collections.Specialized;
using Telerik.WebControls.Design;

namespace Telerik.WebControls
{
	/// <summary>
	/// The RadRotator control works with HTML frames allowing the developer to create various interesting animation effects on their frames based on the RotatorScrollDirection or RotatorTransitionType property settings.
	/// </summary>
	[ToolboxBitmap(typeof(RadRotator), "Telerik.WebControls.RadRotator.bmp")]
	[DefaultEvent("ItemClicked")]
	[DefaultProperty("ContentFile")]
	[ParseChildren(true)]
	[ToolboxData("<{0}:RadRotator runat=\"server\"></{0}:RadRotator>")]
	[Designer(typeof(RadRotatorDesigner))]
	public class RadRotator : Telerik.RadRotatorUtils.RadControl, IPostBackEventHandler, INamingContainer, IPostBackDataHandler
	{
		#region Rotator enums
		/// <summary>
		/// Enumeration that specifies the transition effect for the frames.
		/// </summary>
		public enum RotatorTransitionEffect
		{
			/// <summary>
			/// All standard filters will be used
			/// </summary>
			RANDOM = -2,
			/// <summary>
			/// No effect will be used
			/// </summary>
			NONE = -1,
			Barn = 0,
			Blinds = 1,
			Checkerboard = 2,
			Fade = 3,
			GradientWipe = 4,
			Inset = 5,
			Iris = 6,
			Pixelate = 7,
			RadialWipe = 8,
			RandomBars = 9,
			RandomDissolve = 10,
			Slide = 11,
			Spiral = 12,
			Stretch = 13,
			Strips = 14,
			Wheel = 15,
			ZigZag = 16
		}

		/// <summary>
		/// Enumeration that specifies in which direction the frames will be scrolled.
		/// </summary>
		public enum RotatorScrollDirection
		{
			Up = 0,
			Down = 1,
			Left = 2,
			Right = 3
		}

		/// <summary>
		/// Specifies the type of the presenting animation.
		/// </summary>
		public enum RotatorTransitionType
		{
			Scroll = 0,
			Slideshow = 1
		}

		#endregion

		#region Fields
	
		private string _tickerInitializer;
		private bool _hasTickers = false;
		private object _dataSource;
		private ITemplate _frameTemplate;
		//runtime
		private RadRotatorFrameCollection _rotatorFrames;
		/// <summary>
		/// The order must match RotatorTransitionEffect exactly, because the array is indexed by
		/// the enum value: Barn is entry 0 and ZigZag is entry 16, 17 entries in all. If an effect
		/// is added or reordered here without the same change to the enum, the wrong filter is
		/// sent.
		/// </summary>
		private string[] _transformInitializers = new string[]
			{
				"progid:DXImageTransform.Microsoft.Barn( motion=out,orientation=vertical)",
				"progid:DXImageTransform.Microsoft.Blinds( Bands=10,direction=up)", 	
				"progid:DXImageTransform.Microsoft.Checkerboard( Direction=right,SquaresX=2,SquaresY=2)",
				"progid:DXImageTransform.Microsoft.Fade(Overlap=1.00)",
				"progid:DXImageTransform.Microsoft.GradientWipe(GradientSize=0.25,wipestyle=0,motion=forward)",
				"progid:DXImageTransform.Microsoft.Inset()",
				"progid:DXImageTransform.Microsoft.Iris(irisstyle=PLUS,motion=out)",
				"progid:DXImageTransform.Microsoft.Pixelate(MaxSquare=50)",
				"progid:DXImageTransform.Microsoft.RadialWipe(wipestyle=CLOCK)",
				"progid:DXImageTransform.Microsoft.RandomBars()",
				"progid:DXImageTransform.Microsoft.RandomDissolve()",
				"progid:DXImageTransform.Microsoft.Slide(slidestyle=HIDE,Bands=1)",
				"progid:DXImageTransform.Microsoft.Spiral(GridSizeX=16,GridSizeY=16)",
				"progid:DXImageTransform.Microsoft.Stretch(stretchstyle=SPIN)",
				"progid:DXImageTransform.Microsoft.Strips(motion=leftdown)",
				"progid:DXImageTransform.Microsoft.Wheel(spokes=4)",
				"progid:DXImageTransform.Microsoft.Zigzag(GridSizeX=16,GridSizeY=16)"
			};
		private HtmlGenericControl control_div = null;
		private HtmlGenericControl frame_container = null;

		#endregion

		#region Properties

		#region Design-time

		/// <summary>
		/// Gets the number of frames in RadRotator.
		/// </summary>
		[Browsable(false)]
		[Bindable(false)]
		public int NumberOfFrames
		{
			// Returns 0 until the frames have been built.
			get
			{
				if (this._rotatorFrames != null)
				{
					return this._rotatorFrames.Count;
				}
				return 0;
			}
		}
	
		/// <summary>
		/// Specifies the text shown when the cursor hovers the RadRotator instance.
		/// </summary>
		[Category("Appearance")]
		[Description("Specifies the tooltip that appears when the user moves the mouse over the control.")]
		public override string ToolTip
		{
			get
			{
				Object obj = ViewState["ToolTip"];
				return((obj == null) ? String.Empty : (string)obj);
			}
			set
			{
				this.ViewState["ToolTip"] = value;
			}
		}

		/// <summary>
		/// Specifies whether the control will require postback event handling.
		/// </summary>
		[Description("Specifies whether the control will require postback event handling.")]
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool AutoPostBack{
			get
			{
				object obj = this.ViewState["AutoPostBack"];
				if(obj != null)
					return (bool)obj;
				else return false;
			}
			set
			{
				this.ViewState["AutoPostBack"] = value;
			}
		}

		/// <summary>
		/// Specifies whether the Rotator will advance to next frame automatically.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		[Description("Specifies whether RadRotator will advance through its slides automatically.")]
		public bool AutoAdvance
		{
			get
			{
				object obj = this.ViewState["AutoAdvance"];
				if(obj != null)
					return (bool)obj;
				else return true;
			}
			set
			{
				this.ViewState["AutoAdvance"] = value;
			}
		}

		/// <summary>
		/// Specifies whether any activity of the RadRotator will halt and resume once the user moves the mouse cursor in and out of the control.
		/// </summary>
		[Description("Specifies whether scrolling or slideshows pause when the user hoovers the mouse cursor over the control.")]
		[DefaultValue(true)]
		[Category("Behavior")]
		public bool PauseOnMouseOver
		{
			get
			{
				object obj = this.ViewState["PauseOnMouseOver"];
				if(obj != null)
					return (bool)obj;
				else return true;
			}
			set
			{
				this.ViewState["PauseOnMouseOver"] = value;
			}
		}

		/// <summary>
		/// Specifies the custom transition effect applied on the RadRotator instance. Custom effect overrides TransitionEffect property settings.
		/// </summary>
		[Category("Appearance")]
		[DefaultValue("")]
		[Description("Specifies a custom transition effect that overrides the default filter strings used when TransitionEffect is set. Using this propery you can fine tune the DXTransform filters to your liking.")]
		public string CustomTransitionFilter
		{
			get
			{
				object obj = ViewState["CustomTransitionFilter"];
				return((obj == null) ? String.Empty : (string)obj);
			}
			set
			{
				ViewState["CustomTransitionFilter"] = value;
			}
		}

		/// <summary>
		/// Specifies the the delay between two frames when the Rotator is in slideshow mode. Value is expressed as milliseconds.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(4000)]
		[Description("Specifies the frame timeout in ms.")]
		public int FrameTimeout
		{
			get
			{
				object obj = ViewState["FrameTimeout"];
				return((obj == null) ? 4000 : (int)obj);
			}
			set
			{
				ViewState["FrameTimeout"] = value;
			}
		}

		/// <summary>
		/// Specifies how many frames to display at any time when in UP/DOWN scroll mode.
		/// </summary>
		[Description("Specifies how many frames are visible in rotator, when in scroll (UP/DOWN) mode.")]
		[Category("Appearance")]
		[DefaultValue(1)]
		public int FramesToShow
		{
			get
			{
				object obj = ViewState["FramesToShow"];
				return((obj == null) ? 1 : (int)obj);
			}
			set
			{
				ViewState["FramesToShow"] = value;
			}
		}

		/// <summary>
		/// Specifies the scroll speed when in UP/DOWN or LEFT/RIGHT mode. Value is expressed as milliseconds.
		/// </summary>
		[DefaultValue(10)]
		[Description("Specifies the speed with which scrolling occurs. The duration is in milliseconds of pause between sequential scrolls.")]
		[Category("Behavior")]
		public int ScrollSpeed
		{
			get
			{
				object obj = ViewState["ScrollSpeed"];
				return((obj == null) ? 10 : (int)obj);
			}
		set
			{
				ViewState["ScrollSpeed"] = value;
			}
		}

		/// <summary>
		/// Specifies in which direction scrolling will happen
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(RotatorScrollDirection.Up)]
		[Description("Specifies the direction for the scroller.")]
		public RotatorScrollDirection ScrollDirection
		{
			get
			{
				object obj = ViewState["ScrollDirection"];
				return((obj == null) ? RotatorScrollDirection.Up : (RotatorScrollDirection)obj);
			}
			set
			{
				ViewState["ScrollDirection"] = value;
			}
		}

		/// <summary>
		/// Specifies the transition type. Could be Scroll or Slideshow. When using Scroll allways set ScrollDirection
		/// </summary>
		[Description("Specifies the Transition type. Could be Scroll or Slideshow.")]
		[DefaultValue(RotatorTransitionType.Slideshow)]
		[Category("Behavior")]
		public RotatorTransitionType TransitionType
		{
			get
			{
				object obj = ViewState["TransitionType"];
				return((obj == null) ? RotatorTransitionType.Slideshow : (RotatorTransitionType)obj);
			}
			set
			{
				ViewState["TransitionType"] = value;
			}
		}

		/// <summary>
		/// Specifies the transition effect for the slideshow mode. If the TransitionType is set to Scroll this property is ignored
		/// </summary>
		[Description("Specifies the transition effect for the slideshow mode.")]
		[Category("Appearance")]
		[DefaultValue(RotatorTransitionEffect.NONE)]
		public RotatorTransitionEffect TransitionEffect
		{
			get
			{
				object obj = ViewState["TransitionEffect"];
				return((obj == null) ? RotatorTransitionEffect.NONE : (RotatorTransitionEffect)obj);
			}
			set
			{
				ViewState["TransitionEffect"] = value;
			}
		}

		/// <summary>
		///  Specifies whether the Rotator will use use non-abrupt scrolling effect when in UP/DOWN or LEFT/RIGHT mode.
		/// </summary>
		[Description("Specifies whether the Rotator will use smoothscroll effect when in Scroll mode.")]
		[Category("Appearance")]
		[DefaultValue(true)]
		public bool UseSmoothScroll
		{
			get
			{
				object obj = ViewState["UseSmoothScroll"];
				return((obj == null) ? true : (bool)obj);
			}
			set
			{
				ViewState["UseSmoothScroll"] = value;
			}
		}
		
		/// <summary>
		/// Specifies whether the Rotator will select a random Frame to display when in Slideshow mode.
		/// </summary>
		[Description("Specifies whether the Rotator will choose a random slide when in Slideshow mode.")]
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool UseRandomSlide
		{
			get
			{
				object obj = ViewState["UseRandomSlide"];
				return((obj == null) ? false : (bool)obj);
			}
			set
			{
				ViewState["UseRandomSlide"] = value;
			}
		}

		/// <summary>
        ///  Specifies the height of the RadRotator instance.
		/// </summary>
		[DefaultValue(100)]
		[Category("Layout")]
		[Description("Specifies the height of the RadRotator instance.")]
		public override Unit Height
		{
			get
			{
				object obj = ViewState["Height"];
				return((obj == null) ? Unit.Pixel(100) : (Unit)obj);
			}
			set
			{
				// A negative size throws ArgumentOutOfRangeException. When no height is set, the
				// default is 100 pixels.
				if (value.Value < 0)
				{
					throw new ArgumentOutOfRangeException("value");
				}				
				this.ViewState["Height"] = value;
			}
		}

		/// <summary>
		///  Specifies the width of the RadRotator instance.
		/// </summary>
		[Category("Layout")]
		[DefaultValue(300)]
		[Description("Specifies the width of the RadRotator instance.")]
		public override Unit Width
		{
			get
			{
				object obj = ViewState["Width"];
				return((obj == null) ? Unit.Pixel(300) : (Unit)obj);
			}
			set
			{
				if (value.Value < 0)
				{
					throw new ArgumentOutOfRangeException("value");
				}				
				this.ViewState["Width"] = value;
			}
		}

		/// <summary>
		/// Specifies the smooth-scrolling effect delay in milliseconds.
		/// </summary>
		[Category("Behavior")]
		[Description("Specifies the smooth-scrolling effect delay of the RadRotator instance.")]
		[DefaultValue(10)]
		public int SmoothScrollDelay
		{
			get
			{
				object obj = ViewState["SmoothScrollDelay"];
				return((obj == null) ? 10 : (int)obj);
			}
			set
			{
				ViewState["SmoothScrollDelay"] = value;
			}
		}

		#endregion
		#region Runtime

		/// <summary>
		/// Specifies the data source to bind the RadRotator instance to.
		/// </summary>
		[Category("Data")]
		[Bindable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object DataSource
		{
			get
			{
				return _dataSource;
			}
			set
			{
				// Only null, an IListSource or an IEnumerable is accepted.
				if (value != null &&
					!(value is IListSource) &&
					!(value is System.Collections.IEnumerable))
				{
					throw (new ArgumentException("Invalid DataSource type."));
				}
				_dataSource = value;
				SetRequiresDataBinding();
			}
		}

		/// <summary>
		/// Specifies a table name in the RadRotator instance when binding to dataset.
		/// </summary>
		[Category("Data")]
		[Description("If databinding to a dataset, this field indicates the table to bind data to.")]
		public string DataMember
		{
			get{
				object obj = this.ViewState["DataMember"];
				if(obj == null)                
					return string.Empty;
				else
					return (string)obj;
			}
			set{
				this.ViewState["DataMember"] = value;
				this.SetRequiresDataBinding();
			}
		}

		/// <summary>
		/// Specifies the frame template to use for the RadRotator frames.
		/// </summary>
		[TemplateContainer(typeof(RadRotatorFrame))]
		[Bindable(false)]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable (false)]
		public ITemplate FrameTemplate
		{
			get
			{
				return _frameTemplate;
			}
			set	
			{
				_frameTemplate = value;
			}
		}

		/// <summary>
		/// Specifies a source file which data the RadRotator instance should load. 
		/// </summary>
		[Category("Setup")]
		[Editor(typeof(System.Web.UI.Design.UrlEditor), typeof(UITypeEditor))]
		[Description("The location (path + filename) of the XML content file used to populate the menu.")]
		public string ContentFile
		{
			get
			{
				object obj = ViewState["ContentFile"];
				return((obj == null) ? String.Empty : (string)obj);
			}
			set
			{
				ViewState["ContentFile"] = value;
				ChildControlsCreated = false;				
				// reset the number of created rotator items to force a refresh
				this.ViewState["ItemCount"] = null;
			}
		}
		#endregion

		/// <summary>
		/// Report the list of child items inside the group belonging to the Rotator instance.
		/// </summary>
		private RadRotatorFrameCollection Items
		{
			get
			{
				return _rotatorFrames;
			}
		}

		/// <summary>
		/// Overrides the default controls collection.
		/// </summary>
		[Browsable(false)]
		public override System.Web.UI.ControlCollection Controls
		{
			get
			{
				// Accessing Controls builds the children first, so callers never see an empty
				// collection before CreateChildControls has run.
				EnsureChildControls();
				return base.Controls;
			}
		}

		#region Unsupported properties

		/// <summary>
		/// BorderColor property is not supported.
		/// </summary>
		[Browsable (false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Bindable(false)]
		public Color BorderColor
		{
			get
			{
				return Color.Empty;
			}
		}


		/// <summary>
		/// BorderStyle property is not supported.
		/// </summary>
		[Browsable (false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Bindable(false)]
		public BorderStyle BorderStyle
		{
			get
			{
				return BorderStyle.NotSet;
			}
		}

		/// <summary>
		/// AccessKey property is not supported.
		/// </summary>
		[Browsable (false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Bindable(false)]
		public string AccessKey
		{
			get
			{
				return string.Empty; 
			}
		}

		/// <summary>
		/// BorderWidth property is not supported.
		/// </summary>
		[Browsable (false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Bindable(false)]
		public Unit BorderWidth
		{
			get
			{
				return new Unit();
			}
		}

		/// <summary>
		/// Font property is not supported.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Bindable(false)]
		public FontInfo Font
		{
			get
			{
				return base.Font;
			}
		}

		/// <summary>
		/// BackColor property is not supported.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Bindable(false)]
		public Color BackColor
		{
			get
			{
				return Color.Empty;
			}
		}

		/// <summary>
		/// ForeColor property is not supported.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Bindable(false)]
		public Color ForeColor
		{
			get
			{
				return Color.Empty;
			}
		}

		/// <summary>
		/// CssClass property is not supported.
		/// </summary>
		[Browsable (false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Bindable(false)]
		public string CssClass
		{
			get
			{
				return string.Empty;
			}
		}

		#endregion

		#endregion
		
		/// <summary>
		/// Creates a new RadRotator instance.
		/// </summary>
		public RadRotator()
		{

		}

		#region Run-time Methods

		protected override void CreateChildControls()
		{
			// No frames are built at design time.
			if (DesignMode == false)
			{
				//clear the collection
				this.Controls.Clear();

				/*
				 * The number of items is stored when creating from a data source, else create from the content file
				 */
				if (this.ViewState["ItemCount"] != null)
				{
					CreateControlsCollection(false);
				}
				else if (this.ContentFile != string.Empty)
				{
					CreateControlsCollection(true);
				}
				
			}
		}

		/// <summary>
		/// Parsed child markup is ignored. Content comes only from FrameTemplate, a data source or
		/// the content file.
		/// </summary>
		protected override void AddParsedSubObject(Object o)
		{

		}

		private void CreateControlsCollection(bool useDataSource)
		{
			object dataSource = null;

			// create rotator parent
			HtmlGenericControl parent = RenderContainer();

			if (useDataSource)
			{
				if (_dataSource == null && this.ContentFile != string.Empty)
				{
					_dataSource = new DataSet();
					// ToLower makes the "http" prefix check case-insensitive. Such a value is read
					// as a URL; any other value is treated as a virtual path and mapped to a
					// physical file.
					if (this.ContentFile.ToLower().StartsWith("http"))
					ReadContentXml(_dataSource as DataSet, this.ContentFile);
					else ReadContentXml(_dataSource as DataSet, Context.Server.MapPath(this.ContentFile));
				}
				dataSource = _dataSource;
			}
			else
			{
				// get the number of existing items and display them as frames
				int currentItems = (int) this.ViewState["ItemCount"];
				if (currentItems != -1)
				{
					// Yields currentItems null data items, so the same frames and IDs are
					// recreated without the original data.
					dataSource = new DummyDataSource(currentItems);
				}
			}

			// build the rotator frame collection
			ArrayList frames = new ArrayList();

			IEnumerator e = ConvertToIEnumerable(dataSource, DataMember).GetEnumerator();
			int index = 0;
			while (e.MoveNext())
			{
				RadRotatorFrame radRotatorFrame = 
						new RadRotatorFrame(index, e.Current);
				HtmlGenericControl radFrame = this.CreateFrame(parent, radRotatorFrame);
				
				if(AutoPostBack)
				{
					// The event argument is the rotator ClientID, then "_", then the frame
					// ClientID. RaisePostBackEvent keeps only the text after the last underscore,
					// which is the frame's own ID, for example "frame3".
					string onClick = Page.GetPostBackEventReference(this, this.ClientID + "_" + radFrame.ClientID);  
					
					//attach to the frame element the clickhandler
					radFrame.Attributes.Add("onclick", onClick);
				}
				// The template is instantiated before DataBind so that binding expressions inside
				// it resolve against the frame's data item.
				if (FrameTemplate != null)
				{
					FrameTemplate.InstantiateIn(radRotatorFrame);
				}
				// Frames rebuilt by count carry null data items, so they are not data-bound and
				// ItemDataBound is not raised for them.
				if(useDataSource)
				{
					radRotatorFrame.DataBind();
					this.OnItemDataBound(new RadRotatorItemEventArgs(radRotatorFrame));
				}

				frames.Add(radRotatorFrame);

				index++;
			}
			this._rotatorFrames = new RadRotatorFrameCollection(frames);

			// Set before returning so that a later EnsureChildControls does not run
			// CreateChildControls again and discard frames built during data binding.
			ChildControlsCreated = true;
			// store the number of rotator content items
			this.ViewState["ItemCount"] = index;
			
		}

		private static void ReadContentXml(DataSet dataSet, string path)
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			// DTDs in the content file are skipped, and with no resolver no external resources are
			// fetched while reading.
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.XmlResolver = null;
			using (XmlReader reader = XmlReader.Create(path, settings))
			{
				dataSet.ReadXml(reader);
			}
		}

		#region Overriden Methods

		protected internal override string[] JavaScriptFiles
		{
			get
			{
				return new string[]	{"RadRotator.js", "RadTicker.js"};
			}
		}


		protected override string[] ControlCssFiles
		{
			get
			{
				return new string[] {};
			}
		}


		protected internal override string InitScript
		{
			get
			{
				StringBuilder sb = new StringBuilder();

				this.InitScriptInitializer(sb);

				return sb.ToString();
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			// This must run before Render, because InitScriptInitializer reads _hasTickers and
			// _tickerInitializer. Setting OnTickerEndCode here also means the values are in place
			// before the tickers themselves render.
			_tickerInitializer = ProcessTickers();
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// build collection here too
			this.EnsureChildControls();
			// needed for OnPostback to work
			this.Page.RegisterRequiresPostBack(this);
			
			// The error message is written whenever there is one, even if rendering then
			// continues.
			string errorMessage = String.Empty;
			bool canRender = CheckWorkingConditions(out errorMessage);
			if(errorMessage != String.Empty)
				writer.Write(errorMessage);
			if(!canRender)
			{
				return;
			}

			if(this._rotatorFrames == null)
				throw new Exception("RadRotator: You have not specified a template OR there is problem with your databinding expression (possibly you haven't specified a datasource or content file).");

			// The client ids follow the pattern ClientID plus a suffix: "_wrapper", "_Div" and
			// "_FrameContainer". They are assigned here because control_div and frame_container
			// are created in CreateChildControls.
			writer.AddAttribute(HtmlTextWriterAttribute.Id,this.ClientID+"_wrapper");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			control_div.Attributes.Add("id", this.ClientID + "_Div");
			frame_container.Attributes.Add("id", this.ClientID + "_FrameContainer");
			RenderVersionStamp(writer);
			this.RenderScriptFile(writer, "RadRotator.js", "RadRotator.js");
			base.RenderContents(writer);

			string initScript = GenerateScriptInitializer();
			if (initScript != string.Empty)
				writer.Write(initScript);
			writer.RenderEndTag();
		}

		/// <summary>
		/// Groups the tickers by frame and chains them. The first ticker in each frame is started
		/// by the string stored in "&lt;rotator&gt;.&lt;frameId&gt;_s", and each later one is
		/// started by the previous ticker's end code. For a frame holding tickers A, B and C: A's
		/// end code starts B, B's starts C, and C gets none.
		/// </summary>
		private string ProcessTickers()
		{
			if(!HasTickers(this))
				return string.Empty;
	
			_hasTickers = true;

			ArrayList tickers = GetTickers(this);

			Hashtable frameTickers = new Hashtable();
			
			foreach(TickerInRotator tir in tickers)
			{
				if(!frameTickers.Contains(tir._parent.ClientID))
					frameTickers[tir._parent.ClientID] = new Queue();
				((Queue)(frameTickers[tir._parent.ClientID])).Enqueue(tir._ticker);
			}

			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("{0}.TickerIdArray{1}", ClientID, GetTickerIdArray(tickers));

			sb.AppendFormat("{0}.NumberOfTickers = {1};", ClientID, tickers.Count);

			foreach(string frameId in frameTickers.Keys)
			{
			
				string firstTickerId = ((RadTicker)((Queue)(frameTickers[frameId])).Peek()).ClientID;
				sb.AppendFormat("{0}.{1}_s = '{2}.StartTicker();';", ClientID, frameId, firstTickerId);

				if(((Queue)(frameTickers[frameId])).Count > 1)
				{
					int tickerCount = ((Queue)(frameTickers[frameId])).Count;
					// This runs Count - 1 times. Each pass dequeues one ticker and peeks at the
					// one after it, so the last ticker is never dequeued and keeps whatever end
					// code it already had.
					for(int i = 1 ; i<tickerCount ; ++i)
					{
						
						RadTicker ticker =(RadTicker)((Queue)(frameTickers[frameId])).Dequeue();
												
						string nextTickerId = ((RadTicker)((Queue)(frameTickers[frameId])).Peek()).ClientID;
						
						ticker.OnTickerEndCode = nextTickerId + ".StartTicker();"; 
					}
				}

			}

			return sb.ToString();
		}

		private string GetTickerIdArray(ArrayList tickers)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat(" = new Array(");
			foreach(TickerInRotator tir in tickers)
				sb.AppendFormat("'{0}',", tir._ticker.ClientID);
			//remove last ,
			string s = sb.ToString();
			// Removes the trailing comma, so "'a','b'," becomes " = new Array('a','b');".
			s = s.Remove(s.Length-1, 1);
			s = s + ");";
			return s;
		}

		private string GetFrameIdArray(RadRotatorFrameCollection frames)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat(" = new Array(");
			foreach(RadRotatorFrame rf in frames)
				sb.AppendFormat("'{0}',", rf.Parent.ClientID);
			//remove last ,
			string s = sb.ToString();
			s = s.Remove(s.Length-1, 1);
			s = s + ");";
			return s;
		}

		internal struct TickerInRotator
		{
			internal Control _parent;
			internal  RadTicker _ticker;

			public TickerInRotator(Control _parent, RadTicker _ticker)
			{
				this._parent = _parent;
				this._ticker = _ticker;
			}
		}

		private ArrayList GetTickers(Control ctrl)
		{
			ArrayList tickers = new ArrayList();
			if(ctrl.Controls.Count == 0)
				return null;
			
			foreach(Control c in ctrl.Controls)
			{
				if(c is RadTicker)
				{
					TickerInRotator tir;
					// The key is the parent of the control that holds the ticker. For a ticker
					// placed directly in a RadRotatorFrame, that is the "frameN" div or td, whose
					// ClientID is also what GetFrameIdArray emits. This is what lets the per-frame
					// start strings line up with the frame ids on the client.
					tir._parent = ctrl.Parent;
					tir._ticker = (RadTicker)c;
					tickers.Add(tir);
				}
				if(c.Controls.Count > 0)
				{
					ArrayList childTickers = GetTickers(c);
					if(childTickers!=null)
					{
						foreach(TickerInRotator childTicker in childTickers)
							tickers.Add(childTicker);
					}
				}
			}
			return tickers;
		}

		private bool HasTickers(Control ctrl)
		{
			if(ctrl.Controls.Count == 0)
				return false;
			
			foreach(Control c in ctrl.Controls)
			{
				if(c is RadTicker)
					return true;
				// Stops at the first ticker found at any depth.
				if(c.Controls.Count > 0 && HasTickers(c))
					return true;
			}
			return false;
		}

		private string GenerateTransitionArray()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat(" = new Array(");
			
			foreach(string str in _transformInitializers)
				sb.AppendFormat("'{0}',", str);
			//remove last ,
			string s = sb.ToString();
			s= s.Remove(s.Length-1, 1);
			s= s + ");";
			return s;
		}

		private void InitScriptInitializer(StringBuilder sb)
		{
			// Booleans are written as 1 or 0 through Convert.ToDecimal. Enums are written by name,
			// for example 'Slideshow' or 'Up'.
			sb.AppendFormat("window[\"{0}\"] = new RadRotator('{0}',{1});",
			                this.ClientID,
			                this.FramesToShow);

			sb.AppendFormat("window[\"{0}\"].AutoAdvance = {1};",
			                this.ClientID,
			                Convert.ToDecimal(this.AutoAdvance));

			sb.AppendFormat("window[\"{0}\"].FrameTimeout = {1};",
			                this.ClientID,
			                this.FrameTimeout);

			sb.AppendFormat("window[\"{0}\"].RotatorMode = '{1}';",
			                this.ClientID,
			                this.TransitionType);

			sb.AppendFormat("window[\"{0}\"].NumberOfFrames = {1};",
			                this.ClientID,
			                this._rotatorFrames.Count);

			sb.AppendFormat("window[\"{0}\"].PauseOnMouseOver = {1};",
			                this.ClientID,
			                Convert.ToDecimal(this.PauseOnMouseOver));

			sb.AppendFormat("window[\"{0}\"].HasTickers = {1};",
			                this.ClientID,
			                Convert.ToDecimal(this._hasTickers));

			sb.AppendFormat("window[\"{0}\"].FrameIdArray{1}",
			                this.ClientID,
			                this.GetFrameIdArray(this._rotatorFrames));

			// _tickerInitializer holds the ticker id array, the ticker count and one start string
			// per frame, all built in OnPreRender.
			if(this._hasTickers == true)
				sb.Append(this._tickerInitializer);

			// scroll or slideshow
			if (this.TransitionType == RotatorTransitionType.Scroll)
			{
				sb.AppendFormat("window[\"{0}\"].ScrollSpeed = {1};",
				                this.ClientID,
				                this.ScrollSpeed);

				sb.AppendFormat("window[\"{0}\"].ScrollDirection = '{1}';",
				                this.ClientID,
				                this.ScrollDirection);
				sb.AppendFormat("window[\"{0}\"].UseSmoothScroll = {1};",
				                this.ClientID,
				                Convert.ToDecimal(this.UseSmoothScroll));
				sb.AppendFormat("window[\"{0}\"].SmoothScrollDelay = {1};",
				                this.ClientID,
				                this.SmoothScrollDelay);
			}
			else
			{
				//Slideshow mode
				//Custom or preset effect?
				if (this.CustomTransitionFilter == string.Empty)
				{
					//preset
					sb.AppendFormat("window[\"{0}\"].UseRandomSlide = {1};",
					                this.ClientID,
					                Convert.ToDecimal(this.UseRandomSlide));

					switch(this.TransitionEffect)
					{
						case RotatorTransitionEffect.NONE:
							sb.AppendFormat("window[\"{0}\"].UseTransition = 0;",
							                this.ClientID);
							break;
						case RotatorTransitionEffect.RANDOM:
							sb.AppendFormat("window[\"{0}\"].UseTransition = 1;",
							                this.ClientID);
							sb.AppendFormat("window[\"{0}\"].UseRandomEffect = 1;",
							                this.ClientID);
							// With RANDOM the client receives every preset filter string and picks
							// among them.
							sb.AppendFormat("window[\"{0}\"].TransitionStrings{1};",
							                this.ClientID,
							                this.GenerateTransitionArray());
							break;
						default:
							sb.AppendFormat("window[\"{0}\"].UseTransition = 1;",
							                this.ClientID);
							sb.AppendFormat("window[\"{0}\"].TransitionString = '{1}';",
							                this.ClientID,
							                this._transformInitializers[(int)this.TransitionEffect]);
							sb.AppendFormat("window[\"{0}\"].UseRandomEffect = 0;",
							                this.ClientID);
							break;

					}

				}
				else
				{
					//custom
					sb.AppendFormat("window[\"{0}\"].UseTransition = 1;",
					                this.ClientID);
					sb.AppendFormat("window[\"{0}\"].TransitionString = '{1}';",
					                this.ClientID,
					                this.CustomTransitionFilter);
				}
			}
			sb.AppendFormat("window[\"{0}\"].Start();",
			                this.ClientID);
		}

		private string GenerateScriptInitializer()
		{
			// With no frames, no script is emitted. This also keeps GetFrameIdArray from running
			// on an empty collection.
			if (_rotatorFrames.Count < 1)
				return string.Empty;
		
			StringBuilder sb = new StringBuilder();
			sb.Append("<script type=\"text/javascript\">");

			InitScriptInitializer(sb);

			sb.Append("</script>");

			return sb.ToString();
		}

		#endregion 

		#region Private Methods

		/// <summary>
		/// Left and right scrolling places the frames side by side as cells of a single table row.
		/// Up and down scrolling, and slideshow mode, stack the frames as divs.
		/// </summary>
		private bool UsingTableRendering()
		{
			if (this.TransitionType == RotatorTransitionType.Slideshow)
				return false;

			switch (this.ScrollDirection)
			{
				case RotatorScrollDirection.Up:
					return false;
				case RotatorScrollDirection.Down:
					return false;
				case RotatorScrollDirection.Left:
					return true;
				case RotatorScrollDirection.Right:
					return true;
				default:
					return false;
			}
		}

		private HtmlGenericControl CreateFrame(HtmlGenericControl parent, RadRotatorFrame item)
		{
			string frameType = string.Empty;
			if (this.UsingTableRendering())
				frameType = "td";
			else 
				frameType = "div";

			HtmlGenericControl genCon = new System.Web.UI.HtmlControls.HtmlGenericControl(frameType);

			parent.Controls.Add(genCon);
			genCon.Controls.Add(item);

			// Gives the IDs "frame0", "frame1" and so on in data order. Click handling finds the
			// frame again by this ID, so changing the pattern breaks the mapping from a postback
			// back to its frame.
			genCon.ID = "frame"+item.ItemIndex;
			genCon.Style.Add("overflow", "hidden");

			return genCon;
		}


		/// <summary>
		/// Builds the wrapper div and the frame container. The return value is where frames get
		/// added: the single tr when table rendering is used, otherwise the container div.
		/// </summary>
		private HtmlGenericControl RenderContainer()
		{
			//create a wrapper div
			control_div = new HtmlGenericControl("div");
			this.Controls.Add(control_div);
			if(this.CssClass != string.Empty)
				control_div.Attributes.Add("class",this.CssClass);
			if(this.ToolTip != string.Empty)
				control_div.Attributes.Add("title",this.ToolTip);
			control_div.Style.Add("overflow", "hidden");
			control_div.Style.Add("position","relative");
			control_div.Style.Add("height",Height.ToString());
			control_div.Style.Add("width",Width.ToString());
			
			HtmlGenericControl child = null;
			HtmlGenericControl body = null;
			if (UsingTableRendering())
			{
				frame_container = new HtmlGenericControl("table");
				control_div.Controls.Add(frame_container);
				frame_container.Attributes.Add("cellpadding","0px");
				frame_container.Attributes.Add("cellspacing","0px");
					
				body = new HtmlGenericControl("tbody");
				frame_container.Controls.Add(body);
				child = new HtmlGenericControl("tr");
				// The tr is what RenderContainer returns, so every frame becomes one cell in a
				// single row.
				body.Controls.Add(child);
			}
			else
			{
				frame_container = new HtmlGenericControl("div");
				control_div.Controls.Add(frame_container);
			}

			frame_container.Style.Add("position","relative");
			// The container is as wide as the control, so with div rendering each frame fills the
			// visible width.
			frame_container.Style.Add("width",Width.ToString());
			if (UsingTableRendering())
				return child;
			else 
				return frame_container;

		}

		#endregion

		/// <summary>
		/// Overrides the OnDataBinding event.
		/// </summary>
		/// <param name="e">EventArgs object.</param>
		protected override void OnDataBinding(EventArgs e)
		{
		
			base.OnDataBinding (e);
			// Child controls and their view state are cleared first, so binding replaces any
			// frames created earlier in the request instead of adding to them.
			if (this.DataSource != null)
			{
				this.Controls.Clear();
				ClearChildViewState();

				CreateControlsCollection(true);

				// Restarts view state tracking so that changes made to the newly built children
				// are recorded.
				if (IsTrackingViewState)
				{
					TrackViewState();
				}
			}

		}

		/// <summary>
		/// Called when the data binding settings change.
		/// </summary>
		private void SetRequiresDataBinding()
		{			
		}
		#endregion

		#region Utilities

		/// <summary>
		/// Accepts an IListSource or an IEnumerable and returns null for null. For a source that
		/// holds several lists, such as a DataSet, an empty DataMember selects the first list. A
		/// DataMember that matches no list throws "Missing DataMember".
		/// </summary>
		private IEnumerable ConvertToIEnumerable(object dataSource, string dataMember)
		{
			if (dataSource != null)
			{
				IListSource ds = dataSource as IListSource;
				if (ds != null)
				{
					IList listData = ds.GetList();
					if (!ds.ContainsListCollection)
					{
						return listData;
					}

					// More than 1 collection of data is available - use dataMember to select
					if ((listData != null) && (listData is ITypedList))
					{
						ITypedList iTypedList = listData as ITypedList;
						PropertyDescriptorCollection pdc = iTypedList.GetItemProperties(new PropertyDescriptor[] {});
						if (pdc == null || pdc.Count == 0)
						{
							throw new Exception("DataSet without DataMembers.");
						}
						
						PropertyDescriptor pd = null;
						if (dataMember == null || dataMember.Length == 0)
						{
							pd = pdc[0];
						}
						else
						{
							pd = pdc.Find(dataMember, true);
						}

						if (pd != null)
						{
							// Retrieve the first item of the current data so we can query
							// it for the IEnumerable object we'll return.
							object tbl1Obj = listData[0];

							// Now query the first item for the member named in pd.Name
							object newObj = pd.GetValue(tbl1Obj);

							if (
								(newObj != null) &&
								(newObj is IEnumerable))
							{
								return (IEnumerable) newObj;
							}
						}

						// If we've gotten this far, something didn't match what
						// it needed to be to retrieve the data, or the member
						// was missing or something else was wrong.
						throw new Exception("Missing DataMember " + dataMember);
					}
				}
				if (dataSource is IEnumerable)
				{
					return ((IEnumerable) dataSource);
				}
			}
			return null;
		}

		/// <summary>
		/// Depth-first search by server ID (not ClientID) that returns the first match, or null if
		/// nothing matches.
		/// </summary>
		private Control FindControlEx(string id, ControlCollection controls)
		{
			int i;
			Control res = null;
			for (i = 0; i < controls.Count; i++)
			{
				if(controls[i].ID == id)
				{
					res = controls[i];
					break;
				}
				if (controls[i].Controls.Count > 0)
				{
					res = FindControlEx(id,controls[i].Controls);
					if(res != null) break;
				}
			}
			return res;
		}

		/// <summary>
		/// Overrides the default FindControl() method in order to search recursively in the collecttion.
		/// </summary>
		/// <param name="id">String that represents the ID to search for.</param>
		/// <returns>Control object with the specified ID.</returns>
		public override Control FindControl(string id)
		{
			// This searches the whole subtree, including inside nested naming containers, unlike
			// the base FindControl.
			return FindControlEx(id,this.Controls);
		}
		#endregion

		#region Data Types
		/// <summary>
		/// Dummy data source used when reconstructing the controls from viewstate
		/// </summary>
		internal sealed class DummyDataSource : ICollection
		{
			private int dataItemCount;

			public DummyDataSource(int dataItemCount)
			{
				this.dataItemCount = dataItemCount;
			}

			public int Count
			{
				get
				{
					return dataItemCount;
				}
			}

			public bool IsReadOnly
			{
				get
				{
					return false;
				}
			}

			public bool IsSynchronized
			{
				get
				{
					return false;
				}
			}

			public object SyncRoot
			{
				get
				{
					return this;
				}
			}

			public void CopyTo(Array array, int index)
			{
				IEnumerator e = this.GetEnumerator();
				while (e.MoveNext())
				{
					array.SetValue(e.Current, index++);
				}
			}

			public IEnumerator GetEnumerator()
			{
				return new DummyDataSourceEnumerator(dataItemCount);
			}

			private class DummyDataSourceEnumerator : IEnumerator
			{
				private int count;
				private int index;

				public DummyDataSourceEnumerator(int count)
				{
					this.count = count;
					this.index = -1;
				}
 
				public object Current
				{
					get
					{
						return null;
					}
				}

				public bool MoveNext()
				{
					index++;
					return (index < count);
				}

				public void Reset()
				{
					index = -1;
				}
			}
		}	
		#endregion		

		#region Events
		/// <summary>
		/// The delegate for the ItemDataBound event.
		/// </summary>
		public delegate void RadRotatorItemEventHandler(object sender, RadRotatorItemEventArgs e);

		/// <summary>
		/// Event fired after a RadRotatorFrame is databound.
		/// </summary>
		[Category("Behavior")]
		[Description("Fired after a RadRotatorFrame is databound.")]
		public event RadRotatorItemEventHandler ItemDataBound;

		/// <summary>
		/// The delegate for the ItemClicked event.
		/// </summary>
		public delegate void RadRotatorClickEventHandler(object o, RadRotatorClickEventArgs e);

		/// <summary>
		/// Event fired when a frame is clicked.
		/// </summary>
		public event RadRotatorClickEventHandler ItemClicked;
		internal void OnItemClick(RadRotatorClickEventArgs e)
		{
			if (ItemClicked != null)
			{
				ItemClicked(this, e);
			}
		}
		internal void OnItemDataBound(RadRotatorItemEventArgs e)
		{
			if (ItemDataBound != null)
			{
				ItemDataBound(this, e);
			}
		}
		#endregion

		#region Post-Back functionality

		/// <summary>
		/// Method that implements the IPostBackEventHandler interface.
		/// </summary>
		/// <param name="eventArgument">The string that identifies the frame.</param>

		public void RaisePostBackEvent(string eventArgument)
		{
			// eventArgument will look somethink like this:
			// ClientID of the RadRotator control + "_" + ClientID of the RadRotatorFrame control
			// we need the frame ClientID - that's why we split the eventArgument

			string [] idParts = eventArgument.Split('_');
			// For "Rotator1_Rotator1_frame3" this yields "frame3". That works only because frame
			// IDs are built as "frame" + index with no underscore.
			string radFrameClientId = idParts[idParts.Length-1];

			// find the radFrame & its index
			Control c = FindControl(radFrameClientId);
			
			// CreateFrame adds the RadRotatorFrame as the first child of the frame element, so
			// Controls[0] is the frame whose index and data the click event reports.
			if (c.Controls[0] is RadRotatorFrame)
				OnItemClick (new RadRotatorClickEventArgs((RadRotatorFrame)c.Controls[0]));
		}

		public void RaisePostDataChangedEvent()
		{
			// there is no implementation for it - required for IPostBackDataHandler interface
		}

		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			// there is no implementation for it - required for IPostBackDataHandler interface
			return false;
		}

		#endregion

	}
}

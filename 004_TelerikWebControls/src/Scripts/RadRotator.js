/* RadRotator client object: shows the frames that RadRotator renders as a slideshow or scrolls them. */
function RadRotator(id, framesToShow)
{
	this.Id = id;
	this.FramesToShow = framesToShow;
	this.AutoAdvance = 1;
	this.FrameTimeout = 4000;
	this.RotatorMode = "Slideshow";
	this.NumberOfFrames = 0;
	this.PauseOnMouseOver = 1;
	this.HasTickers = 0;
	this.FrameIdArray = [];
	this.ScrollSpeed = 10;
	this.ScrollDirection = "Up";
	this.UseSmoothScroll = 1;
	this.SmoothScrollDelay = 10;
	this.UseRandomSlide = 0;
	this.UseTransition = 0;
	this.UseRandomEffect = 0;
	this.TransitionStrings = [];
	this.TransitionString = "";
	this.Paused = false;
}

RadRotator.prototype.Start = function()
{
	var rotator = this;
	this.Div = document.getElementById(this.Id + "_Div");
	this.Container = document.getElementById(this.Id + "_FrameContainer");
	this.Frames = [];
	for (var i = 0; i < this.FrameIdArray.length; i++)
		this.Frames[i] = document.getElementById(this.FrameIdArray[i]);
	if (this.PauseOnMouseOver)
	{
		this.Div.onmouseover = function() { rotator.Paused = true; };
		this.Div.onmouseout = function() { rotator.Paused = false; };
	}
	if (this.RotatorMode == "Scroll")
		this.StartScroll();
	else
		this.StartSlideshow();
};

RadRotator.prototype.Later = function(method, delay)
{
	var rotator = this;
	window.setTimeout(function() { rotator[method](); }, delay);
};

/* Runs the code that starts the first ticker of a frame that comes into view. */
RadRotator.prototype.FrameShown = function(frame)
{
	var code = this.HasTickers ? this[frame.id + "_s"] : null;
	if (code)
		eval(code);
};

RadRotator.prototype.StartSlideshow = function()
{
	for (var i = 0; i < this.Frames.length; i++)
		this.Frames[i].style.display = (i == 0) ? "" : "none";
	this.Current = 0;
	this.FrameShown(this.Frames[0]);
	if (this.AutoAdvance && this.Frames.length > 1)
		this.Later("NextSlide", this.FrameTimeout);
};

RadRotator.prototype.NextSlide = function()
{
	if (this.Paused)
	{
		this.Later("NextSlide", this.FrameTimeout);
		return;
	}
	var count = this.Frames.length;
	var next = (this.Current + 1) % count;
	if (this.UseRandomSlide)
	{
		next = Math.floor(Math.random() * (count - 1));
		if (next >= this.Current)
			next++;
	}
	var filter = "";
	if (this.UseTransition)
		filter = this.UseRandomEffect ? this.TransitionStrings[Math.floor(Math.random() * this.TransitionStrings.length)] : this.TransitionString;
	// DXImageTransform filters exist in Internet Explorer only; elsewhere the frame just changes
	var useFilter = filter && this.Div.filters;
	if (useFilter)
	{
		this.Div.style.filter = filter;
		this.Div.filters[0].Apply();
	}
	this.Frames[this.Current].style.display = "none";
	this.Frames[next].style.display = "";
	if (useFilter)
		this.Div.filters[0].Play();
	this.Current = next;
	this.FrameShown(this.Frames[next]);
	this.Later("NextSlide", this.FrameTimeout);
};

RadRotator.prototype.StartScroll = function()
{
	var count = this.Frames.length;
	this.Vertical = (this.ScrollDirection == "Up" || this.ScrollDirection == "Down");
	this.Forward = (this.ScrollDirection == "Up" || this.ScrollDirection == "Left");
	this.Shown = this.Vertical ? this.FramesToShow : 1;
	this.FrameSize = Math.floor((this.Vertical ? this.Div.offsetHeight : this.Div.offsetWidth) / this.Shown);
	for (var i = 0; i < count; i++)
		this.Frames[i].style[this.Vertical ? "height" : "width"] = this.FrameSize + "px";
	if (!this.Vertical)
	{
		this.Container.style.tableLayout = "fixed";
		this.Container.style.width = (this.FrameSize * count) + "px";
	}
	this.Offset = 0;
	for (var i = 0; i < count && i < this.Shown; i++)
		this.FrameShown(this.Frames[i]);
	if (this.AutoAdvance && count > this.Shown)
		this.Later("NextScroll", this.ScrollSpeed);
};

RadRotator.prototype.NextScroll = function()
{
	if (this.Paused)
	{
		this.Later("NextScroll", this.ScrollSpeed);
		return;
	}
	var row = this.Frames[0].parentNode;
	if (this.Forward)
	{
		this.FrameShown(row.children[this.Shown]);
	}
	else
	{
		// the last frame goes in front, out of view, and scrolls in
		var last = row.children[row.children.length - 1];
		row.insertBefore(last, row.children[0]);
		this.Offset = -this.FrameSize;
		this.Move();
		this.FrameShown(last);
	}
	this.Step();
};

RadRotator.prototype.Step = function()
{
	if (this.Paused)
	{
		this.Later("Step", this.SmoothScrollDelay);
		return;
	}
	var target = this.Forward ? -this.FrameSize : 0;
	if (this.UseSmoothScroll)
		this.Offset += this.Forward ? -1 : 1;
	else
		this.Offset = target;
	this.Move();
	if (this.Offset != target)
	{
		this.Later("Step", this.SmoothScrollDelay);
		return;
	}
	if (this.Forward)
	{
		// the frame that scrolled out goes to the end, so that the rotation never runs out
		var row = this.Frames[0].parentNode;
		row.appendChild(row.children[0]);
		this.Offset = 0;
		this.Move();
	}
	this.Later("NextScroll", this.ScrollSpeed);
};

RadRotator.prototype.Move = function()
{
	this.Container.style[this.Vertical ? "top" : "left"] = this.Offset + "px";
};

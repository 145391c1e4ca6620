/* RadTicker client object: types its lines one character at a time, then runs OnTickerEndCode. */
function RadTicker(id)
{
	this.Id = id;
	this.Lines = [];
	this.OnTickerEndCode = "";
	this.TypeDelay = 50;
	this.LineDelay = 1500;
}

RadTicker.prototype.StartTicker = function()
{
	window.clearTimeout(this.Timer);
	this.Line = 0;
	this.Char = 0;
	this.Tick();
};

RadTicker.prototype.Tick = function()
{
	var ticker = this;
	if (this.Line >= this.Lines.length)
	{
		if (this.OnTickerEndCode)
			eval(this.OnTickerEndCode);
		return;
	}
	var line = this.Lines[this.Line];
	this.Char++;
	document.getElementById(this.Id).innerHTML = line.substring(0, this.Char);
	var delay = this.TypeDelay;
	if (this.Char >= line.length)
	{
		this.Line++;
		this.Char = 0;
		delay = this.LineDelay;
	}
	this.Timer = window.setTimeout(function() { ticker.Tick(); }, delay);
};

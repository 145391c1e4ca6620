/*
 * Wraps the DTE toolbox around a single named tab. The constructor finds that tab by
 * case-insensitive name or creates it, and the other methods add entries to it, delete entries
 * from it or drop it. cleanUp closes the DTE's open solution without saving.
 */
using System;
using EnvDTE;

internal class ToolBoxVS2005
{
	string telerikTabName;
	DTE dte;
	ToolBox toolBox;
	ToolBoxTab targetTab;

	public ToolBoxVS2005(DTE dte, string tabName)
	{
		this.dte = dte;
		// A null or empty name falls back to the default tab name.
		if(tabName != null && tabName.Length > 0)
			this.telerikTabName = tabName;
		else
			this.telerikTabName = "telerik";

		this.toolBox = (ToolBox) dte.Windows.Item("{B1E99781-AB81-11D0-B683-00AA00A3EE26}").Object; 
		this.targetTab = getTargetTab();
	}

	public void cleanUp()
	{
		if(dte != null)
		{
			dte.Solution.Close(false);
		}
	}

	ToolBoxTab getTargetTab()
	{
		ToolBoxTab targetTab = findTargetTab();
		if(targetTab == null)
			targetTab = toolBox.ToolBoxTabs.Add(this.telerikTabName);

		return targetTab;
	}

	public void purgeControls(string[] controlNames)
	{
		for (int i = 0; i < controlNames.Length; i++)
		{
			string name = controlNames[i];
			purgeControl(name);
		}
	}

	public void purgeControl(string controlName)
	{
		targetTab.Activate();

		dte.ExecuteCommand("View.PropertiesWindow", "");

		// activate the tab again to ensure that it's the current tab
		targetTab.Activate();

		targetTab.ToolBoxItems.Item(1).Select();
		// Items are 1-based, and the count is re-read on each pass. After a delete, i steps back
		// so the item that shifted into slot i is checked too; matches at 2 and 3 are both
		// removed.
		for (int i = 1; i <= targetTab.ToolBoxItems.Count; i++)
		{
			ToolBoxItem item = targetTab.ToolBoxItems.Item(i);
			string name = item.Name;
			if(name.ToLower() == controlName.ToLower())
			{
				item.Select();
				item.Delete();							
				i--;
			}
		}
	}

	public void clearTab()
	{
		// The tab is deleted only when exactly one item remains; otherwise it stays.
		if(targetTab.ToolBoxItems.Count == 1)
			targetTab.Delete();
	}

	ToolBoxTab findTargetTab()
	{
		foreach(ToolBoxTab tbtab in this.toolBox.ToolBoxTabs)
		{
			if(tbtab.Name.ToLower() == this.telerikTabName.ToLower())
				return tbtab;
		}

		return null;
	}

	public void addControl(string name, string location)
	{
		targetTab.Activate();		
		
		targetTab.ToolBoxItems.Add(name, location, vsToolBoxItemFormat.vsToolBoxItemFormatDotNETComponent);				
	}
}

/*
 * Checks RadRotator's designer and toolbox bitmap without a design host. It also runs the
 * deployment custom action through WindowsInstaller.exe against a fresh temporary metabase file
 * per test, then inspects that XML. Last, it reads the products file and drives ToolBoxInstaller
 * against a DTE mocked with Moq, recording the order of its calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Web.UI.Design;
using System.Xml;
using EnvDTE;
using Moq;
using Telerik.WebControls;
using Telerik.WebControls.Design;
using Xunit;

namespace Telerik.Tests
{
	/// <summary>
	/// RadRotator at design time, and the setup programs: the deployment custom action on the stand-ins of stubs/,
	/// and the toolbox installer: its products file, and its work on a Visual Studio mocked with Moq.
	/// </summary>
	public class DesignAndSetupTests
	{
		[Fact]
		public void TheDesignerShowsAPlaceholderAndTheToolboxHasTheBitmap()
		{
			RadRotator rotator = new RadRotator();
			rotator.ID = "Rot";
			// The rotator's DesignerAttribute names its designer by type name; Type.GetType
			// resolves that name to RadRotatorDesigner.
			Assert.Equal(typeof(RadRotatorDesigner), Type.GetType(((DesignerAttribute)TypeDescriptor.GetAttributes(rotator)[typeof(DesignerAttribute)]).DesignerTypeName));
			// Mono's System.Design leaves ControlDesigner's constructor and Initialize unimplemented: the designer is made
			// without them, and given its component as ComponentDesigner.Initialize would
			RadRotatorDesigner designer = (RadRotatorDesigner)FormatterServices.GetUninitializedObject(typeof(RadRotatorDesigner));
			// GetDesignTimeHtml reads Component, which returns this private field, and casts it to
			// RadRotator.
			typeof(ComponentDesigner).GetField("_component", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(designer, rotator);

			// Only the ID was set, so 300px and 100px are the rotator's default Width and Height.
			Assert.Equal("<div style=\"width:300px;height:100px;border:1px dashed gray;\">RadRotator - Rot: the frames are built from the ContentFile or the DataSource at run time.</div>", designer.GetDesignTimeHtml());
			ToolboxBitmapAttribute bitmap = (ToolboxBitmapAttribute)TypeDescriptor.GetAttributes(rotator)[typeof(ToolboxBitmapAttribute)];
			Assert.NotNull(bitmap.GetImage(rotator));
		}

		/// <summary>
		/// The working folder for WindowsInstaller.exe and DeploymentActions.exe.
		/// </summary>
		private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

		private static XmlDocument Setup(string metabase, string action, string product, string targetDir = "/srv/one/")
		{
			// The metabase path reaches the child process as METABASE_FILE. With
			// NET1INSTALLED=false and NET2INSTALLED=true, only a NET2 directory is expected. The
			// file is reloaded after the run, so the result reflects what was saved.
			Host.Run("mono", "WindowsInstaller.exe " + action + " DeploymentActions.exe TargetDir=" + targetDir +
				" CommonFilesFolder=/srv/common/ ProductVirtualDirectory=" + product + " NET1INSTALLED=false NET2INSTALLED=true", Bin, metabase);
			XmlDocument metabaseXml = new XmlDocument();
			metabaseXml.Load(metabase);
			return metabaseXml;
		}

		private static XmlElement Entry(XmlDocument metabase, string names)
		{
			// "telerik/Rotator" becomes
			// /Root/IIsWebVirtualDir[@name='telerik']/IIsWebVirtualDir[@name='Rotator'].
			return (XmlElement)metabase.SelectSingleNode("/Root/IIsWebVirtualDir[@name='" + names.Replace("/", "']/IIsWebVirtualDir[@name='") + "']");
		}

		[Fact]
		public void InstallCreatesTheVirtualDirectoriesAndASecondInstallRepointsThem()
		{
			// A new name per test; the file does not exist yet, so the first run starts from an
			// empty Root.
			string metabase = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

			XmlDocument installed = Setup(metabase, "/install", "Rotator");

			Assert.Equal("/srv/common/telerik\\web", Entry(installed, "telerik").GetAttribute("Path"));
			Assert.Equal("/srv/one/", Entry(installed, "telerik/Rotator").GetAttribute("Path"));
			Assert.Equal("/srv/one/NET2", Entry(installed, "telerik/Rotator_NET2").GetAttribute("Path"));
			Assert.Equal("2.0.50727.0", Entry(installed, "telerik/Rotator_NET2").GetAttribute("AspNetVersion"));
			Assert.Null(Entry(installed, "telerik/Rotator_NET1"));

			XmlDocument again = Setup(metabase, "/install", "Rotator", "/srv/two/");

			Assert.Equal("/srv/two/", Entry(again, "telerik/Rotator").GetAttribute("Path"));
			Assert.Equal("/srv/two/NET2", Entry(again, "telerik/Rotator_NET2").GetAttribute("Path"));
			// Three entries mean the second install reused telerik, Rotator and Rotator_NET2
			// instead of adding copies.
			Assert.Equal(3, again.SelectNodes("//IIsWebVirtualDir").Count);
		}

		[Fact]
		public void UninstallRemovesTheProductAndTheSharedDirectoryOnlyWhenItIsEmpty()
		{
			string metabase = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
			// Two products under the shared telerik directory, so removing one must leave it in
			// place.
			Setup(metabase, "/install", "Rotator");
			Setup(metabase, "/install", "Other");

			XmlDocument oneLeft = Setup(metabase, "/uninstall", "Rotator");

			Assert.Null(Entry(oneLeft, "telerik/Rotator"));
			Assert.Null(Entry(oneLeft, "telerik/Rotator_NET2"));
			Assert.NotNull(Entry(oneLeft, "telerik/Other"));

			// Once the last product is gone, the shared directory is removed as well.
			XmlDocument noneLeft = Setup(metabase, "/uninstall", "Other");

			Assert.Null(Entry(noneLeft, "telerik"));
		}

		[Fact]
		public void RedirectUserFindsNoWindowsPathAndReturns()
		{
			// Host.Run throws on a non-zero exit, so the test also requires exit code 0 along with
			// empty output.
			Assert.Equal("", Host.Run("mono", "DeploymentActions.exe", Bin));
		}

		[Fact]
		public void TheToolboxInstallerReadsTheProductsFile()
		{
			// Read from the repository root found by Host.
			ProductConfiguration products = ProductConfiguration.FromFile(Path.Combine(Host.Root, "002_Installation/products.xml"));

			ProductInfo product = (ProductInfo)Assert.Single(products.Products);
			Assert.Equal(new string[] {"RadRotator", "RadTicker"}, product.Controls);
			Assert.Equal("RadRotator.Net2", product.Assembly);
			Assert.Equal("bin/RadRotator.Net2.dll", product.AssemblyPath);
		}

		[Fact]
		public void TheToolboxInstallerAddsEveryProductBeforeItClosesTheTemporarySolution()
		{
			// Built in code with two products, and with TargetDir set to a new empty folder.
			ProductConfiguration products = new ProductConfiguration();
			products.TargetDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
			foreach (string assembly in new string[] {"RadRotator.Net2", "RadOther.Net2"})
				products.Products.Add(new ProductInfo { Assembly = assembly, AssemblyPath = "bin/" + assembly + ".dll", Controls = new string[] {assembly} });
			// Visual Studio as Init leaves it: its toolbox window, and a temporary solution whose folder is to go
			List<string> calls = new List<string>();
			// DefaultValue.Mock makes each unset link of a chain such as
			// d.Windows.Item(...).Object return a mock, so only the calls that matter are set up.
			Mock<DTE> dte = new Mock<DTE> { DefaultValue = DefaultValue.Mock };
			Mock<ToolBox> toolBox = new Mock<ToolBox> { DefaultValue = DefaultValue.Mock };
			dte.Setup(d => d.Windows.Item("{B1E99781-AB81-11D0-B683-00AA00A3EE26}").Object).Returns(toolBox.Object);
			dte.Setup(d => d.Solution.Close(false)).Callback(() => calls.Add("close"));
			// Records every item added to the "telerik" tab as its name and location.
			toolBox.Setup(t => t.ToolBoxTabs.Add("telerik").ToolBoxItems.Add(It.IsAny<string>(), It.IsAny<object>(), vsToolBoxItemFormat.vsToolBoxItemFormatDotNETComponent))
				.Callback((string name, object location, vsToolBoxItemFormat format) => calls.Add(name + " " + location));
			// The constructor is not public, so it is reached through reflection with the products
			// and the tab name.
			ToolBoxInstaller installer = (ToolBoxInstaller)Activator.CreateInstance(typeof(ToolBoxInstaller), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] {products, "telerik"}, null);
			installer.Dte = dte.Object;
			// The static tempDir is pointed at a folder that exists under TargetDir.
			typeof(ToolBoxInstaller).GetField("tempDir", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Directory.CreateDirectory(Path.Combine(products.TargetDir, "dummyproj")).FullName);

			installer.Install();

			// Each location is TargetDir, "/" and AssemblyPath, in product order; the solution is
			// closed only after every item has been added.
			Assert.Equal(new string[] {"RadRotator.Net2 " + products.TargetDir + "/bin/RadRotator.Net2.dll", "RadOther.Net2 " + products.TargetDir + "/bin/RadOther.Net2.dll", "close"}, calls);
			Assert.False(File.Exists(Path.Combine(products.TargetDir, "ToolBoxInstallerVS2005_log.txt")));
		}
	}
}

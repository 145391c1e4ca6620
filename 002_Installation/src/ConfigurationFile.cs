using System;
using System.Collections;
using System.Xml;

internal class ProductConfiguration
{
	public string TargetDir;
	public ArrayList Products;

	public ProductConfiguration()
	{
		Products = new ArrayList();
	}

	public static ProductConfiguration FromFile(string fileName)
	{
		ProductConfiguration productsConfig = new ProductConfiguration();

		XmlDocument dom = new XmlDocument();
		dom.XmlResolver = null;
		dom.Load(fileName);
		XmlNodeList productNodes = dom.SelectNodes("/products/product");
		for (int i = 0; i < productNodes.Count; i++)
		{
			XmlNode productNode = productNodes[i];
			ProductInfo toolBoxInfo = new ProductInfo();

			string controls = productNode.Attributes["controls"].Value;
			string delims = ";";
			toolBoxInfo.Controls = controls.Split(delims[0]);

			toolBoxInfo.Assembly = productNode.Attributes["assembly"].Value;
			toolBoxInfo.AssemblyPath = productNode.Attributes["assemblypath"].Value;

			productsConfig.Products.Add(toolBoxInfo);
		}

		return productsConfig;
	}
}

internal class ProductInfo
{
	public string Assembly;
	public string AssemblyPath;
	public string[] Controls;
}

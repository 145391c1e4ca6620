/*
 * Reads an XML product list into a ProductConfiguration, with one ProductInfo per product element
 * in Products. TargetDir is left unset here and is filled in by the caller.
 */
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
		// With no resolver, external references in the document are not fetched while loading.
		dom.XmlResolver = null;
		dom.Load(fileName);
		XmlNodeList productNodes = dom.SelectNodes("/products/product");
		for (int i = 0; i < productNodes.Count; i++)
		{
			XmlNode productNode = productNodes[i];
			ProductInfo product = new ProductInfo();

			// Each product element must carry controls, assembly and assemblypath attributes; a
			// missing one makes the indexer return null, and the Value read then throws.
			string controls = productNode.Attributes["controls"].Value;
			// For example, "A;B" gives two names, and a trailing semicolon adds an empty one.
			product.Controls = controls.Split(';');

			product.Assembly = productNode.Attributes["assembly"].Value;
			product.AssemblyPath = productNode.Attributes["assemblypath"].Value;

			productsConfig.Products.Add(product);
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

/*
 * Checks an in-memory XML document against an XSD schema by turning the document back into text
 * and reading it to the end through a validating reader. Validation events report into one shared
 * message field. That field decides the boolean result and can be read afterwards through the two
 * properties.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace Telerik.RadRotatorUtils
{
	internal class XmlDocumentValidator
	{

		#region Overriden Members, Constructors and Fields

		protected String validationMessage	= String.Empty;

		internal XmlDocumentValidator()
		{
		}
		
		#endregion


		#region Main Method

		// If problem with OuterXml description property see: http://support.microsoft.com/?kbid=316260
		internal bool ValidateDocument(XmlDocument xmlDoc, XmlTextReader xsdDoc)
		{
			// Resetting first stops a message left by an earlier call from marking this call as
			// failed.
			ClearValidationResult();

			XmlSchemaCollection schemaColl = new XmlSchemaCollection();
			schemaColl.Add("", xsdDoc);

			// The validating reader reads text, so the document is parsed again from its OuterXml.
			XmlTextReader      customValuesDocReader	= new XmlTextReader(new StringReader(xmlDoc.OuterXml));
			XmlValidatingReader	docValidator			= new XmlValidatingReader(customValuesDocReader);
			docValidator.XmlResolver = null;

			docValidator.Schemas.Add(schemaColl);
			// Each event overwrites the message, so only the last problem found is kept.
			docValidator.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(this.ValidationErrorHandler);

			while (docValidator.Read());
			
			docValidator.Close();

			return !LastValidationFailed;
		}
		
		#endregion


		#region Propeties

		public String LastValidationMessage 
		{
			get { return validationMessage; }
		}

		public bool LastValidationFailed 
		{
			// Failure means only that some validation event set a non-empty message.
			get { return (validationMessage != String.Empty); }
		}
		#endregion


		#region Event Handlers

		private void ValidationErrorHandler(object sender, System.Xml.Schema.ValidationEventArgs args)
		{
			validationMessage	= args.Message; 
		}
		#endregion

		private void ClearValidationResult()
		{
			validationMessage	= String.Empty;
		}
	}
}

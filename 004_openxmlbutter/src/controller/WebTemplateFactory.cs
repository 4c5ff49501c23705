using System;
using System.IO;
using StudioLib;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using OXB = openxml.butter;
using OXB_DEF = openxml.butter.definition;
using OXB_UT = openxml.butter.utils;
using OXB_C = openxml.butter.controller;
using Word = DocumentFormat.OpenXml.Wordprocessing;
using openxml.butter.definition;
using openxml.butter.utils;

namespace openxml.butter.controller
{
	public class WebTemplateFactory
	{

        public string treeTemplateUrl { get; set; }
        public string UpdateUrl { get; set; }
        public string WebServiceUrl { get; set; }
        public string SpecialTemplateUrl { get; set; }



		private void resetCustomProperties(CustomFilePropertiesPart part)
		{
            StudioTrace.WriteLine("dans le reset:"+(part!=null));
            part.Properties = new DocumentFormat.OpenXml.CustomProperties.Properties(); part.Properties.AddNamespaceDeclaration("vt", "http://schemas.openxmlformats.org/officeDocument/2006/docPropsVTypes");
        }


        private DocumentFormat.OpenXml.CustomProperties.CustomDocumentProperty AddStringCustomProperty(CustomFilePropertiesPart part, string name, string value, int order)
		{
			var docProps = part.Properties;
			var prop = new DocumentFormat.OpenXml.CustomProperties.CustomDocumentProperty()
			{
				FormatId = "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}",
				PropertyId = order,
				Name = name
			};
			var stringProp = new DocumentFormat.OpenXml.VariantTypes.VTLPWSTR();

			stringProp.Text = value;
			prop.Append(stringProp);

			docProps.Append(prop);
            return prop;

		}

        public byte[] PrepareTemplate(OXB_DEF.DocumentTemplate dt)
        {
            byte[] b = null;
            try
            {
                StudioTrace.WriteLine("début du prépare");
                MemoryStream documentStream = new MemoryStream();
                documentStream.Write(dt.BinaryContent, 0, dt.BinaryContent.Length);
                StudioTrace.WriteLine("chargement en mémoire");
                using (WordprocessingDocument document = WordprocessingDocument.Open(documentStream, true))
                {
                    StudioTrace.WriteLine("chargement openxml");
                    document.ChangeDocumentType(WordprocessingDocumentType.Document);
                    StudioTrace.WriteLine("chgt de type de document");
                    var attachedTemplate = new Word.AttachedTemplate() { Id = "rubanOXB" };
                    var mainPart = document.MainDocumentPart;
                    var settingsPart = mainPart.DocumentSettingsPart;

                    settingsPart.Settings.Append(new OpenXmlElement[] { attachedTemplate });
                    settingsPart.AddExternalRelationship("http://schemas.openxmlformats.org/officeDocument/2006/relationships/attachedTemplate", new Uri(SpecialTemplateUrl + "?guid=" + Guid.NewGuid().ToString(), UriKind.Absolute), "rubanOXB");

                    mainPart.Document.Save();
                    StudioTrace.WriteLine("modèle attaché");
                    // gestion des propriétés personnalisées
                    var propPart = document.CustomFilePropertiesPart;
                    if (propPart == null)
                    {
                        StudioTrace.WriteLine("ajout de la part properties");
                        propPart = document.AddCustomFilePropertiesPart();
                    }
                    StudioTrace.WriteLine("avant reset props : "+(propPart!=null));
                    resetCustomProperties(propPart);
                    StudioTrace.WriteLine("reset props");
                    AddStringCustomProperty(propPart, "wtf-upload-url", UpdateUrl + dt.Code, 2);
                    AddStringCustomProperty(propPart, "oxb-ws", WebServiceUrl, 3);
                    AddStringCustomProperty(propPart, "template-code", dt.Code, 4);
                    AddStringCustomProperty(propPart, "tree-data-template-url", treeTemplateUrl + "?code=" + dt.Code, 5);
                    StudioTrace.WriteLine("prop 3");
                    propPart.Properties.Save();
                    StudioTrace.WriteLine("props add & save");
                    mainPart.Document.Save();
                    document.Close();

                }
                StudioTrace.WriteLine("fin du doc");
                long length = documentStream.Length;
                b = documentStream.ToArray();
                documentStream.Close();
                StudioTrace.WriteLine("lecture nouveau binaire :" + length);
                StudioTrace.WriteLine("fin du prépare");
                return b;

            }
            catch (Exception e)
            {
                throw new Exception("pb dans le prepare du modèle : " + e.Message);
            }

        }


	}
}

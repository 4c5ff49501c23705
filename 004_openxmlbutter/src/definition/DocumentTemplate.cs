using System;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.CustomXmlDataProperties;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using OXB_UTIL = openxml.butter.utils;
using openxml.butter.utils;

namespace openxml.butter.definition
{
    [Serializable]
	public class DocumentTemplate : AbstractTemplateDefinition
    {
		private static string _virginPath;
        public static string VirginPath
        {
            set { _virginPath = value; }
        }

		public static DocumentTemplate CreateTemplate (string code, string description )
		{
			DocumentTemplate dt = new DocumentTemplate (code, description);
			Trace.WriteLine ("modèle parte 1 : "+_virginPath);
			FileStream fs = new FileStream(_virginPath, FileMode.Open, FileAccess.Read);
			byte[] fileArray = new byte[fs.Length];
			Trace.WriteLine ("lecture du fichier vierge");
			fs.Read(fileArray, 0, checked((int) fs.Length));
			fs.Close();
			Trace.WriteLine ("taille du vierge ="+fileArray.Length);
			dt.BinaryContent = fileArray;
			return dt;

		}



        public byte[] BinaryContent { get; set; }

        public List<DocumentDataMember> DataMembers { get; set; } = new List<DocumentDataMember>();

        public List<DataControlAssociation> DataControlAssociations { get; set; } = new List<DataControlAssociation>();

        /// <summary>
        /// fichier du document, relu puis réécrit par setCustomParts()
        /// </summary>
        [XmlIgnore]
        public Stream File { get; set; }

		public DocumentTemplate ()
		{
		}




		public DocumentTemplate (string code, string description ) : base (code, description)
		{
		}


        public void AddTemplate(DataTemplate dt)
        {
            DataMembers.Add(new DocumentDataMember(this, dt));
        }

        public void AssociateDataControl(string controlTag, string dataTemplateCode, string itemCode)
        {
            DataTemplate dt = DataMembers.First(m => m.DataTemplate.Code == dataTemplateCode).DataTemplate;
            DataItem item = dt.Items.First(i => i.Code == itemCode);
            DataControlAssociations.Add(new DataControlAssociation(this, controlTag, item));
        }

        /// <summary>
        /// Remplit le document File avec les modèles de données et les associations
        /// </summary>
        public void setCustomParts()
        {
            Hashtable hashMembers = new Hashtable();
            Hashtable hashDataItems = new Hashtable();
            Hashtable hashControlAssos = new Hashtable();
            foreach (DocumentDataMember member in DataMembers)
            {
                hashMembers[member.DataTemplate.Code] = member.DataTemplate;
                hashDataItems[member.DataTemplate.Code] = member.DataTemplate.Items;
            }
            foreach (DataControlAssociation dca in DataControlAssociations)
            {
                hashControlAssos[dca.ControlId] = dca;
            }
            MemoryStream fileStream = new MemoryStream();
            File.CopyTo(fileStream);
            BinaryContent = fileStream.ToArray();
            setCustomParts(hashMembers, hashDataItems, hashControlAssos);
            File.SetLength(0);
            File.Write(BinaryContent, 0, BinaryContent.Length);
            File.Flush();
        }

        public void setCustomParts(Hashtable hashMembers, Hashtable hashDataItems, Hashtable hashControlAssos)
        {
            MemoryStream documentStream = new MemoryStream();
            documentStream.Write(BinaryContent, 0, BinaryContent.Length);
            WordprocessingDocument wDocument = WordprocessingDocument.Open(documentStream, true);
            try
            {
                var mainPart = wDocument.MainDocumentPart;

                // gestion des customXml partes
                var customParts = mainPart.GetPartsOfType<CustomXmlPart>();
                var partsList = new List<string>();
                foreach (var cPart in customParts)
                {
                    Console.WriteLine("cPart " + mainPart.GetIdOfPart(cPart) + "; " + cPart.Uri.ToString() + " - " + cPart.CustomXmlPropertiesPart.DataStoreItem.ItemId);

                    if (!hashMembers.ContainsKey(cPart.CustomXmlPropertiesPart.DataStoreItem.ItemId.Value))
                    {
                        string id = mainPart.GetIdOfPart(cPart);
                        partsList.Add(id);
                    }
                }


                foreach (string id in partsList)
                {
                    mainPart.DeletePart(id);
                    Console.WriteLine("Suppression du part {0}", id);

                }
                foreach (DataTemplate dt in hashMembers.Values)
                {
                    var codeDt = dt.Code;
                    CustomXmlPart cxmlPart = this.GetPart(wDocument, codeDt);

                    if (cxmlPart == null)
                    {
                        cxmlPart = mainPart.AddCustomXmlPart(CustomXmlPartType.CustomXml, codeDt);

                        // The CustomXmlPart created with the main document part does not have a relationship created to it.  
                        //  To work around this issue, create a new relationship to the custom XML part.
                        mainPart.CreateRelationshipToPart(cxmlPart, codeDt);

                        Console.WriteLine("création part " + cxmlPart.Uri);
                        var propsPart = cxmlPart.AddNewPart<CustomXmlPropertiesPart>("main");
                        var prop = new DataStoreItem();
                        prop.ItemId = codeDt;
                        prop.AddNamespaceDeclaration("ds", "http://schemas.openxmlformats.org/officeDocument/2006/customXml");

                        SchemaReferences sr = new SchemaReferences();          // On crée les schémas (namespaces)
                        prop.Append(sr);                                             // On affecte les NameSpace au data Store

                        propsPart.DataStoreItem = prop;
                    }
                    else
                    {
                        Console.WriteLine("PArt existe : " + cxmlPart.Uri);
                    }

                    Stream partStream = cxmlPart.GetStream(FileMode.OpenOrCreate);
                    partStream.SetLength(0); // première chose à faire : effacer le contenu existant
                    StreamWriter stw = new StreamWriter(partStream);
                    List<DataItem> lDataItem = (List<DataItem>) hashDataItems[dt.Code];
                    dt.ToStream(stw, lDataItem);
                    stw.Close();
                    partStream.Close();


                }


                // gestion des content controls
                IEnumerable<OpenXmlElement> ccs = wDocument.ContentControls();

                foreach (var cc in ccs)
                {

                    var props = cc.Elements<SdtProperties>().FirstOrDefault();
                    var sdtContent = cc.Elements<SdtContentRun>().FirstOrDefault();
                    var dataBinding = props.Elements<DataBinding>().FirstOrDefault();

                    var alias = props.Elements<SdtAlias>().FirstOrDefault();
                    var tag = props.Elements<Tag>().FirstOrDefault();

                    string code = tag.Val;
                    DataControlAssociation dca = null;



                    if (hashControlAssos.ContainsKey(code))
                    {
                        dca = (DataControlAssociation)hashControlAssos[code];
                    }

                    if (dca == null)
                    {
                        // la valeur dans le hashTable n'est pas une association, en tous les cas elle ne correspond pas
                        Console.WriteLine("Content Control {0} associé avec rien!", code);
                    }
                    else
                    {

                        Console.WriteLine("Content Control {0} associé avec {1}!", code, dca.DataItem.Code);
                        if (dataBinding != null)
                        {
                            Console.WriteLine("remove db:" + dataBinding.XPath);
                            props.RemoveChild(dataBinding);
                        }
                        dataBinding = new DataBinding() { XPath = dca.DataItem.FullPath(), StoreItemId = dca.DataItem.DataTemplate.Code };
                        props.Append(dataBinding);
                        Console.WriteLine("création db {0} , XPath : {1}", dataBinding.StoreItemId, dataBinding.XPath);

                    }

                    if (sdtContent == null)
                    {
                        // le content control n'a pas encore de valeur =>
                        sdtContent = new SdtContentRun();
                        cc.Append(sdtContent );

                    }
                    else
                    {
                        // le contentcontrol a déjà du contenu, on le supprime
                        sdtContent.RemoveAllChildren();
                    }

                    Run r = new Run();
                    Text t = null;
                    if (dca == null)
                    {
                        t = new Text("!!Unknown!!");
                    }
                    else
                    {
                        t = new Text(dca.DataItem.Value);
                    }
                    r.Append(t);
                    sdtContent .Append(r);
                    

                }



            }
            catch (Exception ex)
            {
                Console.WriteLine("toto : " + ex.Message);

            }
            finally
            {
                wDocument.Close();
                BinaryContent = documentStream.ToArray();
                documentStream.Close();
            }

        }



        private CustomXmlPart GetPart(WordprocessingDocument doc, string partId)
        {
            CustomXmlPart part = null;
            try
            {
                foreach (var p in doc.MainDocumentPart.GetPartsOfType<CustomXmlPart>())
                {
                    if (partId.Equals(doc.MainDocumentPart.GetIdOfPart(p)))
                    {
                        part = p;
                        break;
                    }

                }

            }
            catch (ArgumentOutOfRangeException)
            {
                part = null;
                Console.WriteLine("Part " + partId + " n'existe pas ");
            }
            return part;
        }



    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Xml;

namespace openxml.butter.definition
{
    [Serializable]
	public class DataTemplate : AbstractTemplateDefinition
	{

		public DataTemplate ()
		{
		}


		public DataTemplate (string code, string description ) : base (code, description)
		{
		}

        public DataTemplate(StreamReader reader)
        {
			XmlReader xmlReader = XmlReader.Create (reader);
			XElement xmlElement = XElement.Load(xmlReader);
			Code = xmlElement.Name.LocalName;
			Description = xmlElement.Attribute ("description").Value;
        }

		public List<DataItem> Items { get; set; } = new List<DataItem>();

		public void AddItem (string code, string description, string valeur)
		{
			DataItem item = new DataItem (code, description, valeur);
			item.DataTemplate = this;
			Items.Add (item);
		}

		public void ToStream (StreamWriter stream, List<DataItem> items)
		{
			XElement xmlElement = new XElement (Code, new XAttribute("description", Description));
			foreach (var item in items) {
				xmlElement.Add (new XElement (item.Code, new XAttribute ("description", item.Description), item.Value));
			}
			xmlElement.Save (stream);
		}

    }
}

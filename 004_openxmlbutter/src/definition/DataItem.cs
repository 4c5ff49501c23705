/*
 * Defines the code-and-description base shared by stored templates, and data items that each
 * belong to one data template. DataFactory queries these by example with only Code set, so a null
 * field acts as a wildcard. DataItem adds a Uid, set on creation, and a link to its owning
 * template.
 */
using System;

namespace openxml.butter.definition
{
	[Serializable]
    public abstract class AbstractTemplateDefinition
    {
        private string _code = null;
        /// <summary>
        /// permet d'indéxer les templates
        /// </summary>
        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }

        private string _description = null;
        /// <summary>
        /// libelle lisible pour un utilisateur
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public AbstractTemplateDefinition() { }

        public AbstractTemplateDefinition(string code, string description) {
            this.Code = code;
            this.Description = description;
        }
    }

    [Serializable]
    public class DataItem : AbstractTemplateDefinition
    {
        public DataItem() { }

        /// <summary>
        /// The third argument becomes Value; DataFactory passes its example text here.
        /// </summary>
        public DataItem(string code, string description,string valeur):base(code,description) {
            this.Value = valeur;
        }

        private String _Uid = null;

        public String Uid
        {
            get { return _Uid; }
            set { _Uid = value; }
        }

        private string _valeur = null;

        public string Value
        {
            get { return _valeur; }
            set { _valeur = value; }
        }

        private DataTemplate _dataTemplate = null;

        public DataTemplate DataTemplate
        {
            get { return _dataTemplate; }
            set { _dataTemplate = value; }
        }

        /// <summary>
        /// Builds "/templateCode/itemCode", for example "/client/name" for item "name" in template
        /// "client"; a null DataTemplate gives a NullReferenceException.
        /// </summary>
        public string FullPath()
        {
            return "/" + this.DataTemplate.Code + "/" + this.Code;

        }

    }
}

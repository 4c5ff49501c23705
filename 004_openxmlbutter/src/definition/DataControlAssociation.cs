/*
 * Holds one link between a control id in a document template and a data item, stored through db4o.
 * DataFactory also uses instances as query-by-example patterns, in which null fields match
 * anything.
 */
using System;

namespace openxml.butter.definition
{
    public class DataControlAssociation
    { 
        private String _controlId;

        public String ControlId
        {
            get { return _controlId; }
            set { _controlId = value; }
        }

        private DataItem _dataItem;

        public DataItem DataItem
        {
            get { return _dataItem; }
            set { _dataItem = value; }
        }

        private DocumentTemplate _documentTemplate;

        public DocumentTemplate DocumentTemplate
        {
            get { return _documentTemplate; }
            set { _documentTemplate = value; }
        }

        /// <summary>
        /// Leaves every field null, so a query pattern built from it matches only on the fields set
        /// afterwards.
        /// </summary>
        public DataControlAssociation()
        {
        }

        public DataControlAssociation(DocumentTemplate doc, string controlId, DataItem item) {
            this.ControlId = controlId;
            this.DocumentTemplate = doc;
            this.DataItem = item;
        }
		



    }
}

/*
 * Flattens a DataControlAssociation into plain strings. Its linked data item and document template
 * are kept only as their Uid and Code.
 */
using openxml.butter.definition;

namespace openxml.butter.serializable {
    public class DataControlAssociationInfo {
        public string ControlId { get; set; }
        public string DataItemUid { get; set; }
        public string DocumentTemplateCode { get; set; }
        public DataControlAssociationInfo() { }
        public DataControlAssociationInfo(DataControlAssociation asso) {
            ControlId = asso.ControlId;
            DataItemUid = asso.DataItem.Uid;
            DocumentTemplateCode = asso.DocumentTemplate.Code;
        }
    }
}

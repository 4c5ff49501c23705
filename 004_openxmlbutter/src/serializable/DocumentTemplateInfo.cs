/*
 * Converts a DocumentTemplate into a serializable tree. Each data member becomes a full
 * DataTemplateInfo copy of its DataTemplate, and each control association becomes a key-based
 * DataControlAssociationInfo, both in source order.
 */
using System;
using System.Collections.Generic;
using openxml.butter.definition;

namespace openxml.butter.serializable {
    [Serializable]
    public class DocumentTemplateInfo : AbstractTemplateDefinition {
        public List<DataTemplateInfo> DataMembers { get; set; }
        public List<DataControlAssociationInfo> DataControlAssociations { get; set; }

        /// <summary>
        /// Leaves both lists null; the converting constructor always creates them, empty when the
        /// source collections are empty.
        /// </summary>
        public DocumentTemplateInfo() { }
        public DocumentTemplateInfo(DocumentTemplate doc) {
            Code = doc.Code;
            Description = doc.Description;
            DataMembers = new List<DataTemplateInfo>();
            foreach (var member in doc.DataMembers) {
                // Only the member's DataTemplate is kept, so two members sharing one template
                // produce two separate copies.
                DataMembers.Add(new DataTemplateInfo(member.DataTemplate));
            }
            DataControlAssociations = new List<DataControlAssociationInfo>();
            foreach (var asso in doc.DataControlAssociations) {
                DataControlAssociations.Add(new DataControlAssociationInfo(asso));
            }
        }
    }
}

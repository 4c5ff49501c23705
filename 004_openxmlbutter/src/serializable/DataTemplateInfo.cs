/*
 * Builds a serializable snapshot of a DataTemplate. It copies the code and description and turns
 * each item into a DataItemInfo, in the template's enumeration order.
 */
using System;
using System.Collections.Generic;
using openxml.butter.definition;

namespace openxml.butter.serializable {
    [Serializable]
    public class DataTemplateInfo : AbstractTemplateDefinition {
        public List<DataItemInfo> Items { get; set; }
        /// <summary>
        /// Leaves Items null, while the converting constructor always creates a list.
        /// </summary>
        public DataTemplateInfo() { }
        public DataTemplateInfo(DataTemplate dt) {
            Code = dt.Code;
            Description = dt.Description;
            Items = new List<DataItemInfo>();
            foreach (var item in dt.Items) {
                Items.Add(new DataItemInfo(item));
            }
        }
    }
}

/*
 * Copies a DataItem's code, description and Uid into a serializable record. The owning data
 * template is kept only as its Code.
 */
using System;
using openxml.butter.definition;

namespace openxml.butter.serializable {
    [Serializable]
    public class DataItemInfo : AbstractTemplateDefinition {
        public string DataTemplateCode { get; set; }
        public string Uid { get; set; }

        public DataItemInfo() { }
        public DataItemInfo(DataItem dt) {
            Code = dt.Code;
            Description = dt.Description;
            // A DataItem with no DataTemplate throws NullReferenceException here.
            DataTemplateCode = dt.DataTemplate.Code;
            Uid = dt.Uid;
        }
    }
}

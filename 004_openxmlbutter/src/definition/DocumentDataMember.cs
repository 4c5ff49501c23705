namespace openxml.butter.definition
{
    public class DocumentDataMember
    {

        public DocumentDataMember()
        {

        }
        public DocumentDataMember(DocumentTemplate doc, DataTemplate dt)
        {
            this.DataTemplate = dt;
            this.DocumentTemplate = doc;
        }

        public DocumentTemplate DocumentTemplate { get; set; }
        public DataTemplate DataTemplate { get; set; }
    }
}

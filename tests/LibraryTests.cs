using System.Diagnostics;
using System.IO;
using System.Linq;
using openxml.butter.definition;
using openxml.butter.serializable;
using StudioLib;
using Xunit;

namespace OpenXmlBetter.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void StudioTraceEcritUneLigneHorodatee()
        {
            var writer = new StringWriter();
            var listener = new TextWriterTraceListener(writer);
            Trace.Listeners.Add(listener);
            StudioTrace.WriteLine("bonjour");
            Trace.Listeners.Remove(listener);
            Assert.Matches(@"^\S+ \d+:\d\d:\d\d( [AP]M)?\.\d{1,3} :bonjour\r?\n$", writer.ToString());
        }

        [Fact]
        public void DataTemplateRelitLeXmlDeToStream()
        {
            var dt = new DataTemplate("client", "Un client");
            dt.AddItem("nom", "Nom du client", "Dupont");
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            dt.ToStream(writer, dt.Items);
            writer.Flush();
            stream.Position = 0;

            var relu = new DataTemplate(new StreamReader(stream));

            Assert.Equal("client", relu.Code);
            Assert.Equal("Un client", relu.Description);
        }

        [Fact]
        public void InfoAplatitLeModeleDeDocument()
        {
            var d1 = new DataTemplate("client2", "Un client");
            d1.AddItem("nom", "Nom du client", "De Gaulle");
            d1.AddItem("ville", "Ville du client", "Dunkerque");
            d1.Items[0].Uid = "u-nom";
            var doc = new DocumentTemplate("lettre", "Une lettre");
            doc.AddTemplate(d1);
            doc.AssociateDataControl("client.ville", "client2", "ville");
            doc.AssociateDataControl("client.nom", "client2", "nom");

            var info = new DocumentTemplateInfo(doc);

            var dataInfo = info.DataMembers.Single();
            Assert.Equal("client2", dataInfo.Code);
            Assert.Equal(new[] { "nom", "ville" }, dataInfo.Items.Select(i => i.Code));
            Assert.All(dataInfo.Items, i => Assert.Equal("client2", i.DataTemplateCode));
            Assert.Equal(new[] { "client.ville", "client.nom" }, info.DataControlAssociations.Select(a => a.ControlId));
            Assert.Equal("u-nom", info.DataControlAssociations[1].DataItemUid);
            Assert.All(info.DataControlAssociations, a => Assert.Equal("lettre", a.DocumentTemplateCode));
        }
    }
}

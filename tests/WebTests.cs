using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using DocumentFormat.OpenXml.Packaging;
using Xunit;

namespace OpenXmlBetter.Tests
{
    // applications démarrées par ./serve-web.sh (voir test.sh)
    public class WebTests
    {
        const string Site7 = "http://127.0.0.1:8007/";
        const string Ws7 = Site7 + "service/openxmlbutter.asmx";
        const string Ws6 = "http://127.0.0.1:8006/service/WebService1.asmx";
        static readonly string AppDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../007_OpenXmlWebBetter");

        static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        static WebClient Client()
        {
            return new WebClient { Encoding = Encoding.UTF8 };
        }

        // méthode web appelée en HTTP GET ; null quand elle répond xsi:nil
        static XElement Call(string ws, string method, params string[] args)
        {
            string query = string.Join("&", Enumerable.Range(0, args.Length / 2).Select(i => args[2 * i] + "=" + Uri.EscapeDataString(args[2 * i + 1])));
            XElement root = XElement.Parse(Client().DownloadString(ws + "/" + method + "?" + query));
            if ((string)root.Attribute(XName.Get("nil", "http://www.w3.org/2001/XMLSchema-instance")) == "true")
            {
                return null;
            }
            foreach (XElement e in root.DescendantsAndSelf())
            {
                e.Name = e.Name.LocalName;
            }
            return root;
        }

        static string[] Codes(XElement list)
        {
            return list.Elements().Select(e => e.Element("Code").Value).ToArray();
        }

        // requêtes simultanées : chacune doit trouver la base ouverte
        static void Simultanes(Action request)
        {
            ServicePointManager.DefaultConnectionLimit = 8;
            System.Threading.Tasks.Parallel.For(0, 8, i => request());
        }

        static HttpStatusCode Status(Action request)
        {
            var ex = Assert.Throws<WebException>(request);
            return ((HttpWebResponse)ex.Response).StatusCode;
        }

        // modèle de données à deux données, modèle de document associé, control associé à "nom" : { document, données, uid de "nom" }
        static string[] Modeles(string ws)
        {
            string dt = Unique("dt"), doc = Unique("doc");
            Assert.Equal("Le client", Call(ws, "createDataTemplate", "code", dt, "description", "Le client").Element("Description").Value);
            string uid = Call(ws, "createDataItem", "code", "nom", "description", "Nom", "exemple", "Dupont", "dataTemplateCode", dt).Element("Uid").Value;
            Call(ws, "createDataItem", "code", "ville", "description", "Ville", "exemple", "Paris", "dataTemplateCode", dt);
            Assert.Equal(doc, Call(ws, "createDocumentTemplate", "code", doc, "description", "Une lettre").Element("Code").Value);
            Assert.Equal("true", Call(ws, "associerTemplate", "codeDocument", doc, "codeData", dt).Value);
            Assert.Equal("true", Call(ws, "associerControlData", "codeDocument", doc, "controlId", "client.nom", "dataUid", uid).Value);
            return new[] { doc, dt, uid };
        }

        static void LectureDesModeles(string ws, string[] m)
        {
            Assert.Contains(m[1], Codes(Call(ws, "getDataTemplates")));
            Assert.Equal("Le client", Call(ws, "getDataTemplate", "code", m[1]).Element("Description").Value);
            XElement items = Call(ws, "getDataTemplateItems", "code", m[1]);
            Assert.Equal(new[] { "nom", "ville" }, Codes(items));
            Assert.All(items.Elements(), i => Assert.Equal(m[1], i.Element("DataTemplate").Element("Code").Value));
            Assert.Contains(m[0], Codes(Call(ws, "getDocumentTemplates")));
            Assert.Equal("Une lettre", Call(ws, "getDocumentTemplate", "code", m[0]).Element("Description").Value);
            Assert.Equal(new[] { m[1] }, Codes(Call(ws, "getDocumentDataTemplates", "code", m[0])));
            XElement asso = Call(ws, "getDocumentAssociations", "code", m[0]).Elements().Single();
            Assert.Equal("client.nom", asso.Element("ControlId").Value);
            Assert.Equal(m[2], asso.Element("DataItem").Element("Uid").Value);
        }

        static byte[] Contenu(string doc)
        {
            return Convert.FromBase64String(Call(Ws7, "getDocumentTemplate", "code", doc).Element("BinaryContent").Value);
        }

        [Fact]
        public void ServiceOpenXmlButterCreeEtRelitLesModeles()
        {
            string[] m = Modeles(Ws7);
            Simultanes(() => LectureDesModeles(Ws7, m));
            Assert.Equal(File.ReadAllBytes(Path.Combine(AppDir, "virgin.docx")), Contenu(m[0]));
        }

        [Fact]
        public void ServiceOpenXmlButterRefuseLesDoublonsEtLesInconnus()
        {
            string[] m = Modeles(Ws7);
            Assert.Null(Call(Ws7, "createDataTemplate", "code", m[1], "description", "bis"));
            Assert.Null(Call(Ws7, "createDocumentTemplate", "code", m[0], "description", "bis"));
            Assert.Equal(HttpStatusCode.InternalServerError, Status(() => Call(Ws7, "createDataItem", "code", "nom", "description", "bis", "exemple", "", "dataTemplateCode", m[1])));
            Assert.Equal(HttpStatusCode.InternalServerError, Status(() => Call(Ws7, "createDataItem", "code", "nom", "description", "Nom", "exemple", "", "dataTemplateCode", Unique("absent"))));
            Assert.Equal("false", Call(Ws7, "associerTemplate", "codeDocument", m[0], "codeData", m[1]).Value);
            Assert.Equal("false", Call(Ws7, "associerTemplate", "codeDocument", m[0], "codeData", Unique("absent")).Value);
            Assert.Equal("false", Call(Ws7, "associerControlData", "codeDocument", m[0], "controlId", "client.nom", "dataUid", m[2]).Value);
            Assert.Equal("false", Call(Ws7, "associerControlData", "codeDocument", m[0], "controlId", "client.ville", "dataUid", Unique("absent")).Value);
            Assert.Single(Call(Ws7, "getDocumentAssociations", "code", m[0]).Elements());
        }

        [Fact]
        public void FileTelechargeLeDocumentPrepare()
        {
            string doc = Modeles(Ws7)[0];
            WebClient client = Client();
            byte[] bytes = client.DownloadData(Site7 + "file.aspx?code=" + doc);
            Assert.Equal("attachment;filename=" + doc + ".docx", client.ResponseHeaders["Content-Disposition"]);
            using (var document = WordprocessingDocument.Open(new MemoryStream(bytes), false))
            {
                var props = document.CustomFilePropertiesPart.Properties.Elements<DocumentFormat.OpenXml.CustomProperties.CustomDocumentProperty>()
                    .ToDictionary(p => p.Name.Value, p => p.InnerText);
                Assert.Equal(Site7 + "file.aspx?code=" + doc, props["wtf-upload-url"]);
                Assert.Equal(Ws7, props["oxb-ws"]);
                Assert.Equal(doc, props["template-code"]);
                Assert.Equal(Site7 + "treeTemplateView.aspx?code=" + doc, props["tree-data-template-url"]);
                Assert.NotNull(document.MainDocumentPart.DocumentSettingsPart.Settings.GetFirstChild<DocumentFormat.OpenXml.Wordprocessing.AttachedTemplate>());
            }
            Assert.Equal(HttpStatusCode.InternalServerError, Status(() => Client().DownloadData(Site7 + "file.aspx?code=" + Unique("absent"))));
        }

        [Fact]
        public void FileHeadDonneTailleEtNom()
        {
            string doc = Modeles(Ws7)[0];
            var request = (HttpWebRequest)WebRequest.Create(Site7 + "file.aspx?code=" + doc);
            request.Method = "HEAD";
            using (var response = (HttpWebResponse)request.GetResponse())
            {
                Assert.Equal(new FileInfo(Path.Combine(AppDir, "virgin.docx")).Length, response.ContentLength);
                Assert.Equal("attachment;filename=" + doc + ".docx", response.Headers["Content-Disposition"]);
            }
        }

        [Fact]
        public void FilePostEnregistreLeCorpsEtRefuseLeVide()
        {
            string doc = Modeles(Ws7)[0];
            byte[] body = Encoding.UTF8.GetBytes("nouveau contenu " + doc);
            WebClient client = Client();
            client.Headers["Content-Type"] = "application/octet-stream";
            client.UploadData(Site7 + "file.aspx?code=" + doc, body);
            Assert.Equal(body, Contenu(doc));

            client.Headers["Content-Type"] = "application/octet-stream";
            Assert.Equal(HttpStatusCode.InternalServerError, Status(() => client.UploadData(Site7 + "file.aspx?code=" + doc, new byte[0])));
            Assert.Equal(body, Contenu(doc));

            client.Headers["Content-Type"] = "application/octet-stream";
            Assert.Equal(HttpStatusCode.InternalServerError, Status(() => client.UploadData(Site7 + "file.aspx?code=" + Unique("absent"), body)));
        }

        [Fact]
        public void FileSyncLitLeFichierDav()
        {
            string doc = Modeles(Ws7)[0];
            byte[] body = new byte[200000];
            new Random(7).NextBytes(body);
            string dav = Path.Combine(AppDir, "dav", doc + ".docx");
            File.WriteAllBytes(dav, body);
            try
            {
                Client().UploadData(Site7 + "file.aspx?method=sync&code=" + doc, new byte[0]);
                Assert.Equal(body, Contenu(doc));
            }
            finally
            {
                File.Delete(dav);
            }
        }

        [Fact]
        public void FileEditDecritLeModele()
        {
            string doc = Modeles(Ws7)[0];
            XElement oxb = XElement.Parse(Client().DownloadString(Site7 + "file.aspx?method=edit&code=" + doc));
            Assert.Equal("http://127.0.0.1:8007", oxb.Element("server").Value);
            Assert.Equal(doc, oxb.Element("code").Value);
            Assert.Equal("Une lettre", oxb.Element("description").Value);

            oxb = XElement.Parse(Client().DownloadString(Site7 + "file.aspx?method=edit&code=inconnu"));
            Assert.Equal("Le modèle 'inconnu' n'existe pas!", oxb.Element("error").Value);
        }

        [Fact]
        public void TreeTemplateViewListeModelesEtDonnees()
        {
            string[] m = Modeles(Ws7);
            Simultanes(() =>
            {
                string page = Client().DownloadString(Site7 + "treeTemplateView.aspx?code=" + m[0]);
                Assert.Contains(m[1] + " : Le client", page);
                Assert.Contains("nom : Nom (" + m[2] + ")", page);
                Assert.Contains("ville : Ville (", page);
            });
        }

        [Fact]
        public void WebService1CreeEtRelitLesModeles()
        {
            string[] m = Modeles(Ws6);
            Simultanes(() => LectureDesModeles(Ws6, m));
            Assert.Null(Call(Ws6, "getDocumentTemplate", "code", m[0]).Element("BinaryContent"));
        }

        [Fact]
        public void TotoListeLesModelesDeDonnees()
        {
            string description = Unique("Modele ");
            Call(Ws6, "createDataTemplate", "code", Unique("dt"), "description", description);
            Simultanes(() => Assert.Contains("item : " + description + "<br/>", Client().DownloadString("http://127.0.0.1:8006/toto.aspx")));
        }
    }
}

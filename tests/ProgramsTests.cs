using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Xunit;

namespace OpenXmlBetter.Tests
{
    public class ProgramsTests
    {
        // lance un programme console sous Mono avec MONO_IOMAP=all, comme le README
        static string RunMono(string exe, string dir)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\"")
            {
                WorkingDirectory = dir, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true
            };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (var p = Process.Start(psi))
            {
                p.StandardInput.Close();
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                return output;
            }
        }

        static string TempDir(string sub)
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, sub));
            return dir;
        }

        [Fact]
        public void MyDriveCompteLesMorceauxEgaux()
        {
            string dir = TempDir("C:/data/temp/mydrive");
            var rnd = new Random(1);
            byte[] cv1 = new byte[512 * 4 + 100], cv2 = new byte[512 * 3 + 10];
            rnd.NextBytes(cv1);
            rnd.NextBytes(cv2);
            Array.Copy(cv1, cv2, 1024);
            File.WriteAllBytes(Path.Combine(dir, "C:/data/temp/mydrive/cv1.doc"), cv1);
            File.WriteAllBytes(Path.Combine(dir, "C:/data/temp/mydrive/cv2.doc"), cv2);

            string[] lines = RunMono("MyDrive.exe", dir).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

            Assert.Equal(3, lines.Length);
            Assert.Equal(32, lines[0].Length);
            Assert.NotEqual(lines[0], lines[1]);
            Assert.Equal("nb : 2/4:50%", lines[2]);
        }

        [Fact]
        public void OpenXmlBetterTestRemplitLeDocument()
        {
            string dir = TempDir("c:/data/temp");
            string docx = Path.Combine(dir, "c:/data/temp/toto.docx");
            using (var doc = WordprocessingDocument.Create(docx, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                var p = new Paragraph();
                foreach (var tag in new[] { "client.nom", "client.prenom", "client.ville", "client.montant", "autre" })
                {
                    p.Append(new SdtRun(new SdtProperties(new Tag { Val = tag }), new SdtContentRun(new Run(new Text("?")))));
                }
                doc.AddMainDocumentPart().Document = new Document(new Body(p));
            }

            RunMono("OpenXmlBetterTest.exe", dir);
            RunMono("OpenXmlBetterTest.exe", dir);

            using (var doc = WordprocessingDocument.Open(docx, false))
            {
                var part = doc.MainDocumentPart.CustomXmlParts.Single();
                Assert.Equal("client2", part.CustomXmlPropertiesPart.DataStoreItem.ItemId.Value);
                var xml = System.Xml.Linq.XElement.Load(part.GetStream());
                Assert.Equal("client2", xml.Name.LocalName);
                Assert.Equal("Un client qui va à la fête, c'est bien", (string)xml.Attribute("description"));
                Assert.Equal(new[] { "De Gaulle", "Charles", "Dunkerque", "56.23" }, xml.Elements().Select(e => e.Value));

                var ccs = doc.MainDocumentPart.Document.Descendants<SdtRun>().ToList();
                Assert.Equal(new[] { "De Gaulle", "Charles", "Dunkerque", "56.23", "!!Unknown!!" }, ccs.Select(c => c.SdtContentRun.InnerText));
                var nom = ccs[0].SdtProperties.GetFirstChild<DataBinding>();
                Assert.Equal("/client2/nom", nom.XPath.Value);
                Assert.Equal("client2", nom.StoreItemId.Value);
                Assert.Equal("/client2/montant", ccs[3].SdtProperties.GetFirstChild<DataBinding>().XPath.Value);
                Assert.Null(ccs[4].SdtProperties.GetFirstChild<DataBinding>());
            }
        }
    }
}

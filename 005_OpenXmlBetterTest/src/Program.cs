/*
 * Builds one data template holding four named values, opens an existing .docx file, links four
 * document control names to those values through a DocumentTemplate, then calls setCustomParts.
 */
using System;
using openxml.butter.definition;
using System.IO;

namespace OpenXmlBetterTest
{
    class Program
    {
        public static void Main(string[] args)
        {
            Console.WriteLine("Hello World!");
            DataTemplate d1 = new DataTemplate("client2", "Un client qui va à la fête, c'est bien");
            d1.AddItem("nom", "Nom du client", "De Gaulle");
            d1.AddItem("prenom", "Prénom du client", "Charles");
            d1.AddItem("ville", "Ville du client", "Dunkerque");
            d1.AddItem("montant", "montant effectif", "56.23");

            var docname = @"c:\data\temp\toto.docx";
            // FileMode.Open throws if the file does not exist.
            FileStream fs = new FileStream(docname, FileMode.Open);
            DocumentTemplate dt = new DocumentTemplate();
            dt.AddTemplate(d1);
            // The second and third arguments repeat the template name and item keys given above.
            dt.AssociateDataControl("client.nom","client2", "nom");
            dt.AssociateDataControl("client.ville", "client2", "ville");
            dt.AssociateDataControl("client.prenom", "client2", "prenom");
            dt.AssociateDataControl("client.montant", "client2", "montant");
            dt.File = fs;
            // Called only after the template, the associations and File are set.
            dt.setCustomParts();
            Console.Write("Press any key to continue . . . ");
            // Keeps the console open until a key is pressed.
            Console.ReadKey(true);
        }
    }
}

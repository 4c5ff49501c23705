/*
 * Collects the content controls of a Word package. The part-level method scans every descendant of
 * a part's root element and keeps block-level and run-level structured document tags. The
 * document-level method runs that scan over the main body, then each header, then each footer,
 * then footnotes and endnotes when present. Results are produced lazily, in that order.
 */
using System.Collections.Generic;
using System.Linq;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;

namespace openxml.butter.utils
{
    /// <summary>
    /// Extension à OpenXmlPart qui permet de récuperer les content control
    /// </summary>
    public static  class ContentControlExtensions
    {
        /// <summary>
        /// Permet de recupérer les contents controls associé à une part
        /// </summary>
        /// <param name="part"></param>
        /// <returns></returns>
        public static IEnumerable<OpenXmlElement> ContentControls(this OpenXmlPart part)
        {
            // Descendants walks the whole tree, so controls nested inside other controls are
            // returned along with their parents.
            return from e in part.RootElement.Descendants()
                   where e is SdtBlock || e is SdtRun
                   select e;
        }

        public static IEnumerable<OpenXmlElement> ContentControls(this WordprocessingDocument doc)
        {

            foreach (OpenXmlElement e in doc.MainDocumentPart.ContentControls())
            {
                yield return e;
            }

            foreach (HeaderPart part in doc.MainDocumentPart.HeaderParts)
            {
                foreach (OpenXmlElement e in part.ContentControls())
                {
                    yield return e;
                }
            }
            foreach (FooterPart part in doc.MainDocumentPart.FooterParts)
            {
                foreach (OpenXmlElement e in part.ContentControls())
                {
                    yield return e;
                }
            }
            // Footnote and endnote parts are optional in a package, hence the null checks; headers
            // and footers come from collections that may just be empty.
            if (doc.MainDocumentPart.FootnotesPart != null)
            {
                foreach (OpenXmlElement e in doc.MainDocumentPart.FootnotesPart.ContentControls())
                {
                    yield return e;
                }
            }
            if (doc.MainDocumentPart.EndnotesPart != null)
            {
                foreach (OpenXmlElement e in doc.MainDocumentPart.EndnotesPart.ContentControls())
                {
                    yield return e;
                }
            }
        }

    }
}

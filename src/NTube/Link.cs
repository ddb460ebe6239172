/*
 * Maps an Atom link element onto a plain object. rel, type and href are read as required
 * attributes, and the yt-namespace hasEntries attribute is copied only when present.
 */
using System.Xml.Linq;

namespace NTube
{
    public class Link
    {
        public string rel{get; set;}

        public string type{get; set;}

        public string href{get; set;}

        public string ythHasEntries{get; set;}


        public Link()
        {
        }

        public Link(XElement entry) {
            // rel, type and href must exist; if one is missing, Attribute returns null and reading
            // Value throws.
            rel = entry.Attribute("rel").Value;
            type = entry.Attribute("type").Value;
            href = entry.Attribute("href").Value;

            var hasEntriesAttrib = entry.Attribute(NameSpaces.ytNS.GetName("hasEntries"));
            if (hasEntriesAttrib != null)
            {
                ythHasEntries = hasEntriesAttrib.Value;
            }
        }
    }
}

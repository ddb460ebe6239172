/*
 * Small models each copy one XML element of an Atom video or comment feed into string properties.
 * Most have a parameterless constructor for building by hand and an XElement constructor for
 * parsing. Required attributes are read straight through Value; optional ones are null-checked and
 * left null when absent. Comment composes the others: it takes its id, dates, title and content
 * from atom child elements, gathers Category, Link and Author objects from descendants, and flags
 * spam from a yt element. Namespace names come from NameSpaces.atomNS and NameSpaces.ytNS.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace NTube
{
        //class Title
        public class Title
        {
            public string type { get; set; }

            public Title()
            {

            }

            public Title(XElement entry)
            {
                // XElement.Value concatenates all descendant text, so any nested markup is
                // flattened into this string.
                type = entry.Value;
            }
        }
    

    //class Description
    public class Description
    {
        public string type { get; set; }

        public Description()
        {

        }

        public Description(XElement entry)
        {
            type = entry.Value;
        }
    }

    public class MediaCategory
    {
        public string label { get; set; }

        public string scheme { get; set; }
    }

    //class Content
    public class Content
    {
        public string url{get;set;}

        public string type{get;set;}

        public string isDefault{get;set;}

        public string expression{get;set;}

        public string duration{get;set;}

        public string ytFormat{get;set;}

        public Content()
	    {
	    }

        /// <summary>
        /// url, type, expression, duration and yt:format must all be present or Value throws; only
        /// isDefault is optional and stays null when missing.
        /// </summary>
        public Content(XElement entry)
        {
            url = entry.Attribute("url").Value;
            type = entry.Attribute("type").Value;
            expression = entry.Attribute("expression").Value;
            duration = entry.Attribute("duration").Value;
            ytFormat = entry.Attribute(NameSpaces.ytNS.GetName("format")).Value;

            XAttribute isDefaultAttrib = entry.Attribute("isDefault");
            if (isDefaultAttrib != null)
            {
                isDefault = isDefaultAttrib.Value;
            }


        }




    }

    //Credit
    public class Credit
    {
        public string uploader { get; set; }

        //    role
        public string role { get; set; }

        //    scheme
        public string scheme { get; set; }

        //    yt:type
        public string ytType { get; set; }

        public Credit()
        {

        }

	    public Credit(XElement entry) {

            // The element's text becomes uploader; role and scheme are required attributes, and
            // the yt-namespace type is optional.
            uploader = entry.Value;
            role = entry.Attribute("role").Value;
            scheme = entry.Attribute("scheme").Value;

            XAttribute ytTypeAttribute = entry.Attribute(NameSpaces.ytNS.GetName("type"));
            if(ytTypeAttribute != null){
                ytType = ytTypeAttribute.Value;
            }

		}
    }

    //class Player
    public class Player
    {
        public string url { get; set; }

        /// <summary>
        /// Starting url as empty makes VideoId return an empty string rather than calling IndexOf
        /// on null.
        /// </summary>
        public Player()
        {
            url = string.Empty;
        }

        public Player(XElement entry)
        {
            url = entry.Attribute("url").Value;
        }

        /// <summary>
        /// Returns the text after the first "v=" up to the next "&amp;" or the end of the url.
        /// Example: for "watch?v=abc&amp;feature=x", start points just past "v=", end finds the
        /// "&amp;", and the result is "abc". With no "&amp;", the whole tail after "v=" is
        /// returned.
        /// </summary>
        public string VideoId() {
            if (!string.IsNullOrEmpty(url))
            {
                string startId = "v=";
                int start = url.IndexOf(startId) + startId.Length;
                // Searching from start means an "&" that comes before "v=" is not picked as the
                // end.
                int end = url.IndexOf("&", start);
                if (end < 0)
                {
                    end = url.Length;
                }
                return url.Substring(start, end - start);
            }
            return string.Empty;
            
        }

    }

    //class MediaRating
    public class MediaRating
    {
        //<media:rating scheme="urn:simple" />
        //<media:rating scheme="urn:mpaa" country="PK" />

        public string scheme { get; set; }

        public string country { get; set; }

        public MediaRating()
        {

        }

        /// <summary>
        /// scheme is required; country is optional and stays null when absent, as in the first
        /// sample above.
        /// </summary>
        public MediaRating(XElement entry) {
            scheme = entry.Attribute("scheme").Value;

            XAttribute countryAttrib = entry.Attribute("country");
            if (countryAttrib != null)
            {
                country = countryAttrib.Value;
            }

        }
    }

    public class Restriction
    {
        /*
        <media:restriction type='country' relationship='deny'>GS GW SA</media:restriction>
        */

        public string type { get; set; }

        public string relationship { get; set; }

        public Restriction()
        {

        }

        /// <summary>
        /// Only the type and relationship attributes are kept; the element's text, such as the
        /// country list in the sample above, is not read.
        /// </summary>
        public Restriction(XElement entry) {
            type = entry.Attribute("type").Value;
            relationship = entry.Attribute("relationship").Value;
        }
    }

    public class Thumbnail
    {
        public string url{get;set;}

        public string height{get;set;}

        public string width{get;set;}

        public string time{get;set;}

        public string ytName{get;set;}

        public Thumbnail()
        { 
        
        }

        /// <summary>
        /// url, height and width are required; time and the yt-namespace name are optional and stay
        /// null when missing.
        /// </summary>
        public Thumbnail(XElement entry)
        {
            url = entry.Attribute("url").Value;
            height = entry.Attribute("height").Value;
            width = entry.Attribute("width").Value;

            //Null check
            var timeAttr = entry.Attribute("time");
            if (timeAttr != null)
            {
                time = entry.Attribute("time").Value;
            }

            var nameAttr = entry.Attribute(NameSpaces.ytNS.GetName("name"));
            if(nameAttr != null){
                ytName = entry.Attribute(NameSpaces.ytNS.GetName("name")).Value;
            }
        }

    }

    //class Author
    public class Author
    {
        public string name { get; set; }

        public string uri { get; set; }

        //YTVideo author.
        public Author()
        {
        }

        //YTVideo author.
        public Author(XElement entry)
        {
            // The atom name child is required; the uri child is optional.
            name = entry.Element(NameSpaces.atomNS.GetName("name")).Value;

            XElement uriAttrib = entry.Element(NameSpaces.atomNS.GetName("uri"));
            if (uriAttrib != null)
            {
                uri = uriAttrib.Value;
            }
        }

        

    }

    //class Category
    public class Category
    {
        public string scheme { get; set; }

        public string term { get; set; }

        public string label { get; set; }

        public Category()
        { }


        //YTVideoEntryCategory
        public Category(XElement entry)
        {
            // scheme and term are required attributes; label is optional.
            scheme = entry.Attribute("scheme").Value;
            term = entry.Attribute("term").Value;

            XAttribute labelAttrib = entry.Attribute("label");
            if (labelAttrib != null)
            {
                label = labelAttrib.Value;
            }
        }


    }

    //class Comment
    public class Comment
    {
        /// <summary>
        /// The element this comment was parsed from; null for comments built with the parameterless
        /// constructor.
        /// </summary>
        XElement _entry;

        public string id { get; set; }

        public string published { get; set; }

        public string updated { get; set; }

        public List<Category> categories { get; set; }

        public string title { get; set; }

        public string content { get; set; }

        public List<Link> links { get; set; }

        public List<Author> authors { get; set; }

        public bool isSpam { get; set; }

        /// <summary>
        /// Empty lists let callers add items without null checks.
        /// </summary>
        public Comment()
        {
            categories = new List<Category>();
            links = new List<Link>();
            authors = new List<Author>();
            isSpam = false;
        }

        /// <summary>
        /// Each atom child read here is optional: a missing id, published, updated, title or
        /// content just leaves that property null.
        /// </summary>
        public Comment(XElement entry)
        {
            _entry = entry;

            var idNode = entry.Element(NameSpaces.atomNS.GetName("id"));
            if (idNode != null)
            {
                id = idNode.Value;
            }

            var publishNode = entry.Element(NameSpaces.atomNS.GetName("published"));
            if (publishNode != null)
            {
                published = publishNode.Value;
            }

            var updatedNode = entry.Element(NameSpaces.atomNS.GetName("updated"));
            if (updatedNode != null)
            {
                updated = updatedNode.Value;
            }

            categories = new List<Category>();
            // Descendants matches category elements at any depth below the entry, not only direct
            // children, and adds them in document order.
            var categoryNodes = entry.Descendants(NameSpaces.atomNS.GetName("category"));
            if (categoryNodes != null)
            {
                foreach (var category in categoryNodes)
                {
                    categories.Add(new Category(category));
                }
            }

            var titleNode = entry.Element(NameSpaces.atomNS.GetName("title"));
            if(titleNode != null){
                title = titleNode.Value;
            }

            var contentNode = entry.Element(NameSpaces.atomNS.GetName("content"));
            if (contentNode != null)
            {
                content = contentNode.Value;
            }

            links = new List<Link>();
            // Each matched link element must carry rel, type and href, or the Link constructor
            // throws and the whole Comment fails to build.
            var linkNodes = entry.Descendants(NameSpaces.atomNS.GetName("link"));
            if (linkNodes != null)
            {
                foreach (var link in linkNodes)
                {
                    links.Add(new Link(link));
                }
            }

            authors = new List<Author>();
            // Each author element needs an atom name child, because Author reads it without a null
            // check.
            var authorNodes = entry.Descendants(NameSpaces.atomNS.GetName("author"));
            if (authorNodes != null)
            {
                foreach (var author in authorNodes)
                {
                    authors.Add(new Author(author));
                }
            }
            
            // Spam is flagged only by whether a yt:spam child exists; its content is ignored.
            var spamNode = entry.Element(NameSpaces.ytNS.GetName("spam"));
            if (spamNode != null)
            {
                isSpam = true;
            }
            else
            {
                isSpam = false;
            }
        }
    }

}

/*
 * Maps elements of an Atom video feed, with its media, gd, yt, app and gml extensions, onto plain
 * objects whose values mostly stay as the raw attribute or element text, with no number or date
 * parsing. Most types pair a parameterless constructor that builds an empty object with one that
 * takes an XElement and copies its attributes or children. Media is the composite: it walks an
 * entry and builds Title, Description, Content, Credit, Thumbnail and the other parts from the
 * nodes it finds. NameSpaces supplies the XNamespace values used to form every namespaced child
 * name looked up here. Attributes treated as optional are left null when absent, while those read
 * without a check must be present or the constructor throws NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;


namespace NTube
{
    /// <summary>
    /// Shared XNamespace instances; each lookup combines one with a local name via GetName, so a
    /// child in a different namespace is not matched and Element returns null as if it were absent.
    /// </summary>
    public class NameSpaces
    {
        public static XNamespace atomNS = XNamespace.Get("http://www.w3.org/2005/Atom");
        public static XNamespace mediaNS = XNamespace.Get("http://search.yahoo.com/mrss/");
        public static XNamespace opensearchNS = XNamespace.Get("http://a9.com/-/spec/opensearch/1.1/");
        public static XNamespace gdNS = XNamespace.Get("http://schemas.google.com/g/2005");
        public static XNamespace ytNS = XNamespace.Get("http://gdata.youtube.com/schemas/2007");
        public static XNamespace appNS = XNamespace.Get("http://www.w3.org/2007/app");
        public static XNamespace georssNS = XNamespace.Get("http://www.georss.org/georss");
        public static XNamespace gmlNS = XNamespace.Get("http://www.opengis.net/gml");
    }

    /// <summary>
    /// Atom link type.
    /// </summary>
    public class FeedLink
    {
        /// <summary>
        /// Represents the link type: rel=, href=, countHint=
        /// </summary>
        public string rel { get; set; }
        public string href { get; set; }
        public string countHint { get; set; }

        public FeedLink() { }
        /// <summary>
        /// Each attribute is optional: a missing one leaves its property null instead of throwing,
        /// so a link with only href yields rel and countHint null.
        /// </summary>
        public FeedLink(XElement entry)
        {
            XAttribute node = entry.Attribute("rel");
            if (node != null)
                rel = node.Value;
            node = entry.Attribute("href");
            if (node != null)
                href = node.Value;
            node = entry.Attribute("countHint");
            if (node != null)
                countHint = node.Value;
        }
    }

    /// <summary>
    /// GeoRss type
    /// </summary>
    public class GeoRss
    {
        //GeoRSS formats a location in the form: Point: <georss:point>Location is a numerical point, like 32.6554 -83.7776</georss:point>
        public GmlPoint point { get; set; }
        /// <summary>
        /// The parameterless form creates an empty point so point is not null on a GeoRss built
        /// without XML.
        /// </summary>
        public GeoRss()
        {
            point = new GmlPoint();
        }
        /// <summary>
        /// Expects a gml:Point child; without one, node is null and the GmlPoint constructor throws
        /// NullReferenceException when it reads Value.
        /// </summary>
        public GeoRss(XElement entry)
        {
            XElement node = entry.Element(NameSpaces.gmlNS.GetName("Point"));
            point = new GmlPoint(node);
        }
    }

    /// <summary>
    /// This string-format is as space-separated values 
    /// </summary>
    public class GmlPoint
    {
        /// <summary>
        /// Raw text of the point element, such as "10.5 -20.25"; Pos splits it each time it is
        /// read.
        /// </summary>
        public string pos;
        public string[] Pos
        {
            get
            {
                // Split() with no arguments splits on whitespace, so "10.5 -20.25" gives ["10.5",
                // "-20.25"], while two spaces in a row produce an empty entry between them; null
                // or empty text gives an empty array rather than null.
                if (!String.IsNullOrEmpty(pos))
                    return pos.Split();
                else
                    return new string[] { };
            }
        }
        public GmlPoint() { }
        public GmlPoint(XElement entry)
        {
            // XElement.Value concatenates all text nodes inside the element, so any nested markup
            // contributes its text too.
            pos = entry.Value;
        }
    }

    /// <summary>
    /// App Control element that allows you to change the draft status of the videos that you upload.
    /// </summary>
    public class AppControl
    {
        public bool IsDraft { get; set; }
        public string appDraft { get; set; }

        public State ytState { get; set; }
        public AppControl()
        {
            ytState = new State();
        }
        /// <summary>
        /// IsDraft depends only on app:draft being present, not on its text. Unlike the
        /// parameterless constructor, this one leaves ytState null when no yt:state child exists,
        /// so readers must check it.
        /// </summary>
        public AppControl(XElement entry)
        {
            XElement node = entry.Element(NameSpaces.appNS.GetName("draft"));
            if (node != null)
                IsDraft = true;
            node = entry.Element(NameSpaces.ytNS.GetName("state"));
            if (node != null)
            {
                ytState = new State(node);
            }
        }
    }

    /// <summary>
    /// Holds the text and attributes of a yt:state element, as built by AppControl.
    /// </summary>
    public class State
    {
        public string value { get; set; }
        public string name { get; set; }
        public string reasonCode { get; set; }
        public string helpUrl { get; set; }
        public State() { }
        /// <summary>
        /// value is the element's text, while name, reasonCode and helpUrl are optional attributes
        /// left null when absent.
        /// </summary>
        public State(XElement entry)
        {
            value = entry.Value;
            XAttribute node = entry.Attribute("name");
            if (node != null)
                name = node.Value;
            node = entry.Attribute("reasonCode");
            if (node != null)
                reasonCode = node.Value;
            node = entry.Attribute("helpUrl");
            if (node != null)
                helpUrl = node.Value;
        }
    }

    /// <summary>
    /// Rating information from a video. Uploaded and Comments videos.
    /// </summary>
    public class GdRating
    {
        public string min { get; set; }
        public string max { get; set; }
        public string numRaters { get; set; }
        public string average { get; set; }
        public string value { get; set; }
        public GdRating() { }
        /// <summary>
        /// min and max are dereferenced without a null check, so the element must carry both or
        /// NullReferenceException is thrown; numRaters, average and value are optional and stay
        /// null when missing.
        /// </summary>
        public GdRating(XElement entry)
        {
            min = entry.Attribute("min").Value;
            max = entry.Attribute("max").Value;
            XAttribute node = entry.Attribute("numRaters");
            if (node != null) numRaters = node.Value;
            node = entry.Attribute("average");
            if (node != null) average = node.Value;
            node = entry.Attribute("value");
            if (node != null) value = node.Value;
        }
    }

    public class YtRating
    {
        public string numDislikes { get; set; }
        public string numLikes { get; set; }
        public string value { get; set; }
        public YtRating() { }
        /// <summary>
        /// All three attributes are optional; each missing one stays null.
        /// </summary>
        public YtRating(XElement entry)
        {
            XAttribute node = entry.Attribute("numDislikes");
            if (node != null)
                numDislikes = node.Value;
            node = entry.Attribute("numLikes");
            if (node != null)
                numLikes = node.Value;
            node = entry.Attribute("value");
            if (node != null)
                value = node.Value;
        }
    }

    /// <summary>
    /// Indicates when a video is available to the public. For videos that are uploaded 
    /// as private videos, the yt:private element identifies the time at which the video 
    /// was set as private. For unavailable videos, the yt:state element identifies when 
    /// a video is expected to be made available. Unless a video is otherwise blacked out, 
    /// the yt:accessControl element identifies the period during which a video was made 
    /// publicly viewable.
    /// </summary>
    public class Availability
    {
        public string start { get; set; }
        public string end { get; set; }
        public Availability() { }
        /// <summary>
        /// Both attributes are required: a missing start or end throws NullReferenceException.
        /// </summary>
        public Availability(XElement entry)
        {
            start = entry.Attribute("start").Value;
            end = entry.Attribute("end").Value;
        }
    }

    /// <summary>
    /// Episode identifies a what number episode a media item is, e.g. for series.
    /// </summary>
    public class Episode
    {
        public string number { get; set; }
        public Episode() { }
        /// <summary>
        /// The number attribute is required; it is kept as text, so "3" stays the string "3".
        /// </summary>
        public Episode(XElement entry)
        {
            number = entry.Attribute("number").Value;
        }
    }

    /// <summary>
    /// Permissions requested
    /// </summary>
    public class AccessControl
    {
        public string action { get; set; }
        public string permission { get; set; }
        public AccessControl() { }
        /// <summary>
        /// action and permission are both required; a missing one throws NullReferenceException.
        /// </summary>
        public AccessControl(XElement entry)
        {
            action = entry.Attribute("action").Value;
            permission = entry.Attribute("permission").Value;
        }
    }

    /// <summary>
    /// The statistics element identifies the number of times that a video or channel has been viewed.
    /// </summary>
    public class Statistics
    {
        public string viewCount { get; set; }
        public string videoWatchCount { get; set; }
        public string subscriberCount { get; set; }
        public string lastWebAccess { get; set; }
        public string favoriteCount { get; set; }
        public string totalUploadViews { get; set; }
        public Statistics() { }
        /// <summary>
        /// viewCount is the only required attribute; the other five are copied only when present
        /// and otherwise stay null.
        /// </summary>
        public Statistics(XElement entry)
        {
            XAttribute node = entry.Attribute("viewCount");
            viewCount = node.Value;
            node = entry.Attribute("videoWatchCount");
            if (node != null)
                videoWatchCount = node.Value;
            node = entry.Attribute("subscriberCount");
            if (node != null)
                subscriberCount = node.Value;
            node = entry.Attribute("lastWebAccess");
            if (node != null)
                lastWebAccess = node.Value;
            node = entry.Attribute("favoriteCount");
            if (node != null)
                favoriteCount = node.Value;
            node = entry.Attribute("totalUploadViews");
            if (node != null)
                totalUploadViews = node.Value;
        }
    }

    public class Duration
    {
        public string seconds { get; set; }
        public Duration() { }
        /// <summary>
        /// The seconds attribute is required and kept as text, so "125" stays a string and is not
        /// converted to a TimeSpan.
        /// </summary>
        public Duration(XElement entry)
        {
            seconds = entry.Attribute("seconds").Value;
        }
    }

    /// <summary>
    /// Media RSS (MRSS) element that contains metadata about a particular video or a video thumbnail.
    /// </summary>
    public class Media
    {
        public Title title { get; set; }
        public Description description { get; set; }
        public string keywords { get; set; }
        /// <summary>
        /// Splits the raw keywords text on commas without trimming, so "cats, dogs" yields ["cats",
        /// " dogs"]; null or empty text gives an empty array.
        /// </summary>
        public string[] Keywords
        {
            get
            {
                if (!String.IsNullOrEmpty(keywords))
                    return keywords.Split(',');
                else
                    return new string[] { };
            }
        }
        public MediaCategory category { get; set; }
        public List<Content> contents { get; set; }
        public List<Credit> credits { get; set; }
        public Player player { get; set; }
        public MediaRating rating { get; set; }
        public Restriction restriction { get; set; }
        public List<Thumbnail> thumbnails { get; set; }
        public string ytAspectratio { get; set; }
        public Duration ytDuration { get; set; }
        public bool ytPrivate { get; set; }
        public string ytUploaded { get; set; }
        public string ytVideoid { get; set; }
        /// <summary>
        /// Starts every composite member as an empty object or list so a Media built without XML
        /// has no null parts; keywords, ytAspectratio, ytUploaded and ytVideoid stay null.
        /// </summary>
        public Media()
        {
            title = new Title();
            description = new Description();
            category = new MediaCategory();
            contents = new List<Content>();
            credits = new List<Credit>();
            player = new Player();
            rating = new MediaRating();
            restriction = new Restriction();
            thumbnails = new List<Thumbnail>();
            ytDuration = new Duration();
        }
        /// <summary>
        /// Single-valued parts are found with Element, which only sees direct children, and each
        /// falls back to an empty object when its child is missing.
        /// </summary>
        public Media(XElement entry)
        {
            XElement node = entry.Element(NameSpaces.mediaNS.GetName("title"));
            if (node != null)
                title = new Title(node);
            else
                title = new Title();

            node = entry.Element(NameSpaces.mediaNS.GetName("description"));
            if (node != null)
                description = new Description(node);
            else
                description = new Description();

            // Kept as one raw string; the Keywords property splits it on demand.
            node = entry.Element(NameSpaces.mediaNS.GetName("keywords"));
            if (node != null)
            {
                keywords = node.Value;
            }

            contents = new List<Content>();
            // Descendants searches at any depth, so content nodes nested below further child
            // elements are collected too, in document order; no match leaves the list empty.
            IEnumerable<XElement> contentNodes = entry.Descendants(NameSpaces.mediaNS.GetName("content"));
            if (contentNodes != null)
            {
                foreach (XElement contentNode in contentNodes)
                {
                    contents.Add(new Content(contentNode));
                }
            }

            credits = new List<Credit>();
            // Credits use the same depth-unlimited search, so nested credit elements are included.
            IEnumerable<XElement> creditNodes = entry.Descendants(NameSpaces.mediaNS.GetName("credit"));
            if (creditNodes != null)
            {
                foreach (XElement creditNode in creditNodes)
                {
                    credits.Add(new Credit(creditNode));
                }
            }

            node = entry.Element(NameSpaces.mediaNS.GetName("player"));
            if (node != null)
                player = new Player(node);
            else
                player = new Player();

            node = entry.Element(NameSpaces.mediaNS.GetName("rating"));
            if (node != null)
                rating = new MediaRating(node);
            else
                rating = new MediaRating();

            node = entry.Element(NameSpaces.mediaNS.GetName("restriction"));
            if (node != null)
                restriction = new Restriction(node);
            else
                restriction = new Restriction();

            thumbnails = new List<Thumbnail>();
            // Thumbnails are likewise gathered from any depth in document order, so each nested
            // thumbnail element becomes one list entry.
            IEnumerable<XElement> thumbnailNodes = entry.Descendants(NameSpaces.mediaNS.GetName("thumbnail"));
            if (thumbnailNodes != null)
            {
                foreach (XElement thumbnailNode in thumbnailNodes)
                {
                    thumbnails.Add(new Thumbnail(thumbnailNode));
                }
            }

            node = entry.Element(NameSpaces.mediaNS.GetName("aspectratio"));
            if (node != null)
                ytAspectratio = node.Value;

            // duration and the elements after it are direct children in the yt namespace, not the
            // media one.
            node = entry.Element(NameSpaces.ytNS.GetName("duration"));
            if (node != null)
                ytDuration = new Duration(node);
            else
                ytDuration = new Duration();

            // ytPrivate only records whether yt:private is present; its content is ignored, and
            // the flag stays false when the element is absent.
            node = entry.Element(NameSpaces.ytNS.GetName("private"));
            if (node != null)
                ytPrivate = true;
            node = entry.Element(NameSpaces.ytNS.GetName("uploaded"));
            if (node != null)
                ytUploaded = node.Value;
            node = entry.Element(NameSpaces.ytNS.GetName("videoid"));
            if (node != null)
                ytVideoid = node.Value;
        }
    }    
}

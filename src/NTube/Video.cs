/*
 * Turns one Atom feed entry, as an XElement, into a Video whose properties hold the text and
 * parsed sub-objects of its Atom, media, yt, gd, georss and app elements. Video(entry) reads every
 * value once, and Video(entry, updated) first does that parse and then stamps the entry with a
 * time element that a later parse reads back. The entry is kept, and GetHashCode, Equals and the
 * == and != operators compare videos by the text of the entry's Atom id element, not by the id
 * property.
 */
using System.Collections.Generic;
using System.Xml.Linq;



namespace NTube
{
    public class Video
    {
        /// <summary>
        /// The entry this video was read from; it stays null when the parameterless constructor is
        /// used.
        /// </summary>
        private XElement _entry;


        /// <summary>
        /// Holds the text of the entry's unnamespaced elementUpdatedTime child, when there is one.
        /// </summary>
        public string now { get; set; }
        public string id { get; set; }
        public string published { get; set; }
        public string updated { get; set; }
        public List<Category> categories { get; set; }
        public string title { get; set; }
        public string content { get; set; }
        public List<Link> links { get; set; }
        public List<Author> authors { get; set; }
        public string summary { get; set; }

        public Media media { get; set; }

        public string ytPosition { get; set; }
        public Statistics ytStatistics { get; set; }
        public FeedLink gdCommentFeed { get; set; }
        public GdRating gdRating { get; set; }
        public string ytLocation { get; set; }
        public string ytRecorded { get; set; }
        public List<AccessControl> ytAccessControls { get; set; }

        public Availability ytAvailability { get; set; }
        public Episode ytEpisode { get; set; }

        public string ytFirstReleased { get; set; }

        public GeoRss geoRss { get; set; }
        public AppControl appControl { get; set; }

        public YtRating ytRating { get; set; }

        /// <summary>
        /// Builds an empty video with its lists and most sub-objects already created, so callers
        /// can add to them or read from them without null checks; the string properties and
        /// ytRating are left null.
        /// </summary>
        public Video()
        {
            this.categories = new List<Category>();
            this.links = new List<Link>();
            this.authors = new List<Author>();
            this.media = new Media();

            this.ytStatistics = new Statistics();
            this.gdCommentFeed = new FeedLink();
            this.gdRating = new GdRating();

            this.ytAccessControls = new List<AccessControl>();
            this.ytAvailability = new Availability();
            this.ytEpisode = new Episode();

            this.geoRss = new GeoRss();
            this.appControl = new AppControl();
        }

        /// <summary>
        /// The chained parse runs first, so the time element added here is not seen by it; that is
        /// why now is set directly afterwards.
        /// </summary>
        public Video(XElement entry, string updated)
            : this(entry)
        {
            XElement updateTime = new XElement("elementUpdatedTime", updated);

            // This changes the caller's XElement, so building a new Video from the same entry
            // later picks the value up again through elementUpdatedTime.
            entry.Add(updateTime);

            now = updated;

        }

        public Video(XElement entry)
        {
            this._entry = entry;


            // The element is looked up by its plain name with no namespace, which matches what the
            // two-argument constructor adds.
            XElement elementUpdatedTime = entry.Element("elementUpdatedTime");
            if (elementUpdatedTime != null)
            {
                this.now = elementUpdatedTime.Value;
            }


            // Single-value fields use Element, which checks only direct children of the entry, and
            // a missing child leaves the matching string null.
            XElement ele;
            ele = entry.Element(NameSpaces.atomNS.GetName("id"));
            if (ele != null)
            {
                this.id = ele.Value;
            }

            ele = entry.Element(NameSpaces.atomNS.GetName("published"));
            if (ele != null)
            {
                this.published = ele.Value;
            }

            ele = entry.Element(NameSpaces.atomNS.GetName("updated"));
            if (ele != null)
            {
                this.updated = ele.Value;
            }

            this.categories = new List<Category>();
            // Descendants searches every depth, so an Atom category nested anywhere inside the
            // entry is collected too, in document order.
            IEnumerable<XElement> els = entry.Descendants(NameSpaces.atomNS.GetName("category"));
            if (els != null)
            {
                foreach (XElement el in els)
                {
                    this.categories.Add(new Category(el));
                }
            }

            ele = entry.Element(NameSpaces.atomNS.GetName("title"));
            if (ele != null)
            {
                this.title = ele.Value;
            }

            ele = entry.Element(NameSpaces.atomNS.GetName("content"));
            if (ele != null)
            {
                this.content = ele.Value;
            }

            this.links = new List<Link>();
            // As with categories, every Atom link anywhere under the entry is collected, not just
            // the entry's own links.
            els = entry.Descendants(NameSpaces.atomNS.GetName("link"));
            if (els != null)
            {
                foreach (XElement el in els)
                {
                    this.links.Add(new Link(el));
                }
            }

            this.authors = new List<Author>();
            els = entry.Descendants(NameSpaces.atomNS.GetName("author"));
            if (els != null)
            {
                foreach (XElement el in els)
                {
                    this.authors.Add(new Author(el));
                }
            }


            ele = entry.Element(NameSpaces.atomNS.GetName("summary"));
            if (ele != null)
            {
                this.summary = ele.Value;
            }

            // When a complex element is missing, an empty instance from the parameterless
            // constructor is stored, so these properties are never null after this constructor
            // runs.
            ele = entry.Element(NameSpaces.mediaNS.GetName("group"));
            if (ele != null)
            {
                this.media = new Media(ele);
            }
            else
            {
                this.media = new Media();
            }

            ele = entry.Element(NameSpaces.ytNS.GetName("position"));
            if (ele != null)
            {
                this.ytPosition = ele.Value;
            }





            ele = entry.Element(NameSpaces.ytNS.GetName("statistics"));
            if (ele != null)
            {
                this.ytStatistics = new Statistics(ele);
            }
            else
            {
                this.ytStatistics = new Statistics();
            }


            // The comment feed link is the gd:feedLink inside gd:comments.
            ele = entry.Element(NameSpaces.gdNS.GetName("comments"));
            if (ele != null)
            {
                ele = ele.Element(NameSpaces.gdNS.GetName("feedLink"));
                if (ele != null)
                {
                    this.gdCommentFeed = new FeedLink(ele);
                }
                else
                {
                    this.gdCommentFeed = new FeedLink();
                }
            }
            else
            {
                this.gdCommentFeed = new FeedLink();
            }


            ele = entry.Element(NameSpaces.gdNS.GetName("rating"));
            if (ele != null)
            {
                this.gdRating = new GdRating(ele);
            }
            else
            {
                this.gdRating = new GdRating();
            }

            // gd:rating and yt:rating are separate elements in different namespaces and fill
            // different properties.
            ele = entry.Element(NameSpaces.ytNS.GetName("rating"));
            if (ele != null)
            {
                this.ytRating = new YtRating(ele);
            }
            else
            {
                this.ytRating = new YtRating();
            }




            ele = entry.Element(NameSpaces.ytNS.GetName("location"));
            if (ele != null)
            {
                this.ytLocation = ele.Value;
            }



            ele = entry.Element(NameSpaces.ytNS.GetName("recorded"));
            if (ele != null)
            {
                this.ytRecorded = ele.Value;
            }

            this.ytAccessControls = new List<AccessControl>();
            // Every yt:accessControl at any depth becomes one AccessControl, and with none present
            // the list stays empty.
            els = entry.Descendants(NameSpaces.ytNS.GetName("accessControl"));
            foreach (XElement el in els)
            {
                this.ytAccessControls.Add(new AccessControl(el));
            }


            ele = entry.Element(NameSpaces.ytNS.GetName("availability"));
            if (ele != null)
            {
                this.ytAvailability = new Availability(ele);
            }
            else
            {
                this.ytAvailability = new Availability();
            }

            ele = entry.Element(NameSpaces.ytNS.GetName("episode"));
            if (ele != null)
            {
                this.ytEpisode = new Episode(ele);
            }
            else
            {
                this.ytEpisode = new Episode();
            }


            ele = entry.Element(NameSpaces.ytNS.GetName("firstReleased"));
            if (ele != null)
            {
                this.ytFirstReleased = ele.Value;
            }




            // The location is read from the georss:where element, not from yt:location, which is
            // stored separately as plain text above.
            ele = entry.Element(NameSpaces.georssNS.GetName("where"));
            if (ele != null)
            {
                this.geoRss = new GeoRss(ele);
            }
            else
            {
                this.geoRss = new GeoRss();
            }



            ele = entry.Element(NameSpaces.appNS.GetName("control"));
            if (ele != null)
            {
                this.appControl = new AppControl(ele);
            }
            else
            {
                this.appControl = new AppControl();
            }
        }

        /// <summary>
        /// Setting this swaps the entry used for hashing and equality but does not parse it again,
        /// so the other properties keep the values read from the old entry.
        /// </summary>
        public XElement XElement
        {
            get { return _entry; }
            set { _entry = value; }
        }

        /// <summary>
        /// Identity comes from the current entry, so a video must not have its XElement replaced
        /// while it sits in a hash-based collection.
        /// </summary>
        public override int GetHashCode()
        {
            // Equal videos share the text of their id, so they share its hash code.
            return this.XElement == null ? 0 : this.XElement.Element(NameSpaces.atomNS.GetName("id")).Value.GetHashCode();
        }

        /// <summary>
        /// Two videos are equal when the text of their Atom id elements matches. A video without an
        /// entry equals only itself; null and other types are never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            // The as cast turns null and objects of other types into null, so both fall through to
            // the reference check below.
            Video item = obj as Video;
            if (item == null || this.XElement == null || item.XElement == null)
                return ReferenceEquals(this, obj);
            return this.XElement.Element(NameSpaces.atomNS.GetName("id")).Value == item.XElement.Element(NameSpaces.atomNS.GetName("id")).Value;
        }

        /// <summary>
        /// Two separately built videos whose entries both have the same id text compare equal here,
        /// even when their other fields differ.
        /// </summary>
        public static bool operator ==(Video a, Video b)
        {
            // This also covers both arguments being null, which returns true.
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // The casts to object make these null tests use reference comparison instead of
            // calling this operator again.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }


            // With both arguments non-null, the result is the id text comparison done in Equals.
            return a.Equals(b);
        }

        /// <summary>
        /// Defined as the negation of ==, so the two operators always give opposite results.
        /// </summary>
        public static bool operator !=(Video a, Video b)
        {
            return !(a == b);
        }


    }

}

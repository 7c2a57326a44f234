// Stand-in for the FlickrNet client library, which no package registry serves: the members that
// Image Cloud calls, sending Flickr's REST requests and reading the XML replies.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Xml.Linq;

namespace FlickrNet
{
    public class Flickr
    {
        private const string restUrl = "https://api.flickr.com/services/rest/";

        private string apiKey;

        /// <summary>
        /// The calls below are unsigned, so they need only the key and not the shared secret.
        /// </summary>
        public Flickr(string apiKey, string sharedSecret)
        {
            this.apiKey = apiKey;
        }

        /// <summary>
        /// flickr.photos.search; a network failure throws WebException.
        /// </summary>
        public PhotoCollection PhotosSearch(PhotoSearchOptions options)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["tags"] = options.Tags;
            parameters["per_page"] = options.PerPage.ToString(CultureInfo.InvariantCulture);
            List<string> extras = new List<string>();
            if ((options.Extras & PhotoSearchExtras.DateTaken) != 0)
            {
                extras.Add("date_taken");
            }
            if ((options.Extras & PhotoSearchExtras.Geo) != 0)
            {
                extras.Add("geo");
            }
            if ((options.Extras & PhotoSearchExtras.Tags) != 0)
            {
                extras.Add("tags");
            }
            parameters["extras"] = string.Join(",", extras);
            BoundaryBox box = options.BoundaryBox;
            if (box != null)
            {
                parameters["bbox"] = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}",
                    box.MinimumLongitude, box.MinimumLatitude, box.MaximumLongitude, box.MaximumLatitude);
            }

            PhotoCollection photos = new PhotoCollection();
            foreach (XElement element in call("flickr.photos.search", parameters).Descendants("photo"))
            {
                Photo photo = new Photo();
                photo.Title = (string)element.Attribute("title");
                DateTime taken;
                if (DateTime.TryParse((string)element.Attribute("datetaken"), CultureInfo.InvariantCulture, DateTimeStyles.None, out taken))
                {
                    photo.DateTaken = taken;
                }
                string tags = (string)element.Attribute("tags");
                if (!string.IsNullOrEmpty(tags))
                {
                    photo.Tags.AddRange(tags.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                }
                photo.Latitude = number(element, "latitude");
                photo.Longitude = number(element, "longitude");
                photo.PlaceId = (string)element.Attribute("place_id");
                photo.WoeId = (string)element.Attribute("woeid");
                photo.LargeUrl = string.Format("https://farm{0}.staticflickr.com/{1}/{2}_{3}_b.jpg",
                    (string)element.Attribute("farm"), (string)element.Attribute("server"),
                    (string)element.Attribute("id"), (string)element.Attribute("secret"));
                photos.Add(photo);
            }
            return photos;
        }

        /// <summary>
        /// flickr.places.getInfo; the description is the place's full name.
        /// </summary>
        public PlaceInfo PlacesGetInfo(string placeId, string woeId)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["place_id"] = placeId;
            parameters["woe_id"] = woeId;
            PlaceInfo info = new PlaceInfo();
            XElement place = call("flickr.places.getInfo", parameters).Element("place");
            info.Description = place == null ? null : (string)place.Attribute("name");
            return info;
        }

        /// <summary>
        /// Sends one REST request and returns the rsp element; stat="fail" throws with Flickr's
        /// message.
        /// </summary>
        private XElement call(string method, Dictionary<string, string> parameters)
        {
            string url = restUrl + "?method=" + method + "&api_key=" + Uri.EscapeDataString(apiKey);
            foreach (KeyValuePair<string, string> parameter in parameters)
            {
                url += "&" + parameter.Key + "=" + Uri.EscapeDataString(parameter.Value ?? "");
            }
            string reply;
            using (WebClient client = new WebClient())
            {
                reply = client.DownloadString(url);
            }
            XElement rsp = XDocument.Parse(reply).Root;
            if ((string)rsp.Attribute("stat") != "ok")
            {
                XElement error = rsp.Element("err");
                // A request Flickr refuses throws InvalidOperationException with Flickr's message
                // here, whereas FlickrNet throws its own FlickrApiException for an error reply.
                throw new InvalidOperationException(error == null ? "Flickr refused the request" : (string)error.Attribute("msg"));
            }
            return rsp;
        }

        private static double number(XElement element, string name)
        {
            double value;
            double.TryParse((string)element.Attribute(name), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }
    }

    [Flags]
    public enum PhotoSearchExtras
    {
        None = 0,
        DateTaken = 1,
        Geo = 2,
        Tags = 4
    }

    public class PhotoSearchOptions
    {
        public string Tags { get; set; }

        public PhotoSearchExtras Extras { get; set; }

        public int PerPage { get; set; }

        public BoundaryBox BoundaryBox { get; set; }
    }

    /// <summary>
    /// A geographic box in degrees; Flickr's bbox parameter.
    /// </summary>
    public class BoundaryBox
    {
        public double MinimumLongitude { get; set; }

        public double MinimumLatitude { get; set; }

        public double MaximumLongitude { get; set; }

        public double MaximumLatitude { get; set; }
    }

    public class Photo
    {
        private List<string> tags = new List<string>();

        public string Title { get; set; }

        public DateTime DateTaken { get; set; }

        public List<string> Tags
        {
            get { return tags; }
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string PlaceId { get; set; }

        public string WoeId { get; set; }

        public string LargeUrl { get; set; }
    }

    public class PhotoCollection : List<Photo>
    {
    }

    public class PlaceInfo
    {
        public string Description { get; set; }
    }
}

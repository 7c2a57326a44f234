/*
 * Adds a settable geolocation name, initially empty, to the Flickr library's BoundaryBox.
 */
using System;
using FlickrNet;

namespace VisWpf.FlickrStuff
{
    public class NamedBoundaryBox : BoundaryBox
    {
        private string geolocationName = "";
        public String GeolocationName
        {
            get { return geolocationName; }
            set { geolocationName = value; }
        }
    }
}

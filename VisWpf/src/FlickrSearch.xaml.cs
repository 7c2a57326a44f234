/*
 * A WPF dialog that searches Flickr photos by tag through FlickrNet and shows each result as a
 * 96-pixel thumbnail in a grid with a tooltip of its details. The constructor builds the client
 * from stored settings and checks connectivity with wininet's InternetGetConnectedState. A search
 * runs only when search text is present and the last check succeeded. Clicking a thumbnail toggles
 * a coloured border, and that border is the only selection state. Either Add button copies the
 * source URIs of the bordered images, or of all images, into Urls, sets DialogResult to true and
 * closes, so Urls holds the outcome once the dialog returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using FlickrNet;
using System.Runtime.InteropServices;
using VisWpf.FlickrStuff;


namespace VisWpf
{
    /// <summary>
    /// Interaction logic for FlickrSearch.xaml
    /// </summary>
    public partial class FlickrSearch : Window
    {
        /// <summary>
        /// Bit flags describing the connection type; values combine bitwise into one int filled in
        /// by InternetGetConnectedState.
        /// </summary>
        [Flags()]
        private enum InternetConnectionState_e : int
        {
            INTERNET_CONNECTION_MODEM = 0x1,
            INTERNET_CONNECTION_LAN = 0x2,
            INTERNET_CONNECTION_PROXY = 0x4,
            INTERNET_RAS_INSTALLED = 0x10,
            INTERNET_CONNECTION_OFFLINE = 0x20,
            INTERNET_CONNECTION_CONFIGURED = 0x40
        }

        /// <summary>
        /// Returns whether the system reports an internet connection and writes the connection-type
        /// bits into lpdwFlags.
        /// </summary>
        [DllImport("wininet.dll", CharSet = CharSet.Auto)]
        private static extern bool InternetGetConnectedState(ref InternetConnectionState_e lpdwFlags, int dwReserved);

        /// <summary>
        /// Returns the live list itself, not a copy.
        /// </summary>
        public List<Uri> Urls
        {
            get { return urlsToProcess; }
        }

        private Flickr flickr;
        /// <summary>
        /// Cached from the last CheckConnection; it is refreshed only at construction and when the
        /// status text is clicked, not before each search.
        /// </summary>
        private bool connected;
        private PhotoCollection searchResults;
        /// <summary>
        /// Only receives the connection bits; the UI uses just the boolean result.
        /// </summary>
        private static InternetConnectionState_e flags;
        private List<Uri> urlsToProcess = new List<Uri>();


        public FlickrSearch()
        {
            InitializeComponent();

            flickr = new Flickr(VisWpf.Properties.Settings.Default.flickrApiKey, VisWpf.Properties.Settings.Default.flickrSecret);
            CheckConnection();
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            // Both conditions must hold to search; the else-if chain reports missing text before
            // it reports a missing connection.
            if (!string.IsNullOrEmpty(tbxSearch.Text) && connected)
            {
                try
                {
                    ImageSearch();
                }
                catch (System.Net.WebException)
                {
                    MessageBox.Show("Connection lost ...");
                }
            }
            else if (string.IsNullOrEmpty(tbxSearch.Text))
            {
                MessageBox.Show("Please input a search String");
            }
            else
            {
                MessageBox.Show("No Connection !");
            }
        }

        private void ImageSearch()
        {
            // Removing the previous thumbnails resets the child count that AddImageToGrid uses for
            // positioning.
            gResult.Children.Clear();

            PhotoSearchOptions searchOptions = new PhotoSearchOptions();
            searchOptions.Tags = tbxSearch.Text;
            // DateTaken and Tags are requested because CreatePhotoToolTip prints them; Geo is
            // requested only when the location checkbox is set.
            searchOptions.Extras |= PhotoSearchExtras.DateTaken;

            if (cbGeoLocation.IsChecked == true)
                searchOptions.Extras |= PhotoSearchExtras.Geo;

            searchOptions.Extras |= PhotoSearchExtras.Tags;
            // The slider value is truncated to an int page size.
            searchOptions.PerPage = (int)sImageAmount.Value;

            if (cbGeoLocation.IsChecked == true)
                searchOptions.BoundaryBox = (NamedBoundaryBox)cmbGeoLocation.SelectedItem;

            searchResults = flickr.PhotosSearch(searchOptions);

            // The message is informational only; the loop below then simply adds nothing.
            if (searchResults.Count == 0)
            {
                MessageBox.Show("Sorry, your query returned no results ! ");
            }

            foreach (Photo p in searchResults)
            {
                // The URI given here is what the Add buttons later read back from
                // BitmapImage.UriSource into Urls.
                BitmapImage bi = new BitmapImage(new Uri(p.LargeUrl));
                Image image = new Image();
                image.ToolTip = CreatePhotoToolTip(p);
                image.MouseDown += new MouseButtonEventHandler(imageMouseDown);
                image.Source = bi;
                AddImageToGrid(image);
            }

        }

        /// <summary>
        /// Tooltips are built while results are listed, so the optional place lookup adds one
        /// synchronous API call per photo before its thumbnail appears.
        /// </summary>
        private string CreatePhotoToolTip(Photo p)
        {
            StringBuilder result = new StringBuilder();

            result.Append("Title: ");
            result.Append(p.Title);
            result.Append(Environment.NewLine);

            result.Append("Date taken: ");
            result.Append(p.DateTaken);
            result.Append(Environment.NewLine);

            result.Append("Image tags: ");
            for (int i = 0; i < p.Tags.Count; i++)
            {
                result.Append(p.Tags[i]);

                if (i != p.Tags.Count - 1)
                {
                    result.Append(", ");
                }

                // Breaks after tag index 0 and then every fifth index. For seven tags the lines
                // are "t0, ", then "t1, t2, t3, t4, t5, ", then "t6".
                if (i % 5 == 0)
                {
                    result.Append(Environment.NewLine);
                }
            }

            result.Append(Environment.NewLine);

            if (cbGeoLocation.IsChecked == true)
            {
                result.Append("Location: ");
                result.Append(Environment.NewLine);

                result.Append("Latitude: ");
                result.Append(p.Latitude);
                result.Append(Environment.NewLine);

                result.Append("Longitude: ");
                result.Append(p.Longitude);
                result.Append(Environment.NewLine);
            }

            // Place info is fetched only when the checkbox is set and the photo carries both a
            // place id and a WOE id.
            if (cbPlaceInfo.IsChecked == true && !string.IsNullOrEmpty(p.PlaceId) && !string.IsNullOrEmpty(p.WoeId))
            {
                result.Append("Place Description:");
                result.Append(Environment.NewLine);

                PlaceInfo currentImagePlaceInfo = flickr.PlacesGetInfo(p.PlaceId, p.WoeId);
                result.Append(currentImagePlaceInfo.Description);
            }

            return result.ToString();
        }

        private void imageMouseDown(object sender, MouseButtonEventArgs mbe)
        {
            // Relies on AddImageToGrid having wrapped every image in a Border.
            Border b = (sender as Image).Parent as Border;

            // A null brush means unselected and a non-null brush means selected; the Add Selected
            // button reads this same state.
            if (b.BorderBrush == null)
            {
                b.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 255, 0x00, 0x84));
            }
            else
            {
                b.BorderBrush = null;
            }
        }

        /// <summary>
        /// Lays thumbnails out row by row, using the current child count as a running index across
        /// the grid's fixed columns.
        /// </summary>
        private void AddImageToGrid(Image i)
        {
            Border border = new Border();

            border.Child = i;
            border.BorderThickness = new Thickness(1, 1, 1, 1);

            i.Width = 96;
            i.Height = 96;

            // A count that is a multiple of the column count means this image starts a new row.
            // With four columns, the fifth image (count 4) adds a row and lands in row 1, column
            // 0.
            if (gResult.Children.Count % gResult.ColumnDefinitions.Count == 0)
            {
                RowDefinition rd = new RowDefinition();
                rd.Height = new GridLength(0, GridUnitType.Auto);

                // While at most one row definition exists, the new row is inserted at index 0;
                // otherwise it is appended at the end.
                gResult.RowDefinitions.Insert((gResult.RowDefinitions.Count - 1) > 0 ? gResult.RowDefinitions.Count : 0, rd);
            }

            Grid.SetRow(border, gResult.Children.Count / gResult.ColumnDefinitions.Count);

            Grid.SetColumn(border, gResult.Children.Count % gResult.ColumnDefinitions.Count);

            gResult.Children.Add(border);
        }

        private void bAddSelected_Click(object sender, RoutedEventArgs e)
        {
            // Every child is expected to be a Border, as AddImageToGrid creates them.
            foreach (Border b in gResult.Children)
            {
                if (b.BorderBrush != null)
                {
                    urlsToProcess.Add(((b.Child as Image).Source as BitmapImage).UriSource);
                }
            }

            // Setting DialogResult signals success to the caller of ShowDialog before the window
            // closes.
            DialogResult = true;
            Close();
        }

        private void bAddAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (Border b in gResult.Children)
            {
                BitmapImage img = (b.Child as Image).Source as BitmapImage;
                // Images whose source is not a BitmapImage are skipped.
                if (img != null)
                {
                    urlsToProcess.Add(img.UriSource);
                }
            }

            DialogResult = true;
            Close();
        }

        private void tbInternetConnection_MouseDown(object sender, MouseButtonEventArgs e)
        {
            CheckConnection();
        }

        private void CheckConnection()
        {
            // The reserved argument is passed as 0, and the result updates both the cached flag
            // and the status text.
            connected = InternetGetConnectedState(ref flags, 0);

            if (connected)
            {
                this.tbInternetConnection.Text = "Connected";
                this.tbInternetConnection.Foreground = new SolidColorBrush(Colors.Green);
            }
            else
            {
                this.tbInternetConnection.Text = "Disconnected";
                this.tbInternetConnection.Foreground = new SolidColorBrush(Colors.Red);
            }
        }
    }
}

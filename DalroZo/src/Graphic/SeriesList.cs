/*
 * Manages the Series children of a Canvas and gives each added series an integer id wrapped in
 * MAC_Address_t. Add numbers the series from 0 upward and binds their X and Y ratio and offset to
 * the bindings the axis exposes, so all series share one scale. Series can be looked up by
 * position among the Series children, by id or by display name.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Collections.Generic;
using static DalroZo.Graphic.Plot;

namespace DalroZo.Graphic
{
    public class SeriesList
    {
        /// <summary>
        /// Holds the last id handed out: -1 until the first Add, which pre-increments it to 0.
        /// Remove and Clear never reset it, so ids are not reused.
        /// </summary>
        private int MacAddress = -1;
        private Canvas Plot;
        private Axis_t Axis;

        public MAC_Address_t CurrMAC
        {
            get { return new MAC_Address_t(MacAddress); }
        }

        public Series this[int index]
        {
            // ElementAt throws when index is past the last series; a null canvas gives null.
            get { return Plot?.Children.OfType<Series>().ElementAt(index); }
        }

        public Series this[MAC_Address_t Address]
        {
            get { return Plot?.Children.OfType<Series>().FirstOrDefault(s => s.MACAddress.Address == Address.Address); }
        }

        public Series this[string DisplayName]
        {
            get { return Plot?.Children.OfType<Series>().FirstOrDefault(s => s.DisplayName == DisplayName); }
        }

        public MAC_Address_t Add(Series Series)
        {
            Series.MACAddress = new MAC_Address_t(++MacAddress);
            Series.SetBinding(DalroZo.Graphic.Series.XratioProperty, this.Axis.X.RatioBinding);
            Series.SetBinding(DalroZo.Graphic.Series.YratioProperty, this.Axis.Y.RatioBinding);
            Series.SetBinding(DalroZo.Graphic.Series.OffsetXProperty, this.Axis.X.OffsetBinding);
            Series.SetBinding(DalroZo.Graphic.Series.OffsetYProperty, this.Axis.Y.OffsetBinding);
            this.Plot.Children.Add(Series);
           return new MAC_Address_t(MacAddress);
        }

        public SeriesList(Plot.Axis_t Axis,Canvas Plot)
        {
            this.Plot =Plot;
            this.Axis = Axis;
        }
        public int Count()
        {
            return Plot.Children.OfType<Series>().Count();
        }

        public MAC_Address_t Add()
        {
            var series = new Series();
            var rd = new System.Random();
            // Casting to byte keeps the low 8 bits of each random int; the fill uses the line's
            // colour at alpha 128, so it is half transparent.
            var red = (byte)rd.Next();
            var green = (byte)rd.Next();
            var blue = (byte)rd.Next();
            series.Fillground = new SolidColorBrush(Color.FromArgb(128, red, green, blue));
            series.Lineground = new SolidColorBrush(Color.FromArgb(255, red, green, blue));
            series.FontVisibility = Visibility.Collapsed;
            return Add(series);
        }

        public void Clear()
        {
            // Empties the whole Children collection and leaves the id counter unchanged.
            Plot.Children.Clear();
        }

        public MAC_Address_t Remove(int index)
        {
            var Address= new MAC_Address_t(-1);
            // Skip and Take yield at most one element, so an out-of-range index removes nothing
            // and returns id -1 instead of throwing.
            var list = Plot.Children.OfType<Series>().Skip(index).Take(1).ToList();
            foreach (var s in list)
            {
                Address=new MAC_Address_t(s.MACAddress.Address);
                Plot.Children.Remove(s);
            }
            return Address;
        }

        public MAC_Address_t Remove(MAC_Address_t MAC)
        {
            var serries = this[MAC];
            if (serries != null)
                Plot.Children.Remove(serries);
            // Returns the given id whether or not a series with that id was found.
            return MAC;
        }
    }

    /// <summary>
    /// Plain value wrapper around an int; -1 marks no series.
    /// </summary>
    public struct MAC_Address_t
    {
        public int Address;
        public MAC_Address_t(int Address)
        {
            this.Address = Address;
        }
    }
}

using System.ComponentModel;

namespace DalroZo.Graphic
{
    /// <summary>
    /// One data point of a Series or TextPlot in axis units. It is a class, so a point changed in
    /// place (item.X = ...) stays changed, and PropertyChanged tells the owner to redraw.
    /// </summary>
    public class PointF : INotifyPropertyChanged
    {
        private double x;
        private double y;

        public double X
        {
            get { return x; }
            set { x = value; OnPropertyChanged("X"); }
        }

        public double Y
        {
            get { return y; }
            set { y = value; OnPropertyChanged("Y"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public PointF()
        {
        }

        public PointF(double X, double Y)
        {
            x = X;
            y = Y;
        }
    }
}

namespace DalroZo.Graphic
{
    /// <summary>
    /// One axis tick: anchored at (X, Y) in axis units, drawn from (X1, Y1) to (X2, Y2) in pixels
    /// off that anchor, labelled with Value.
    /// </summary>
    public class LineF
    {
        public double X { get; }
        public double Y { get; }
        public double X1 { get; }
        public double X2 { get; }
        public double Y1 { get; }
        public double Y2 { get; }
        public double Value { get; }

        public LineF(double X, double Y, double X1, double X2, double Y1, double Y2, double Value)
        {
            this.X = X;
            this.Y = Y;
            this.X1 = X1;
            this.X2 = X2;
            this.Y1 = Y1;
            this.Y2 = Y2;
            this.Value = Value;
        }
    }
}

/*
 * Builds a WPF axis control whose two axis lines and two sets of tick lines are computed from a
 * numeric range rather than drawn directly. Range, step and per-axis styling live in dependency
 * properties, and most geometry-related ones share one change callback, OnAxisPropertyChanged.
 * That callback picks an origin, builds tick value lists with getlist, applies dock and
 * tick-direction modes, writes the axis endpoint properties and refills LinesX and LinesY with
 * LineF items. The control template presumably binds to those results. OnApplyTemplate runs the
 * same computation once, so lines exist even when no property has changed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Markup;
using DalroZo.Libraries.ObservableClass;
using System.Collections.Generic;
using System.Linq;

namespace DalroZo.Graphic
{
    /// <summary>
    /// Axis control that exposes its computed geometry as bindable properties. The aggregate
    /// properties (Stroke, StrokeThickness, MajorUnitLineLength, MajorUnitMode) copy their value
    /// into the per-axis X and Y properties. Setting an aggregate after a per-axis property
    /// overwrites the per-axis value, so set the aggregate first when both are used.
    /// </summary>
    [ContentProperty("Lines")]
    public class AxisPlot : Control
    {
        /// <summary>
        /// 繪製細線
        /// </summary>
        public static readonly DependencyProperty LinesXProperty = DependencyProperty.Register("LinesX", typeof(ObservableList<LineF>), typeof(AxisPlot), new PropertyMetadata(new ObservableList<LineF>()));
        /// <summary>
        /// 繪製細線
        /// </summary>
        public static readonly DependencyProperty LinesYProperty = DependencyProperty.Register("LinesY", typeof(ObservableList<LineF>), typeof(AxisPlot), new PropertyMetadata(new ObservableList<LineF>()));
        /// <summary>
        /// X方向軸線透明度
        /// </summary>
        public static readonly DependencyProperty OpacityXProperty = DependencyProperty.Register("OpacityX", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)1));
        /// <summary>
        /// Y方向軸線透明度
        /// </summary>
        public static readonly DependencyProperty OpacityYProperty = DependencyProperty.Register("OpacityY", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)1));
        /// <summary>
        /// X方向單位線透明度
        /// </summary>
        public static readonly DependencyProperty UnitOpacityXProperty = DependencyProperty.Register("UnitOpacityX", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)1));
        /// <summary>
        /// Y方向單位線透明度
        /// </summary>
        public static readonly DependencyProperty UnitOpacityYProperty = DependencyProperty.Register("UnitOpacityY", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)1));
        /// <summary>
        /// X方向文字透明度
        /// </summary>
        public static readonly DependencyProperty TextOpacityXProperty = DependencyProperty.Register("TextOpacityX", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)1));
        /// <summary>
        /// Y方向文字透明度
        /// </summary>
        public static readonly DependencyProperty TextOpacityYProperty = DependencyProperty.Register("TextOpacityY", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)1));
        /// <summary>
        /// X文字可視性
        /// </summary>
        public static readonly DependencyProperty XTextVisibilityProperty = DependencyProperty.Register("XTextVisibility", typeof(Visibility), typeof(AxisPlot), new PropertyMetadata(Visibility.Visible));
        /// <summary>
        /// Y文字可視性
        /// </summary>
        public static readonly DependencyProperty YTextVisibilityProperty = DependencyProperty.Register("YTextVisibility", typeof(Visibility), typeof(AxisPlot), new PropertyMetadata(Visibility.Visible));
        /// <summary>
        /// Y單位可視性
        /// </summary>
        public static readonly DependencyProperty YUnitVisibilityProperty = DependencyProperty.Register("YUnitVisibility", typeof(Visibility), typeof(AxisPlot), new PropertyMetadata(Visibility.Visible));
        /// <summary>
        /// X單位可視性
        /// </summary>
        public static readonly DependencyProperty XUnitVisibilityProperty = DependencyProperty.Register("XUnitVisibility", typeof(Visibility), typeof(AxisPlot), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// X軸強調常數
        /// </summary>
        public static readonly DependencyProperty XratioProperty = DependencyProperty.Register("Xratio", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)1, OnAxisPropertyChanged));
        /// <summary>
        /// Y軸強調常數
        /// </summary>
        public static readonly DependencyProperty YratioProperty = DependencyProperty.Register("Yratio", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)(-1), OnAxisPropertyChanged));
        /// <summary>
        /// X方向偏移量
        /// </summary>
        public static readonly DependencyProperty OffsetXProperty = DependencyProperty.Register("OffsetX", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)0, OnAxisPropertyChanged));
        /// <summary>
        /// Y方向偏移量
        /// </summary>
        public static readonly DependencyProperty OffsetYProperty = DependencyProperty.Register("OffsetY", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)0, OnAxisPropertyChanged));
        /// <summary>
        /// 軸線厚度
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)2, (sender, e) =>
            {
                // Uses a checked cast, so a sender of another type is ignored rather than
                // throwing; the value is pushed into four per-axis thicknesses.
                var axisPlot = sender as AxisPlot;
                if (axisPlot != null)
                {
                    // Each of these four sets raises OnAxisPropertyChanged on its own, so one
                    // change to StrokeThickness rebuilds the line lists four times.
                    axisPlot.StrokeThicknessX = (double)e.NewValue;
                    axisPlot.StrokeThicknessY = (double)e.NewValue;

                    // Unit (tick) thicknesses follow the same aggregate value as the axis
                    // thicknesses; set UnitStrokeThicknessX or UnitStrokeThicknessY afterwards to
                    // make ticks differ from the axis lines.
                    axisPlot.UnitStrokeThicknessX = (double)e.NewValue;
                    axisPlot.UnitStrokeThicknessY = (double)e.NewValue;
                }
            }));
        /// <summary>
        /// X方向軸線厚度
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessXProperty = DependencyProperty.Register("StrokeThicknessX", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)2, OnAxisPropertyChanged));
        /// <summary>
        /// Y方向軸線厚度
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessYProperty = DependencyProperty.Register("StrokeThicknessY", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)2, OnAxisPropertyChanged));
        /// <summary>
        /// X方向單位線厚度
        /// </summary>
        public static readonly DependencyProperty UnitStrokeThicknessXProperty = DependencyProperty.Register("UnitStrokeThicknessX", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)2, OnAxisPropertyChanged));
        /// <summary>
        /// Y方向單位線厚度
        /// </summary>
        public static readonly DependencyProperty UnitStrokeThicknessYProperty = DependencyProperty.Register("UnitStrokeThicknessY", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)2, OnAxisPropertyChanged));
        /// <summary>
        /// 細線的畫刷
        /// </summary>
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(AxisPlot), new PropertyMetadata(Brushes.DarkGray, (sender, e) =>
            {
                // Direct cast, unlike the StrokeThickness callback. The per-axis brush properties
                // have no change callback, so a new brush does not rebuild the line lists.
                var axisPlot = (AxisPlot)sender;
                axisPlot.StrokeX = (Brush)e.NewValue;
                axisPlot.StrokeY = (Brush)e.NewValue;
                axisPlot.UnitStrokeX = (Brush)e.NewValue;
                axisPlot.UnitStrokeY = (Brush)e.NewValue;
            }));
        /// <summary>
        /// X方向細線的畫刷
        /// </summary>
        public static readonly DependencyProperty StrokeXProperty = DependencyProperty.Register("StrokeX", typeof(Brush), typeof(AxisPlot), new PropertyMetadata(Brushes.DarkGray));
        /// <summary>
        /// Y方向細線的畫刷
        /// </summary>
        public static readonly DependencyProperty StrokeYProperty = DependencyProperty.Register("StrokeY", typeof(Brush), typeof(AxisPlot), new PropertyMetadata(Brushes.DarkGray));
        /// <summary>
        /// X方向單位線的畫刷
        /// </summary>
        public static readonly DependencyProperty UnitStrokeXProperty = DependencyProperty.Register("UnitStrokeX", typeof(Brush), typeof(AxisPlot), new PropertyMetadata(Brushes.DarkGray));
        /// <summary>
        /// Y方向單位線的畫刷
        /// </summary>
        public static readonly DependencyProperty UnitStrokeYProperty = DependencyProperty.Register("UnitStrokeY", typeof(Brush), typeof(AxisPlot), new PropertyMetadata(Brushes.DarkGray));
        /// <summary>
        /// 主分隔線長度
        /// </summary>
        public static readonly DependencyProperty MajorUnitLineLengthProperty = DependencyProperty.Register("MajorUnitLineLength", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)10, (sender, e) =>
            {
                // After the direct cast the null test can never fail. The per-axis lengths are
                // what OnAxisPropertyChanged reads; this aggregate itself is never read there.
                var axisPlot = (AxisPlot)sender;
                if (axisPlot != null)
                {
                    // Each assignment triggers its own rebuild, so the tick lists are recomputed
                    // twice per change of MajorUnitLineLength.
                    axisPlot.YMajorUnitLineLength = (double)e.NewValue;
                    axisPlot.XMajorUnitLineLength = (double)e.NewValue;
                }
            }));
        /// <summary>
        /// 主分隔線長度
        /// </summary>
        public static readonly DependencyProperty YMajorUnitLineLengthProperty = DependencyProperty.Register("YMajorUnitLineLength", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)10, OnAxisPropertyChanged));
        /// <summary>
        /// 主分隔線長度
        /// </summary>
        public static readonly DependencyProperty XMajorUnitLineLengthProperty = DependencyProperty.Register("XMajorUnitLineLength", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)10, OnAxisPropertyChanged));
        /// <summary>
        /// 單位線方向
        /// </summary>
        public static readonly DependencyProperty MajorUnitModeProperty = DependencyProperty.Register("MajorUnitMode", typeof(MajorUnitMode_t), typeof(AxisPlot), new PropertyMetadata(MajorUnitMode_t.Inner, (sender, e) =>
            {
                // Fans one tick-direction mode out to both axes. Each per-axis mode is interpreted
                // separately in OnAxisPropertyChanged, and the same enum value gives opposite
                // signs on the two axes.
                var axisPlot = (AxisPlot)sender;
                if (axisPlot != null)
                {
                    // The X mode shapes the ticks of LinesX and the Y mode shapes the ticks of
                    // LinesY.
                    axisPlot.XMajorUnitMode = (MajorUnitMode_t)e.NewValue;
                    axisPlot.YMajorUnitMode = (MajorUnitMode_t)e.NewValue;
                }
            }));
        /// <summary>
        /// 單位線方向
        /// </summary>
        public static readonly DependencyProperty XMajorUnitModeProperty = DependencyProperty.Register("XMajorUnitMode", typeof(MajorUnitMode_t), typeof(AxisPlot), new PropertyMetadata(MajorUnitMode_t.Inner, OnAxisPropertyChanged));
        /// <summary>
        /// 單位線方向
        /// </summary>
        public static readonly DependencyProperty YMajorUnitModeProperty = DependencyProperty.Register("YMajorUnitMode", typeof(MajorUnitMode_t), typeof(AxisPlot), new PropertyMetadata(MajorUnitMode_t.Inner, OnAxisPropertyChanged));
        /// <summary>
        /// X方向效果器
        /// </summary>
        public static readonly DependencyProperty EffectXProperty = DependencyProperty.Register("EffectX", typeof(Effect), typeof(AxisPlot), new PropertyMetadata(null));
        /// <summary>
        /// Y方向效果器
        /// </summary>
        public static readonly DependencyProperty EffectYProperty = DependencyProperty.Register("EffectY", typeof(Effect), typeof(AxisPlot), new PropertyMetadata(null));
        /// <summary>
        /// X方向文字的垂直對齊方式
        /// </summary>
        public static readonly DependencyProperty VerticalTextAlignmentPropertyX = DependencyProperty.Register("VerticalTextAlignmentX", typeof(VerticalAlignment), typeof(AxisPlot), new PropertyMetadata(VerticalAlignment.Bottom));
        /// <summary>
        /// X方向文字的水平對齊方式
        /// </summary>
        public static readonly DependencyProperty HorizontalTextAligmentPropertyX = DependencyProperty.Register("HorizontalTextAligmentX", typeof(HorizontalAlignment), typeof(AxisPlot), new PropertyMetadata(HorizontalAlignment.Center));
        /// <summary>
        /// Y方向文字的垂直對齊方式
        /// </summary>
        public static readonly DependencyProperty VerticalTextAlignmentPropertyY = DependencyProperty.Register("VerticalTextAlignmentY", typeof(VerticalAlignment), typeof(AxisPlot), new PropertyMetadata(VerticalAlignment.Center));
        /// <summary>
        /// Y方向文字的水平對齊方式
        /// </summary>
        public static readonly DependencyProperty HorizontalTextAligmentPropertyY = DependencyProperty.Register("HorizontalTextAligmentY", typeof(HorizontalAlignment), typeof(AxisPlot), new PropertyMetadata(HorizontalAlignment.Left));
        /// <summary>
        /// X方向文字格式
        /// </summary>
        public static readonly DependencyProperty XTextFormatProperty = DependencyProperty.Register("XTextFormat", typeof(string), typeof(AxisPlot), new PropertyMetadata("F2", OnAxisPropertyChanged));
        /// <summary>
        /// Y方向文字格式
        /// </summary>
        public static readonly DependencyProperty YTextFormatProperty = DependencyProperty.Register("YTextFormat", typeof(string), typeof(AxisPlot), new PropertyMetadata("F2", OnAxisPropertyChanged));

        /// <summary>
        /// 原點水平線座標1X
        /// </summary>
        public static readonly DependencyProperty XAxisX1Property = DependencyProperty.Register("XAxisX1", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)0));
        /// <summary>
        /// 原點水平線座標2X
        /// </summary>
        public static readonly DependencyProperty XAxisX2Property = DependencyProperty.Register("XAxisX2", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)0));
        /// <summary>
        /// 原點垂直線座標1Y
        /// </summary>
        public static readonly DependencyProperty XAxisY1Property = DependencyProperty.Register("XAxisY1", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)10));
        /// <summary>
        /// 原點垂直線座標2Y
        /// </summary>
        public static readonly DependencyProperty XAxisY2Property = DependencyProperty.Register("XAxisY2", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)-10));
        /// <summary>
        /// 原點水平線座標1X
        /// </summary>
        public static readonly DependencyProperty YAxisX1Property = DependencyProperty.Register("YAxisX1", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)10));
        /// <summary>
        /// 原點水平線座標2X
        /// </summary>
        public static readonly DependencyProperty YAxisX2Property = DependencyProperty.Register("YAxisX2", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)-10));
        /// <summary>
        /// 原點垂直線座標1Y
        /// </summary>
        public static readonly DependencyProperty YAxisY1Property = DependencyProperty.Register("YAxisY1", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)0));
        /// <summary>
        /// 原點垂直線座標2Y
        /// </summary>
        public static readonly DependencyProperty YAxisY2Property = DependencyProperty.Register("YAxisY2", typeof(double), typeof(AxisPlot), new PropertyMetadata((double)0));

        /// <summary>
        /// X模式
        /// </summary>
        public static readonly DependencyProperty DockModeXProperty = DependencyProperty.Register("DockModeX", typeof(DockMode_t), typeof(AxisPlot), new PropertyMetadata(DockMode_t.None, OnAxisPropertyChanged));
        /// <summary>
        /// Y模式
        /// </summary>
        public static readonly DependencyProperty DockModeYProperty = DependencyProperty.Register("DockModeY", typeof(DockMode_t), typeof(AxisPlot), new PropertyMetadata(DockMode_t.None, OnAxisPropertyChanged));

        /// <summary>
        /// 主分隔線方向
        /// </summary>
        public enum MajorUnitMode_t
        {
            /// <summary>
            /// 雙向
            /// </summary>
            Full,
            /// <summary>
            /// 內向
            /// </summary>
            Inner,
            /// <summary>
            /// 外向
            /// </summary>
            Outter,
            /// <summary>
            /// 無
            /// </summary>
            None,
            /// <summary>
            /// 最大絕對值
            /// </summary>
            Max
        }
        /// <summary>
        /// 停駐模式
        /// </summary>
        public enum DockMode_t
        {
            /// <summary>
            /// 無
            /// </summary>
            None,
            /// <summary>
            /// 內端
            /// </summary>
            Inner,
            /// <summary>
            /// 外端
            /// </summary>
            Outter,
            /// <summary>
            /// 0點
            /// </summary>
            Center
        }

        /// <summary>
        /// 細線集合
        /// </summary>
        public ObservableList<LineF> LinesX
        {
            // Holds the ticks placed along the X range, one LineF per value from getlist.
            // OnAxisPropertyChanged clears and refills the list on every relevant change.
            // Replacing the list from outside only lasts until the next recompute, which writes
            // into whatever list is current.
            get { return (ObservableList<LineF>)GetValue(LinesXProperty); }
            set { SetValue(LinesXProperty, value); }
        }
        /// <summary>
        /// 細線集合
        /// </summary>
        public ObservableList<LineF> LinesY
        {
            // Holds the ticks placed along the Y range, one LineF per value from the Y list, and
            // is rebuilt the same way as LinesX.
            get { return (ObservableList<LineF>)GetValue(LinesYProperty); }
            set { SetValue(LinesYProperty, value); }
        }
        /// <summary>
        /// X方向軸線透明度
        /// </summary>
        public double OpacityX
        {
            // The opacity, visibility, effect and alignment properties have no change callback, so
            // changing them never rebuilds the line lists. They are only stored for whatever binds
            // to them.
            get { return (double)GetValue(OpacityXProperty); }
            set { SetValue(OpacityXProperty, value); }
        }
        /// <summary>
        /// Y方向軸線透明度
        /// </summary>
        public double OpacityY
        {
            get { return (double)GetValue(OpacityYProperty); }
            set { SetValue(OpacityYProperty, value); }
        }
        /// <summary>
        /// X方向單位線透明度
        /// </summary>
        public double UnitOpacityX
        {
            get { return (double)GetValue(UnitOpacityXProperty); }
            set { SetValue(UnitOpacityXProperty, value); }
        }
        /// <summary>
        /// Y方向單位線透明度
        /// </summary>
        public double UnitOpacityY
        {
            get { return (double)GetValue(UnitOpacityYProperty); }
            set { SetValue(UnitOpacityYProperty, value); }
        }
        /// <summary>
        /// X方向文字透明度
        /// </summary>
        public double TextOpacityX
        {
            get { return (double)GetValue(TextOpacityXProperty); }
            set { SetValue(TextOpacityXProperty, value); }
        }
        /// <summary>
        /// Y方向文字透明度
        /// </summary>
        public double TextOpacityY
        {
            get { return (double)GetValue(TextOpacityYProperty); }
            set { SetValue(TextOpacityYProperty, value); }
        }
        /// <summary>
        /// X文字可視性
        /// </summary>
        public Visibility XTextVisibility
        {
            // Visibility values are stored as given; OnAxisPropertyChanged builds all ticks
            // regardless of these settings.
            get { return (Visibility)GetValue(XTextVisibilityProperty); }
            set { SetValue(XTextVisibilityProperty, value); }
        }
        /// <summary>
        /// Y文字可視性
        /// </summary>
        public Visibility YTextVisibility
        {
            get { return (Visibility)GetValue(YTextVisibilityProperty); }
            set { SetValue(YTextVisibilityProperty, value); }
        }
        /// <summary>
        /// Y單位可視性
        /// </summary>
        public Visibility YUnitVisibility
        {
            get { return (Visibility)GetValue(YUnitVisibilityProperty); }
            set { SetValue(YUnitVisibilityProperty, value); }
        }
        /// <summary>
        /// X單位可視性
        /// </summary>
        public Visibility XUnitVisibility
        {
            get { return (Visibility)GetValue(XUnitVisibilityProperty); }
            set { SetValue(XUnitVisibilityProperty, value); }
        }

        /// <summary>
        /// X軸強調常數
        /// </summary>
        public double Xratio
        {
            // Read only when YMajorUnitMode is Max. It scales the distance from origin_x to each
            // end of the X range into the Y ticks' offsets. With the default 1 and range -10..10
            // around origin 0, the offsets are 10 and -10.
            get { return (double)GetValue(XratioProperty); }
            set { SetValue(XratioProperty, value); }
        }
        /// <summary>
        /// Y軸強調常數
        /// </summary>
        public double Yratio
        {
            // Read only when XMajorUnitMode is Max. Its default of -1 flips the sign of Y offsets.
            // With range -10..10 and origin 0 it gives y_minory0 = 10 and y_minory1 = -10.
            get { return (double)GetValue(YratioProperty); }
            set { SetValue(YratioProperty, value); }
        }
        /// <summary>
        /// X方向偏移量
        /// </summary>
        public double OffsetX
        {
            // Has OnAxisPropertyChanged as its change callback, so changing it rebuilds both line
            // lists.
            get { return (double)GetValue(OffsetXProperty); }
            set { SetValue(OffsetXProperty, value); }
        }
        /// <summary>
        /// Y方向偏移量
        /// </summary>
        public double OffsetY
        {
            get { return (double)GetValue(OffsetYProperty); }
            set { SetValue(OffsetYProperty, value); }
        }
        /// <summary>
        /// 軸線厚度
        /// </summary>
        public double StrokeThickness
        {
            // Returns only the aggregate value last set. It does not track later changes made
            // directly to StrokeThicknessX, StrokeThicknessY or the unit thicknesses.
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }
        /// <summary>
        /// X方向軸線厚度
        /// </summary>
        public double StrokeThicknessX
        {
            // Changing this triggers a full rebuild of the line lists even though the thickness is
            // not part of the computed geometry.
            get { return (double)GetValue(StrokeThicknessXProperty); }
            set { SetValue(StrokeThicknessXProperty, value); }
        }
        /// <summary>
        /// Y方向軸線厚度
        /// </summary>
        public double StrokeThicknessY
        {
            get { return (double)GetValue(StrokeThicknessYProperty); }
            set { SetValue(StrokeThicknessYProperty, value); }
        }
        /// <summary>
        /// X方向單位線厚度
        /// </summary>
        public double UnitStrokeThicknessX
        {
            get { return (double)GetValue(UnitStrokeThicknessXProperty); }
            set { SetValue(UnitStrokeThicknessXProperty, value); }
        }
        /// <summary>
        /// Y方向單位線厚度
        /// </summary>
        public double UnitStrokeThicknessY
        {
            get { return (double)GetValue(UnitStrokeThicknessYProperty); }
            set { SetValue(UnitStrokeThicknessYProperty, value); }
        }
        /// <summary>
        /// 細線的畫刷
        /// </summary>
        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }
        /// <summary>
        /// X方向細線的畫刷
        /// </summary>
        public Brush StrokeX
        {
            get { return (Brush)GetValue(StrokeXProperty); }
            set { SetValue(StrokeXProperty, value); }
        }
        /// <summary>
        /// Y方向細線的畫刷
        /// </summary>
        public Brush StrokeY
        {
            get { return (Brush)GetValue(StrokeYProperty); }
            set { SetValue(StrokeYProperty, value); }
        }
        /// <summary>
        /// X方向單位線的畫刷
        /// </summary>
        public Brush UnitStrokeX
        {
            get { return (Brush)GetValue(UnitStrokeXProperty); }
            set { SetValue(UnitStrokeXProperty, value); }
        }
        /// <summary>
        /// Y方向單位線的畫刷
        /// </summary>
        public Brush UnitStrokeY
        {
            get { return (Brush)GetValue(UnitStrokeYProperty); }
            set { SetValue(UnitStrokeYProperty, value); }
        }
        /// <summary>
        /// 主分隔線長度
        /// </summary>
        public double MajorUnitLineLength
        {
            // Returns the aggregate only. The computation uses XMajorUnitLineLength and
            // YMajorUnitLineLength, which may have been changed independently since.
            get { return (double)GetValue(MajorUnitLineLengthProperty); }
            set { SetValue(MajorUnitLineLengthProperty, value); }
        }
        /// <summary>
        /// 主分隔線長度
        /// </summary>
        public double YMajorUnitLineLength
        {
            // Fixed tick length for LinesY in every YMajorUnitMode except Max. Inner gives
            // 0..+length, Outter gives 0..-length, and any other mode gives +length..-length.
            get { return (double)GetValue(YMajorUnitLineLengthProperty); }
            set { SetValue(YMajorUnitLineLengthProperty, value); }
        }
        /// <summary>
        /// 主分隔線長度
        /// </summary>
        public double XMajorUnitLineLength
        {
            // Fixed tick length for LinesX in every XMajorUnitMode except Max. Inner gives
            // 0..-length, Outter gives 0..+length, and any other mode gives +length..-length.
            get { return (double)GetValue(XMajorUnitLineLengthProperty); }
            set { SetValue(XMajorUnitLineLengthProperty, value); }
        }
        /// <summary>
        /// 單位線方向
        /// </summary>
        public MajorUnitMode_t MajorUnitMode
        {
            get { return (MajorUnitMode_t)GetValue(MajorUnitModeProperty); }
            set { SetValue(MajorUnitModeProperty, value); }
        }
        /// <summary>
        /// 單位線方向
        /// </summary>
        public MajorUnitMode_t XMajorUnitMode
        {
            // Picks how y_minory0 and y_minory1 are derived for LinesX. Full and None both reach
            // the final branch and produce the same symmetric span.
            get { return (MajorUnitMode_t)GetValue(XMajorUnitModeProperty); }
            set { SetValue(XMajorUnitModeProperty, value); }
        }
        /// <summary>
        /// 單位線方向
        /// </summary>
        public MajorUnitMode_t YMajorUnitMode
        {
            // Picks how x_minorx0 and x_minorx1 are derived for LinesY. Full and None both reach
            // the final branch and produce the same symmetric span.
            get { return (MajorUnitMode_t)GetValue(YMajorUnitModeProperty); }
            set { SetValue(YMajorUnitModeProperty, value); }
        }
        /// <summary>
        /// X方向效果器
        /// </summary>
        public Effect EffectX
        {
            get { return (Effect)GetValue(EffectXProperty); }
            set { SetValue(EffectXProperty, value); }
        }
        /// <summary>
        /// Y方向效果器
        /// </summary>
        public Effect EffectY
        {
            get { return (Effect)GetValue(EffectYProperty); }
            set { SetValue(EffectYProperty, value); }
        }
        /// <summary>
        /// X方向文字的垂直對齊方式
        /// </summary>
        public VerticalAlignment VerticalTextAlignmentX
        {
            get { return (VerticalAlignment)GetValue(VerticalTextAlignmentPropertyX); }
            set { SetValue(VerticalTextAlignmentPropertyX, value); }
        }
        /// <summary>
        /// X方向文字的水平對齊方式
        /// </summary>
        public HorizontalAlignment HorizontalTextAligmentX
        {
            get { return (HorizontalAlignment)GetValue(HorizontalTextAligmentPropertyX); }
            set { SetValue(HorizontalTextAligmentPropertyX, value); }
        }
        /// <summary>
        /// Y方向文字的垂直對齊方式
        /// </summary>
        public VerticalAlignment VerticalTextAlignmentY
        {
            get { return (VerticalAlignment)GetValue(VerticalTextAlignmentPropertyY); }
            set { SetValue(VerticalTextAlignmentPropertyY, value); }
        }
        /// <summary>
        /// Y方向文字的水平對齊方式
        /// </summary>
        public HorizontalAlignment HorizontalTextAligmentY
        {
            get { return (HorizontalAlignment)GetValue(HorizontalTextAligmentPropertyY); }
            set { SetValue(HorizontalTextAligmentPropertyY, value); }
        }
        /// <summary>
        /// X方向文字格式
        /// </summary>
        public string XTextFormat
        {
            // A change here triggers a rebuild, though OnAxisPropertyChanged itself does not read
            // the format string.
            get { return (string)GetValue(XTextFormatProperty); }
            set { SetValue(XTextFormatProperty, value); }
        }
        /// <summary>
        /// Y方向文字格式
        /// </summary>
        public string YTextFormat
        {
            get { return (string)GetValue(YTextFormatProperty); }
            set { SetValue(YTextFormatProperty, value); }
        }

        /// <summary>
        /// 原點水平線座標1X
        /// </summary>
        public double XAxisX1
        {
            // Written by OnAxisPropertyChanged, never by the user in practice. XAxisX1 and XAxisX2
            // both equal origin_x, so this pair describes a vertical line.
            get { return (double)GetValue(XAxisX1Property); }
            set { SetValue(XAxisX1Property, value); }
        }
        /// <summary>
        /// 原點水平線座標2X
        /// </summary>
        public double XAxisX2
        {
            get { return (double)GetValue(XAxisX2Property); }
            set { SetValue(XAxisX2Property, value); }
        }
        /// <summary>
        /// 原點垂直線座標1Y
        /// </summary>
        public double XAxisY1
        {
            // Set to MaxY, while XAxisY2 gets MinY. With defaults the vertical line runs from y =
            // 10 to y = -10 at x = origin_x.
            get { return (double)GetValue(XAxisY1Property); }
            set { SetValue(XAxisY1Property, value); }
        }
        /// <summary>
        /// 原點垂直線座標2Y
        /// </summary>
        public double XAxisY2
        {
            get { return (double)GetValue(XAxisY2Property); }
            set { SetValue(XAxisY2Property, value); }
        }
        /// <summary>
        /// 原點水平線座標1X
        /// </summary>
        public double YAxisX1
        {
            // Set to MaxX, while YAxisX2 gets MinX. Both YAxisY values equal origin_y, so this
            // pair describes a horizontal line across the full X range.
            get { return (double)GetValue(YAxisX1Property); }
            set { SetValue(YAxisX1Property, value); }
        }
        /// <summary>
        /// 原點水平線座標2X
        /// </summary>
        public double YAxisX2
        {
            get { return (double)GetValue(YAxisX2Property); }
            set { SetValue(YAxisX2Property, value); }
        }
        /// <summary>
        /// 原點垂直線座標1Y
        /// </summary>
        public double YAxisY1
        {
            // Equals origin_y, which DockModeX can move to MinY, MaxY or the midpoint of the Y
            // range.
            get { return (double)GetValue(YAxisY1Property); }
            set { SetValue(YAxisY1Property, value); }
        }
        /// <summary>
        /// 原點垂直線座標2Y
        /// </summary>
        public double YAxisY2
        {
            get { return (double)GetValue(YAxisY2Property); }
            set { SetValue(YAxisY2Property, value); }
        }
        /// <summary>
        /// X模式
        /// </summary>
        public DockMode_t DockModeX
        {
            // Controls where the horizontal line sits (origin_y), not where the X values start.
            // Inner uses MinY, Outter uses MaxY, Center uses the Y midpoint, and None keeps the
            // origin chosen from the sign of the range.
            get { return (DockMode_t)GetValue(DockModeXProperty); }
            set { SetValue(DockModeXProperty, value); }
        }
        /// <summary>
        /// Y模式
        /// </summary>
        public DockMode_t DockModeY
        {
            // Controls origin_x, the position of the vertical line. Inner uses MinX, Outter uses
            // MaxX, Center uses the X midpoint, and None keeps the origin chosen from the sign of
            // the range.
            get { return (DockMode_t)GetValue(DockModeYProperty); }
            set { SetValue(DockModeYProperty, value); }
        }

        /// <summary>
        /// Runs once per type before any instance exists. It attaches the shared recompute callback
        /// to the Axis range properties for AxisPlot.
        /// </summary>
        static AxisPlot()
        {
            // Makes the control look up its default template by the AxisPlot type key instead of
            // inheriting Control's style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AxisPlot), new FrameworkPropertyMetadata(typeof(AxisPlot)));

            // Gives AxisPlot its own defaults for the Axis range properties (-10..10 on both axes)
            // and hooks them to OnAxisPropertyChanged. Any change of range or step rebuilds the
            // geometry.
            Axis.MaxXProperty.OverrideMetadata(typeof(AxisPlot), new PropertyMetadata(10D, OnAxisPropertyChanged));
            Axis.MinXProperty.OverrideMetadata(typeof(AxisPlot), new PropertyMetadata(-10D, OnAxisPropertyChanged));
            // The step between tick values passed to getlist. The default 2 over -10..10 yields 11
            // values per axis.
            Axis.IndexXProperty.OverrideMetadata(typeof(AxisPlot), new PropertyMetadata(2D, OnAxisPropertyChanged));
            Axis.MaxYProperty.OverrideMetadata(typeof(AxisPlot), new PropertyMetadata(10D, OnAxisPropertyChanged));
            Axis.MinYProperty.OverrideMetadata(typeof(AxisPlot), new PropertyMetadata(-10D, OnAxisPropertyChanged));
            Axis.IndexYProperty.OverrideMetadata(typeof(AxisPlot), new PropertyMetadata(2D, OnAxisPropertyChanged));
        }
        /// <summary>
        /// Recomputes all geometry from scratch. It reads the range, chooses origins, builds tick
        /// value lists, applies dock modes, derives tick offsets from the unit modes, and then
        /// writes the axis endpoints and refills LinesX and LinesY. It ignores e, so it can be
        /// called with an empty event args value.
        /// </summary>
        private static void OnAxisPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This callback is only attached to properties registered on or overridden for
            // AxisPlot, and OnApplyTemplate passes this, so the cast yields an AxisPlot.
            var sender = d as AxisPlot;

            // Range values come from the Axis-owned properties, using the AxisPlot defaults set in
            // the static constructor unless they have been changed.
            double max = Axis.GetMaxX(sender);
            double min = Axis.GetMinX(sender);
            double maxy = Axis.GetMaxY(sender);
            double miny = Axis.GetMinY(sender);

            double origin_x;
            // The origin is 0 when the range spans zero. An all-negative range uses its upper end,
            // and any other range uses its lower end. Examples: -10..10 gives 0, -8..-2 gives -2,
            // and 2..8 gives 2.
            if (min < 0 && max > 0) origin_x = 0;
            else if(min<0&&max<=0)origin_x=max;
            else origin_x = min;
            // With defaults this is -10, -8, ..., 10. Zero is included, and with other steps it
            // may be appended at the end by getlist.
            List<double> xlist = getlist(max, min, Axis.GetIndexX(sender));

            double origin_y;
            if (miny < 0 && maxy > 0) origin_y = 0;
            else if (miny < 0 && maxy <= 0) origin_y = maxy;
            else origin_y = miny;
            // Built the same way as the X list; it becomes the positions of the LinesY ticks.
            List<double> yPlist = getlist(maxy, miny, Axis.GetIndexY(sender));

            // The X dock mode overrides origin_y, moving the horizontal line. It also decides
            // whether the zero tick stays in the X list.
            switch (sender.DockModeX)
            {
                case DockMode_t.Inner:
                    // Docking at MinY moves the horizontal line to the bottom of the range. With
                    // -10..10 that is y = -10.
                    origin_y = miny;
                    // The zero tick is dropped only when neither end of the X range is exactly
                    // zero. A range like 0..10 keeps it.
                    if (max != 0 && min != 0)
                    {
                        // List.Remove removes only the first value equal to 0, and does nothing if
                        // none is present.
                        xlist.Remove(0);
                    }
                    break;
                case DockMode_t.Outter:
                    origin_y = maxy;
                    if (max != 0 && min != 0)
                    {
                        xlist.Remove(0);
                    }
                    break;
                case DockMode_t.Center:
                    // Center uses the midpoint of the Y range, not zero. For 0..10 the line sits
                    // at 5.
                    origin_y = (miny + maxy) / 2;
                    break;
            }

            // Mirrors the X dock logic. The Y dock mode moves origin_x and filters the Y tick
            // list.
            switch(sender.DockModeY)
            {
                case DockMode_t.Inner:
                    // With DockModeY Inner and range -10..10, origin_x becomes -10. In Max mode
                    // that makes the Y tick offsets 20 and 0.
                    origin_x = min;
                    if (maxy != 0 && miny != 0)
                    {
                        yPlist.Remove(0);
                    }
                    break;
                case DockMode_t.Outter:
                    origin_x = max;
                    if (maxy != 0 && miny != 0)
                    {
                        yPlist.Remove(0);
                    }
                    break;
                case DockMode_t.Center:
                    origin_x = (min + max) / 2;
                    break;
            }

            // x_minorx0 and x_minorx1 are the horizontal start and end offsets given to every
            // LineF in LinesY.
            double x_minorx0;
            double x_minorx1;
            // Outter points ticks toward negative X from the origin (0..-length), while Inner
            // below points them toward positive X.
            if (sender.YMajorUnitMode == MajorUnitMode_t.Outter)
            {
                x_minorx0 = 0;
                x_minorx1 = -sender.YMajorUnitLineLength;
            }
            else if (sender.YMajorUnitMode == MajorUnitMode_t.Max)
            {
                // Max makes each Y tick span the whole X range relative to origin_x, scaled by
                // Xratio. With -10..10, origin 0 and Xratio 1 this gives 10 and -10.
                x_minorx0 = (max - origin_x) * sender.Xratio;
                x_minorx1 = (min - origin_x) * sender.Xratio;
            }
            else if (sender.YMajorUnitMode == MajorUnitMode_t.Inner)
            {
                x_minorx0 = 0;
                x_minorx1 = sender.YMajorUnitLineLength;
            }
            else {
                // Reached for Full and None: a symmetric span from +length to -length.
                x_minorx0 = sender.YMajorUnitLineLength;
                x_minorx1 = -sender.YMajorUnitLineLength;
            }

            // y_minory0 and y_minory1 are the vertical offsets given to every LineF in LinesX.
            double y_minory0;
            double y_minory1;

            // The signs here are the reverse of the Y-tick case. Inner gives 0..-length and Outter
            // gives 0..+length.
            if (sender.XMajorUnitMode == MajorUnitMode_t.Inner)
            {
                y_minory0 = 0;
                y_minory1 = -sender.XMajorUnitLineLength;
            }
            else if (sender.XMajorUnitMode == MajorUnitMode_t.Outter)
            {
                y_minory0 = 0;
                y_minory1 = sender.XMajorUnitLineLength;
            }
            else if (sender.XMajorUnitMode == MajorUnitMode_t.Max)
            {
                // Spans the whole Y range relative to origin_y, scaled by Yratio. The default
                // Yratio of -1 negates both ends.
                y_minory0 = (miny - origin_y) * sender.Yratio;
                y_minory1 = (maxy - origin_y) * sender.Yratio;
            }
            else
            {
                // Reached for Full and None, giving the same symmetric span as the Y-tick
                // fallback.
                y_minory0 = sender.XMajorUnitLineLength;
                y_minory1 = -sender.XMajorUnitLineLength;
            }
            // These endpoint writes come after the dock switches so they use the final origins.
            sender.XAxisX1 = origin_x;
            sender.XAxisX2 = origin_x;
            sender.XAxisY1 = maxy;
            sender.XAxisY2 = miny;

            // The horizontal line always covers MinX..MaxX at the final origin_y.
            sender.YAxisX1 = max;
            sender.YAxisX2 = min;
            sender.YAxisY1 = origin_y;
            sender.YAxisY2 = origin_y;

            // Both lists are emptied before refilling, so no tick from an earlier range or mode
            // survives.
            sender.LinesX.BaseClear();
            sender.LinesY.BaseClear();

            // One LineF per X value, each at height origin_y with the X-mode offsets. The X value
            // is passed twice, as the first and last constructor arguments.
            for (int i = 0; i < xlist.Count(); i++)
            {
                sender.LinesX.BaseAdd(new LineF(xlist[i], origin_y, 0, 0, y_minory0, y_minory1, xlist[i]));
            }

            for (int i = 0; i < yPlist.Count(); i++)
            {
                // One LineF per Y value at x = origin_x with the Y-mode offsets. The Y value is
                // passed as the second and last arguments.
                sender.LinesY.BaseAdd(new LineF(origin_x, yPlist[i], x_minorx0, x_minorx1, 0, 0, yPlist[i]));
            }

            // Called once per list after all items are added, rather than once per item.
            sender.LinesX.RefreshUI();
            sender.LinesY.RefreshUI();
        }

        /// <summary>
        /// Returns tick values from Min stepping by index up to Max, rounded to 3 decimals. Max is
        /// appended if it was missed, and 0 is appended if the range spans it. Example: -10..10
        /// with step 3 gives -10, -7, -4, -1, 2, 5, 8, then 10, then 0. The result is not sorted.
        /// </summary>
        private static List<double> getlist(double Max, double Min, double index)
        {
            List<double> list = new List<double>();
            // Guarding on a positive step keeps the loop from running forever. With a step of 0 or
            // less the list holds only Max, plus 0 when the range spans zero.
            if (index > 0)
                for (double i = Min; i <= Max; i += index) list.Add(Math.Round(i, 3));
            // Exact comparison with rounded values. When accumulated steps overshoot Max (for
            // example -1..1 by 0.3 stops at 0.8), Max is still added as the last tick.
            if (!list.Contains(Max)) list.Add(Max);
            // When Min is greater than Max the loop adds nothing and this test fails unless both
            // bounds straddle zero. Such a range typically yields just Max.
            if (!list.Contains(0) && Min <= 0 && Max >= 0) list.Add(0);
            return list;
        }

        /// <summary>
        /// Gives each instance its own lists. The default value in the property metadata is one
        /// list object shared by every AxisPlot, so without this the rebuilds of one control would
        /// clear and refill the lists of all others.
        /// </summary>
        public AxisPlot()
        {
            LinesX = new ObservableList<LineF>();
            LinesY = new ObservableList<LineF>();
        }

        /// <summary>
        /// Default property values never raise change callbacks, so without this call a control
        /// with no explicitly set properties would show no lines.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // An empty event args value is enough because OnAxisPropertyChanged never reads it.
            OnAxisPropertyChanged(this, new DependencyPropertyChangedEventArgs());
        }
    }
}

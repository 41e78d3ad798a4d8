/*
 * Extends ScrollViewer with styling settings for both scroll bars, a mouse-wheel policy for each
 * viewer, and Shift+wheel horizontal scrolling. Most settings are attached properties, so they can
 * be set on any FrameworkElement. Their change callback copies the value onto that element if it
 * is one of these viewers, or else onto one found in its visual tree. The copy happens at once if
 * the element is loaded, or later on its Loaded event. For the wheel, the preview handler stores a
 * scroll-or-pass decision in ScrollViewer's non-public HandlesMouseWheelScrolling flag, and the
 * bubbling handler then acts on that flag.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WpfCustomControl
{
    /// <summary>
    /// The class adds three groups of members. Corner settings are plain dependency properties.
    /// Scroll-bar and wheel settings are attached properties that spread from an outer element to
    /// an inner viewer. The wheel overrides read those settings and work together through the
    /// HandlesMouseWheelScrolling flag.
    /// </summary>
    public class ExpansionSimpleScrollViewer : ScrollViewer
    {
        /// <summary>
        /// Selects how OnPreviewMouseWheel decides whether this viewer consumes a wheel notch.
        /// Every mode except Normal can let the event bubble on to an ancestor, such as an outer
        /// scroll viewer, instead of scrolling here. Any value outside the four members falls into
        /// the Normal branch of the switch.
        /// </summary>
        public enum MouseWheelHandlingModeType
        {
            /// <summary>
            /// 通常の動作をする
            /// </summary>
            Normal,
            /// <summary>
            /// スクロールバーが見えるときだけ有効
            /// </summary>
            OnlyVvisible,
            /// <summary>
            /// スクロール可能なときだけ有効
            /// </summary>
            OnlyScrollable,
            /// <summary>
            /// 無効
            /// </summary>
            Disable,
        }

        /// <summary>
        /// Registered with Register rather than RegisterAttached and with no change callback.
        /// Changing it therefore never runs UpdateProperty and is never copied from an outer
        /// element. It only holds this viewer's own value, and its default is a zero radius on all
        /// four corners.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius",
                                        typeof(CornerRadius),
                                        typeof(ExpansionSimpleScrollViewer),
                                        new UIPropertyMetadata(new CornerRadius()));
        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>
        /// Like CornerRadius, this is a plain per-instance property with no callback, defaulting to
        /// true. Only the shown metadata defines its behavior here, so any visual effect depends on
        /// what binds to it.
        /// </summary>
        public static readonly DependencyProperty UseSimpleCornerRadiusProperty =
            DependencyProperty.Register("UseSimpleCornerRadius",
                                        typeof(bool),
                                        typeof(ExpansionSimpleScrollViewer),
                                        new UIPropertyMetadata(true));
        public bool UseSimpleCornerRadius
        {
            get { return (bool)GetValue(UseSimpleCornerRadiusProperty); }
            set { SetValue(UseSimpleCornerRadiusProperty, value); }
        }

        /// <summary>
        /// The default is the shared Brushes.White instance. Because it is a metadata default,
        /// every viewer that never sets this property reports that same brush object.
        /// </summary>
        public static readonly DependencyProperty SimpleCornerRadiusBackgroundProperty =
            DependencyProperty.Register("SimpleCornerRadiusBackground",
                                        typeof(Brush),
                                        typeof(ExpansionSimpleScrollViewer),
                                        new UIPropertyMetadata(Brushes.White));
        public Brush SimpleCornerRadiusBackground
        {
            get { return (Brush)GetValue(SimpleCornerRadiusBackgroundProperty); }
            set { SetValue(SimpleCornerRadiusBackgroundProperty, value); }
        }

        /// <summary>
        /// Registered as attached, so GetMouseWheelHandlingMode and SetMouseWheelHandlingMode work
        /// on any DependencyObject, not only this class. Every set, whether on this viewer or on an
        /// ancestor element, runs OnChangeProperty. That callback copies the mode down to a viewer
        /// whose own value is still the default Normal.
        /// </summary>
        public static readonly DependencyProperty MouseWheelHandlingModeProperty =
            DependencyProperty.RegisterAttached("MouseWheelHandlingMode",
                                                typeof(MouseWheelHandlingModeType),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(MouseWheelHandlingModeType.Normal, OnChangeProperty));
        /// <summary>
        /// Goes through the static attached accessors with this as the target. A value set here is
        /// a local value on this viewer, so a later copy from an outer element will not overwrite
        /// it, because IsDefaultProperty then reports false.
        /// </summary>
        public MouseWheelHandlingModeType MouseWheelHandlingMode
        {
            get { return GetMouseWheelHandlingMode(this); }
            set { SetMouseWheelHandlingMode(this, value); }
        }

        /// <summary>
        /// The default is read from SystemParameters.VerticalScrollBarWidth once, when the type's
        /// static fields initialize. A system setting changed while the program runs is not
        /// reflected in the default. Like all the attached scroll-bar properties below, it uses
        /// OnChangeProperty to spread values.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarWidthProperty =
            DependencyProperty.RegisterAttached("VerticalScrollBarWidth",
                                                typeof(double),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(SystemParameters.VerticalScrollBarWidth, OnChangeProperty));
        public double VerticalScrollBarWidth
        {
            get { return GetVerticalScrollBarWidth(this); }
            set { SetVerticalScrollBarWidth(this, value); }
        }

        /// <summary>
        /// Attached corner radius for the vertical bar, defaulting to zero on all corners. The
        /// string passed to RegisterAttached must equal the CLR wrapper name, because
        /// UpdateProperty matches e.Property.Name against nameof of the wrapper. A mismatch would
        /// make a change on a loaded element copy nothing.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarCornerRadiusProperty =
            DependencyProperty.RegisterAttached("VerticalScrollBarCornerRadius",
                                                typeof(CornerRadius),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(new CornerRadius(), OnChangeProperty));
        public CornerRadius VerticalScrollBarCornerRadius
        {
            get { return GetVerticalScrollBarCornerRadius(this); }
            set { SetVerticalScrollBarCornerRadius(this, value); }
        }

        /// <summary>
        /// Defaults to true, mirroring the instance-only UseSimpleCornerRadius but as an attached
        /// property with the propagation callback.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarUseSimpleCornerRadiusProperty =
            DependencyProperty.RegisterAttached("VerticalScrollBarUseSimpleCornerRadius",
                                                typeof(bool),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(true, OnChangeProperty));
        public bool VerticalScrollBarUseSimpleCornerRadius
        {
            get { return GetVerticalScrollBarUseSimpleCornerRadius(this); }
            set { SetVerticalScrollBarUseSimpleCornerRadius(this, value); }
        }

        /// <summary>
        /// Shares the Brushes.White default with SimpleCornerRadiusBackground. That default counts
        /// as a Default value source, so an inner viewer left at this value still accepts copies
        /// from an outer element.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarSimpleCornerRadiusBackgroundProperty =
            DependencyProperty.RegisterAttached("VerticalScrollBarSimpleCornerRadiusBackground",
                                                typeof(Brush),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(Brushes.White, OnChangeProperty));
        public Brush VerticalScrollBarSimpleCornerRadiusBackground
        {
            get { return GetVerticalScrollBarSimpleCornerRadiusBackground(this); }
            set { SetVerticalScrollBarSimpleCornerRadiusBackground(this, value); }
        }

        /// <summary>
        /// Thickness defaults to zero on all sides. A struct default is boxed once in the metadata
        /// and handed out for every object that has no other value.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarBorderThicknessProperty =
            DependencyProperty.RegisterAttached("VerticalScrollBarBorderThickness",
                                                typeof(Thickness),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(new Thickness(), OnChangeProperty));
        public Thickness VerticalScrollBarBorderThickness
        {
            get { return GetVerticalScrollBarBorderThickness(this); }
            set { SetVerticalScrollBarBorderThickness(this, value); }
        }

        /// <summary>
        /// A single SolidColorBrush is created when the field initializes and is the default for
        /// every object. Code that modifies this default brush in place rather than replacing the
        /// property value would affect all viewers still using it.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarBorderBrushProperty =
            DependencyProperty.RegisterAttached("VerticalScrollBarBorderBrush",
                                                typeof(Brush),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 240, 240, 240)), OnChangeProperty));
        public Brush VerticalScrollBarBorderBrush
        {
            get { return GetVerticalScrollBarBorderBrush(this); }
            set { SetVerticalScrollBarBorderBrush(this, value); }
        }

        /// <summary>
        /// Same default color as the border brush, but a separate brush instance, since each
        /// registration constructs its own SolidColorBrush.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarBackgroundProperty =
            DependencyProperty.RegisterAttached("VerticalScrollBarBackground",
                                                typeof(Brush),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 240, 240, 240)), OnChangeProperty));
        public Brush VerticalScrollBarBackground
        {
            get { return GetVerticalScrollBarBackground(this); }
            set { SetVerticalScrollBarBackground(this, value); }
        }

        /// <summary>
        /// Thumb margin, zero by default. Like every attached setting here, it only reaches an
        /// inner viewer whose own value is still the default.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarThumbMarginProperty =
            DependencyProperty.RegisterAttached("VerticalScrollBarThumbMargin",
                                                typeof(Thickness),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(new Thickness(), OnChangeProperty));
        public Thickness VerticalScrollBarThumbMargin
        {
            get { return GetVerticalScrollBarThumbMargin(this); }
            set { SetVerticalScrollBarThumbMargin(this, value); }
        }

        /// <summary>
        /// Corner radius for the vertical thumb, zero by default. Like the other attached
        /// scroll-bar settings, it spreads only through UpdateProperty, not through property-value
        /// inheritance.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarThumbCornerRadiusProperty =
            DependencyProperty.RegisterAttached("VerticalScrollBarThumbCornerRadius",
                                                typeof(CornerRadius),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(new CornerRadius(), OnChangeProperty));
        public CornerRadius VerticalScrollBarThumbCornerRadius
        {
            get { return GetVerticalScrollBarThumbCornerRadius(this); }
            set { SetVerticalScrollBarThumbCornerRadius(this, value); }
        }

        /// <summary>
        /// The thumb brush default uses a different gray from the track and button defaults, so the
        /// thumb stands out with no settings at all.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarThumbBackgroundProperty =
            DependencyProperty.RegisterAttached("VerticalScrollBarThumbBackground",
                                                typeof(Brush),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 205, 205, 205)), OnChangeProperty));
        public Brush VerticalScrollBarThumbBackground
        {
            get { return GetVerticalScrollBarThumbBackground(this); }
            set { SetVerticalScrollBarThumbBackground(this, value); }
        }

        /// <summary>
        /// Defaults to Visible. Setting Collapsed or Hidden on an outer element reaches an inner
        /// viewer only while that viewer's own value has a Default source.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarButtonVisibilityProperty =
            DependencyProperty.RegisterAttached("VerticalScrollBarButtonVisibility",
                                                typeof(Visibility),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(Visibility.Visible, OnChangeProperty));
        public Visibility VerticalScrollBarButtonVisibility
        {
            get { return GetVerticalScrollBarButtonVisibility(this); }
            set { SetVerticalScrollBarButtonVisibility(this, value); }
        }

        /// <summary>
        /// Vertical button border thickness, zero by default, so no border is drawn around the
        /// buttons with no settings at all.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarButtonBorderThicknessProperty =
            DependencyProperty.RegisterAttached("VerticalScrollBarButtonBorderThickness",
                                                typeof(Thickness),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(new Thickness(), OnChangeProperty));
        public Thickness VerticalScrollBarButtonBorderThickness
        {
            get { return GetVerticalScrollBarButtonBorderThickness(this); }
            set { SetVerticalScrollBarButtonBorderThickness(this, value); }
        }

        /// <summary>
        /// Has its own default brush instance, separate from the bar border brush even though the
        /// color is the same.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarButtonBorderBrushProperty =
            DependencyProperty.RegisterAttached("VerticalScrollBarButtonBorderBrush",
                                                typeof(Brush),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 240, 240, 240)), OnChangeProperty));
        public Brush VerticalScrollBarButtonBorderBrush
        {
            get { return GetVerticalScrollBarButtonBorderBrush(this); }
            set { SetVerticalScrollBarButtonBorderBrush(this, value); }
        }

        /// <summary>
        /// Vertical button background brush, another separate instance of the shared default color.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollBarButtonBackgroundProperty =
            DependencyProperty.RegisterAttached("VerticalScrollBarButtonBackground",
                                                typeof(Brush),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 240, 240, 240)), OnChangeProperty));
        public Brush VerticalScrollBarButtonBackground
        {
            get { return GetVerticalScrollBarButtonBackground(this); }
            set { SetVerticalScrollBarButtonBackground(this, value); }
        }

        /// <summary>
        /// Like the vertical width, the default height is taken once from
        /// SystemParameters.HorizontalScrollBarHeight when the static fields initialize. The
        /// horizontal registrations from here on mirror the vertical ones one for one, each with
        /// its own branch in UpdateProperty.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarHeightProperty =
            DependencyProperty.RegisterAttached("HorizontalScrollBarHeight",
                                                typeof(double),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(SystemParameters.HorizontalScrollBarHeight, OnChangeProperty));
        public double HorizontalScrollBarHeight
        {
            get { return GetHorizontalScrollBarHeight(this); }
            set { SetHorizontalScrollBarHeight(this, value); }
        }

        /// <summary>
        /// Horizontal counterpart of VerticalScrollBarCornerRadius, with a zero default and the
        /// same propagation callback.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarCornerRadiusProperty =
            DependencyProperty.RegisterAttached("HorizontalScrollBarCornerRadius",
                                                typeof(CornerRadius),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(new CornerRadius(), OnChangeProperty));
        public CornerRadius HorizontalScrollBarCornerRadius
        {
            get { return GetHorizontalScrollBarCornerRadius(this); }
            set { SetHorizontalScrollBarCornerRadius(this, value); }
        }

        /// <summary>
        /// Horizontal counterpart of the vertical flag, defaulting to true.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarUseSimpleCornerRadiusProperty =
            DependencyProperty.RegisterAttached("HorizontalScrollBarUseSimpleCornerRadius",
                                                typeof(bool),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(true, OnChangeProperty));
        public bool HorizontalScrollBarUseSimpleCornerRadius
        {
            get { return GetHorizontalScrollBarUseSimpleCornerRadius(this); }
            set { SetHorizontalScrollBarUseSimpleCornerRadius(this, value); }
        }

        /// <summary>
        /// Uses the same shared Brushes.White default as the vertical counterpart.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarSimpleCornerRadiusBackgroundProperty =
            DependencyProperty.RegisterAttached("HorizontalScrollBarSimpleCornerRadiusBackground",
                                                typeof(Brush),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(Brushes.White, OnChangeProperty));
        public Brush HorizontalScrollBarSimpleCornerRadiusBackground
        {
            get { return GetHorizontalScrollBarSimpleCornerRadiusBackground(this); }
            set { SetHorizontalScrollBarSimpleCornerRadiusBackground(this, value); }
        }

        /// <summary>
        /// Horizontal bar border thickness, zero by default, with the same propagation callback as
        /// the rest.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarBorderThicknessProperty =
            DependencyProperty.RegisterAttached("HorizontalScrollBarBorderThickness",
                                                typeof(Thickness),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(new Thickness(), OnChangeProperty));
        public Thickness HorizontalScrollBarBorderThickness
        {
            get { return GetHorizontalScrollBarBorderThickness(this); }
            set { SetHorizontalScrollBarBorderThickness(this, value); }
        }

        /// <summary>
        /// Horizontal bar border brush, with its own default brush instance like the vertical one.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarBorderBrushProperty =
            DependencyProperty.RegisterAttached("HorizontalScrollBarBorderBrush",
                                                typeof(Brush),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 240, 240, 240)), OnChangeProperty));
        public Brush HorizontalScrollBarBorderBrush
        {
            get { return GetHorizontalScrollBarBorderBrush(this); }
            set { SetHorizontalScrollBarBorderBrush(this, value); }
        }

        /// <summary>
        /// Horizontal track background, using the same default color as the vertical track but a
        /// different brush instance.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarBackgroundProperty =
            DependencyProperty.RegisterAttached("HorizontalScrollBarBackground",
                                                typeof(Brush),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 240, 240, 240)), OnChangeProperty));
        public Brush HorizontalScrollBarBackground
        {
            get { return GetHorizontalScrollBarBackground(this); }
            set { SetHorizontalScrollBarBackground(this, value); }
        }

        /// <summary>
        /// Horizontal thumb margin, zero by default.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarThumbMarginProperty =
            DependencyProperty.RegisterAttached("HorizontalScrollBarThumbMargin",
                                                typeof(Thickness),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(new Thickness(), OnChangeProperty));
        public Thickness HorizontalScrollBarThumbMargin
        {
            get { return GetHorizontalScrollBarThumbMargin(this); }
            set { SetHorizontalScrollBarThumbMargin(this, value); }
        }

        /// <summary>
        /// Horizontal thumb corner radius, zero by default.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarThumbCornerRadiusProperty =
            DependencyProperty.RegisterAttached("HorizontalScrollBarThumbCornerRadius",
                                                typeof(CornerRadius),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(new CornerRadius(), OnChangeProperty));
        public CornerRadius HorizontalScrollBarThumbCornerRadius
        {
            get { return GetHorizontalScrollBarThumbCornerRadius(this); }
            set { SetHorizontalScrollBarThumbCornerRadius(this, value); }
        }

        /// <summary>
        /// Horizontal thumb brush, with the same darker default as the vertical thumb.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarThumbBackgroundProperty =
            DependencyProperty.RegisterAttached("HorizontalScrollBarThumbBackground",
                                                typeof(Brush),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 205, 205, 205)), OnChangeProperty));
        public Brush HorizontalScrollBarThumbBackground
        {
            get { return GetHorizontalScrollBarThumbBackground(this); }
            set { SetHorizontalScrollBarThumbBackground(this, value); }
        }

        /// <summary>
        /// Horizontal button visibility, defaulting to Visible.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarButtonVisibilityProperty =
            DependencyProperty.RegisterAttached("HorizontalScrollBarButtonVisibility",
                                                typeof(Visibility),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(Visibility.Visible, OnChangeProperty));
        public Visibility HorizontalScrollBarButtonVisibility
        {
            get { return GetHorizontalScrollBarButtonVisibility(this); }
            set { SetHorizontalScrollBarButtonVisibility(this, value); }
        }

        /// <summary>
        /// Horizontal button border thickness, zero by default.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarButtonBorderThicknessProperty =
            DependencyProperty.RegisterAttached("HorizontalScrollBarButtonBorderThickness",
                                                typeof(Thickness),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(new Thickness(), OnChangeProperty));
        public Thickness HorizontalScrollBarButtonBorderThickness
        {
            get { return GetHorizontalScrollBarButtonBorderThickness(this); }
            set { SetHorizontalScrollBarButtonBorderThickness(this, value); }
        }

        /// <summary>
        /// Horizontal button border brush, a separate default instance.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarButtonBorderBrushProperty =
            DependencyProperty.RegisterAttached("HorizontalScrollBarButtonBorderBrush",
                                                typeof(Brush),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 240, 240, 240)), OnChangeProperty));
        public Brush HorizontalScrollBarButtonBorderBrush
        {
            get { return GetHorizontalScrollBarButtonBorderBrush(this); }
            set { SetHorizontalScrollBarButtonBorderBrush(this, value); }
        }

        /// <summary>
        /// Horizontal button background brush, a separate default instance. This is the last
        /// attached property handled by UpdateProperty.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollBarButtonBackgroundProperty =
            DependencyProperty.RegisterAttached("HorizontalScrollBarButtonBackground",
                                                typeof(Brush),
                                                typeof(ExpansionSimpleScrollViewer),
                                                new UIPropertyMetadata(new SolidColorBrush(Color.FromArgb(255, 240, 240, 240)), OnChangeProperty));
        public Brush HorizontalScrollBarButtonBackground
        {
            get { return GetHorizontalScrollBarButtonBackground(this); }
            set { SetHorizontalScrollBarButtonBackground(this, value); }
        }

        /// <summary>
        /// Overriding DefaultStyleKey makes WPF look up a theme style keyed by this type instead of
        /// reusing ScrollViewer's. The template and the scroll-bar appearance properties come from
        /// that style, not from this class.
        /// </summary>
        static ExpansionSimpleScrollViewer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExpansionSimpleScrollViewer), new FrameworkPropertyMetadata(typeof(ExpansionSimpleScrollViewer)));
        }

        #region HandlesMouseWheelScrolling プロパティ

        /// <summary>
        /// Reads and writes ScrollViewer's own non-public flag of the same name through reflection.
        /// OnPreviewMouseWheel sets it and OnMouseWheel reads it, so the decision passes through
        /// base-class state rather than a field of this class.
        /// </summary>
        public bool HandlesMouseWheelScrolling
        {
            get { return GetHandlesMouseWheelScrolling(this); }
            set { SetHandlesMouseWheelScrolling(this, value); }
        }

        #endregion HandlesMouseWheelScrolling プロパティ

        /// <summary>
        /// 現在のルーティングイベントを処理するかどうか
        /// </summary>
        private static bool GetHandlesMouseWheelScrolling(ScrollViewer scrollViewer)
        {
            // A null viewer reads as true, which means "scroll normally".
            if(scrollViewer is null) return true;

            // The lookup targets typeof(ScrollViewer), not the runtime type, so it finds the base
            // class's internal instance property and not the public one declared above. The lookup
            // is repeated on every call.
            var p = typeof(ScrollViewer).GetProperty("HandlesMouseWheelScrolling", BindingFlags.Instance | BindingFlags.NonPublic);

            // If the runtime has no such property, the getter reports true. OnMouseWheel would
            // then always scroll, and the modes could only affect scrolling through the setter,
            // which does nothing in that case.
            if(null == p) return true;

            // The property is bool-typed, so the unboxing cast matches what GetValue returns.
            return (bool)p.GetValue(scrollViewer);
        }

        /// <summary>
        /// 現在のルーティングイベントを処理するかどうかを設定する
        /// </summary>
        private static void SetHandlesMouseWheelScrolling(ScrollViewer scrollViewer, bool enable)
        {
            // Null input is ignored silently, matching the getter's tolerance.
            if(scrollViewer is null) return;

            // Same base-class lookup as the getter, so both read and write one and the same flag.
            var p = typeof(ScrollViewer).GetProperty("HandlesMouseWheelScrolling", BindingFlags.Instance | BindingFlags.NonPublic);

            // Without the property the write is skipped, and the getter keeps returning true.
            if(null == p) return;

            // Writes the base class's own flag. Code in ScrollViewer that reads this flag sees the
            // value chosen by OnPreviewMouseWheel.
            p.SetValue(scrollViewer, enable);
        }

        /// <summary>
        /// The standard attached-property getter pattern. A null d throws a NullReferenceException
        /// because GetValue is called on it directly. The cast assumes the stored value is the enum
        /// type, which the registration enforces.
        /// </summary>
        public static MouseWheelHandlingModeType GetMouseWheelHandlingMode(DependencyObject d)
        {
            return (MouseWheelHandlingModeType)d.GetValue(MouseWheelHandlingModeProperty);
        }

        /// <summary>
        /// Every call, from XAML, code or the instance wrapper, raises OnChangeProperty when the
        /// value actually changes.
        /// </summary>
        public static void SetMouseWheelHandlingMode(DependencyObject d, MouseWheelHandlingModeType value)
        {
            d.SetValue(MouseWheelHandlingModeProperty, value);
        }

        /// <summary>
        /// The unboxing cast to double works for the default as well, because the default is the
        /// double from SystemParameters.
        /// </summary>
        public static double GetVerticalScrollBarWidth(DependencyObject d)
        {
            return (double)d.GetValue(VerticalScrollBarWidthProperty);
        }

        /// <summary>
        /// Setting the width on a container element instead of a viewer makes the container the
        /// source that UpdateProperty copies from.
        /// </summary>
        public static void SetVerticalScrollBarWidth(DependencyObject d, double value)
        {
            d.SetValue(VerticalScrollBarWidthProperty, value);
        }

        public static CornerRadius GetVerticalScrollBarCornerRadius(DependencyObject d)
        {
            return (CornerRadius)d.GetValue(VerticalScrollBarCornerRadiusProperty);
        }

        public static void SetVerticalScrollBarCornerRadius(DependencyObject d, CornerRadius value)
        {
            d.SetValue(VerticalScrollBarCornerRadiusProperty, value);
        }

        public static bool GetVerticalScrollBarUseSimpleCornerRadius(DependencyObject d)
        {
            return (bool)d.GetValue(VerticalScrollBarUseSimpleCornerRadiusProperty);
        }

        public static void SetVerticalScrollBarUseSimpleCornerRadius(DependencyObject d, bool value)
        {
            d.SetValue(VerticalScrollBarUseSimpleCornerRadiusProperty, value);
        }

        /// <summary>
        /// A null brush is accepted and copied like any other value.
        /// </summary>
        public static Brush GetVerticalScrollBarSimpleCornerRadiusBackground(DependencyObject d)
        {
            return (Brush)d.GetValue(VerticalScrollBarSimpleCornerRadiusBackgroundProperty);
        }

        public static void SetVerticalScrollBarSimpleCornerRadiusBackground(DependencyObject d, Brush value)
        {
            d.SetValue(VerticalScrollBarSimpleCornerRadiusBackgroundProperty, value);
        }

        public static Thickness GetVerticalScrollBarBorderThickness(DependencyObject d)
        {
            return (Thickness)d.GetValue(VerticalScrollBarBorderThicknessProperty);
        }

        public static void SetVerticalScrollBarBorderThickness(DependencyObject d, Thickness value)
        {
            d.SetValue(VerticalScrollBarBorderThicknessProperty, value);
        }

        public static Brush GetVerticalScrollBarBorderBrush(DependencyObject d)
        {
            return (Brush)d.GetValue(VerticalScrollBarBorderBrushProperty);
        }

        public static void SetVerticalScrollBarBorderBrush(DependencyObject d, Brush value)
        {
            d.SetValue(VerticalScrollBarBorderBrushProperty, value);
        }

        public static Brush GetVerticalScrollBarBackground(DependencyObject d)
        {
            return (Brush)d.GetValue(VerticalScrollBarBackgroundProperty);
        }

        public static void SetVerticalScrollBarBackground(DependencyObject d, Brush value)
        {
            d.SetValue(VerticalScrollBarBackgroundProperty, value);
        }

        public static Thickness GetVerticalScrollBarThumbMargin(DependencyObject d)
        {
            return (Thickness)d.GetValue(VerticalScrollBarThumbMarginProperty);
        }

        public static void SetVerticalScrollBarThumbMargin(DependencyObject d, Thickness value)
        {
            d.SetValue(VerticalScrollBarThumbMarginProperty, value);
        }

        public static CornerRadius GetVerticalScrollBarThumbCornerRadius(DependencyObject d)
        {
            return (CornerRadius)d.GetValue(VerticalScrollBarThumbCornerRadiusProperty);
        }

        public static void SetVerticalScrollBarThumbCornerRadius(DependencyObject d, CornerRadius value)
        {
            d.SetValue(VerticalScrollBarThumbCornerRadiusProperty, value);
        }

        public static Brush GetVerticalScrollBarThumbBackground(DependencyObject d)
        {
            return (Brush)d.GetValue(VerticalScrollBarThumbBackgroundProperty);
        }

        public static void SetVerticalScrollBarThumbBackground(DependencyObject d, Brush value)
        {
            d.SetValue(VerticalScrollBarThumbBackgroundProperty, value);
        }

        public static Visibility GetVerticalScrollBarButtonVisibility(DependencyObject d)
        {
            return (Visibility)d.GetValue(VerticalScrollBarButtonVisibilityProperty);
        }

        public static void SetVerticalScrollBarButtonVisibility(DependencyObject d, Visibility value)
        {
            d.SetValue(VerticalScrollBarButtonVisibilityProperty, value);
        }

        public static Thickness GetVerticalScrollBarButtonBorderThickness(DependencyObject d)
        {
            return (Thickness)d.GetValue(VerticalScrollBarButtonBorderThicknessProperty);
        }

        public static void SetVerticalScrollBarButtonBorderThickness(DependencyObject d, Thickness value)
        {
            d.SetValue(VerticalScrollBarButtonBorderThicknessProperty, value);
        }

        public static Brush GetVerticalScrollBarButtonBorderBrush(DependencyObject d)
        {
            return (Brush)d.GetValue(VerticalScrollBarButtonBorderBrushProperty);
        }

        public static void SetVerticalScrollBarButtonBorderBrush(DependencyObject d, Brush value)
        {
            d.SetValue(VerticalScrollBarButtonBorderBrushProperty, value);
        }

        public static Brush GetVerticalScrollBarButtonBackground(DependencyObject d)
        {
            return (Brush)d.GetValue(VerticalScrollBarButtonBackgroundProperty);
        }

        public static void SetVerticalScrollBarButtonBackground(DependencyObject d, Brush value)
        {
            d.SetValue(VerticalScrollBarButtonBackgroundProperty, value);
        }

        /// <summary>
        /// The horizontal accessors below follow the same pattern as the vertical ones, each paired
        /// with its own registration.
        /// </summary>
        public static double GetHorizontalScrollBarHeight(DependencyObject d)
        {
            return (double)d.GetValue(HorizontalScrollBarHeightProperty);
        }

        public static void SetHorizontalScrollBarHeight(DependencyObject d, double value)
        {
            d.SetValue(HorizontalScrollBarHeightProperty, value);
        }

        public static CornerRadius GetHorizontalScrollBarCornerRadius(DependencyObject d)
        {
            return (CornerRadius)d.GetValue(HorizontalScrollBarCornerRadiusProperty);
        }

        public static void SetHorizontalScrollBarCornerRadius(DependencyObject d, CornerRadius value)
        {
            d.SetValue(HorizontalScrollBarCornerRadiusProperty, value);
        }

        public static bool GetHorizontalScrollBarUseSimpleCornerRadius(DependencyObject d)
        {
            return (bool)d.GetValue(HorizontalScrollBarUseSimpleCornerRadiusProperty);
        }

        public static void SetHorizontalScrollBarUseSimpleCornerRadius(DependencyObject d, bool value)
        {
            d.SetValue(HorizontalScrollBarUseSimpleCornerRadiusProperty, value);
        }

        public static Brush GetHorizontalScrollBarSimpleCornerRadiusBackground(DependencyObject d)
        {
            return (Brush)d.GetValue(HorizontalScrollBarSimpleCornerRadiusBackgroundProperty);
        }

        public static void SetHorizontalScrollBarSimpleCornerRadiusBackground(DependencyObject d, Brush value)
        {
            d.SetValue(HorizontalScrollBarSimpleCornerRadiusBackgroundProperty, value);
        }

        public static Thickness GetHorizontalScrollBarBorderThickness(DependencyObject d)
        {
            return (Thickness)d.GetValue(HorizontalScrollBarBorderThicknessProperty);
        }

        public static void SetHorizontalScrollBarBorderThickness(DependencyObject d, Thickness value)
        {
            d.SetValue(HorizontalScrollBarBorderThicknessProperty, value);
        }

        public static Brush GetHorizontalScrollBarBorderBrush(DependencyObject d)
        {
            return (Brush)d.GetValue(HorizontalScrollBarBorderBrushProperty);
        }

        public static void SetHorizontalScrollBarBorderBrush(DependencyObject d, Brush value)
        {
            d.SetValue(HorizontalScrollBarBorderBrushProperty, value);
        }

        public static Brush GetHorizontalScrollBarBackground(DependencyObject d)
        {
            return (Brush)d.GetValue(HorizontalScrollBarBackgroundProperty);
        }

        public static void SetHorizontalScrollBarBackground(DependencyObject d, Brush value)
        {
            d.SetValue(HorizontalScrollBarBackgroundProperty, value);
        }

        public static Thickness GetHorizontalScrollBarThumbMargin(DependencyObject d)
        {
            return (Thickness)d.GetValue(HorizontalScrollBarThumbMarginProperty);
        }

        public static void SetHorizontalScrollBarThumbMargin(DependencyObject d, Thickness value)
        {
            d.SetValue(HorizontalScrollBarThumbMarginProperty, value);
        }

        public static CornerRadius GetHorizontalScrollBarThumbCornerRadius(DependencyObject d)
        {
            return (CornerRadius)d.GetValue(HorizontalScrollBarThumbCornerRadiusProperty);
        }

        public static void SetHorizontalScrollBarThumbCornerRadius(DependencyObject d, CornerRadius value)
        {
            d.SetValue(HorizontalScrollBarThumbCornerRadiusProperty, value);
        }

        public static Brush GetHorizontalScrollBarThumbBackground(DependencyObject d)
        {
            return (Brush)d.GetValue(HorizontalScrollBarThumbBackgroundProperty);
        }

        public static void SetHorizontalScrollBarThumbBackground(DependencyObject d, Brush value)
        {
            d.SetValue(HorizontalScrollBarThumbBackgroundProperty, value);
        }

        public static Visibility GetHorizontalScrollBarButtonVisibility(DependencyObject d)
        {
            return (Visibility)d.GetValue(HorizontalScrollBarButtonVisibilityProperty);
        }

        public static void SetHorizontalScrollBarButtonVisibility(DependencyObject d, Visibility value)
        {
            d.SetValue(HorizontalScrollBarButtonVisibilityProperty, value);
        }

        public static Thickness GetHorizontalScrollBarButtonBorderThickness(DependencyObject d)
        {
            return (Thickness)d.GetValue(HorizontalScrollBarButtonBorderThicknessProperty);
        }

        public static void SetHorizontalScrollBarButtonBorderThickness(DependencyObject d, Thickness value)
        {
            d.SetValue(HorizontalScrollBarButtonBorderThicknessProperty, value);
        }

        public static Brush GetHorizontalScrollBarButtonBorderBrush(DependencyObject d)
        {
            return (Brush)d.GetValue(HorizontalScrollBarButtonBorderBrushProperty);
        }

        public static void SetHorizontalScrollBarButtonBorderBrush(DependencyObject d, Brush value)
        {
            d.SetValue(HorizontalScrollBarButtonBorderBrushProperty, value);
        }

        public static Brush GetHorizontalScrollBarButtonBackground(DependencyObject d)
        {
            return (Brush)d.GetValue(HorizontalScrollBarButtonBackgroundProperty);
        }

        public static void SetHorizontalScrollBarButtonBackground(DependencyObject d, Brush value)
        {
            d.SetValue(HorizontalScrollBarButtonBackgroundProperty, value);
        }

        /// <summary>
        /// Returns true only when the value comes from the registered default. SetCurrentValue
        /// keeps the existing base value source, so a viewer that received a copy still counts as
        /// default. It keeps taking later copies until something sets it with a local value,
        /// binding or style.
        /// </summary>
        private static bool IsDefaultProperty(DependencyObject d, DependencyProperty p)
        {
            // GetValueSource reads where the effective value comes from without changing it, so
            // this check has no side effects.
            var v = DependencyPropertyHelper.GetValueSource(d, p);

            return BaseValueSource.Default == v.BaseValueSource;
        }

        /// <summary>
        /// Copies attached settings from frameworkElement onto the target viewer. A null or empty
        /// propertyName copies all of them, for the Loaded path; a name copies just that one. It
        /// returns false when no target viewer is found, and both callers ignore the result.
        /// </summary>
        private static bool UpdateProperty(FrameworkElement frameworkElement , string propertyName = null)
        {
            // When the element is itself a viewer it is the target, and its descendants are not
            // searched. A viewer nested inside another viewer therefore does not receive the outer
            // viewer's settings through this method.
            var scrollViewer = frameworkElement as ExpansionSimpleScrollViewer;

            if(scrollViewer is null)
            {
                // For any other element the target is looked up in its visual tree. That tree is
                // usually filled only once the element is loaded, which is why OnChangeProperty
                // defers the copy until Loaded.
                scrollViewer = WpfControlHelper.FindVisualChild<ExpansionSimpleScrollViewer>(frameworkElement);
                if(scrollViewer is null) return false;
            }

            // Each block runs when all properties are requested or the changed name matches. For
            // example, a change to VerticalScrollBarWidth on a loaded Grid passes
            // "VerticalScrollBarWidth" and enters only the width block.
            if(string.IsNullOrEmpty(propertyName) || nameof(MouseWheelHandlingMode) == propertyName)
            {
                // The copy is skipped when the viewer has its own non-default value. A Border
                // setting MouseWheelHandlingMode to Disable is ignored by an inner viewer whose
                // mode is set locally to OnlyScrollable. When the element is the target itself,
                // this copies its own value onto itself.
                if(IsDefaultProperty(scrollViewer, MouseWheelHandlingModeProperty))
                    scrollViewer.SetCurrentValue(MouseWheelHandlingModeProperty, GetMouseWheelHandlingMode(frameworkElement));
            }

            // The same default-only copy rule is repeated for each vertical setting below. Adding
            // a new attached property needs a matching block here, or it will not spread.
            if(string.IsNullOrEmpty(propertyName) || nameof(VerticalScrollBarWidth) == propertyName)
            {
                // SetCurrentValue changes the effective value and leaves the Default source in
                // place. Its change raises OnChangeProperty on the inner viewer, which copies that
                // viewer's value onto itself; an equal value raises no further change.
                if(IsDefaultProperty(scrollViewer, VerticalScrollBarWidthProperty))
                    scrollViewer.SetCurrentValue(VerticalScrollBarWidthProperty, GetVerticalScrollBarWidth(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(VerticalScrollBarCornerRadius) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, VerticalScrollBarCornerRadiusProperty))
                    scrollViewer.SetCurrentValue(VerticalScrollBarCornerRadiusProperty, GetVerticalScrollBarCornerRadius(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(VerticalScrollBarUseSimpleCornerRadius) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, VerticalScrollBarUseSimpleCornerRadiusProperty))
                    scrollViewer.SetCurrentValue(VerticalScrollBarUseSimpleCornerRadiusProperty, GetVerticalScrollBarUseSimpleCornerRadius(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(VerticalScrollBarSimpleCornerRadiusBackground) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, VerticalScrollBarSimpleCornerRadiusBackgroundProperty))
                    scrollViewer.SetCurrentValue(VerticalScrollBarSimpleCornerRadiusBackgroundProperty, GetVerticalScrollBarSimpleCornerRadiusBackground(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(VerticalScrollBarBorderThickness) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, VerticalScrollBarBorderThicknessProperty))
                    scrollViewer.SetCurrentValue(VerticalScrollBarBorderThicknessProperty, GetVerticalScrollBarBorderThickness(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(VerticalScrollBarBorderBrush) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, VerticalScrollBarBorderBrushProperty))
                    scrollViewer.SetCurrentValue(VerticalScrollBarBorderBrushProperty, GetVerticalScrollBarBorderBrush(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(VerticalScrollBarBackground) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, VerticalScrollBarBackgroundProperty))
                    scrollViewer.SetCurrentValue(VerticalScrollBarBackgroundProperty, GetVerticalScrollBarBackground(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(VerticalScrollBarThumbMargin) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, VerticalScrollBarThumbMarginProperty))
                    scrollViewer.SetCurrentValue(VerticalScrollBarThumbMarginProperty, GetVerticalScrollBarThumbMargin(frameworkElement));
            }

            // The thumb radius is handled independently of the bar radius. Setting one never fills
            // in the other.
            if(string.IsNullOrEmpty(propertyName) || nameof(VerticalScrollBarThumbCornerRadius) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, VerticalScrollBarThumbCornerRadiusProperty))
                    scrollViewer.SetCurrentValue(VerticalScrollBarThumbCornerRadiusProperty, GetVerticalScrollBarThumbCornerRadius(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(VerticalScrollBarThumbBackground) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, VerticalScrollBarThumbBackgroundProperty))
                    scrollViewer.SetCurrentValue(VerticalScrollBarThumbBackgroundProperty, GetVerticalScrollBarThumbBackground(frameworkElement));
            }

            // Visibility is copied as a Visibility value, so Hidden and Collapsed both arrive
            // unchanged.
            if(string.IsNullOrEmpty(propertyName) || nameof(VerticalScrollBarButtonVisibility) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, VerticalScrollBarButtonVisibilityProperty))
                    scrollViewer.SetCurrentValue(VerticalScrollBarButtonVisibilityProperty, GetVerticalScrollBarButtonVisibility(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(VerticalScrollBarButtonBorderThickness) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, VerticalScrollBarButtonBorderThicknessProperty))
                    scrollViewer.SetCurrentValue(VerticalScrollBarButtonBorderThicknessProperty, GetVerticalScrollBarButtonBorderThickness(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(VerticalScrollBarButtonBorderBrush) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, VerticalScrollBarButtonBorderBrushProperty))
                    scrollViewer.SetCurrentValue(VerticalScrollBarButtonBorderBrushProperty, GetVerticalScrollBarButtonBorderBrush(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(VerticalScrollBarButtonBackground) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, VerticalScrollBarButtonBackgroundProperty))
                    scrollViewer.SetCurrentValue(VerticalScrollBarButtonBackgroundProperty, GetVerticalScrollBarButtonBackground(frameworkElement));
            }

            //以下、Horizontal
            if(string.IsNullOrEmpty(propertyName) || nameof(HorizontalScrollBarHeight) == propertyName)
            {
                // The horizontal blocks repeat the vertical logic, each keyed by its own wrapper
                // name.
                if(IsDefaultProperty(scrollViewer, HorizontalScrollBarHeightProperty))
                    scrollViewer.SetCurrentValue(HorizontalScrollBarHeightProperty, GetHorizontalScrollBarHeight(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(HorizontalScrollBarCornerRadius) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, HorizontalScrollBarCornerRadiusProperty))
                    scrollViewer.SetCurrentValue(HorizontalScrollBarCornerRadiusProperty, GetHorizontalScrollBarCornerRadius(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(HorizontalScrollBarUseSimpleCornerRadius) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, HorizontalScrollBarUseSimpleCornerRadiusProperty))
                    scrollViewer.SetCurrentValue(HorizontalScrollBarUseSimpleCornerRadiusProperty, GetHorizontalScrollBarUseSimpleCornerRadius(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(HorizontalScrollBarSimpleCornerRadiusBackground) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, HorizontalScrollBarSimpleCornerRadiusBackgroundProperty))
                    scrollViewer.SetCurrentValue(HorizontalScrollBarSimpleCornerRadiusBackgroundProperty, GetHorizontalScrollBarSimpleCornerRadiusBackground(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(HorizontalScrollBarBorderThickness) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, HorizontalScrollBarBorderThicknessProperty))
                    scrollViewer.SetCurrentValue(HorizontalScrollBarBorderThicknessProperty, GetHorizontalScrollBarBorderThickness(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(HorizontalScrollBarBorderBrush) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, HorizontalScrollBarBorderBrushProperty))
                    scrollViewer.SetCurrentValue(HorizontalScrollBarBorderBrushProperty, GetHorizontalScrollBarBorderBrush(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(HorizontalScrollBarBackground) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, HorizontalScrollBarBackgroundProperty))
                    scrollViewer.SetCurrentValue(HorizontalScrollBarBackgroundProperty, GetHorizontalScrollBarBackground(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(HorizontalScrollBarThumbMargin) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, HorizontalScrollBarThumbMarginProperty))
                    scrollViewer.SetCurrentValue(HorizontalScrollBarThumbMarginProperty, GetHorizontalScrollBarThumbMargin(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(HorizontalScrollBarThumbCornerRadius) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, HorizontalScrollBarThumbCornerRadiusProperty))
                    scrollViewer.SetCurrentValue(HorizontalScrollBarThumbCornerRadiusProperty, GetHorizontalScrollBarThumbCornerRadius(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(HorizontalScrollBarThumbBackground) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, HorizontalScrollBarThumbBackgroundProperty))
                    scrollViewer.SetCurrentValue(HorizontalScrollBarThumbBackgroundProperty, GetHorizontalScrollBarThumbBackground(frameworkElement));
            }

            // Horizontal button visibility follows the same default-only copy rule.
            if(string.IsNullOrEmpty(propertyName) || nameof(HorizontalScrollBarButtonVisibility) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, HorizontalScrollBarButtonVisibilityProperty))
                    scrollViewer.SetCurrentValue(HorizontalScrollBarButtonVisibilityProperty, GetHorizontalScrollBarButtonVisibility(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(HorizontalScrollBarButtonBorderThickness) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, HorizontalScrollBarButtonBorderThicknessProperty))
                    scrollViewer.SetCurrentValue(HorizontalScrollBarButtonBorderThicknessProperty, GetHorizontalScrollBarButtonBorderThickness(frameworkElement));
            }

            if(string.IsNullOrEmpty(propertyName) || nameof(HorizontalScrollBarButtonBorderBrush) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, HorizontalScrollBarButtonBorderBrushProperty))
                    scrollViewer.SetCurrentValue(HorizontalScrollBarButtonBorderBrushProperty, GetHorizontalScrollBarButtonBorderBrush(frameworkElement));
            }

            // This is the last copy block. Nothing after it depends on which blocks ran.
            if(string.IsNullOrEmpty(propertyName) || nameof(HorizontalScrollBarButtonBackground) == propertyName)
            {
                if(IsDefaultProperty(scrollViewer, HorizontalScrollBarButtonBackgroundProperty))
                    scrollViewer.SetCurrentValue(HorizontalScrollBarButtonBackgroundProperty, GetHorizontalScrollBarButtonBackground(frameworkElement));
            }

            // UpdateLayout forces a synchronous measure and arrange on the viewer. New sizes such
            // as the scroll-bar width then apply before this method returns, not on a later layout
            // pass.
            scrollViewer.UpdateLayout();

            // True means a target viewer was found, even when every copy was skipped because its
            // values were not default.
            return true;
        }

        /// <summary>
        /// Runs on each Loaded of an element that had an attached setting changed before it was
        /// loaded. The handler is never removed, so reloading the element after it leaves and
        /// re-enters the tree repeats the full copy.
        /// </summary>
        private static void FrameworkElement_Loaded(object sender, RoutedEventArgs e)
        {
            var frameworkElement = sender as FrameworkElement;

            if(null != frameworkElement)
            {
                // Passing no name copies every attached setting. This covers all properties set
                // before loading, because the deferred path never recorded which ones changed.
                UpdateProperty(frameworkElement);
            }
        }

        /// <summary>
        /// The shared change callback of every attached property. The DependencyObject d is the
        /// element the value was set on, not necessarily a viewer. Objects that are not
        /// FrameworkElements are ignored, because only FrameworkElement offers IsLoaded and Loaded.
        /// </summary>
        private static void OnChangeProperty(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var frameworkElement = d as FrameworkElement;

            if(null != frameworkElement)
            {
                //ロードされているか
                if(frameworkElement.IsLoaded)
                {
                    // Once loaded, the target viewer can be found in the visual tree, so only the
                    // property that changed is copied.
                    UpdateProperty(frameworkElement, e.Property.Name);
                }
                else
                {
                    //ロードが終わってからVisualTreeから検索する
                    frameworkElement.Loaded -= FrameworkElement_Loaded;
                    // The prior removal keeps one subscription per element. With five properties
                    // set in XAML before load, the callback runs five times but
                    // FrameworkElement_Loaded is attached once and copies all five together.
                    frameworkElement.Loaded += FrameworkElement_Loaded;
                }
            }
        }

        /// <summary>
        /// Runs during the tunneling phase, before any OnMouseWheel on the route. Each viewer on
        /// the route makes its own decision ahead of time. The base implementation is not called,
        /// and the event is never marked handled here.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // Starts as true so that the default branch, and any unknown mode, lets the viewer
            // scroll.
            bool bEnable = true;

            // The mode is read through the attached getter on this viewer. It can be this viewer's
            // own value or one copied from an outer element by UpdateProperty.
            switch(MouseWheelHandlingMode)
            {
                case MouseWheelHandlingModeType.Normal:
                default:
                    bEnable = true;
                    break;
                // Holding either Shift key means the wheel will scroll horizontally in
                // OnMouseWheel, so the horizontal bar's visibility decides. Otherwise the vertical
                // bar's does.
                case MouseWheelHandlingModeType.OnlyVvisible:
                    if(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        // Uses the computed visibility, which reflects Auto resolving to hidden
                        // when content fits. A bar that is Auto with nothing to scroll therefore
                        // passes the wheel on to ancestors.
                        bEnable = ComputedHorizontalScrollBarVisibility == Visibility.Visible;
                    }
                    else
                    {
                        bEnable = ComputedVerticalScrollBarVisibility == Visibility.Visible;
                    }
                    break;
                // Scrolls only if the wheel direction still has room. Otherwise the event passes
                // to ancestors, so an outer viewer can continue scrolling once this one reaches
                // its end.
                case MouseWheelHandlingModeType.OnlyScrollable:
                    if(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                    {
                        // A negative delta scrolls right in OnMouseWheel, so it needs room
                        // remaining to the right.
                        if(e.Delta < 0)
                        {
                            // For example, with HorizontalOffset 500 and ScrollableWidth 500, the
                            // comparison 500 < 500 is false, so the wheel passes on. At offset 499
                            // it is true and this viewer scrolls.
                            bEnable = HorizontalOffset < ScrollableWidth;
                        }
                        else
                        {
                            // A positive delta scrolls left, which is possible only while the
                            // offset is above zero. At offset 0.0 the comparison fails and the
                            // event goes on to ancestors.
                            bEnable = HorizontalOffset > 0.0;
                        }                        
                    }
                    else
                    {
                        // The vertical case mirrors the horizontal one: a negative delta maps to
                        // MouseWheelDown, a positive one to MouseWheelUp.
                        if(e.Delta < 0)
                        {
                            // For example, VerticalOffset 300 and ScrollableHeight 300 give false,
                            // so a downward notch at the bottom reaches an outer scroll viewer.
                            bEnable = VerticalOffset < ScrollableHeight;
                        }
                        else
                        {
                            // An upward notch at VerticalOffset 0.0 gives false, so the event is
                            // left for ancestors.
                            bEnable = VerticalOffset > 0.0;
                        }
                    }
                    break;
                // Never scrolls with the wheel, and never handles the event, so every notch
                // bubbles past this viewer.
                case MouseWheelHandlingModeType.Disable:
                    bEnable = false;
                    break;
            }
            // The decision is stored in ScrollViewer's internal flag through reflection. It stays
            // in effect until the next preview wheel event overwrites it.
            HandlesMouseWheelScrolling = bEnable;
        }

        /// <summary>
        /// Replaces the base wheel handling without calling it. Shift+wheel scrolls horizontally,
        /// and a notch is consumed only when the preview step allowed scrolling.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // An event that a deeper element, such as an inner viewer, already handled is not
            // scrolled a second time here.
            if(e.Handled) return;
            
            // Returning without setting Handled lets the bubbling event reach ancestors. This is
            // how the OnlyVvisible, OnlyScrollable and Disable modes hand the wheel to an outer
            // viewer.
            if(!HandlesMouseWheelScrolling) return;

            // ScrollInfo can be null when no scrolling content is attached. The event is still
            // marked handled below in that case.
            if(null != ScrollInfo)
            {
                // Shift is read from the current keyboard state at this point. It is the same
                // check as in OnPreviewMouseWheel, so both steps pick the same axis for one notch.
                if(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    // A negative delta moves right. For example, Delta -120 with Shift held calls
                    // MouseWheelRight once, and +120 calls MouseWheelLeft.
                    if(e.Delta < 0)
                    {
                        ScrollInfo.MouseWheelRight();
                    }
                    else
                    {
                        ScrollInfo.MouseWheelLeft();
                    }
                }
                else
                {
                    // Without Shift, a negative delta scrolls down and a positive one scrolls up.
                    // The size of the delta is not used, only its sign.
                    if(e.Delta < 0)
                    {
                        ScrollInfo.MouseWheelDown();
                    }
                    else
                    {
                        ScrollInfo.MouseWheelUp();
                    }
                }
            }

            // Marking the event handled stops ancestors from scrolling with the same notch, even
            // when ScrollInfo was null and nothing moved.
            e.Handled = true;
        }
    }
}

/*
 * Extends the DataGrid with a few styling and state options and changes how column-header clicks
 * cycle the sort. The dependency properties are only stored by this class, for templates and
 * bindings to read. Overriding the default style key makes WPF look up a theme style keyed on this
 * type. A click on a column that is already sorted descending clears sorting instead of flipping
 * back to ascending.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace WpfCustomControl
{
    public class ExpansionDataGrid : DataGrid
    {
        #region DEPENDENCY PROPERTY

        /// <summary>
        /// The default is a CornerRadius of zero on every corner.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(ExpansionDataGrid), new UIPropertyMetadata(new CornerRadius()));

        public static readonly DependencyProperty IsEnableCustomHeaderProperty = DependencyProperty.Register(nameof(IsEnableCustomHeader), typeof(bool), typeof(ExpansionDataGrid), new UIPropertyMetadata(false));

        /// <summary>
        /// A metadata default is a single object, so every grid that leaves this unset shares the
        /// same Style instance.
        /// </summary>
        public static readonly DependencyProperty CustomHeaderStyleProperty = DependencyProperty.Register(nameof(CustomHeaderStyle), typeof(Style), typeof(ExpansionDataGrid), new UIPropertyMetadata(new Style(typeof(ContentControl))));

        public static readonly DependencyProperty IsEnableExpanderProperty = DependencyProperty.Register(nameof(IsEnableExpander), typeof(bool), typeof(ExpansionDataGrid), new UIPropertyMetadata(false));

        public static readonly DependencyProperty ExpanderStyleProperty = DependencyProperty.Register(nameof(ExpanderStyle), typeof(Style), typeof(ExpansionDataGrid), new UIPropertyMetadata(new Style(typeof(System.Windows.Controls.Primitives.ToggleButton))));

        /// <summary>
        /// Defaults to true, so a grid starts out expanded.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register(nameof(IsExpanded), typeof(bool), typeof(ExpansionDataGrid), new UIPropertyMetadata(true));

        public static readonly DependencyProperty IsDisabledCellStyleProperty = DependencyProperty.Register(nameof(IsDisabledCellStyle), typeof(bool), typeof(ExpansionDataGrid), new UIPropertyMetadata(false));

        #endregion

        #region CONSTRUCTORS

        static ExpansionDataGrid()
        {
            // Without this override the grid would keep DataGrid's default style key. A theme
            // style keyed on ExpansionDataGrid is then needed for it to get a template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExpansionDataGrid), new FrameworkPropertyMetadata(typeof(ExpansionDataGrid)));
        }

        #endregion

        #region PROPERTIES

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public bool IsEnableCustomHeader
        {
            get { return (bool)GetValue(IsEnableCustomHeaderProperty); }
            set { SetValue(IsEnableCustomHeaderProperty, value); }
        }

        public Style CustomHeaderStyle
        {
            get { return (Style)GetValue(CustomHeaderStyleProperty); }
            set { SetValue(CustomHeaderStyleProperty, value); }
        }

        /// <summary>
        /// This class never reads this value or ExpanderStyle, so what they do is up to whatever
        /// binds to them.
        /// </summary>
        public bool IsEnableExpander
        {
            get { return (bool)GetValue(IsEnableExpanderProperty); }
            set { SetValue(IsEnableExpanderProperty, value); }
        }

        public Style ExpanderStyle
        {
            get { return (Style)GetValue(ExpanderStyleProperty); }
            set { SetValue(ExpanderStyleProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        public bool IsDisabledCellStyle
        {
            get { return (bool)GetValue(IsDisabledCellStyleProperty); }
            set { SetValue(IsDisabledCellStyleProperty, value); }
        }

        #endregion

        #region EVENT HANDLERS METHOD

        /// <summary>
        /// Click cycle traced: no sort, then ascending, then descending, then no sort again.
        /// </summary>
        protected override void OnSorting(DataGridSortingEventArgs eventArgs)
        {
            if (eventArgs.Column.SortDirection == ListSortDirection.Descending)
            {
                // Marking the event handled keeps the base class from applying its next direction,
                // ascending.
                eventArgs.Handled = true;
                eventArgs.Column.SortDirection = null;
                // This removes every sort description on the items view, not only this column's.
                Items.SortDescriptions.Clear();
            }
            else
            {
                // The base class handles unsorted and ascending columns by setting the next
                // direction and its sort description.
                base.OnSorting(eventArgs);
            }
        }

        #endregion
    }
}

/*
 * Builds and drives OxyPlot charts around one PlotModel held in TargetModel. The model gets house
 * defaults and a legend, then linear or logarithmic axes and colour-coded scatter series, and
 * mouse controllers zoom it either freely or keeping the plot area's shape. A caller builds a
 * chart by calling CreateModelBase, adding axes with AddAxis and series with AddSeries or the
 * RegistPlots overloads, then calling Disp or FitPlotArea to redraw. The fitting and sizing
 * methods treat Axes[0] as the vertical axis and Axes[1] as the horizontal one, so axes must be
 * added in that order. ClearModelBase swaps in a bare model, dropping anything built on the old
 * one, and most public methods log failures through m_wlog and rethrow them.
 */
using System;
using System.Collections.Generic;
using GALRALIX.Helper;
using DS.Tools;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Legends;
using OxyPlot.Series;

namespace SlurryImpedMeasApp
{
	public class CChartPartsCreator
	{
		/// <summary>
		/// Font weights on the 100 to 900 scale that OxyPlot uses for FontWeight; SetTitleFontSize
		/// accepts these values, and 400 matches the weight given to axis labels.
		/// </summary>
		public class CChartFontWeights
		{
			public const double Thin = 100.0;

			public const double ExtraLight = 200.0;

			public const double Light = 300.0;

			public const double Normal = 400.0;

			public const double Medium = 500.0;

			public const double SemiBold = 600.0;

			public const double Bold = 700.0;

			public const double ExtraBold = 800.0;

			public const double Black = 900.0;
		}

		/// <summary>
		/// Selects how CreateController zooms. E_ZOOM_DEFALT uses OxyPlot's own rectangle and wheel
		/// zoom, while E_ZOOM_SAME_RATION uses manipulators given the plot area's height-to-width
		/// ratio or a wheel step.
		/// </summary>
		public enum E_SW_ZOOM_TYPE
		{
			E_ZOOM_DEFALT,
			E_ZOOM_SAME_RATION
		}

		private const double DEF_FONT_SIZE = 10.5;

		private const string FONT_DEFAULT = "Segoe UI";

		private const string DEF_TEXT_COLOR = "#FF4F4F4F";

		private const string DEF_BOARDER_COLOR = "#FFDBDBDB";

		/// <summary>
		/// An instance field because OxyThickness is a struct and cannot be const; OxyPlot sizes a
		/// NaN margin automatically, so only the top margin is pinned to zero.
		/// </summary>
		private OxyThickness DEF_PLOT_MARGINS = new OxyThickness(double.NaN, 0.0, double.NaN, double.NaN);

		private const double DEF_PLOT_BORDER_THICKNESS = 0.5;

		private const LegendPosition DEF_LEG_POS = LegendPosition.RightTop;

		private const LegendPlacement DEF_LEG_PLACE = LegendPlacement.Outside;

		private const double DEF_LEG_FONT_SIZE = 10.5;

		private const int DEF_LEG_LINE_SPACE = 5;

		private const int DEF_LEG_MARGIN = 0;

		private const int DEF_LEG_COL_SPACE = 0;

		private const int DEF_LEG_PADDING = 0;

		private const int DEF_LEG_SYMBOL_MARGIN = 0;

		private const TickStyle DEF_AXIS_TICKSTYLE = TickStyle.Inside;

		private const LineStyle DEF_AXIS_MJR_GRID_LINE_STYLE = LineStyle.Automatic;

		private const LineStyle DEF_AXIS_MNR_GRID_LINE_STYLE = LineStyle.Solid;

		private const double DEF_AXIS_FONT_SIZE = 10.5;

		private const string DEF_AXIS_TEXT_COLOR = "#FF4F4F4F";

		private const double DEF_AXIS_FONT_WEIGHTS = 400.0;

		private const string DEF_AXIS_BOARDER_COLOR = "#FFDBDBDB";

		private const double DEF_AXIS_MJR_GRID_LINE_THICKNESS = 1.0;

		private const double DEF_AXIS_MNR_GRID_LINE_THICKNESS = 0.0;

		private const double DEF_AXIS_EXT_GRID_LINE_THICKNESS = 2.0;

		private const string DEF_AXIS_EXT_GRID_LINE_COLOR = "#FFDBDBDB";

		private const LineStyle DEF_AXIS_EXT_GRID_LINE_STYLE = LineStyle.Solid;

		private const double DEF_AXIS_TITLE_DISTANCE = 3.0;

		private const MarkerType DEF_SERI_MARKER_TYPE = MarkerType.Circle;

		private const double DEF_SERI_MARKER_SIZE = 4.0;

		private const double DEF_SERI_MARKER_STROKE_THICKNESS = 2.0;

		private const string DEF_SERI_FILL_COLOR = "#BF007F";

		/// <summary>
		/// Series palette indexed by fillColorNo in the series factories, with 24 entries, so valid
		/// indices run from 0 to 23, as GetSeriColorNoMax reports. Its first entry matches
		/// DEF_SERI_FILL_COLOR, so a series that falls back to either one gets the same colour.
		/// </summary>
		private readonly List<OxyColor> DEF_SERI_MARKER_COLOR_LIST = new List<OxyColor>
		{
			OxyColor.Parse("#BF007F"),
			OxyColor.Parse("#0080FF"),
			OxyColor.Parse("#9F9F00"),
			OxyColor.Parse("#7E7E7E"),
			OxyColor.Parse("#A0D396"),
			OxyColor.Parse("#988360"),
			OxyColor.Parse("#F26C61"),
			OxyColor.Parse("#FEC615"),
			OxyColor.Parse("#79CCC2"),
			OxyColor.Parse("#73675C"),
			OxyColor.Parse("#F57E4D"),
			OxyColor.Parse("#FC9D37"),
			OxyColor.Parse("#40A1C3"),
			OxyColor.Parse("#D1D4DA"),
			OxyColor.Parse("#F15521"),
			OxyColor.Parse("#F9E036"),
			OxyColor.Parse("#22C0B8"),
			OxyColor.Parse("#BCADD4"),
			OxyColor.Parse("#F78965"),
			OxyColor.Parse("#F1F5D0"),
			OxyColor.Parse("#8BD4EA"),
			OxyColor.Parse("#DC8DBD"),
			OxyColor.Parse("#FCB764"),
			OxyColor.Parse("#DEE565")
		};

		/// <summary>
		/// Floor used by FitPlotArea on a logarithmic Y axis, where zero or negative bounds cannot
		/// be drawn.
		/// </summary>
		private const double CHART_MIN_POSITIVE = 1E-48;

		private CLocalLogWrapper m_wlog;

		public bool IsCreateModel { get; private set; }

		/// <summary>
		/// CreateModelBase and ClearModelBase replace this model rather than reset it, so a caller
		/// holding an earlier reference keeps a model this class no longer updates.
		/// </summary>
		public PlotModel TargetModel { get; private set; }

		/// <summary>
		/// Read only when CreateLegend runs, so a change takes effect on the next CreateModelBase
		/// or CreateLegend call, not on a legend already in the model.
		/// </summary>
		public LegendPosition LegendPosition { get; set; } = DEF_LEG_POS;

		/// <summary>
		/// Kept apart from the model so the choice survives model replacement; CreateModelBase
		/// copies it onto each new model.
		/// </summary>
		private bool m_isLegendVisible = true;

		public bool IsLegendVisible
		{
			get
			{
				return m_isLegendVisible;
			}
			set
			{
				// Relies on TargetModel being non-null, which the constructor ensures from the
				// start.
				TargetModel.IsLegendVisible = value;
				m_isLegendVisible = value;
			}
		}

		public CChartPartsCreator()
		{
			try
			{
				m_wlog = new CLocalLogWrapper(GetType().Name, new E_LOG_ID[] { E_LOG_ID.APP });
				// A bare model exists from construction, so TargetModel and IsLegendVisible work
				// before CreateModelBase; IsCreateModel stays false until that call.
				TargetModel = new PlotModel();
			}
			catch (Exception)
			{
				// Rethrown without logging, since m_wlog may be the very part that failed to
				// build.
				throw;
			}
		}

		public void CreateModelBase()
		{
			try
			{
				// Each call starts from a fresh model in a set order: defaults first, then a
				// legend that reads the current LegendPosition, then the stored legend visibility.
				TargetModel = new PlotModel();
				SetDefaultPlotModel(TargetModel);
				TargetModel.Legends.Add(CreateLegend());
				TargetModel.IsLegendVisible = IsLegendVisible;
				IsCreateModel = true;
			}
			catch (Exception ex)
			{
				m_wlog.LogErr(ex, "D:\\work\\XV042\\SlurryImpedMeasApp\\Model\\CChartPartsCreator.cs", 311, "CreateModelBase");
				throw;
			}
		}

		public void ClearModelBase()
		{
			try
			{
				// The replacement has no defaults, legend or axes, so call CreateModelBase again
				// before adding parts that expect them.
				TargetModel = new PlotModel();
				IsCreateModel = false;
			}
			catch (Exception ex)
			{
				m_wlog.LogErr(ex, "D:\\work\\XV042\\SlurryImpedMeasApp\\Model\\CChartPartsCreator.cs", 328, "ClearModelBase");
				throw;
			}
		}

		public Legend CreateLegend()
		{
			try
			{
				// Outside placement with zero margin, padding and column spacing keeps the legend
				// compact; AllowUseFullExtent lets it take the model's full extent.
				return new Legend
				{
					LegendPosition = LegendPosition,
					LegendPlacement = DEF_LEG_PLACE,
					LegendFontSize = DEF_LEG_FONT_SIZE,
					AllowUseFullExtent = true,
					LegendLineSpacing = DEF_LEG_LINE_SPACE,
					LegendMargin = DEF_LEG_MARGIN,
					LegendColumnSpacing = DEF_LEG_COL_SPACE,
					LegendPadding = DEF_LEG_PADDING,
					LegendSymbolMargin = DEF_LEG_SYMBOL_MARGIN
				};
			}
			catch (Exception ex)
			{
				m_wlog.LogErr(ex, "D:\\work\\XV042\\SlurryImpedMeasApp\\Model\\CChartPartsCreator.cs", 360, "CreateLegend");
				throw;
			}
		}

		/// <summary>
		/// Builds a styled axis without adding it; pass the result to AddAxis. double.MinValue and
		/// double.MaxValue act as sentinels that leave a bound automatic, and an empty format keeps
		/// OxyPlot's label format. For example, minimum 0 with the default maximum fixes the lower
		/// end at 0 and lets the top follow the data.
		/// </summary>
		public LinearAxis CreateAxisLine(AxisPosition pos, string title, bool isDispExtraGridLine = false, string format = "", double minimum = double.MinValue, double maximum = double.MaxValue, double titleDistance = DEF_AXIS_TITLE_DISTANCE, bool valueInverse = false, bool isTitleHidden = false)
		{
			try
			{
				LinearAxis linearAxis = new LinearAxis
				{
					Position = pos,
					TickStyle = DEF_AXIS_TICKSTYLE,
					MajorGridlineStyle = DEF_AXIS_MJR_GRID_LINE_STYLE,
					MinorGridlineStyle = DEF_AXIS_MNR_GRID_LINE_STYLE,
					FontSize = DEF_AXIS_FONT_SIZE,
					TextColor = OxyColor.Parse(DEF_AXIS_TEXT_COLOR),
					FontWeight = DEF_AXIS_FONT_WEIGHTS,
					AxislineColor = OxyColor.Parse(DEF_AXIS_BOARDER_COLOR),
					MajorGridlineColor = OxyColor.Parse("#FFDBDBDB"),
					MajorGridlineThickness = DEF_AXIS_MJR_GRID_LINE_THICKNESS,
					MinorGridlineThickness = DEF_AXIS_MNR_GRID_LINE_THICKNESS,
					AxisTitleDistance = titleDistance,
					Title = title
				};
				if (!string.IsNullOrEmpty(format))
				{
					linearAxis.StringFormat = format;
				}
				if (minimum != double.MinValue)
				{
					linearAxis.Minimum = minimum;
				}
				if (maximum != double.MaxValue)
				{
					linearAxis.Maximum = maximum;
				}
				if (isDispExtraGridLine)
				{
					// A one-element array holds the default 0.0, so this draws a single heavier
					// gridline at value 0.
					linearAxis.ExtraGridlines = new double[1];
					linearAxis.ExtraGridlineThickness = DEF_AXIS_EXT_GRID_LINE_THICKNESS;
					linearAxis.ExtraGridlineColor = OxyColor.Parse(DEF_AXIS_EXT_GRID_LINE_COLOR);
					linearAxis.ExtraGridlineStyle = DEF_AXIS_EXT_GRID_LINE_STYLE;
				}
				if (valueInverse)
				{
					// Swapping the start and end positions draws values in the reverse direction,
					// so a left axis puts its largest value at the bottom.
					linearAxis.StartPosition = 1.0;
					linearAxis.EndPosition = 0.0;
				}
				if (isTitleHidden)
				{
					// Overrides the titleDistance argument; the negative offsets move the title
					// out of its usual place while Title still holds the text.
					linearAxis.TitlePosition = -10.0;
					linearAxis.AxisTitleDistance = -10.0;
				}
				return linearAxis;
			}
			catch (Exception ex)
			{
				m_wlog.LogErr(ex, "D:\\work\\XV042\\SlurryImpedMeasApp\\Model\\CChartPartsCreator.cs", 446, "CreateAxisLine");
				throw;
			}
		}

		/// <summary>
		/// Follows the same construction and sentinel rules as CreateAxisLine, on a logarithmic
		/// scale. A minimum of zero or below is passed through here unchanged, whereas FitPlotArea
		/// clamps such bounds to CHART_MIN_POSITIVE.
		/// </summary>
		public LogarithmicAxis CreateAxisLog(AxisPosition pos, string title, bool isDispExtraGridLine = false, string format = "", double minimum = double.MinValue, double maximum = double.MaxValue, double titleDistance = DEF_AXIS_TITLE_DISTANCE, bool valueInverse = false, bool isTitleHidden = false)
		{
			try
			{
				LogarithmicAxis logarithmicAxis = new LogarithmicAxis
				{
					Position = pos,
					TickStyle = DEF_AXIS_TICKSTYLE,
					MajorGridlineStyle = DEF_AXIS_MJR_GRID_LINE_STYLE,
					MinorGridlineStyle = DEF_AXIS_MNR_GRID_LINE_STYLE,
					FontSize = DEF_AXIS_FONT_SIZE,
					TextColor = OxyColor.Parse(DEF_AXIS_TEXT_COLOR),
					FontWeight = DEF_AXIS_FONT_WEIGHTS,
					AxislineColor = OxyColor.Parse(DEF_AXIS_BOARDER_COLOR),
					MajorGridlineColor = OxyColor.Parse("#FFDBDBDB"),
					MajorGridlineThickness = DEF_AXIS_MJR_GRID_LINE_THICKNESS,
					MinorGridlineThickness = DEF_AXIS_MNR_GRID_LINE_THICKNESS,
					AxisTitleDistance = titleDistance,
					Title = title
				};
				if (!string.IsNullOrEmpty(format))
				{
					logarithmicAxis.StringFormat = format;
				}
				if (minimum != double.MinValue)
				{
					logarithmicAxis.Minimum = minimum;
				}
				if (maximum != double.MaxValue)
				{
					logarithmicAxis.Maximum = maximum;
				}
				if (isDispExtraGridLine)
				{
					logarithmicAxis.ExtraGridlines = new double[1];
					logarithmicAxis.ExtraGridlineThickness = DEF_AXIS_EXT_GRID_LINE_THICKNESS;
					logarithmicAxis.ExtraGridlineColor = OxyColor.Parse(DEF_AXIS_EXT_GRID_LINE_COLOR);
					logarithmicAxis.ExtraGridlineStyle = DEF_AXIS_EXT_GRID_LINE_STYLE;
				}
				if (valueInverse)
				{
					logarithmicAxis.StartPosition = 1.0;
					logarithmicAxis.EndPosition = 0.0;
				}
				if (isTitleHidden)
				{
					logarithmicAxis.TitlePosition = -10.0;
					logarithmicAxis.AxisTitleDistance = -10.0;
				}
				return logarithmicAxis;
			}
			catch (Exception ex)
			{
				m_wlog.LogErr(ex, "D:\\work\\XV042\\SlurryImpedMeasApp\\Model\\CChartPartsCreator.cs", 530, "CreateAxisLog");
				throw;
			}
		}

		/// <summary>
		/// Falls back to TargetModel when no model is given. Returns null instead of throwing for a
		/// negative index, an index at or past Axes.Count, or a missing model.
		/// </summary>
		public Axis GetAxis(int index, PlotModel model = null)
		{
			if (model == null)
			{
				model = TargetModel;
			}
			if (index < 0 || model == null || model.Axes.Count <= index)
			{
				return null;
			}
			return model.Axes[index];
		}

		/// <summary>
		/// Returns the live collection, so changes made through it act on TargetModel directly.
		/// </summary>
		public ElementCollection<Axis> GetAxesCollection()
		{
			return TargetModel.Axes;
		}

		public PlotController CreateController(E_SW_ZOOM_TYPE zoomType = E_SW_ZOOM_TYPE.E_ZOOM_DEFALT)
		{
			try
			{
				// Binding null removes OxyPlot's default action for that input, so the side
				// buttons, the middle button, Ctrl+Alt+left and Ctrl+right do nothing.
				PlotController plotController = new PlotController();
				plotController.BindMouseDown(OxyMouseButton.XButton1, null);
				plotController.BindMouseDown(OxyMouseButton.XButton2, null);
				plotController.BindMouseDown(OxyMouseButton.Middle, null);
				plotController.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Control | OxyModifierKeys.Alt, null);
				plotController.BindMouseDown(OxyMouseButton.Right, OxyModifierKeys.Control, null);
				if (zoomType == E_SW_ZOOM_TYPE.E_ZOOM_DEFALT)
				{
					plotController.BindMouseDown(OxyMouseButton.Left, PlotCommands.ZoomRectangle);
				}
				else
				{
					// The ratio is read when the button goes down, from TargetModel rather than
					// the view's model, so it follows resizes; for example, a plot area 300 high
					// and 600 wide gives 0.5.
					DelegatePlotCommand<OxyMouseDownEventArgs> zoomCommand = new DelegatePlotCommand<OxyMouseDownEventArgs>(delegate(IPlotView v, IController c, OxyMouseDownEventArgs a)
					{
						double height = TargetModel.PlotArea.Height;
						double width = TargetModel.PlotArea.Width;
						double ratio = height / width;
						c.AddMouseManipulator(v, new ZoomSameReactangleManipulator(v, ratio), a);
					});
					plotController.BindMouseDown(OxyMouseButton.Left, zoomCommand);
				}
				// The right button alone is unbound as well, leaving the left drag as the only
				// mouse-button action.
				plotController.BindMouseDown(OxyMouseButton.Right, null);
				// Tracking shows values only while the pointer hovers over points, with no click
				// needed.
				plotController.BindMouseEnter(PlotCommands.HoverPointsOnlyTrack);
				if (zoomType == E_SW_ZOOM_TYPE.E_ZOOM_DEFALT)
				{
					plotController.BindMouseWheel(PlotCommands.ZoomWheel);
				}
				else
				{
					DelegatePlotCommand<OxyMouseWheelEventArgs> wheelCommand = new DelegatePlotCommand<OxyMouseWheelEventArgs>(delegate(IPlotView view, IController controller, OxyMouseWheelEventArgs args)
					{
						// A factor of 1.0 equals the default and scales the step computed in
						// HandleZoomSameStepByWheel.
						HandleZoomSameStepByWheel(view, args, 1.0);
					});
					plotController.BindMouseWheel(wheelCommand);
				}
				return plotController;
			}
			catch (Exception ex)
			{
				m_wlog.LogErr(ex, "D:\\work\\XV042\\SlurryImpedMeasApp\\Model\\CChartPartsCreator.cs", 637, "CreateController");
				throw;
			}
		}

		/// <summary>
		/// Step is Delta times 0.001 times factor, so a wheel Delta of 120 gives 0.12 and the
		/// opposite direction gives -0.12; holding Ctrl sets FineControl. Started is called
		/// directly, so the manipulator is never registered with the controller and acts on this
		/// one event.
		/// </summary>
		private static void HandleZoomSameStepByWheel(IPlotView view, OxyMouseWheelEventArgs args, double factor = 1.0)
		{
			ZoomSameStepManipulator zoomSameStepManipulator = new ZoomSameStepManipulator(view)
			{
				Step = args.Delta * 0.001 * factor,
				FineControl = args.IsControlDown
			};
			zoomSameStepManipulator.Started(args);
		}

		/// <summary>
		/// Produces a view that mouse buttons and the wheel cannot zoom or pan, with only hover
		/// tracking left bound.
		/// </summary>
		public PlotController CreateEmptyController()
		{
			try
			{
				PlotController plotController = new PlotController();
				plotController.BindMouseDown(OxyMouseButton.XButton1, null);
				plotController.BindMouseDown(OxyMouseButton.XButton2, null);
				plotController.BindMouseDown(OxyMouseButton.Middle, null);
				plotController.BindMouseDown(OxyMouseButton.Left, OxyModifierKeys.Control | OxyModifierKeys.Alt, null);
				plotController.BindMouseDown(OxyMouseButton.Right, OxyModifierKeys.Control, null);
				plotController.BindMouseDown(OxyMouseButton.Left, null);
				plotController.BindMouseDown(OxyMouseButton.Right, null);
				plotController.BindMouseEnter(PlotCommands.HoverPointsOnlyTrack);
				plotController.BindMouseWheel(null);
				return plotController;
			}
			catch (Exception ex)
			{
				m_wlog.LogErr(ex, "D:\\work\\XV042\\SlurryImpedMeasApp\\Model\\CChartPartsCreator.cs", 691, "CreateEmptyController");
				throw;
			}
		}

		/// <summary>
		/// Picks the colour in this order: a fillColorNo inside the palette, then the fillColor
		/// string, then the first palette entry. For example, fillColorNo 3 takes entry 3; -1 or 24
		/// with the default fillColor parses DEF_SERI_FILL_COLOR; -1 with an empty string falls to
		/// entry 0. When a stroke is asked for, it is a darker shade of the fill.
		/// </summary>
		public ScatterSeries CreateSeriesScatter(string title = "", int fillColorNo = -1, string fillColor = DEF_SERI_FILL_COLOR, bool isStroke = false, double markerSize = DEF_SERI_MARKER_SIZE)
		{
			try
			{
				ScatterSeries scatterSeries = new ScatterSeries
				{
					Title = title,
					MarkerType = DEF_SERI_MARKER_TYPE,
					MarkerSize = markerSize
				};
				if (0 <= fillColorNo && fillColorNo < DEF_SERI_MARKER_COLOR_LIST.Count)
				{
					scatterSeries.MarkerFill = DEF_SERI_MARKER_COLOR_LIST[fillColorNo];
				}
				else if (!string.IsNullOrEmpty(fillColor))
				{
					scatterSeries.MarkerFill = OxyColor.Parse(fillColor);
				}
				else
				{
					scatterSeries.MarkerFill = DEF_SERI_MARKER_COLOR_LIST[0];
				}
				if (isStroke)
				{
					scatterSeries.MarkerStroke = GetStrokeColor(scatterSeries.MarkerFill);
					scatterSeries.MarkerStrokeThickness = DEF_SERI_MARKER_STROKE_THICKNESS;
				}
				return scatterSeries;
			}
			catch (Exception ex)
			{
				m_wlog.LogErr(ex, "D:\\work\\XV042\\SlurryImpedMeasApp\\Model\\CChartPartsCreator.cs", 741, "CreateSeriesScatter");
				throw;
			}
		}

		/// <summary>
		/// Uses the same colour order as CreateSeriesScatter and gives the error bars the marker's
		/// colour; barStopWidth sets the width of the caps at each bar's ends.
		/// </summary>
		public ScatterErrorSeries CreateScatterErrorSeries(double barStopWidth, string title = "", int fillColorNo = -1, string fillColor = DEF_SERI_FILL_COLOR)
		{
			try
			{
				ScatterErrorSeries scatterErrorSeries = new ScatterErrorSeries
				{
					Title = title,
					MarkerType = DEF_SERI_MARKER_TYPE,
					ErrorBarStopWidth = barStopWidth
				};
				if (0 <= fillColorNo && fillColorNo < DEF_SERI_MARKER_COLOR_LIST.Count)
				{
					scatterErrorSeries.MarkerFill = DEF_SERI_MARKER_COLOR_LIST[fillColorNo];
					scatterErrorSeries.ErrorBarColor = DEF_SERI_MARKER_COLOR_LIST[fillColorNo];
				}
				else if (!string.IsNullOrEmpty(fillColor))
				{
					scatterErrorSeries.MarkerFill = OxyColor.Parse(fillColor);
					scatterErrorSeries.ErrorBarColor = OxyColor.Parse(fillColor);
				}
				else
				{
					scatterErrorSeries.MarkerFill = DEF_SERI_MARKER_COLOR_LIST[0];
					scatterErrorSeries.ErrorBarColor = DEF_SERI_MARKER_COLOR_LIST[0];
				}
				return scatterErrorSeries;
			}
			catch (Exception ex)
			{
				m_wlog.LogErr(ex, "D:\\work\\XV042\\SlurryImpedMeasApp\\Model\\CChartPartsCreator.cs", 789, "CreateScatterErrorSeries");
				throw;
			}
		}

		/// <summary>
		/// Highest valid fillColorNo, which is 23 for the 24-entry palette.
		/// </summary>
		public int GetSeriColorNoMax()
		{
			return DEF_SERI_MARKER_COLOR_LIST.Count - 1;
		}

		/// <summary>
		/// Each channel drops by 40 and clamps at 0, so (30, 100, 200) becomes (0, 60, 160).
		/// FromRgb yields an opaque colour, so any alpha in the base colour is not carried over.
		/// </summary>
		private OxyColor GetStrokeColor(OxyColor baseColor)
		{
			int red = baseColor.R - 40;
			int green = baseColor.G - 40;
			int blue = baseColor.B - 40;
			byte redByte = red < 0 ? (byte)0 : (byte)red;
			byte greenByte = green < 0 ? (byte)0 : (byte)green;
			byte blueByte = blue < 0 ? (byte)0 : (byte)blue;
			return OxyColor.FromRgb(redByte, greenByte, blueByte);
		}

		public ElementCollection<Series> GetSeriesCollection()
		{
			return TargetModel.Series;
		}

		/// <summary>
		/// Sets appearance only and adds no legend or axes, so it can also style models built
		/// elsewhere.
		/// </summary>
		public void SetDefaultPlotModel(PlotModel model)
		{
			try
			{
				model.DefaultFont = FONT_DEFAULT;
				model.DefaultFontSize = DEF_FONT_SIZE;
				model.PlotMargins = DEF_PLOT_MARGINS;
				model.PlotAreaBorderColor = OxyColor.Parse(DEF_BOARDER_COLOR);
				model.PlotAreaBorderThickness = new OxyThickness(DEF_PLOT_BORDER_THICKNESS);
				model.PlotArea.Offset(0.0, 0.0);
				model.PlotAndAxisArea.Offset(0.0, 0.0);
			}
			catch (Exception ex)
			{
				m_wlog.LogErr(ex, "D:\\work\\XV042\\SlurryImpedMeasApp\\Model\\CChartPartsCreator.cs", 848, "SetDefaultPlotModel");
				throw;
			}
		}

		public void SetTitle(string title)
		{
			try
			{
				TargetModel.Title = title;
			}
			catch (Exception ex)
			{
				m_wlog.LogErr(ex, "D:\\work\\XV042\\SlurryImpedMeasApp\\Model\\CChartPartsCreator.cs", 866, "SetTitle");
				throw;
			}
		}

		/// <summary>
		/// A value of zero or below leaves the current setting, so the defaults change nothing and
		/// either setting can be given alone; fontWeight takes CChartFontWeights values.
		/// </summary>
		public void SetTitleFontSize(double fontSize = 0.0, double fontWeight = 0.0)
		{
			try
			{
				if (fontSize > 0.0)
				{
					TargetModel.TitleFontSize = fontSize;
				}
				if (fontWeight > 0.0)
				{
					TargetModel.TitleFontWeight = fontWeight;
				}
			}
			catch (Exception ex)
			{
				m_wlog.LogErr(ex, "D:\\work\\XV042\\SlurryImpedMeasApp\\Model\\CChartPartsCreator.cs", 891, "SetTitleFontSize");
				throw;
			}
		}

		public void SetPadding(OxyThickness padding)
		{
			try
			{
				TargetModel.Padding = padding;
			}
			catch (Exception ex)
			{
				m_wlog.LogErr(ex, "D:\\work\\XV042\\SlurryImpedMeasApp\\Model\\CChartPartsCreator.cs", 908, "SetPadding");
				throw;
			}
		}

		public void SetPlotMargins(OxyThickness margin)
		{
			try
			{
				TargetModel.PlotMargins = margin;
			}
			catch (Exception ex)
			{
				m_wlog.LogErr(ex, "D:\\work\\XV042\\SlurryImpedMeasApp\\Model\\CChartPartsCreator.cs", 929, "SetPlotMargins");
				throw;
			}
		}

		/// <summary>
		/// Fills series i with pointsList[i], replacing its old points. It returns false at the
		/// first index with no series or a non-ScatterSeries, and the earlier series stay replaced;
		/// series past the list's length are untouched. For example, three lists against two series
		/// replace the first two, then return false. Nothing is redrawn until Disp is called.
		/// </summary>
		public bool RegistPlots(List<List<ScatterPoint>> pointsList)
		{
			try
			{
				if (TargetModel == null)
				{
					return false;
				}
				for (int i = 0; i < pointsList.Count; i++)
				{
					if (TargetModel.Series.Count <= i)
					{
						return false;
					}
					if (!(TargetModel.Series[i] is ScatterSeries scatterSeries))
					{
						return false;
					}
					scatterSeries.Points.Clear();
					scatterSeries.Points.AddRange(pointsList[i]);
				}
				return true;
			}
			catch (Exception ex)
			{
				m_wlog.LogErr(ex, "D:\\work\\XV042\\SlurryImpedMeasApp\\Model\\CChartPartsCreator.cs", 968, "RegistPlots");
				throw;
			}
		}

		/// <summary>
		/// Replaces the points of an existing scatter series only; a missing slot or an error
		/// series gives false and changes nothing.
		/// </summary>
		public bool RegistPlots(int seriIdx, List<ScatterPoint> points)
		{
			try
			{
				if (!TryGetSeries(seriIdx, out var seri))
				{
					return false;
				}
				seri.Points.Clear();
				seri.Points.AddRange(points);
				return true;
			}
			catch (Exception ex)
			{
				m_wlog.LogErr(ex, "D:\\work\\XV042\\SlurryImpedMeasApp\\Model\\CChartPartsCreator.cs", 995, "RegistPlots");
				throw;
			}
		}

		/// <summary>
		/// Uses seriIdx as the palette index as well, so series 2 gets colour 2; from 24 upward, a
		/// newly made series falls back to DEF_SERI_FILL_COLOR.
		/// </summary>
		public bool RegistPlots(int seriIdx, List<ScatterPoint> points, string title)
		{
			return RegistPlots(seriIdx, points, title, seriIdx);
		}

		/// <summary>
		/// When no scatter series sits at seriIdx, a new one is made and appended at the end of
		/// Series, which matches seriIdx only if seriIdx equals the current count. For example,
		/// with one series, seriIdx 3 adds the new series at index 1, and a later call with 3
		/// creates yet another. Title is set in both cases, and an existing series keeps its
		/// colour.
		/// </summary>
		public bool RegistPlots(int seriIdx, List<ScatterPoint> points, string title, int colorIdx)
		{
			try
			{
				if (!TryGetSeries(seriIdx, out var seri))
				{
					seri = CreateSeriesScatter(title, colorIdx);
					AddSeries(seri);
				}
				seri.Title = title;
				seri.Points.Clear();
				seri.Points.AddRange(points);
				return true;
			}
			catch (Exception ex)
			{
				m_wlog.LogErr(ex, "D:\\work\\XV042\\SlurryImpedMeasApp\\Model\\CChartPartsCreator.cs", 1038, "RegistPlots");
				throw;
			}
		}

		/// <summary>
		/// Appends one point without redrawing; the chart shows it after Disp or another
		/// invalidation.
		/// </summary>
		public bool AddPlot(int seriIdx, ScatterPoint point)
		{
			try
			{
				if (!TryGetSeries(seriIdx, out var seri))
				{
					return false;
				}
				seri.Points.Add(point);
				return true;
			}
			catch (Exception ex)
			{
				m_wlog.LogErr(ex, "D:\\work\\XV042\\SlurryImpedMeasApp\\Model\\CChartPartsCreator.cs", 1064, "AddPlot");
				throw;
			}
		}

		public void AddAxis(Axis axis)
		{
			TargetModel.Axes.Add(axis);
		}

		public void AddSeries(ScatterSeries series)
		{
			TargetModel.Series.Add(series);
		}

		public void AddErrorSeries(ScatterErrorSeries series)
		{
			TargetModel.Series.Add(series);
		}

		/// <summary>
		/// Passing true makes OxyPlot re-read series data before drawing, while false only redraws.
		/// </summary>
		public void Disp(bool updateData)
		{
			TargetModel.InvalidatePlot(updateData);
		}

		/// <summary>
		/// Clears the points of every scatter and error series in the model.
		/// </summary>
		public void ClearPlots()
		{
			// Series stay in the model with their styling and only their points go; ClearSeries
			// removes the series themselves.
			foreach (Series series in TargetModel.Series)
			{
				if (series is ScatterErrorSeries scatterErrorSeries)
				{
					scatterErrorSeries.Points.Clear();
				}
				else
				{
					((ScatterSeries)series).Points.Clear();
				}
			}
		}

		public void ClearSeries()
		{
			TargetModel.Series.Clear();
		}

		/// <summary>
		/// Widens one range about its centre until the data's width-to-height ratio equals the plot
		/// area's, then passes both ranges to FitPlotArea, so equal data units span equal screen
		/// lengths. It does nothing before the model has a measured plot area, or with fewer than
		/// two axes, no scatter series at index 0, a null range, or a zero or negative span.
		/// </summary>
		public void FitAspectRatio(CRangeValue<double> rangeX, CRangeValue<double> rangeY, bool isUpdate = false, bool isUseSIPrefixsX = true, bool isUseSIPrefixsY = true, PlotModel model = null)
		{
			if (model == null)
			{
				model = TargetModel;
			}
			if (model == null || model.PlotArea.Height <= 0.0 || model.PlotArea.Width <= 0.0 || model.Axes.Count < 2 || model.Series.Count <= 0 || !TryGetSeries(0, out var _))
			{
				return;
			}
			if (rangeX == null || rangeY == null)
			{
				return;
			}
			// The ratio is taken from the plot area of the model being fitted.
			// Example: a 400x200 area gives 2.0; X 0..10 against Y 0..10 gives a data ratio of
			// 1.0, so the else branch widens X.
			OxyRect plotArea = model.PlotArea;
			double areaRatio = plotArea.Width / plotArea.Height;
			double spanX = rangeX.Max - rangeX.Min;
			double spanY = rangeY.Max - rangeY.Min;
			if (spanX <= 0.0 || spanY <= 0.0)
			{
				return;
			}
			double dataRatio = spanX / spanY;
			// Data wider than the area gets a taller Y range. For example, a 300x300 area (ratio
			// 1.0) with X 0..20 and Y 0..10 (ratio 2.0) gives halfSpan 10*2/1/2 = 10 about centre
			// 5, so Y becomes -5..15. Equal ratios take the else branch, which leaves X unchanged.
			if (areaRatio < dataRatio)
			{
				double halfSpan = spanY * dataRatio / areaRatio / 2.0;
				double center = (rangeY.Min + rangeY.Max) / 2.0;
				rangeY = new CRangeValue<double>(center - halfSpan, center + halfSpan);
			}
			else
			{
				double halfSpan = spanX * areaRatio / dataRatio / 2.0;
				double center = (rangeX.Min + rangeX.Max) / 2.0;
				rangeX = new CRangeValue<double>(center - halfSpan, center + halfSpan);
			}
			FitPlotArea(rangeX, rangeY, isUpdate, isUseSIPrefixsX, isUseSIPrefixsY, model);
		}

		/// <summary>
		/// Axes[1] takes rangeX and Axes[0] takes rangeY. A null range sets NaN bounds and resets
		/// that axis to automatic; otherwise Minimum and Maximum fix the bounds and Zoom also moves
		/// the visible range to them.
		/// </summary>
		public void FitPlotArea(CRangeValue<double> rangeX, CRangeValue<double> rangeY, bool isUpdate = false, bool isUseSIPrefixsX = true, bool isUseSIPrefixsY = true, PlotModel model = null)
		{
			CMeasTime cMeasTime = new CMeasTime("CPC", 0);
			if (model == null)
			{
				model = TargetModel;
			}
			if (model == null || model.Axes.Count < 2 || model.Series.Count <= 0)
			{
				return;
			}
			if (rangeX != null)
			{
				model.Axes[1].Minimum = rangeX.Min;
				model.Axes[1].Maximum = rangeX.Max;
				model.Axes[1].Zoom(rangeX.Min, rangeX.Max);
			}
			else
			{
				model.Axes[1].Minimum = double.NaN;
				model.Axes[1].Maximum = double.NaN;
				model.Axes[1].Reset();
			}
			if (rangeY != null)
			{
				if (model.Axes[0] is LogarithmicAxis)
				{
					// Bounds at or below zero become CHART_MIN_POSITIVE. For example, Y -5..0
					// clamps both ends to 1E-48, and the equal bounds then fall back to an
					// automatic axis, while -5..100 becomes 1E-48..100.
					model.Axes[0].Minimum = rangeY.Min <= 0.0 ? CHART_MIN_POSITIVE : rangeY.Min;
					model.Axes[0].Maximum = rangeY.Max <= 0.0 ? CHART_MIN_POSITIVE : rangeY.Max;
					model.Axes[0].Zoom(model.Axes[0].Minimum, model.Axes[0].Maximum);
					if (model.Axes[0].Minimum == model.Axes[0].Maximum)
					{
						model.Axes[0].Minimum = double.NaN;
						model.Axes[0].Maximum = double.NaN;
						model.Axes[0].Reset();
					}
				}
				else
				{
					model.Axes[0].Minimum = rangeY.Min;
					model.Axes[0].Maximum = rangeY.Max;
					model.Axes[0].Zoom(rangeY.Min, rangeY.Max);
				}
			}
			else
			{
				model.Axes[0].Minimum = double.NaN;
				model.Axes[0].Maximum = double.NaN;
				model.Axes[0].Reset();
			}
			if (isUseSIPrefixsX)
			{
				// CTools.GetLabelFormat replaces the axis's label text; passing false leaves
				// whatever formatter the axis already has.
				model.Axes[1].LabelFormatter = CTools.GetLabelFormat;
			}
			if (isUseSIPrefixsY)
			{
				model.Axes[0].LabelFormatter = CTools.GetLabelFormat;
			}
			if (isUpdate)
			{
				model.InvalidatePlot(updateData: true);
			}
		}

		/// <summary>
		/// Appends two screen points to points without clearing it first: the transforms of (X
		/// minimum, Y minimum) and of (X maximum, Y maximum), taking X from Axes[1] and Y from
		/// Axes[0]. It returns false when series 0 is not a scatter series, when there are fewer
		/// than two axes, when any bound is NaN (as after an automatic reset), or when the series
		/// has no axes assigned.
		/// </summary>
		public bool GetChartAreaSize(List<ScreenPoint> points)
		{
			if (TargetModel.Series.Count <= 0)
			{
				return false;
			}
			if (!(TargetModel.Series[0] is ScatterSeries scatterSeries))
			{
				return false;
			}
			if (TargetModel.Axes.Count <= 1)
			{
				return false;
			}
			if (double.IsNaN(TargetModel.Axes[0].Minimum) || double.IsNaN(TargetModel.Axes[0].Maximum) || double.IsNaN(TargetModel.Axes[1].Minimum) || double.IsNaN(TargetModel.Axes[1].Maximum))
			{
				return false;
			}
			if (scatterSeries.XAxis == null || scatterSeries.YAxis == null)
			{
				return false;
			}
			DataPoint dataPoint = new DataPoint(TargetModel.Axes[1].Minimum, TargetModel.Axes[0].Minimum);
			try
			{
				points.Add(scatterSeries.Transform(dataPoint));
				points.Add(scatterSeries.Transform(new DataPoint(TargetModel.Axes[1].Maximum, TargetModel.Axes[0].Maximum)));
			}
			catch (Exception)
			{
				// A failed transform returns false, possibly after the first point has already
				// been added to the list.
				return false;
			}
			return true;
		}

		/// <summary>
		/// False for a null model, an out-of-range index, or a slot that holds a series that is not
		/// a ScatterSeries, such as a ScatterErrorSeries.
		/// </summary>
		private bool TryGetSeries(int seriIdx, out ScatterSeries seri)
		{
			seri = null;
			if (TargetModel == null)
			{
				return false;
			}
			if (seriIdx < 0 || TargetModel.Series.Count <= seriIdx)
			{
				return false;
			}
			seri = TargetModel.Series[seriIdx] as ScatterSeries;
			return seri != null;
		}
	}
}

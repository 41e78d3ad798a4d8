using System.Xml.Serialization;

using OxyPlot;
using OxyPlot.Series;

namespace SlurryImpedMeasApp
{
	/// <summary>
	/// 散布図の丸マーカーのデータ系列情報
	/// </summary>
	public class DataScatterSeries
	{
		/// <summary>
		/// XMLファイルの要素順と表示順の橋渡し用
		/// </summary>
		public int SerialNo { get; set; }
		/// <summary>
		/// 系列名称
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// 16進数RGBの8桁表記文字列
		/// </summary>
		public string ColorCode { get; set; }
	}
}

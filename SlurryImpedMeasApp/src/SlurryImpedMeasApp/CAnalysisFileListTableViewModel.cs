/*
 * Holds the list of analysis files behind a table view and routes every add and delete through the
 * wrapped DataFileAnalysis object, logging each change by path. Add and delete methods that catch
 * an exception log it and rethrow it unchanged, so callers still see the failure. Deletions invoke
 * the optional PostDeleteFunc callback for each removed item, and only after the list has been
 * updated. AnalysisFiles is the only public read/write property left for XML serialization, since
 * IsAnalyzing and the callback are excluded.
 */
using PreprocEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SlurryImpedMeasApp
{
	public class CAnalysisFileListTableViewModel : GALRALIX.Helper.CNotificationObject
	{
		/// <summary>
		/// Setting this replaces the whole collection and raises a change notification, whereas
		/// Copy copies into the existing instance.
		/// </summary>
		public DataFileAnalysis AnalysisFiles
		{
			get { return m_anaFiles; }
			set { m_anaFiles = value; NotifyPropertyChanged("AnalysisFiles"); }
		}

		[XmlIgnore]
		public bool IsAnalyzing
		{
			get { return m_isAnalyzing; }
			set { m_isAnalyzing = value; NotifyPropertyChanged("IsAnalyzing"); }
		}

		[XmlIgnore]
		public Action<DataFileAnalysisProperty> PostDeleteFunc { get { return m_postDeleteFunc; } set { m_postDeleteFunc = value; } }

		private readonly string LOG_MOD_NAME = "";
		private CLocalLogWrapper m_wlog;

		private DataFileAnalysis m_anaFiles = new DataFileAnalysis();
		private bool m_isAnalyzing = false;
		private Action<DataFileAnalysisProperty> m_postDeleteFunc = null;

		public CAnalysisFileListTableViewModel()
		{
			LOG_MOD_NAME = GetType().Name;
			m_wlog = new CLocalLogWrapper(LOG_MOD_NAME, E_LOG_ID.APP);
		}

		public void Initialize()
		{
			AnalysisFiles.Initialize();
			IsAnalyzing = false;
		}

		public void Copy(CAnalysisFileListTableViewModel src)
		{
			AnalysisFiles.Copy(src.AnalysisFiles);
			IsAnalyzing = src.IsAnalyzing;
		}


		public void AddItem(DataFileAnalysisProperty file)
		{
			try
			{
				AnalysisFiles.AddFiles(file);
				// Items without a path are logged by their Text instead.
				if (string.IsNullOrEmpty(file.Path)) {
					m_wlog.LogInf("Add analysis.(" + file.Text + ")");
				}
				else {
					m_wlog.LogInf("Add analysis.(" + file.Path + ")");
				}
			}
			catch (Exception e)
			{
				m_wlog.LogErr(e);
				throw;
			}
		}
		public void AddItem(string filePath, bool existCheck)
		{
			try
			{
				AnalysisFiles.AddFile(filePath, existCheck, true);
				m_wlog.LogInf("Add analysis.(" + filePath + ")");
			}
			catch (Exception e)
			{
				m_wlog.LogErr(e);
				throw;
			}
		}
		public void AddItems(List<string> filePaths, bool existCheck)
		{
			try
			{
				AnalysisFiles.AddFiles(filePaths, true);
				m_wlog.LogInf($"Add analysis csv files.(count:{filePaths.Count})");
			}
			catch (Exception e)
			{
				m_wlog.LogErr(e);
				throw;
			}
		}

		public void DeleteItem(int index)
		{
			try
			{
				// An index at or past the end is ignored without an error.
				if (AnalysisFiles.Items.Count <= index) { return; }

				// The item is read before deletion so that the same object can be handed to the
				// callback afterward.
				var file = AnalysisFiles.Items[index];
				var filePath = file.Path;

				AnalysisFiles.DeleteFile(index);
				m_wlog.LogInf("Delete analysis csv.(" + filePath + ")");

				m_postDeleteFunc?.Invoke(file);
			}
			catch (Exception e)
			{
				m_wlog.LogErr(e);
				throw;
			}
		}
		public void DeleteItem(DataFileAnalysisProperty item)
		{
			try
			{
				if (item != null) {
					AnalysisFiles.DeleteFile(item);
					m_wlog.LogInf("Delete analysis csv.(" + item.Path + ")");

					m_postDeleteFunc?.Invoke(item);
				}
			}
			catch (Exception e)
			{
				m_wlog.LogErr(e);
				throw;
			}
		}
		public void DeleteItems(List<DataFileAnalysisProperty> items)
		{
			try
			{
				AnalysisFiles.DeleteFiles(items);
				m_wlog.LogInf($"Delete analysis csv files.(count:{items.Count})");

				items.ForEach(item => { m_postDeleteFunc?.Invoke(item); });
			}
			catch (Exception e)
			{
				m_wlog.LogErr(e);
				throw;
			}

		}

		private const int DUMMY_MEAS_FILE_NUM = 10;
		public void AddDummyDatas(int dataCount = DUMMY_MEAS_FILE_NUM)
		{
			// The second loop changes only the items appended by this call, starting from the
			// count taken before adding.
			var firstCount = AnalysisFiles.Items.Count;

			// Each name is built from a timestamp shifted by i hours.
			for (int i = 0; i < dataCount; i++) {
				var now = DateTime.Now;
				var fileName = CMeasCsv.GetDefaultFileName("IM3536", now.AddHours(i));
				AddItem(@"C:\Data\Sample\L240627_スラリー\00_git\slurry\" + fileName, false);
			}

			for (int i = firstCount; i < AnalysisFiles.Items.Count; i++) {
				bool isChecked = false;
				// Even indexes end up checked and odd ones unchecked.
				if (i % 2 == 0) {
					isChecked = true;
				}
				AnalysisFiles.Items[i].StatusCode = string.Empty;
				AnalysisFiles.Items[i].Date = DateTime.Now;
				AnalysisFiles.Items[i].IsChecked = isChecked;
				AnalysisFiles.Items[i].Results.RelaxationNum = i % 4;
				// For i = 2 this gives 20000 + 0.002 + 2 + 23.4567 = 20025.4587, while
				// RelaxationNum above cycles through 0 to 3.
				AnalysisFiles.Items[i].Results.DCR = (i * 10000) + (i * 0.001) + i + 23.4567;
				AnalysisFiles.Items[i].Settings.FreqLow.Value = 10.0;
				AnalysisFiles.Items[i].Settings.FreqHigh.Value = 50000.0;
			}

		}
	}
}

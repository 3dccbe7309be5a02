/*
 * Draws the test run as an immediate-mode GUI screen: a row of outcome totals, a clickable sort
 * header, a scrolling test list and a panel with the selected test's captured output. Render runs
 * once per GUI event. The rects of the headers, the list and each row are stored only on Repaint
 * events, and later mouse events hit-test against them. A header click reassigns
 * SortStorage.LastSortColumn. A row click is parked in _rowForNextLayoutPass until the next Layout
 * event, so that Layout and the Repaint after it draw the same controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using uUnit.Core.LogCapture;

namespace uUnit.Renderer
{
	internal class StandardRenderer : IResultRenderer
	{
		public StandardRenderer()
		{
			_selectedTestRow = null;
			_testsScrollPosition = Vector2.zero;
			_outputScrollPostion = Vector2.zero;
			_tableSorting = new SortStorage();
			
			_infoIcon = new Texture2D(10, 10, TextureFormat.ARGB32, false);
			_infoIcon.LoadImage(LoadImageFromResources("uUnit.Images.InfoIcon.png"));
			_warnIcon = new Texture2D(10, 10, TextureFormat.ARGB32, false);
			_warnIcon.LoadImage(LoadImageFromResources("uUnit.Images.WarnIcon.png"));
			_errorIcon = new Texture2D(10, 10, TextureFormat.ARGB32, false);
			_errorIcon.LoadImage(LoadImageFromResources("uUnit.Images.ErrorIcon.png"));
		}
		
		private byte[] LoadImageFromResources(string name)
		{
			var assembly = typeof(StandardRenderer).Assembly;
			using (var stream = assembly.GetManifestResourceStream(name))
			{
				var buffer = new byte[stream.Length];
				stream.Read(buffer, 0, (int)stream.Length);
				return buffer;
			}
		}
		
		/// <summary>
		/// The sequence is enumerated six times, once per count. Aborted tests are folded into the
		/// Inconclusive total, so the five coloured totals add up to Total when every test has one
		/// of the six checked outcomes.
		/// </summary>
		private void WriteOverview(IEnumerable<TestInstance> tests)
		{
			int evaluatedTestCount = tests.Count();
			int successfulTestCount = tests.Where(x => x.InstanceOutcome == TestInstanceOutcome.Success).Count();
			int failedTestCount = tests.Where(x => x.InstanceOutcome == TestInstanceOutcome.Fail).Count();
			int ignoredTestCount = tests.Where(x => x.InstanceOutcome == TestInstanceOutcome.Ignored).Count();
			int pendingTestCount = tests.Where(x => x.InstanceOutcome == TestInstanceOutcome.Pending).Count();
			int inconclusiveTestCount = tests.Where(x => x.InstanceOutcome == TestInstanceOutcome.Inconclusive || x.InstanceOutcome == TestInstanceOutcome.Aborted).Count();
			
			GUILayout.BeginHorizontal();
			{
				GUILayout.Label(string.Format("Total: {0}", evaluatedTestCount));
				
				GUI.color = Color.green;
				GUILayout.Label(string.Format("Passed: {0}", successfulTestCount));
				
				GUI.color = Color.red;
				GUILayout.Label(string.Format("Failed: {0}", failedTestCount));
				
				GUI.color = Color.yellow;
				GUILayout.Label(string.Format("Inconclusive: {0}", inconclusiveTestCount));
				
				GUI.color = Color.grey;
				GUILayout.Label(string.Format("Pending: {0}", pendingTestCount));
				
				GUI.color = Color.grey;
				GUILayout.Label(string.Format("Ignored: {0}", ignoredTestCount));
			}
			GUILayout.EndHorizontal();
			// Restoring white stops the last label's colour from tinting everything drawn
			// afterwards.
			GUI.color = Color.white;
		}
		
		private void WriteHeader(int nameWidth, int statusWidth, int durationWidth, float layoutTop)
		{
			//drawn so that the rect will include the size of the label
			//used for changing sort order via a column
			var headerRect = new Rect(0, layoutTop, nameWidth, 20);
			// The header rects are computed from the widths and layoutTop rather than measured,
			// and are stored only on Repaint. On an 800-pixel screen the name column spans x 0 to
			// 570, result 570 to 660 and duration 660 to 800, each 20 high.
			GUILayout.BeginHorizontal();
			{
				_tableSorting.WriteHeaderWithSort("Test", SortColumn.Name, nameWidth);
				if(Event.current.type == EventType.Repaint)
				{
					_nameHeaderRect = headerRect;
				}
			}
			
			headerRect = new Rect(nameWidth, layoutTop, statusWidth, 20);
			{
				_tableSorting.WriteHeaderWithSort("Result", SortColumn.Result, statusWidth);
				if(Event.current.type == EventType.Repaint)
				{
					_statusHeaderRect = headerRect;
				}
			}
			
			headerRect = new Rect(nameWidth + statusWidth, layoutTop, durationWidth, 20);
			{
				_tableSorting.WriteHeaderWithSort("Duration", SortColumn.Duration, durationWidth);
				if(Event.current.type == EventType.Repaint)
				{
					_durationHeaderRect = headerRect;
				}
			}
			GUILayout.EndHorizontal();
		}
		/// <summary>
		/// The highlight uses the DisplayRect stored on an earlier Repaint and is drawn before the
		/// labels, so it sits behind the text. A row that has not been repainted yet has a default
		/// rect and gets no box.
		/// </summary>
		private void WriteTestStatusRow(int nameWidth, int statusWidth, TestInstance instance, TestInstance selectedTestRow)
		{
			var statusText = instance.InstanceOutcome.ToString();
			var nameText = string.Format("{0}.{1}", instance.ClassName, instance.MethodName);
			
			if (!string.IsNullOrEmpty(instance.Namespace))
				nameText = string.Format("{0}.{1}", instance.Namespace, nameText);
			
			GUILayout.BeginHorizontal();
			{
				if(instance.Equals(selectedTestRow))
				{
					if(instance.DisplayRect != default(Rect))
					{
						GUI.Box(instance.DisplayRect, "");
					}
				}
				GUILayout.Label(nameText, GUILayout.Width(nameWidth));
				switch(instance.InstanceOutcome)
				{
					case TestInstanceOutcome.Success:
					{
						GUI.color = Color.green;
						break;
					}
					case TestInstanceOutcome.Fail:
					{
						GUI.color = Color.red;
						break;
					}
					case TestInstanceOutcome.Inconclusive:
					{
						GUI.color = Color.yellow;
						break;
					}
					case TestInstanceOutcome.Pending:
					{
						GUI.color = Color.grey;
						break;
					}
					case TestInstanceOutcome.Ignored:
					{
						GUI.color = Color.gray;
						break;
					}
					case TestInstanceOutcome.Aborted:
					{
						GUI.color = Color.red;
						break;
					}
				}
				// need to reproduce status enum stuff here. this sucks
				if(instance.InstanceStatus == TestInstanceStatus.Executing)
				{
					statusText = "Running";
					GUI.color = Color.magenta;
				}
				// The Executing check comes after the outcome colours, so a running test shows
				// Running in magenta whatever its outcome value.
				GUILayout.Label(statusText, GUILayout.Width(statusWidth));
				GUI.color = Color.white;
				GUILayout.Label(instance.Duration == TimeSpan.Zero ? "" : instance.Duration.ToString());
			}
			GUILayout.EndHorizontal();
			
			// This rect is the row's horizontal group in the scroll view's content space. Render
			// adds the scroll offset to mouse positions to match it.
			if(Event.current.type == EventType.Repaint)
				instance.DisplayRect = GUILayoutUtility.GetLastRect();
		}
		private void WriteCapturedTestOutput(TestInstance instance)
		{
			// Screen.height / 100 is integer division, so a 768-pixel screen gives 7 * 40 = 280
			// pixels rather than 307. The scroll view is drawn even with no selection, which keeps
			// the layout the same between events.
			_outputScrollPostion = GUILayout.BeginScrollView(_outputScrollPostion, false, false, 
				GUILayout.Height(Screen.height / 100 * 40)); // MAGIC NUMBER, 40% of window height
			if(instance != null)
			{
				var instanceText = string.Format("{0}.{1} : {2}", instance.ClassName, instance.MethodName, instance.InstanceOutcome);
				var textColor = Color.white;
				switch(instance.InstanceOutcome)
				{
					case TestInstanceOutcome.Aborted:
					{
						textColor = Color.red;
						break;
					}
					case TestInstanceOutcome.Fail:
					{
						textColor = Color.red;
						break;
					}
					case TestInstanceOutcome.Ignored:
					{
						textColor = Color.gray;
						break;
					}
					case TestInstanceOutcome.Inconclusive:
					{
						textColor = Color.yellow;
						break;
					}
					case TestInstanceOutcome.Pending:
					{
						textColor = Color.gray;
						break;
					}
					case TestInstanceOutcome.Success:
					{
						textColor = Color.green;
						break;
					}
				}
				// Only a copy of the skin's box style is changed, so the shared skin keeps its own
				// alignment and colour.
				var style = new GUIStyle(GUI.skin.box);
				style.alignment = TextAnchor.MiddleLeft;
				style.normal.textColor = textColor;
				GUILayout.Box(instanceText, style);
				
				foreach(var output in instance.Output)
				{
					RenderStyledOutput(output);
				}
				// The assertion text is added only for failed, inconclusive and aborted tests; the
				// other outcomes show just their output.
				if(instance.InstanceOutcome == TestInstanceOutcome.Fail ||
					instance.InstanceOutcome == TestInstanceOutcome.Inconclusive ||
					instance.InstanceOutcome == TestInstanceOutcome.Aborted)
				{
					var text = instance.AssertionException.ToString();
					if(!string.IsNullOrEmpty(text))
						GUILayout.Label(text);
				}
			}
			GUILayout.EndScrollView();
		}
		/// <summary>
		/// Exception, framework and trace entries are skipped, Debug entries get an icon row, and
		/// every other type is drawn as a bare label.
		/// </summary>
		private void RenderStyledOutput(ILoggableOutput output)
		{
			// "do not show"
			switch (output.Type)
			{
				case OutputType.Exception:
				case OutputType.Framework:
				case OutputType.Trace:
					return;
				case OutputType.Debug:
					RenderDebugLogOuput(output);
					return;

			}
			GUILayout.Label(output.Message);
		}
		private void RenderDebugLogOuput(ILoggableOutput output)
		{
			// Debug-typed output must be a LogOutput or this cast throws. LogType values without a
			// case, such as Assert, get only the message with no icon.
			var debugOutput = (LogOutput)output;
			GUILayout.BeginHorizontal();
				switch(debugOutput.LogType)
				{
					case LogType.Error:
					{
						GUILayout.Label(_errorIcon);
						break;
					}
					case LogType.Exception:
					{
						GUILayout.Label(_errorIcon);
						break;
					}
					case LogType.Log:
					{
						GUILayout.Label(_infoIcon);
						break;
					}
					case LogType.Warning:
					{
						GUILayout.Label(_warnIcon);
						break;
					}
				}
				GUILayout.Label(output.Message, GUILayout.ExpandWidth(false));
				GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
		}
		
		/// <summary>
		/// A click's selection takes effect only on a Layout event, and each change of selection
		/// scrolls the output panel back to the top.
		/// </summary>
		public void Render(IEnumerable<TestInstance> testInstances)
		{
			if(Event.current.type == EventType.layout)
			{
				if(_selectedTestRow != _rowForNextLayoutPass)
				{
					_selectedTestRow = _rowForNextLayoutPass;
					_outputScrollPostion = Vector2.zero;
				}
			}
			
			// The header rects do not overlap, so at most one column changes per click. Before the
			// first Repaint all rects are empty and match nothing.
			if(Event.current.isMouse && Event.current.button == 0 &&  Event.current.type == EventType.mouseDown)
			{
				var position = Event.current.mousePosition;
				
				if(_statusHeaderRect.Contains(position))
				{
					_tableSorting.LastSortColumn = SortColumn.Result;
				}
				if(_durationHeaderRect.Contains(position))
				{
					_tableSorting.LastSortColumn = SortColumn.Duration;
				}
				if(_nameHeaderRect.Contains(position))
				{
					_tableSorting.LastSortColumn = SortColumn.Name;
				}
				
				if(_testListRect.Contains(position))
				{
					//we need to be able to store the selected element separately to the sorted layout, as we're calling
					//this before we perform our layout step. rows do remember their selected state from the previous
					//layout abound which means that only the *previously* clicked row adjusts its *last* known layout.
					foreach(var row in testInstances)
					{
						// This moves the click into the list's content space. For example, a list
						// at y 60 scrolled by 100 turns a click at y 75 into 115, which hits the
						// row whose stored rect covers 115. The rows are walked unsorted; order
						// does not matter here because each row carries the rect from where it was
						// last drawn.
						var row_x = position.x - _testListRect.x;
						var row_y = position.y - _testListRect.y + _testsScrollPosition.y;
						var relativePosition = new Vector2(row_x, row_y);
						
						if(row.DisplayRect.Contains(relativePosition))
						{
							_rowForNextLayoutPass = row;
						}
					}
				}
			}
			
			var width = Screen.width;
			var height = Screen.height;
			
			GUILayout.BeginArea(new Rect(0, 0, width, height));
			{
				WriteOverview(testInstances);
				
				// The name column gets what the fixed 90 and 140 pixel columns leave: a 1024-pixel
				// screen gives 794.
				var nameWidth = width - 90 - 140;
				var statusWidth = 90; //concession to space
				var durationWidth = 140; //concession to space
				//20 being the height of the header, scroll view will resize correctly as it is a child element
				var layoutTop = 20;
				
				WriteHeader(nameWidth, statusWidth, durationWidth, layoutTop);
				_testsScrollPosition = GUILayout.BeginScrollView(_testsScrollPosition, false, true);
				// Sorting is reapplied to the full input on every GUI event, so new tests and
				// changed outcomes appear in their sorted place at once.
				foreach(var test in _tableSorting.SortFunction(testInstances))
				{
					WriteTestStatusRow(nameWidth, statusWidth, test, _selectedTestRow);
				}
				GUILayout.EndScrollView();
				// This is the scroll view's outer rect in area coordinates. The area starts at the
				// screen origin, so it compares directly with mouse positions.
				if(Event.current.type == EventType.Repaint)
				{
					_testListRect = GUILayoutUtility.GetLastRect();
				}
				
				GUILayout.FlexibleSpace();
				GUILayout.Space(10); //separator for statuses and output
				
				// The applied selection is drawn rather than the pending one, so a click changes
				// this panel only from the next Layout pass onward.
				WriteCapturedTestOutput(_selectedTestRow);
			}
			GUILayout.EndArea();
		}
		
		private Vector2 _testsScrollPosition, _outputScrollPostion;
		
		private Rect _testListRect;
		private TestInstance _selectedTestRow;
		/// <summary>
		/// Holds the row hit by the latest click until Render's Layout branch copies it into
		/// _selectedTestRow.
		/// </summary>
		private TestInstance _rowForNextLayoutPass;
		
		private readonly SortStorage _tableSorting;
		private readonly Texture2D _infoIcon;
		private readonly Texture2D _warnIcon;
		private readonly Texture2D _errorIcon;
		
		private Rect _nameHeaderRect, _statusHeaderRect, _durationHeaderRect;
	}
}

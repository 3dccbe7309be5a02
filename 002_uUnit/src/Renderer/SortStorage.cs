/*
 * Keeps the test table's sort state and turns it into a reordering function and header drawing.
 * State changes only by assigning LastSortColumn. That assignment advances the order for a
 * repeated column, or restarts at ascending for a new one, then rebuilds SortFunction for that
 * pair. The renderer applies SortFunction to the test list on each GUI pass and calls
 * WriteHeaderWithSort for each column, which reads the same state to pick an arrow icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace uUnit.Renderer
{
	internal class SortStorage
	{
		private readonly Texture2D _UpIcon;
		private readonly Texture2D _DownIcon;
		private SortColumn _lastSortColumn;
		
		public SortStorage()
		{
			// The setter runs here just as for a click, but the next line replaces the function it
			// built, so the first list keeps its incoming order.
			LastSortColumn = SortColumn.Name;
			SortFunction = x => x;
			
			_UpIcon = new Texture2D(5, 5, TextureFormat.ARGB32, false);
			_UpIcon.LoadImage(LoadImageFromResources("uUnit.Images.Sort_up.png"));
			_DownIcon = new Texture2D(5, 5, TextureFormat.ARGB32, false);
			_DownIcon.LoadImage(LoadImageFromResources("uUnit.Images.Sort_down.png"));
		}
		
		/// <summary>
		/// Reads the embedded PNG fully into memory for Texture2D.LoadImage, which replaces the
		/// placeholder 5x5 size with the decoded image size.
		/// </summary>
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
		
		public SortOrder LastSortOrder { get; private set; }
		public SortColumn LastSortColumn
		{
			get
			{
				return _lastSortColumn;
			}
			// Each assignment stands for one header click. The same column cycles NoSort,
			// Ascending, Descending and back to NoSort. For example, three clicks on Duration give
			// shortest first, then longest first, then unsorted. A different column always starts
			// at Ascending.
			set
			{
				if(_lastSortColumn == value)
				{
					LastSortOrder = GetNextSortOrder(LastSortOrder);
					SetSortFunction(value, LastSortOrder);
				}
				else
				{
					// Resetting to NoSort first makes GetNextSortOrder yield Ascending, whatever
					// order the previous column had.
					LastSortOrder = SortOrder.NoSort;
					LastSortOrder = GetNextSortOrder(LastSortOrder);
					SetSortFunction(value, LastSortOrder);
					
					_lastSortColumn = value;
				}
			}
		}
		
		/// <summary>
		/// The sequence returned is deferred: OrderBy sorts only when the caller enumerates it, and
		/// it keeps ties in input order.
		/// </summary>
		public Func<IEnumerable<TestInstance>, IEnumerable<TestInstance>> SortFunction { get; private set; }
		private void SetSortFunction(SortColumn column, SortOrder order)
		{
			if(order == SortOrder.NoSort)
			{
				SortFunction = x => x;
				return;
			}
			
			switch(column)
			{
				case SortColumn.Name:
				{
					SetNameSort(order);
					break;
				}
				case SortColumn.Result:
				{
					SetResultSort(order);
					break;
				}
				case SortColumn.Duration:
				{
					SetDurationSort(order);
					break;
				}
			}
		}
		private void SetNameSort(SortOrder order)
		{
			if(order == SortOrder.Ascending)
			{
				SortFunction = x => x.OrderBy(y => y.MethodName);
			}
			else
			{
				SortFunction = x => x.OrderByDescending(y => y.MethodName);
			}
		}
		private void SetResultSort(SortOrder order)
		{
			if(order == SortOrder.Ascending)
			{
				SortFunction = x => x.OrderBy(y => y.InstanceOutcome);
			}
			else
			{
				SortFunction = x => x.OrderByDescending(y => y.InstanceOutcome);
			}
		}
		private void SetDurationSort(SortOrder order)
		{
			if(order == SortOrder.Ascending)
			{
				SortFunction = x => x.OrderBy(y => y.Duration);
			}
			else
			{
				SortFunction = x => x.OrderByDescending(y => y.Duration);
			}
		}
		
		/// <summary>
		/// Any value outside the three known orders falls back to NoSort.
		/// </summary>
		private static SortOrder GetNextSortOrder(SortOrder lastSortOrder)
		{
			switch(lastSortOrder)
			{
				case SortOrder.NoSort:
				{
					return SortOrder.Ascending;
				}
				case SortOrder.Ascending:
				{
					return SortOrder.Descending;
				}
				case SortOrder.Descending:
				{
					return SortOrder.NoSort;
				}
				default:
				{
					return SortOrder.NoSort;
				}
			}
		}
		
		/// <summary>
		/// The 10 pixels of space in the unsorted cases match the 10-pixel arrow of the sorted
		/// cases, so the label's room stays the same as arrows come and go.
		/// </summary>
		public void WriteHeaderWithSort(string header, SortColumn headerType, int drawWidth)
		{
			if(headerType != LastSortColumn)
			{
				GUILayout.BeginHorizontal(GUILayout.Width(drawWidth));
				GUILayout.Label(header);
				GUILayout.Space(10);
				GUILayout.EndHorizontal();
			}
			else
			{
				GUILayout.BeginHorizontal(GUILayout.Width(drawWidth));
				switch(LastSortOrder)
				{
					case SortOrder.NoSort:
					{
						GUILayout.Label(header);
						GUILayout.Space(10);
						break;
					}
					case SortOrder.Ascending:
					{
						GUILayout.Label(header, GUILayout.ExpandWidth(false));
						GUILayout.Label(_UpIcon, GUILayout.Width(10));
						break;
					}
					case SortOrder.Descending:
					{
						GUILayout.Label(header, GUILayout.ExpandWidth(false));
						GUILayout.Label(_DownIcon, GUILayout.Width(10));
						break;
					}
					default:
					{
						GUILayout.Label(header);
						GUILayout.Space(10);
						break;
					}
				}
				GUILayout.EndHorizontal();
			}
		}
	}
}

/*
 * Vertically scrolling container whose private grid child is handed to callers as an IGridLayout.
 * Callers set the grid's parameters and item template, then call setup, which builds the items,
 * lays them out and records the total content height. setContentPosition turns a 0..1 fraction
 * into a vertical offset, using how far that height exceeds the window height. The mouse wheel and
 * resetContent both drive that same fraction.
 */
using System.Collections.Generic;
using AppGlobals;
using UnityEngine;

using ni.ui;
using ni.utils.str;

namespace ni.game.based.ui
{
	public class NISlideArea : DisplayObject
	{
		/// <summary>
		/// Fraction of the whole scroll range moved per wheel unit, so ten units span top to bottom
		/// whatever the content height.
		/// </summary>
		private const float WHEEL_STEP = 0.1f;

		public NISlideArea()
			: base()
		{
		}

		protected override void onCreated()
		{
			base.onCreated();

			myContent = createObject<GridContent>();
			myContent.name = "Content";
			addChild(myContent, Vector3.zero, true);

			setOnMouseWheelDelegate(delegate(float wheel)
			{
				// A positive wheel value lowers the fraction, moving toward the top;
				// setContentPosition clamps, so overshoot stops at either end.
				setContentPosition(myContentPosition - wheel * WHEEL_STEP);
			});
		}

		public IGridLayout getContentContainer()
		{
			return myContent;
		}

		public void resetContent()
		{
			myContent.clear();
			setContentPosition(0f);
		}

		public void setContentPosition(float position)
		{
			myContentPosition = Mathf.Clamp01(position);
			// Content shorter than the window gives a range of 0, so it stays put. Example:
			// content 500, window 200 gives 300, and position 0.5 puts the content at Y 150.
			float scroll = Mathf.Max(0f, myContent.getContentHeight() - getWindowHeight());
			Vector3 local = myContent.transform.localPosition;
			myContent.transform.localPosition = new Vector3(local.x, scroll * myContentPosition, local.z);
			// The Unity transform and the TransformDataComponent get the same Y, so the two stay
			// in step.
			myContent.TransformDataComponent.PositionY = scroll * myContentPosition;
		}

		private GridContent myContent;
		private float myContentPosition = 0f;

		/// <summary>
		/// Lays items out left to right in rows, each new row further down at a more negative Y.
		/// </summary>
		private class GridContent : DisplayObject, IGridLayout
		{
			private readonly List<UIWindowBaseObject> myItems = new List<UIWindowBaseObject>();
			private uint myColumns = 1;
			private uint myRows = 0;
			private float myColumnGap;
			private float myRowGap;
			private string myItemTemplate = string.Empty;
			private float myContentHeight;

			/// <summary>
			/// These values take effect only on the next setup call.
			/// </summary>
			public void setParameters(uint columns, uint rows, float columnGap, float rowGap)
			{
				myColumns = columns;
				myRows = rows;
				myColumnGap = columnGap;
				myRowGap = rowGap;
			}

			public string getGridItemTemplate()
			{
				return myItemTemplate;
			}

			public void setGridItemTemplate(string templatePath)
			{
				myItemTemplate = templatePath;
			}

			public void setup(uint count, OnProvideViewDelegate onProvideView)
			{
				clear();

				uint columns = myColumns;
				if (columns == 0)
				{
					// With no column count, it is derived from rows: 10 items over 3 rows gives
					// (10 + 2) / 3 = 4 columns. With rows 0 too, every item goes in one row.
					columns = myRows == 0 ? count : (count + myRows - 1) / myRows;
				}
				if (columns == 0)
				{
					// Zero items leave columns at 0; forcing 1 keeps the modulo below from
					// dividing by zero.
					columns = 1;
				}

				for (int i = 0; i < count; i++)
				{
					UIWindowBaseObject item = Globals.Windows.createAsControl<UIWindowBaseObject>(myItemTemplate);
					item.loadFromFile(Str.create(myItemTemplate));
					myItems.Add(item);

					if (onProvideView != null)
					{
						// Each item is already in myItems when the callback gets its index, but it
						// is placed only after all items exist.
						onProvideView(i, item);
					}
				}

				float y = 0f;
				float rowHeight = 0f;
				float x = 0f;
				for (int i = 0; i < myItems.Count; i++)
				{
					// Moving to a new row steps down by the tallest item of the previous row plus
					// the row gap.
					if (i % columns == 0 && i > 0)
					{
						y -= rowHeight + myRowGap;
						rowHeight = 0f;
						x = 0f;
					}
					UIWindowBaseObject item = myItems[i];
					// Positions are item centres, offset by half the size so each item's top-left
					// corner sits at the running x and y.
					addChild(item, new Vector3(x + item.getWindowSize().x / 2f, y - item.getWindowSize().y / 2f, 0f), true);
					x += item.getWindowSize().x + myColumnGap;
					rowHeight = Mathf.Max(rowHeight, item.getWindowSize().y);
				}
				// Example: two rows of height 50 with gap 10 end with y = -60, giving 50 + 60 =
				// 110.
				myContentHeight = myItems.Count > 0 ? rowHeight - y : 0f;
			}

			public IWindowControl getVisibleItemView(int index)
			{
				// Out-of-range and inactive items both give null.
				if (index < 0 || index >= myItems.Count || !myItems[index].isActive())
				{
					return null;
				}
				return myItems[index];
			}

			public float getContentHeight()
			{
				return myContentHeight;
			}

			/// <summary>
			/// setup calls this first, so each setup replaces the previous items rather than adding
			/// to them.
			/// </summary>
			public void clear()
			{
				for (int i = 0; i < myItems.Count; i++)
				{
					myItems[i].destroy();
				}
				myItems.Clear();
				myContentHeight = 0f;
			}
		}
	}
}

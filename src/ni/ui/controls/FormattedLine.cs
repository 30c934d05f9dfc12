/*
 * Lays out one line of icons and text pieces from left to right inside this container. addIcon and
 * addText take containers from this line's stacks of reusable objects, or create new ones, and add
 * them as children. clear moves every child into a single hidden cache object shared by all lines
 * and pushes the icon and text containers back on the stacks for reuse. The layout delegate from
 * the constructor places the first child at this container's left centre and each following child
 * to the right of the one before it, using 0.08 as the spacing argument.
 */
using System.Collections.Generic;

using UnityEngine;

using ni.utils.str;
using ni.utils.calc;
using ni.game.based;
using ni.animation.mesh;
using ni.game.logic;
using ni.game.based.text;

using AppGlobals;

namespace ni.ui.controls
{
	public class FormattedLine : NIContainer
	{
		private static BaseObject cacheHolder = null;
		/// <summary>
		/// Created on first use and kept in a static field; it is registered with the root object
		/// when one exists, and deactivated so parked children stay hidden.
		/// </summary>
		private static BaseObject getCache()
		{
			if(cacheHolder == null)
			{
				cacheHolder = BaseObject.createObject<BaseObject>();
				cacheHolder.name = "FormattedLine.cache";

				if(Globals.GetRootObject() != null)
					Globals.RegisterObject(cacheHolder);
				cacheHolder.setActive(false);
			}

			return cacheHolder;
		}

		private bool myHorizontal;
		public bool Horizontal { get { return myHorizontal; } set { myHorizontal = value; } }

		private Stack<NIIconContainer> myIcons = new Stack<NIIconContainer>();
		private Stack<NITextContainer> myTexts = new Stack<NITextContainer>();

		public FormattedLine()
		{
			addLayoutDelegate(() => {
				LinkedList<BaseObject> children = getChildren();

				BaseObject lastChild = null;

				foreach(BaseObject btx in children)
				{
					if(lastChild == null)
					{
						Anchor.AlignLeftCenter(btx.getAlignmentHolder(), getAlignmentHolder(), false, 0.08f, 0, Anchor.LEFT);
					}
					else
					{
						Anchor.AlignRightCenter(btx.getAlignmentHolder(), lastChild.getAlignmentHolder(), false, 0.08f, 0, Anchor.LEFT);
					}
					lastChild = btx;
				}
			});
		}

		private NIIconContainer getNIIconContainer()
		{
			if(myIcons.Count == 0)
			{
				return BaseObject.createObject<NIIconContainer>();
			}
			else
			{
				NIIconContainer returnValue = myIcons.Pop();
				returnValue.transform.localScale = Vector3.one;
				// A pooled container is still parented to the cache and must be detached before it
				// joins a line.
				getCache().removeChild(returnValue);
				return returnValue;
			}
		}

		private NITextContainer getNITextContainer()
		{
			if(myTexts.Count == 0)
			{
				return BaseObject.createObject<NITextContainer>();
			}
			else
			{
				NITextContainer returnValue = myTexts.Pop();
				returnValue.transform.localScale = Vector3.one;
				getCache().removeChild(returnValue);
				return returnValue;
			}
		}


		public void addIcon(CalcVarBase resVar)
		{
			addIcon(LogicHelper.getIconName(resVar.getName()));
		}


		public void addIcon(Str iconName)
		{
			NIIconContainer iconContainer = getNIIconContainer();
			iconContainer.transform.localScale = Vector3.one;
			iconContainer.TransformDataComponent.SetScale(1, 1);
			iconContainer.setCalcVars(this);
			MeshAnimatorImpl anim = iconContainer.allocIcon(iconName);
			iconContainer.setActive(true);
			iconContainer.drawGizmos(UnityEngine.Color.green);

			anim.setSequence(anim.getDefaultSequence(), false);
			anim.transform.localScale = Vector3.one;

			Bounds aabb = anim.getAABB();
			// Scales the icon so its larger side becomes 0.36: bounds 0.72 wide and 0.36 tall give
			// min(0.5, 1.0) = 0.5, so the icon ends up 0.36 by 0.18.
			float scale = Mathf.Min(0.36F / (aabb.max.x - aabb.min.x), 0.36F / (aabb.max.y - aabb.min.y));
			anim.transform.localScale = new Vector3(scale, scale, 1);
			anim.transform.localRotation = Quaternion.identity;
			anim.TransformDataComponent.SetScale(1, 1);
			anim.TransformDataComponent.SetZRotation(0);
			anim.TransformDataComponent.SetYRotation(0);
			anim.recalculateBounds();
			anim.stop();

			iconContainer.applyAlignment();

			addChild(iconContainer, Vector3.zero, false);
		}

		public void addText(string text, Str fontStyle)
		{
			NITextContainer textContainer = getNITextContainer();
			textContainer.setActive(true);
			textContainer.name = "textContainer";
			// Same 0.36 size as the icons, so text and icons share a height step.
			textContainer.HeightStep = 0.36F;
			textContainer.drawGizmos(UnityEngine.Color.magenta);
			TextObjectTMP textObj = textContainer.Text;
			textObj.setFontStyle(fontStyle);
			textObj.setTextAsIs(text);
			textObj.drawGizmos(UnityEngine.Color.red);
			textContainer.initSize();

			addChild(textContainer, Vector3.zero, false);
		}

		/// <summary>
		/// Works in two passes: first it collects reusable containers, then it moves every child,
		/// reusable or not, to the cache. The loop reads First each time and relies on removeChild
		/// shrinking the list returned by getChildren.
		/// </summary>
		public void clear()
		{
			LinkedList<BaseObject> children = getChildren();

			foreach(BaseObject child in children)
			{
				NITextContainer textChild = child as NITextContainer;
				if(textChild != null)
				{
					myTexts.Push(textChild);
				}

				NIIconContainer iconChild = child as NIIconContainer;
				if(iconChild != null)
				{
					// Releases the icon before pooling the container; addIcon allocates a new one
					// on reuse.
					iconChild.freeIcon();
					myIcons.Push(iconChild);
				}
			}

			while(children.Count > 0)
			{
				BaseObject firstChild = children.First.Value;
				removeChild(firstChild);
				getCache().addChild(firstChild, Vector3.zero, false);
			}

			// Repacks so the emptied line updates its size.
			repack();
		}
	}
}

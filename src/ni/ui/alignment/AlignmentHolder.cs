/*
 * Records alignment rules between pairs of holders so that either side can remove them later. Each
 * rule is wrapped in a RuleLink, which is stored in the lists of both the owning and the linked
 * holder. Removal takes the link out of both lists and calls removeRule on its CalcRule. Each
 * holder also exposes four CalcVarFloat values named x, y, width and height.
 */
using System.Collections.Generic;
using ni.utils.calc;
using ni.utils.str;

namespace ni.ui.alignment
{
	public class AlignmentHolder
	{
		/// <summary>
		/// Created lazily by getAlignmentLinks, so a holder with no rules allocates no list.
		/// </summary>
		private List<AlignmentHolder.RuleLink> myAlignmentLinks;
		
		private static Str str_x = Str.create("x");
		
		private static Str str_y = Str.create("y");
		
		private static Str str_width = Str.create("width");
		
		private static Str str_height = Str.create("height");
		
		/// <summary>
		/// The same RuleLink object goes into both lists, which lets removal from either side find
		/// it with List.Remove.
		/// </summary>
		public void addAlignmentRule(AlignmentHolder linkedObject, CalcRule rule)
		{
			AlignmentHolder.RuleLink ruleLink = new AlignmentHolder.RuleLink();
			ruleLink.myCalcRule = rule;
			ruleLink.Owner = this;
			ruleLink.Linked = linkedObject;
			this._addAlignmentRule(ruleLink);
			linkedObject._addAlignmentRule(ruleLink);
		}
		
		public void removeAlignmentRules(AlignmentHolder linkedObject)
		{
			List<AlignmentHolder.RuleLink> list = this.getAlignmentLinks();
			for (int i = 0; i < list.Count; i++)
			{
				AlignmentHolder.RuleLink ruleLink = list[i];
				if (ruleLink.Owner == linkedObject || ruleLink.Linked == linkedObject)
				{
					this._removeAlignmentRule(ruleLink);
					linkedObject._removeAlignmentRule(ruleLink);
					ruleLink.myCalcRule.removeRule();
					// The link was just removed from this list, so the next entry moved into slot
					// i; stepping back makes the loop visit it.
					i--;
				}
			}
		}
		
		/// <summary>
		/// Removes the link from both endpoint lists, whichever endpoint this holder is, then calls
		/// removeRule on the CalcRule.
		/// </summary>
		public void removeAlignmentRule(CalcRule rule)
		{
			List<AlignmentHolder.RuleLink> list = this.getAlignmentLinks();
			for (int i = 0; i < list.Count; i++)
			{
				AlignmentHolder.RuleLink ruleLink = list[i];
				if (ruleLink.myCalcRule == rule)
				{
					ruleLink.Owner._removeAlignmentRule(ruleLink);
					ruleLink.Linked._removeAlignmentRule(ruleLink);
					ruleLink.myCalcRule.removeRule();
				}
			}
		}
		
		public bool hasAlignmentRule(AlignmentHolder linkedObject)
		{
			List<AlignmentHolder.RuleLink> list = this.getAlignmentLinks();
			for (int i = 0; i < list.Count; i++)
			{
				AlignmentHolder.RuleLink ruleLink = list[i];
				// Both ends are checked because a link in this list may have been added by either
				// holder.
				if (ruleLink.Owner == linkedObject || ruleLink.Linked == linkedObject)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Only the other endpoint's list is changed inside the loop, so the forward loop sees
		/// every entry of this list, which is then cleared in one step.
		/// </summary>
		public void removeAlignmentRules()
		{
			List<AlignmentHolder.RuleLink> list = this.getAlignmentLinks();
			for (int i = 0; i < list.Count; i++)
			{
				AlignmentHolder.RuleLink ruleLink = list[i];
				ruleLink.myCalcRule.removeRule();
				if (ruleLink.Owner == this)
				{
					ruleLink.Linked._removeAlignmentRule(ruleLink);
				}
				else
				{
					ruleLink.Owner._removeAlignmentRule(ruleLink);
				}
			}
			list.Clear();
		}
		
		public CalcVarFloat getWidthCalcVar()
		{
			return this.myCalcVarWidth;
		}
		
		public CalcVarFloat getHeightCalcVar()
		{
			return this.myCalcVarHeight;
		}
		
		public CalcVarFloat getAbsoluteX()
		{
			return this.myCalcVarX;
		}
		
		public CalcVarFloat getAbsoluteY()
		{
			return this.myCalcVarY;
		}
		
		private List<AlignmentHolder.RuleLink> getAlignmentLinks()
		{
			if (this.myAlignmentLinks == null)
			{
				this.myAlignmentLinks = new List<AlignmentHolder.RuleLink>();
			}
			return this.myAlignmentLinks;
		}
		
		private void _addAlignmentRule(AlignmentHolder.RuleLink link)
		{
			List<AlignmentHolder.RuleLink> list = this.getAlignmentLinks();
			list.Add(link);
		}
		
		private void _removeAlignmentRule(AlignmentHolder.RuleLink link)
		{
			List<AlignmentHolder.RuleLink> list = this.getAlignmentLinks();
			list.Remove(link);
		}
		
		private ni.utils.calc.CalcVarFloat myCalcVarX = new ni.utils.calc.CalcVarFloat(AlignmentHolder.str_x, 0f, 0f, string.Empty);
		private ni.utils.calc.CalcVarFloat myCalcVarY = new ni.utils.calc.CalcVarFloat(AlignmentHolder.str_y, 0f, 0f, string.Empty);
		private ni.utils.calc.CalcVarFloat myCalcVarHeight = new ni.utils.calc.CalcVarFloat(AlignmentHolder.str_height, 0f, 0f, string.Empty);
		private ni.utils.calc.CalcVarFloat myCalcVarWidth = new ni.utils.calc.CalcVarFloat(AlignmentHolder.str_width, 0f, 0f, string.Empty);
		private class RuleLink
		{
			public AlignmentHolder Owner;
			public AlignmentHolder Linked;
			public CalcRule myCalcRule;
		}
	}
}

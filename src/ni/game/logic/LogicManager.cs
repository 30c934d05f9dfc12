/*
 * Holds named calculation variables, indexed both by name and by tag, and builds CalcRules over
 * them. Adding a name that already exists returns the existing variable and ignores the new value,
 * range and tag. getVariable and the value getters throw VariableNotFoundException for unknown
 * names, while tryGetVariable returns null. Rules are built and returned but not stored here, and
 * they fall back to a shared stub target when none is named.
 */
using System;
using System.Collections.Generic;
using ni.utils.math;
using ni.serialization;
using ni.utils.str;
using ni.utils.calc;
using EditorFactories;

namespace ni.game.logic
{
	public class LogicManager
	{
		/// <summary>
		/// Carries the missing name so handlers can report which variable was absent.
		/// </summary>
		public class VariableNotFoundException : ModuleConfigException
		{
			public Str myVarName;
			public VariableNotFoundException(Str varName)
			:
				base("Variable not found: " + varName.String)
			{
				myVarName = varName;
			}
		}

		/// <summary>
		/// A single shared instance, returned by getVariables(tag) for every unknown tag.
		/// </summary>
		static List<CalcVarBase> emptyVariables = new List<CalcVarBase>();
		static readonly Str stub = Str.create("stub");

		private Dictionary<Str, CalcVarBase> myVariables = new Dictionary<Str, CalcVarBase>();
		private Dictionary<Str, Dictionary<Str, CalcVarBase>> myVariablesByTags = new Dictionary<Str, Dictionary<Str, CalcVarBase>>();
		/// <summary>
		/// The target for rules built without a target name.
		/// </summary>
		private CalcVarBase myStubVar = new CalcVarInt(stub, 0, 0, string.Empty);

		public LogicManager()
		{
		}

		private void addVariableByTag(Str tag, CalcVarBase calcVar)
		{
			Dictionary<Str, CalcVarBase> var; 
			if (myVariablesByTags.ContainsKey(tag))
			{
				var = myVariablesByTags[tag];
			}
			else
			{
				var = new Dictionary<Str, CalcVarBase>();
				myVariablesByTags.Add(tag, var);
			}

			// Dictionary.Add throws on a duplicate name within a tag. The add methods only reach
			// this for names not yet in myVariables, so that does not happen.
			var.Add(calcVar.getName(), calcVar);
		}

		public CalcVarBase addVariableInt(Str name, Str tag, int value, string range = "")
		{
			CalcVarBase result;
			// If the name exists, that variable is returned as it is, even if it is a float
			// variable and this call asked for an int.
			myVariables.TryGetValue(name, out result);
			if (result == null)
			{
				// The same value is passed for both value arguments.
				result = new CalcVarInt(name, value, value, range);
				myVariables.Add(name, result);
				addVariableByTag(tag, result);
			}
			return result;
		}

		public CalcVarBase addVariableFloat(Str name, Str tag, float value, string range = "")
		{
			CalcVarBase result;
			myVariables.TryGetValue(name, out result);
			if (result == null)
			{
				result = new CalcVarFloat(name, value, value, range);
				myVariables.Add(name, result);
				addVariableByTag(tag, result);
			}
			return result;
		}

		public void setVariableValue(Str name, int value)
		{
			// The dictionary indexer throws KeyNotFoundException for unknown names, not
			// VariableNotFoundException.
			myVariables[name].setValue(value);
		}

		public void setVariableValue(Str name, float value)
		{
			myVariables[name].setValue(value);
		}

		public IComparable getVariableDefaultValue(Str name)
		{
			return getVariable(name).getDefaultValue();
		}

		public IComparable getVariableValue(Str name)
		{
			return getVariable(name).getValue();
		}

		public CalcVarBase tryGetVariable(Str name)
		{
			CalcVarBase result = null;
			myVariables.TryGetValue(name, out result);
			return result;
		}

		public CalcVarBase getVariable(Str name)
		{
			if (!myVariables.ContainsKey(name))
				throw new VariableNotFoundException(name);
			return myVariables[name];
		}

		public List<CalcVarBase> getVariables()
		{
			// Returns a copy, so changes to the returned list do not touch the registry.
			List<CalcVarBase> result = new List<CalcVarBase>(myVariables.Values);
			return result;
		}

		public List<CalcVarBase> getVariables(Str tag)
		{
			Dictionary<Str, CalcVarBase> result = null;
			myVariablesByTags.TryGetValue(tag, out result);
			if (result != null)
				return new List<CalcVarBase>(result.Values);
			return emptyVariables;
		}

		/// <summary>
		/// Every source name and any target name must already exist, or getVariable throws before
		/// the rule is complete.
		/// </summary>
		public CalcRule addRule(Str name, Str[] srcVars, Str targetVarName = null)
		{
			CalcVarBase targetVar = myStubVar;
			if (targetVarName != null)
				targetVar = getVariable(targetVarName);

			var rule = new CalcRule(name, targetVar);
			for (int i = 0; i < srcVars.Length; ++i)
			{
				Str srcVarName = srcVars[i];
				rule.addSourceValue(getVariable(srcVarName), true);
			}
			return rule;
		}
		
		public CalcRule addRule(Str name, CalcVarBase[] srcVars, Str targetVarName = null)
		{
			CalcVarBase targetVar = myStubVar;
			if (targetVarName != null)
				targetVar = getVariable(targetVarName);
			
			var rule = new CalcRule(name, targetVar);
			for (int i = 0; i < srcVars.Length; ++i)
			{
				rule.addSourceValue(srcVars[i], true);
			}
			return rule;
		}

		/// <summary>
		/// Uses targetVar as given, with no stub fallback.
		/// </summary>
		public CalcRule addRule(Str name, CalcVarBase[] srcVars, CalcVarBase targetVar)
		{			
			var rule = new CalcRule(name, targetVar);
			for (int i = 0; i < srcVars.Length; ++i)
			{
				rule.addSourceValue(srcVars[i], true);
			}
			return rule;
		}
	}
}

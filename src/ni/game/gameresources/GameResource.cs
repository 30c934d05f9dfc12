/*
 * Defines a game resource from JSON. It registers the resource's numeric variable with the global
 * logic registry, plus an int counter that sums every increase of that variable. serialize writes
 * nothing, so only loading matters. Every resource except the one named "workers" gets a listener
 * that feeds the counter.
 */
using ni.utils.str;
using ni.utils.calc;
using ni.serialization;
using ni.utils.math;
using AppGlobals;

namespace ni.game.gameresources
{

    public class GameResource : ISerializable
    {
        Str myName;
        Str myIcon;
        CalcVarBase myCalcVar;
		CalcVarBase myCalcVarIncremented;

		public GameResource() {}

		public void serialize(JsonSerializer serializer)
		{
		}

		public void unSerialize(JsonSerializer serializer)
		{
            myName = serializer.getStr("name");
            myIcon = serializer.getStr("icon");
			Str type = serializer.getStr("type");
			string range = serializer.getString("range", string.Empty);
            var calcVarRegistry = Globals.MainLogic;
            Str calcVarTag = serializer.getStr("tag");
			// Any type other than "float", including a missing one, registers an int variable.
			if(type == Str.create("float"))
			{
				myCalcVar = calcVarRegistry.addVariableFloat(myName, calcVarTag, serializer.getFloat("default", 0f), range);
			}
			else
			{
				myCalcVar = calcVarRegistry.addVariableInt(myName, calcVarTag, serializer.getInt("default", 0), range);
			}

			// For example, a resource named "wood" gets the counter
			// "global.wood.incremented.counter", tagged clearAfterLevelLoading and starting at 0.
			myCalcVarIncremented = Globals.MainLogic.addVariableInt(Str.create("global." + myCalcVar.getName().String + ".incremented.counter"), Str.create("clearAfterLevelLoading"), 0, string.Empty);

			if(myCalcVar.getName() != Str.create("workers"))
			{
				myCalcVar.addValueListener(new CalcVarBase.SetValueListener(setValueListener));
			}
		}

		/// <summary>
		/// Only rises are counted. For example, 10→14 adds 4 to the counter, while 14→9 adds
		/// nothing.
		/// </summary>
		public void setValueListener(CalcVarBase calcVar, System.IComparable oldValue, System.IComparable newValue)
		{
			float oldVal = TypeConvert.asFloat(oldValue);
			float newVal = TypeConvert.asFloat(newValue);

			float delta = newVal - oldVal;
			if(delta > 0)
			{
				myCalcVarIncremented.inc(delta);
			}
		}

		public Str getName()
		{
            return myName;
		}

		/// <summary>
		/// Falls back to the resource name when no icon was given.
		/// </summary>
		public Str getIcon()
		{
			if (!string.IsNullOrEmpty(myIcon.String))
			{
				return myIcon;
			}

			return myName;
		}

		public CalcVarBase getValue()
		{
			return myCalcVar;
		}

	}
} // ~ namespace ni.game.gameresources

/*
 * A scope for calc variables and for operations grouped by action tag, loaded from a JSON vars
 * array. Entries with action newvar create variables. Any other action names a tag, and the entry
 * becomes a Set or Increment operation whose value expression is built from its fields. commit and
 * rollback run a tag's operations in load order. Lookup of a variable goes from this context to
 * the parent, then to the main logic. A test facade instead falls back to private copies taken
 * from the context it wraps, so it can run operations without touching those variables.
 */
using System;
using System.Collections.Generic;
using ni.utils.debug;
using ni.utils.math;
using ni.utils.str;
using ni.serialization;
using AppGlobals;

namespace ni.utils.calc.context
{
    /// <summary>
    /// Контекст в котором выполняются переменные и операции
    /// </summary>
    public class CalcVarsContext : ICalcVarContext, ISerializable
    {
        /// <summary>
        /// The shared name for the scratch variables that hold intermediate expression results.
        /// Each node still gets its own CalcVarFloat instance.
        /// </summary>
        private static readonly Str strTemp = Str.create("temp");

        Dictionary<Str, CalcVarBase> myVars = new Dictionary<Str, CalcVarBase>();
        Dictionary<Str, List<CalcVarOperation>> myOperations = new Dictionary<Str, List<CalcVarOperation>>();

        private ICalcVarContext myParentContext;
        private JsonSerializer myJsonSerializer;
        /// <summary>
        /// Set only by createTestFacade, together with myInternalContext.
        /// </summary>
        private bool myIsTestFacade;
        private ICalcVarContext myInternalContext;    // Контекст на который накладывается тестовый фасад и выполняются тесты

        public CalcVarsContext(ICalcVarContext parentContext = null, bool isTestFacade = false)
        {
            myParentContext = parentContext;
            myIsTestFacade = isTestFacade;
        }

        public ICalcVarContext getParentContext()
        {
            return myParentContext;
        }

        /// <summary>
        /// Builds a facade by re-reading the serializer this context was loaded from, so
        /// unSerialize must have run first. The facade's operations bind to copies of any variables
        /// it cannot find itself or through parentContext.
        /// </summary>
        public ICalcVarContext createTestFacade(ICalcVarContext parentContext)
        {
            CalcVarsContext tempContext = new CalcVarsContext(parentContext, true);
            tempContext.myInternalContext = this;
            tempContext.unSerialize(this.myJsonSerializer);
            return tempContext;
        }

        public void addVariable(CalcVarBase calcVar)
        {
            // Dictionary.Add throws ArgumentException for a name already in this context. Names in
            // the parent are not checked.
            myVars.Add(calcVar.getName(), calcVar);
        }

        public void commit(Str actionTag)
        {
            if (myOperations.ContainsKey(actionTag))
            {
                List<CalcVarOperation> operations = myOperations[actionTag];
                foreach (CalcVarOperation calcVarOperation in operations)
                {
                    calcVarOperation.commit();
                }
            }
        }

        public void rollback(Str actionTag)
        {
            if (myOperations.ContainsKey(actionTag))
            {
                List<CalcVarOperation> operations = myOperations[actionTag];
                // Rollback walks the same forward order as commit, and Set operations have no
                // rollback.
                foreach (CalcVarOperation calcVarOperation in operations)
                {
                    calcVarOperation.rollback();
                }
            }
        }

        public List<CalcVarOperation> getOperations(Str actionTag)
        {
            if (myOperations.ContainsKey(actionTag))
            {
                return myOperations[actionTag];
            }

            // For an unknown tag this returns a fresh list that is not stored, so adding to it
            // registers nothing.
            return new List<CalcVarOperation>();
        }

        public CalcVarBase getVariable(Str name)
        {
            CalcVarBase var;
            myVars.TryGetValue(name, out var);
            if (var == null && myParentContext != null)
            {
                var = myParentContext.getVariable(name);
            }
            if (var == null)
            {
                // The first lookup copies the wrapped context's value and default into a new
                // CalcVarFloat cached here, so later lookups and commits act on the copy. The
                // wrapped context must know the name.
                if (myIsTestFacade)
                {
                    var = myInternalContext.getVariable(name);
                    var = new CalcVarFloat(name, TypeConvert.asFloat(var.getValue()), TypeConvert.asFloat(var.getDefaultValue()));
                    myVars.Add(name, var);
                }
                else
                {
                    // Outside a facade, a name not found here or in the parent chain is looked up
                    // in Globals.MainLogic.
                    var = Globals.MainLogic.tryGetVariable(name);
                }
            }

            return var;
        }

        private void unSerialize(Str tag, JsonSerializer child)
        {
            // The literal value is parsed into a scratch variable and wrapped in an assignment,
            // which is the seed every later stage builds on.
            CalcVarBase var = CalcVarBase.createFromStringValue(strTemp, child.getString("value"));
            Expression rvalue = new AssignmentExpression(new CalcVarFloat(strTemp), new VariableExpression(var));

            // Each stage wraps the previous expression, in a fixed order: times linkMul, times
            // tempMul, plus tempAdd, clamp at zero, cap at max. For example, value 10, a linkMul
            // variable of 2, a tempAdd variable of 5 and max 20 give 10, then 20, then 25, capped
            // to 20. Named variables are resolved now, but their values are read when the
            // operation commits.
            Str linkMul = child.getStr(nameof(linkMul));
            if (!string.IsNullOrEmpty(linkMul.String))
            {
                CalcVarBase linkVar = this.getVariable(linkMul);
                rvalue = new MulExpression(new CalcVarFloat(strTemp), rvalue, new VariableExpression(linkVar));
            }

            Str tempMul = child.getStr("tempMul");
            if (!string.IsNullOrEmpty(tempMul.String))
            {
                rvalue = new MulExpression(new CalcVarFloat(strTemp), rvalue, new VariableExpression(this.getVariable(tempMul)));
            }

            Str tempAdd = child.getStr("tempAdd");
            if (!string.IsNullOrEmpty(tempAdd.String))
            {
                rvalue = new AddExpression(new CalcVarFloat(strTemp), rvalue, new VariableExpression(this.getVariable(tempAdd)));
            }

            var guard = child.getString("guard");
            if (!string.IsNullOrEmpty(guard) && guard == "not_negative")
            {
                rvalue = new GuardNotNegativeExpression(new CalcVarFloat(strTemp), rvalue);
            }

            // max is a literal fixed at load time, unlike the variable-based stages above.
            if (child.hasKey("max"))
            {
                rvalue = new GuardMaxValueExpression(new CalcVarFloat(strTemp),
                    rvalue,
                    new VariableExpression(new CalcVarFloat(strTemp, child.getFloat("max"))));
            }

            List<CalcVarOperation> operations;

            // The tag's list is created even when op below is neither set nor add, so such an
            // entry registers the tag with no operation.
            if (myOperations.ContainsKey(tag))
            {
                operations = myOperations[tag];
            }
            else
            {
                operations = new List<CalcVarOperation>();
                myOperations.Add(tag, operations);
            }

            // The JSON op add maps to Increment. The target var is resolved now through
            // getVariable, with its full fallback chain.
            string op = child.getString("op");
            if (op == "set")
            {
                operations.Add(new CalcVarOperation.Set(this.getVariable(child.getStr("var")), rvalue));
            }
            else if (op == "add")
            {
                operations.Add(new CalcVarOperation.Increment(this.getVariable(child.getStr("var")), rvalue));
            }
        }

        public void unSerialize(JsonSerializer serializer)
        {
            // Kept so that createTestFacade can re-read it.
            myJsonSerializer = serializer;

            JsonSerializer.Array children = serializer.getArray("vars");
            if (children != null)
            {
                for (int i = 0; i < children.size(); i++)
                {
                    JsonSerializer child = children.getItem(i);
                    // Entries are handled in array order. A newvar entry must come before any
                    // entry that refers to it by name, unless the name resolves elsewhere.
                    if (child.getString("action") == "newvar")
                    {
                        this.addVariable(CalcVarBase.createFromStringValue(child.getStr("var"), child.getString("value")));
                    }
                    else
                    {
                        this.unSerialize(child.getStr("action"), child);
                    }
                }
            }
        }

        public void serialize(JsonSerializer serializer)
        {
        }
    }
}

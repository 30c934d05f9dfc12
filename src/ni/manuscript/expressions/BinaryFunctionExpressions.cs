/*
 * Defines the two-operand base for script functions and two simple operators built on it.
 * BinaryFunctionExpression holds two operand variable names. It copies them on clone, writes them
 * as "operand1"/"operand2" and reads them back before the base fields. CompareExpression and
 * ConcatExpression look up both operands and the result variable in the running Manuscript. They
 * write their result into that variable and finish on the first call.
 */
using ni.serialization;

namespace ni.manuscript.expressions {
    /// <summary>
    /// Operand fields hold variable names, not values; subclasses resolve them through
    /// script.getVar at execute time.
    /// </summary>
    public class BinaryFunctionExpression : BaseFunctionExpression {
        protected string myVar1;
        protected string myVar2;
        
        public BinaryFunctionExpression(string command) : base(command) { }

        public override IManuscriptExpression create() {
            return new BinaryFunctionExpression(getCommand());
        }

        public override IManuscriptExpression clone() {
            var res = (BinaryFunctionExpression)base.clone();
            res.myVar1 = myVar1;
            res.myVar2 = myVar2;
            return res;
        }

        /// <summary>
        /// Empty or null operands are left out of the JSON, so unSerialize turns them back into
        /// empty strings rather than null.
        /// </summary>
        public override void serialize(JsonSerializer serializer) {
            base.serialize(serializer);
			if (!string.IsNullOrEmpty(myVar1)) {
				serializer.add("operand1", myVar1);
			}
			if (!string.IsNullOrEmpty(myVar2)) {
				serializer.add("operand2", myVar2);
			}
        }

        public override void unSerialize(JsonSerializer serializer) {
            myVar1 = serializer.getString("operand1", string.Empty);
            myVar2 = serializer.getString("operand2", string.Empty);
            base.unSerialize(serializer);
        }
    }

    /// <summary>
    /// Equality operator registered under the command "==", storing a bool in the result variable.
    /// </summary>
    public class CompareExpression:BinaryFunctionExpression {
        public CompareExpression():base("==") {
        }

        public override IManuscriptExpression create() {
            return new CompareExpression();
        }

        public override bool execute(Manuscript script, float deltaTime) {
            var var1 = script.getVar(myVar1);
            var var2 = script.getVar(myVar2);
            var varResult = script.getVar(myResultVarName);

            // If either operand's raw text is exactly "true" or "false", both are compared as
            // bools. Otherwise both are compared as floats, so "true" against "false" takes the
            // bool branch and yields false.
            if (var1.getValue() == "true" || var2.getValue() == "true" || var1.getValue() == "false" ||
                var2.getValue() == "false") {
                varResult.setValue(var1.getValueAsBool() == var2.getValueAsBool());
                return true;
            }
           
            varResult.setValue(var1.getValueAsFloat() == var2.getValueAsFloat());
            return true;
        }
    }

    public class ConcatExpression:BinaryFunctionExpression {
        public ConcatExpression():base("concat") {
        }

        public override IManuscriptExpression create() {
            return new ConcatExpression();
        }

        public override bool execute(Manuscript script, float deltaTime) {
            var var1 = script.getVar(myVar1);
            var var2 = script.getVar(myVar2);
            var varResult = script.getVar(myResultVarName);
            // Plain string join of the two raw values, e.g. "ab" and "12" give "ab12".
            varResult.setValue(var1.getValue()+var2.getValue());
            return true;
        }
    }
}

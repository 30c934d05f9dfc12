/*
 * Piecewise curve made of Evaluators kept in insertion order. evaluate passes x to the first one
 * whose MaxX is at or above x, and to the last one when x lies beyond every range. Example: pieces
 * ending at 0.3 and 1.0 send x = 0.5 to the second.
 */
using System.Collections.Generic;
using ni.utils.math;
using EditorFactories;
using UnityEngine;

namespace ni.ai.utility.evaluators
{
    public class CompositeEvaluator : Evaluator
    {

        private List<Evaluator> myEvaluators = new  List<Evaluator>();

        public CompositeEvaluator()
            : base()
        {
            
        }

        public void addEvaluator(Evaluator evaluator)
        {
            myEvaluators.Add(evaluator);
        }

        public override float evaluate(float x)
        { 
            int count = myEvaluators.Count;

            // Evaluating an empty composite throws.
            if (count == 0)
            {
                throw new ModuleStateException("No evaluators");
            }

            if(myEvaluators[0].MaxX >= x)
            {
                return myEvaluators[0].evaluate(x);
            }

            for(var i = 1; i < count; i++)
            {
                var evaluator = myEvaluators[i];
                if(x <= evaluator.MaxX)
                {
                    return evaluator.evaluate(x);
                }
            }

            // Beyond every range, x goes to the last evaluator, which clamps it to its own MaxX.
            return myEvaluators[count - 1].evaluate(x);
        }
    }
}

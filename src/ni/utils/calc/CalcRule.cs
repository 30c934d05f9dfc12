using System;
using System.Collections.Generic;
using ni.utils.str;

namespace ni.utils.calc
{
    /// <summary>
    /// Класс вычислительного правила.
    /// Каждое правило высчитывает некоторое значение.
    /// При изменении данных, относящихся к определённому правилу, оно перевычисляется.
    /// Правила могут зависеть друг от друга.
    /// </summary>

    public class CalcRule
    {
        /// <summary>
        /// Делегат функции подсчета значения
        /// </summary>
        public delegate IComparable DelegateCalcFunction();

        /// <summary>
        /// Static and shared by all rules, so every rule gets a distinct name even when two rules
        /// share a base name, e.g. "hp #0" and then "hp #1".
        /// </summary>
        private static int RULE_COUNTER = 0;    // глобальный счётчик для правил
        private Str myName;                    // имя правила
        private CalcVarBase myTargetVar;        // указатель на переменную, в которую следует записать результат вычислений

        public DelegateCalcFunction delegateCalcFunction;

        private List<CalcVarBase> mySourceValues = new List<CalcVarBase>(); // Список исходных значений для каждого правила

        /* Конструктор правила */
        public CalcRule(Str name, CalcVarBase targetVar)
        {
            myName = Str.create(name.String + " #" + RULE_COUNTER++);
            myTargetVar = targetVar;
            // The rule is attached to its target in the constructor, before any source value
            // exists.
            myTargetVar.addRuleAsTarget(this); // сообщяем переменной, что она является целью для данного правила
        }
        /**
         * Функция доступа к имени
         */
        public Str getName()
        {
            return myName;
        }

        public void removeRule()
        {
            myTargetVar.removeRule(this);
            // The field is replaced before the loop, so the loop walks the old list and changes to
            // mySourceValues during notification do not affect it.
            var oldSourceValues = mySourceValues;
            mySourceValues = new List<CalcVarBase>();
            for (int i = 0; i < oldSourceValues.Count; i++)
            {
                CalcVarBase sourceValue = oldSourceValues[i];
                sourceValue.removeRule(this); // сообщаем переменной, что она больше не является источником информации для данного правила
            }
        }

        /*
         * Добавляет исходное значение в систему правил, 
         * после чего при изменении этого исходного значения данное правило будет автоматически перевычислено.
         */

        public void addSourceValue(CalcVarBase sourceValue, bool markToRecalculate = true)
        {
            // Duplicates are not checked. Adding the same variable twice lists it twice, and
            // removeSourceValue drops only the first entry.
            sourceValue.addRule(this); // сообщяем переменной, что она является источником информации для данного правила
            mySourceValues.Add(sourceValue);

            // если флаг установлен, то мы пересчитываемся
            if (markToRecalculate)
            {
                // Pass false when adding several sources in a row, so the rule recalculates once
                // at the end instead of after each one.
                calculate();
            }
        }

        public void removeSourceValue(CalcVarBase sourceValue)
        {
            sourceValue.removeRule(this); // сообщаем переменной, что она больше не является источником информации для данного правила
            mySourceValues.Remove(sourceValue);
        }

        /// <summary>
        /// Returns the live list, not a copy. Changing it skips the notifications made in
        /// addSourceValue and removeSourceValue.
        /// </summary>
        public List<CalcVarBase> getSourceValues()
        {
            return mySourceValues;
        }

        /*
         * Проводит вычисления согласно правилу, если результат вычислений отличается от предыдущего,
         * то он записывается в целевую переменную и изменение распространяется дальше
         */
        public void calculate()
        {
            if (myTargetVar._setValue(calcFunction()))
            {
                myTargetVar.promoteChange();
            }
        }

        public IComparable calcFunction()
        {
            if (this.delegateCalcFunction != null)
            {
                return this.delegateCalcFunction();
            }

            // Without a delegate the rule yields the target's current value, so calculate writes
            // back what is already there.
            return myTargetVar.getValue();
        }

        public override string ToString()
        {
            return "Rule: " + myName;
        }
    }
}

/*
 * Keeps an ordered list of named values, round-tripped through JSON as one key per variable.
 * addVariable replaces any entry with the same name. unSerialize reads node keys by index until
 * none is left and adds each one through addVariable.
 */
using System;
using System.Collections.Generic;
using ni.utils.str;
using ni.serialization;

namespace ni.utils.calc
{
    public class VariablesList : ISerializable
    {
        public delegate void DelegateProcessVariable(Variable variable);

        private List<Variable> myVariablesList = new List<Variable>();

        public VariablesList()
        {
        }

        /// <summary>
        /// Returns the live list, so changes made by callers bypass the one-entry-per-name rule
        /// that addVariable keeps.
        /// </summary>
        public List<Variable> getVariablesList()
        {
            return myVariablesList;
        }

        public void serialize(JsonSerializer serializer)
        {
            forEach(delegate(Variable variable)
            {
                serializer.add(variable.getName().String, variable.getValue());
            });
        }

        public void unSerialize(JsonSerializer serializer)
        {
            var index = 0;
            while (true)
            {
                string key = serializer.getNodeKey(index);
                if (key == null)
                {
                    break;
                }

                // The value must implement IComparable, or the cast throws. A key seen again
                // replaces the earlier entry.
                addVariable(new Variable(Str.create(key), (IComparable) serializer.getValue(key)));
                index++;
            }
        }

        public void forEach(DelegateProcessVariable delegateProcessVariable)
        {
            foreach (Variable variable in myVariablesList)
            {
                delegateProcessVariable(variable);
            }
        }

        public IComparable getVariableValue(Str name)
        {
            IComparable res = null;

            // Scans the whole list without stopping, so with several matches the last one wins. A
            // null result means either no match or a stored null.
            myVariablesList.ForEach(delegate(Variable variable)
            {
                if (variable.getName() == name)
                {
                    res = variable.getValue();
                }
            });

            return res;
        }

        public void addVariable(Variable item)
        {
            // Removing first keeps at most one entry per name, so the new item replaces an
            // existing one instead of duplicating it.
            removeVariable(item.getName());        
            myVariablesList.Add(item);
        }

        public void removeVariable(Str name)
        {
            foreach (Variable variable in myVariablesList)
            {
                if (name == variable.getName())
                {
                    myVariablesList.Remove(variable);
                    // Returning right after Remove avoids continuing the foreach over a changed
                    // list, which would throw. A single removal is enough, because addVariable
                    // keeps names unique.
                    return;
                }
            }
        }
    }
}

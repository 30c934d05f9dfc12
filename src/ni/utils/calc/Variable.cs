/*
 * Holds a name and a value used as one entry of VariablesList. Both are fixed at construction and
 * only read afterwards.
 */
using System;
using ni.utils.str;

namespace ni.utils.calc
{
    public class Variable
    {
        private Str myName;
        private IComparable myValue;

        public Variable(Str name, IComparable value)
        {
            myName = name;
            myValue = value;
        }

        public Str getName()
        {
            return myName;
        }

        public IComparable getValue()
        {
            return myValue;
        }
    }
}

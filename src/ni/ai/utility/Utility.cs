/*
 * Score for utility-based choices: a value and a weight, each clamped to 0..1, whose product
 * Combined is cached and recomputed only after one of them changes. Equality compares value and
 * weight separately with the NIMathUtils tolerance, while ordering and hashing use only Combined.
 * So value 0.5 with weight 1 and value 1 with weight 0.5 rank the same but are not equal.
 */
using System;
using UnityEngine;
using ni.utils.math;

namespace ni.ai.utility
{
    public class Utility : IEquatable<Utility>, IComparable<Utility>
    {
        private float myValue;
        private float myWeight;
        private float myCombined;
        private bool myNeedUpdate;

        public Utility(float value = 0f)
        {
            // Out-of-range input is clamped rather than rejected: -0.3 becomes 0 and 1.7 becomes
            // 1. The weight starts at 1, so Combined equals the value.
            myValue = value < 0f ? 0f : value > 1f ? 1f : value;
            myWeight = 1f;

            myNeedUpdate = true;
        }

        public Utility(float value, float weight)
        {
            myValue = value < 0f ? 0f : value > 1f ? 1f : value;
            myWeight = weight < 0f ? 0f : weight > 1f ? 1f : weight;

            myNeedUpdate = true;
        }

        public float Value
        {
            get { return myValue; }
            set
            {
                float valueN = value < 0f ? 0f : value > 1f ? 1f : value;
                // Only a real change marks the cache stale, so setting the same value keeps the
                // cached product.
                if (valueN != myValue)
                    myNeedUpdate = true;
                myValue = valueN;
            }
        }

        public float Weight
        {
            get { return myWeight; }
            set
            {
                float weightN = value < 0f ? 0f : value > 1f ? 1f : value;
                if (weightN != myWeight)
                    myNeedUpdate = true;
                myWeight = weightN;
            }
        }

        /// <summary>
        /// Lazily computed product: value 0.8 with weight 0.5 gives 0.4, which is kept until Value
        /// or Weight changes.
        /// </summary>
        public float Combined
        {
            get
            {
                if (myNeedUpdate)
                {
                    myCombined = (Value * Weight);
                    myNeedUpdate = false;
                }

                return myCombined;
            }
        }

        /// <summary>
        /// IsZero and IsOne test Combined against the NIMathUtils tolerance, not exact equality.
        /// </summary>
        public bool IsZero { get { return NIMathUtils.zero(Combined); } }

        public bool IsOne { get { return NIMathUtils.equal(Combined, 1f); } }

        #region IEquatable impl

        public bool Equals(Utility other)
        {
            return NIMathUtils.equal(Value, other.Value) && NIMathUtils.equal(Weight, other.Weight);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            // The cast throws InvalidCastException when obj is not a Utility.
            Utility other = (Utility)obj;
            return Equals(other);
        }

        public override int GetHashCode()
        {
            return Combined.GetHashCode();
        }

        #endregion

        #region IComparable impl

        public int CompareTo(Utility other)
        {
            return Combined.CompareTo(other.Combined);
        }

        #endregion

        /// <summary>
        /// Lets a bare float stand in for a Utility, with weight 1 and the value clamped.
        /// </summary>
        public static implicit operator Utility(float a)
        {
            return new Utility(a);
        }

        #region ops

        public static bool operator ==(Utility a, Utility b)
        {
            // Null on either side falls back to reference comparison, so two nulls are equal and
            // null never equals an instance.
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return ReferenceEquals(a, b);
            return NIMathUtils.equal(a.Value, b.Value) && NIMathUtils.equal(a.Weight, b.Weight);
        }

        public static bool operator !=(Utility a, Utility b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return !ReferenceEquals(a, b);
            return NIMathUtils.notEqual(a.Value, b.Value) || NIMathUtils.notEqual(a.Weight, b.Weight);
        }

        /// <summary>
        /// The relational operators compare Combined only and need both operands to be non-null.
        /// </summary>
        public static bool operator >(Utility a, Utility b)
        {
            return a.Combined > b.Combined;
        }

        public static bool operator <(Utility a, Utility b)
        {
            return a.Combined < b.Combined;
        }

        public static bool operator >=(Utility a, Utility b)
        {
            return a.Combined >= b.Combined;
        }

        public static bool operator <=(Utility a, Utility b)
        {
            return a.Combined <= b.Combined;
        }

        public override string ToString()
        {
            return String.Format("[Utility: Value={0}, Weight={1}, Combined={2}]", Value, Weight, Combined);
        }

        #endregion
    }
}

/*
 * Wraps an unsigned number as an id whose ordering, equality, hashing and operators all use that
 * number, so two id objects with the same value match. A null id matches no number, and two null
 * ids equal each other.
 */
using System;
using System.Globalization;
using ProtoBuf;

/// <summary>
/// ID基类
/// </summary>
namespace Life.Model
{
    public abstract class IdBase : IComparable
    {
        internal readonly uint Value;

        protected IdBase(uint value)
        {
            Value = value;
        }

        protected IdBase(string value)
        {
            // UInt32.Parse uses the current culture and throws for null, for non-numeric text, or
            // for values outside uint's range such as "-1".
            Value = UInt32.Parse(value);
        }

        public override string ToString()
        {
            return String.Format(za.bhw.Ff(), Value);
        }

        /// <summary>
        /// Culture-free decimal digits, e.g. 42 gives "42", unlike ToString, which formats through
        /// a format string supplied at runtime.
        /// </summary>
        public string A()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }

        public int CompareTo(Object obj)
        {
            var other = obj as IdBase;
            if (null != (IdBase) other)
            {
                return Value.CompareTo(other.Value);
            }

            // Falls back to uint.CompareTo(object): a null argument gives 1, a boxed uint compares
            // by value, and any other type throws ArgumentException.
            return Value.CompareTo(obj);
        }

        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var other = obj as IdBase;
            if (null != (IdBase) other)
            {
                return Value.Equals(other.Value);
            }

            // Only a boxed uint of the same value matches here, so an id of 5 equals 5u but not a
            // boxed int 5, even though id == 5 is true.
            return Value.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public static bool operator ==(uint left, IdBase right)
        {
            if (null == ((IdBase) right))
            {
                return false;
            }

            return left == right.Value;
        }

        public static bool operator ==(IdBase left, uint right)
        {
            if (null == ((IdBase) left))
            {
                return false;
            }

            return right == left.Value;
        }

        public static bool operator ==(int left, IdBase right)
        {
            if (null == ((IdBase) right))
            {
                return false;
            }

            // int and uint are both widened to long, so a negative int never equals an id; -1 does
            // not match 4294967295.
            return left == right.Value;
        }

        public static bool operator ==(IdBase left, int right)
        {
            if (null == ((IdBase) left))
            {
                return false;
            }

            return right == left.Value;
        }

        public static bool operator ==(IdBase left, IdBase right)
        {
            if (((object) left != null) && ((object) right != null))
            {
                return left.Value == right.Value;
            }

            // Reached when either side is null, so the result is true only when both are null.
            return (object) left == (object) right;
        }

        public static bool operator !=(uint left, IdBase right)
        {
            return !(left == right);
        }

        public static bool operator !=(IdBase left, uint right)
        {
            return !(right == left);
        }

        public static bool operator !=(int left, IdBase right)
        {
            return !(left == right);
        }

        public static bool operator !=(IdBase left, int right)
        {
            return !(right == left);
        }

        public static bool operator !=(IdBase left, IdBase right)
        {
            return !(left == right);
        }
    }
}

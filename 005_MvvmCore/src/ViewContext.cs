/*
 * Names a kind of view context with a string; two contexts are equal when they have the same
 * runtime type and name, so separately constructed instances match the shared static ones.
 */
using System;

namespace Mvvm.Core
{
    /// <summary>
    /// Represents a context for a particular type of view being shown.
    /// </summary>
    public class ViewContext
    {
        public static readonly ViewContext Any = new ViewContext("Any");
        public static readonly ViewContext Application = new ViewContext("Application");

        /// <summary>
        /// The None default view context.
        /// </summary>
        public static readonly ViewContext None = new ViewContext("None");

        /// <summary>
        /// The stored name is "CleanMain", which is what ToString returns and equality compares,
        /// not the field name.
        /// </summary>
        public static readonly ViewContext CleanOnMain = new ViewContext("CleanMain");


        private readonly string _name;

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewContext"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        public ViewContext(string name)
        {
            _name = name;
        }

        protected bool Equals(ViewContext other)
        {
            return String.Equals(_name, other._name);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // A subclass instance never equals a base instance, even when the names match.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((ViewContext)obj);
        }

        public override int GetHashCode()
        {
            // A null name hashes to 0, consistent with two null names comparing equal.
            return _name?.GetHashCode() ?? 0;
        }

        public static bool operator ==(ViewContext left, ViewContext right)
        {
            // The two-argument Equals here is object.Equals, which handles null on either side
            // before calling the override.
            return Equals(left, right);
        }

        public static bool operator !=(ViewContext left, ViewContext right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return $"{_name}";
        }
    }


}

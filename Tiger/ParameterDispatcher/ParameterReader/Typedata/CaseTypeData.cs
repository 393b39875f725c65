using System;
using System.Collections.Generic;
using DRAVEVIO.PCM.ObjectTypes.FI.Tiger.ConPackUtilities.Utils.Extensions;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using ParameterDispatcher.ParameterReader.Typedata.Interfaces;
using ParameterDispatcher.ParameterReader.Utilities;

namespace ParameterDispatcher.ParameterReader.Typedata
{
    /// <summary>
    /// Contains typedata information for particular case.
    /// </summary>
    /// 
    /// <seealso cref="ParameterDispatcher.ParameterReader.Typedata.Interfaces.ICaseTypeData" />
    /// <seealso cref="System.IEquatable{ICaseTypeData}" />
    internal class CaseTypeData : ICaseTypeData, IEquatable<ICaseTypeData>, IParameterTypeDataContainer
    {
        private string _caption;
        /// <summary>
        /// Gets or sets the caption.
        /// </summary>
        /// <value>The caption.</value>
        public string Caption
        {
            get => _caption;
            set => _caption = value;
        }

        private string _description;
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get => _description;
            set => _description = value;
        }

        private string _format;
        /// <summary>
        /// Gets or sets the format.
        /// </summary>
        /// <value>The format.</value>
        public string Format
        {
            get => _format;
            set => _format = value;
        }

        private double? _maximumValue;
        /// <summary>
        /// Gets or sets the maximum value of the parameter.
        /// </summary>
        /// <value>The maximum value.</value>
        public double? MaximumValue
        {
            get => _maximumValue;
            set => _maximumValue = value;
        }

        private double? _minimumValue;
        /// <summary>
        /// Gets or sets the minimum value of the parameter.
        /// </summary>
        /// <value>The minimum value.</value>
        public double? MinimumValue
        {
            get => _minimumValue;
            set => _minimumValue = value;
        }

        private string _unit;
        /// <summary>
        /// Gets or sets the unit.
        /// </summary>
        /// <value>The unit.</value>
        public string Unit
        {
            get => _unit;
            set => _unit = value;
        }

        private double? _step;
        /// <summary>
        /// Gets or sets the step of the parameter.
        /// </summary>
        /// <value>The step.</value>
        public double? Step
        {
            get => _step;
            set => _step = value;
        }

        private bool? _isLockable;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is lockable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is lockable; otherwise, <c>false</c>.
        /// </value>
        public bool? IsLockable
        {
            get => _isLockable;
            set => _isLockable = value;
        }

        /// <summary>
        /// Exposed as ICollection, so callers can also add or remove accesses directly, not only
        /// through AddParameterAccesses.
        /// </summary>
        private readonly List<ParameterAccess> _accesses = new List<ParameterAccess>();
        /// <summary>
        /// Gets the accesses.
        /// </summary>
        /// <value>The accesses.</value>
        public ICollection<ParameterAccess> Accesses
        {
            get { return this._accesses; }
        }

        private readonly List<ListElement> _valueChoices = new List<ListElement>();
        /// <summary>
        /// Gets the value choices.
        /// </summary>
        /// <value>The value choices.</value>
        public ICollection<ListElement> ValueChoices
        {
            get { return this._valueChoices; }
        }

        private ParameterType? type;
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public ParameterType? Type
        {
            get => type;
            set => type = value;
        }

        private bool? _isPasswordProtected;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is password protected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is password protected; otherwise, <c>false</c>.
        /// </value>
        public bool? IsPasswordProtected
        {
            get => _isPasswordProtected;
            set => _isPasswordProtected = value;
        }

        private bool? _isParameterVisible;
        /// <summary>
        /// Gets or sets a value indicating whether [parameter visible].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [parameter visible]; otherwise, <c>false</c>.
        /// </value>
        public bool? IsParameterVisible
        {
            get => _isParameterVisible;
            set => _isParameterVisible = value;
        }

        /// <summary>
        /// One shared instance, created on first read. Lazy's default mode makes the creation
        /// thread-safe, and IsEmpty recognises this instance by reference.
        /// </summary>
        private static readonly Lazy<ICaseTypeData> _empty =
            new Lazy<ICaseTypeData>(() => new CaseTypeData());

        /// <summary>
        /// Gets the empty.
        /// </summary>
        /// <value>
        /// The empty.
        /// </value>
        public static ICaseTypeData Empty
        {
            // Every call returns the same instance, so changes made through it are seen by all
            // users of Empty.
            get
            {
                return _empty.Value;
            }
        }

        /// <summary>
        /// Adds a value choice.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="item"/> is null.</exception>
        public void AddValueChoice(ListElement item)
        {
            // Rejects a null item before it reaches the list.
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            _valueChoices.Add(item);
        }

        /// <summary>
        /// Adds the value choices.
        /// </summary>
        /// <param name="items">The value choices.</param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="items"/> is null.</exception>
        public void AddValueChoices(IEnumerable<ListElement> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            // Appends in the given order; duplicates are kept.
            _valueChoices.AddRange(items);
        }

        /// <summary>
        /// Adds the parameter accesses.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="items"/> is null.</exception>
        public void AddParameterAccesses(IEnumerable<ParameterAccess> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            _accesses.AddRange(items);
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Anything that is not an ICaseTypeData, including null, compares unequal.
            return Equals(obj as ICaseTypeData);
        }

        /// <summary>
        /// Equals to.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <returns></returns>
        public bool Equals(ICaseTypeData other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The exact runtime type must match, so a subclass instance never equals a base
            // instance.
            if (GetType() != other.GetType())
            {
                return false;
            }

            // Nullable numbers compare exactly, and two unset values count as equal. The two lists
            // are compared with ScrambledEquals and the given comparers, not by reference.
            return
                this.Caption == other.Caption
                && this.Description == other.Description
                && this.Format == other.Format
                && this.MaximumValue == other.MaximumValue
                && this.MinimumValue == other.MinimumValue
                && this.Unit == other.Unit
                && this.Step == other.Step
                && this.IsPasswordProtected == other.IsPasswordProtected
                && this.IsLockable == other.IsLockable
                && this.Type == other.Type
                && this.IsParameterVisible == other.IsParameterVisible
                && Accesses.ScrambledEquals(other.Accesses, new ParameterAccessComparer())
                && ValueChoices.ScrambledEquals(other.ValueChoices, new ListElementComparer());
        }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="lhs">The LHS.</param>
        /// <param name="rhs">The RHS.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator ==(CaseTypeData lhs, CaseTypeData rhs)
        {
            // Null-safe: two nulls are equal, a null left side is unequal to anything else, and a
            // null right side reaches Equals, which returns false.
            if (ReferenceEquals(lhs, null))
            {
                if (ReferenceEquals(rhs, null))
                {
                    return true;
                }
                return false;
            }
            return lhs.Equals(rhs);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="lhs">The LHS.</param>
        /// <param name="rhs">The RHS.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator !=(CaseTypeData lhs, CaseTypeData rhs)
        {
            // Defined through ==, so both operators always agree.
            return !(lhs == rhs);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            unchecked
            {
                // Seed 101 and multiplier 911, wrapping on overflow. Unset nullables box to null
                // and are skipped, so an unset field adds nothing. Example: with only Caption set,
                // the result is 101 * 911 + Caption's hash = 92011 + that hash.
                int hash = 101;
                HashIfNotNull(this.Caption, ref hash);
                HashIfNotNull(this.Description, ref hash);
                HashIfNotNull(this.Format, ref hash);
                HashIfNotNull(this.MaximumValue, ref hash);
                HashIfNotNull(this.MinimumValue, ref hash);
                HashIfNotNull(this.Unit, ref hash);
                HashIfNotNull(this.Step, ref hash);
                HashIfNotNull(this.IsPasswordProtected, ref hash);
                HashIfNotNull(this.Accesses.Count, ref hash);
                HashIfNotNull(this.ValueChoices.Count, ref hash);
                HashIfNotNull(this.IsLockable, ref hash);
                HashIfNotNull(this.Type, ref hash);
                HashIfNotNull(this.IsParameterVisible, ref hash);
                return hash;
            }
        }

        /// <summary>
        /// Takes object, so value types and nullables are boxed; a null item leaves the hash
        /// unchanged.
        /// </summary>
        private static void HashIfNotNull(object item, ref int hash)
        {
            if (item != null)
            {
                unchecked
                {
                    hash = (hash * 911) + item.GetHashCode();
                }
            }
        }
    }
}

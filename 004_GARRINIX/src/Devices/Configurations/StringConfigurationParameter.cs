/*
 * Free-text setting that can be checked by a plain validator, a unit-aware validator or a list of
 * allowed values, and can be filled from a value that carries units. Validate stores the unit
 * system it was given in Units. SetValue then uses that system to pick the imperial or metric
 * unit, convert the value and format the result into Value.
 */
namespace GARRINIX.Devices.Configurations
{
    using System;
    using System.Collections.Generic;

    using SELVEREN.Common.Core.Units;
    using SELVEREN.Common.Units;

    public class StringConfigurationParameter : ConfigurationParameter
    {
        private readonly Func<string, bool> _validator;
        private readonly Func<string, UnitSystem, bool> _unitValidator;

        /// <summary>
        /// Chains to the full constructor with no selectable items.
        /// </summary>
        public StringConfigurationParameter(ReceiverConfiguration parent, string displayName, Func<string, bool> validator = null, bool disableAutocorrection = false) : this(parent, displayName, null, validator, disableAutocorrection)
        {            
                        
        }

        /// <summary>
        /// The plain validator and the selectable items are left null, so Validate uses only the
        /// unit validator.
        /// </summary>
        public StringConfigurationParameter(ReceiverConfiguration parent, string displayName, Func<string, UnitSystem, bool> validator, Unit imperialUnit, Unit metricUnit, string stringFormat = null, bool disableAutocorrection = false) : this(parent, displayName, null, null, disableAutocorrection)
        {
            _unitValidator = validator;
            ImperialUnit = imperialUnit;
            MetricUnit = metricUnit;
            StringFormat = stringFormat;
        }

        public StringConfigurationParameter(ReceiverConfiguration parent, string displayName, IList<string> selectableItems, Func<string, bool> validator = null, bool disableAutocorrection = false) : base(parent, ConfigurationParameterType.StringEntry)
        {
            SelectableItems = selectableItems;

            _validator = validator;

            DisplayName = displayName;

            DisableAutocorrection = disableAutocorrection;
        }
        
        public Unit ImperialUnit { get; private set; }

        public Unit MetricUnit { get; private set; }

        public event EventHandler SelectableItemsChanged;

        public event EventHandler RelatedParameterChanged;

        public UnitSystem? Units { get; set; }

        public string StringFormat { get; set; }

        public InputScope InputScope { get; set; }

        public bool Validate(string value, UnitSystem units = UnitSystem.Metric)
        {
            // SetValue later reads this assignment, so Validate must run, or Units must be set,
            // before SetValue is called.
            Units = units;

            // Checks run in order: unit validator, plain validator, null rejection, then the
            // allowed list; the first one that applies decides.
            if (_unitValidator != null)
            {
                return _unitValidator(value, units);
            }
            
            if (_validator != null)
            {
                return _validator(value);
            }

            if (value == null)
            {
                return false;
            }

            if (SelectableItems != null && SelectableItems.Count > 0)
            {
                foreach (var item in SelectableItems)
                {
                    // Matching ignores case: with items "A" and "b", the value "B" passes and "c"
                    // fails.
                    if (item != null && item.ToLower() == value.ToLower())
                    {
                        return true;
                    }
                }
                
                return false;
            }
            else
            {
                

                // With a null or empty list, any non-null text is valid.
                return true;
            }
        }

        public override bool Validate()
        {
            // Validates with the current unit system, or Metric when none is set.
            return Validate(Value, Units ?? UnitSystem.Metric);
        }

        public string Value { get; set; }

        public IList<string> SelectableItems { get; private set; }

        public bool DisableAutocorrection { get; private set; }
        
        public void UpdateSelectableItems(IList<string> selectableItems)
        {
            // Only a parameter built with a selectable-items list can be updated; otherwise this
            // throws.
            if (SelectableItems == null)
            {
                throw new InvalidOperationException("Selectable items must have existed previously in order to be updated");
            }
            SelectableItems = selectableItems;
            RaiseSelectableItemsChanged();
        }

        protected virtual void RaiseSelectableItemsChanged()
        {
            SelectableItemsChanged?.Invoke(this, EventArgs.Empty);
        }

        internal virtual void RaiseRelatedParameterChanged()
        {
            RelatedParameterChanged?.Invoke(this, EventArgs.Empty);
        }

        public void SetValue(UnitValue unitValue)
        {
            Unit unit;
            switch (Units)
            {
                case UnitSystem.Imperial:
                    unit = ImperialUnit;
                    break;
                case UnitSystem.Metric:
                    unit = MetricUnit;
                    break;
                default:
                    // Reached when Units is still null, so neither unit system is known.
                    throw new ArgumentOutOfRangeException();
            }

            // With no unit, or Unit.None, the value is used as given.
            var value = unit != null && unit != Unit.None
                ? unitValue.ConvertTo(unit)
                : unitValue;

            if (StringFormat != null)
            {
                // StringFormat takes precedence over the default text; for example, "F2" writes
                // the number with two decimals.
                Value = value.ToDouble().ToString(StringFormat);
            }
            else if (value.Value != null)
            {
                // If the converted value holds no Value, the existing Value is left unchanged.
                Value = value.Value.ToString();
            }
        }
    }
}

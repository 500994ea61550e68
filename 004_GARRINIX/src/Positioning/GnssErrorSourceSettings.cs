/*
 * Holds six GNSS error components and derives a user equivalent range error from them. It is the
 * square root of the sum of their squares. Every component setter stores its value and immediately
 * recomputes the total, so UERE always reflects the current components and cannot be set directly.
 * Equality and hashing cover all seven stored values, including the derived one, and compare
 * doubles exactly.
 */
using System;

namespace GARRINIX.Positioning
{
    [Serializable]
    public class GnssErrorSourceSettings : IEquatable<GnssErrorSourceSettings>
    {
        private double _ephemerisErrors;
        private double _uere;
        private double _ionosphericEffect;
        private double _multipathDistortion;
        private double _receiverNoise;
        private double _satelliteClockErrors;
        private double _troposphericEffects;

        public double EphemerisErrors
        {
            get => _ephemerisErrors;
            set
            {
                _ephemerisErrors = value;
                CalculateError();
            }
        }

        /// <summary>
        /// Read-only: it changes only through CalculateError, which runs from each component
        /// setter.
        /// </summary>
        public double UERE
        {
            get => _uere;
        }

        public double IonosphericEffect
        {
            get => _ionosphericEffect;
            set
            {
                _ionosphericEffect = value;
                CalculateError();
            }
        }

        public double MultipathDistortion
        {
            get => _multipathDistortion;
            set
            {
                _multipathDistortion = value;
                CalculateError();
            }
        }

        public double ReceiverNoise
        {
            get => _receiverNoise;
            set
            {
                _receiverNoise = value;
                CalculateError();
            }
        }

        public double SatelliteClockErrors
        {
            get => _satelliteClockErrors;
            set
            {
                _satelliteClockErrors = value;
                CalculateError();
            }
        }

        public double TroposphericEffects
        {
            get => _troposphericEffects;
            set
            {
                _troposphericEffects = value;
                CalculateError();
            }
        }

        /// <summary>
        /// Root-sum-square of the six components; e.g. ionospheric 3 and receiver noise 4 with the
        /// rest zero gives sqrt(9 + 16) = 5.
        /// </summary>
        private void CalculateError()
        {
            var error = Math.Pow(_ionosphericEffect, 2);
            error += Math.Pow(_troposphericEffects, 2);
            error += Math.Pow(_ephemerisErrors, 2);
            error += Math.Pow(_satelliteClockErrors, 2);
            error += Math.Pow(_multipathDistortion, 2);
            error += Math.Pow(_receiverNoise, 2);
            _uere = Math.Sqrt(error);
        }

        public bool Equals(GnssErrorSourceSettings other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Exact double comparison on each field; double.Equals treats NaN as equal to NaN, so
            // settings holding NaN still compare equal to themselves.
            return _ephemerisErrors.Equals(other._ephemerisErrors) && _uere.Equals(other._uere) && _ionosphericEffect.Equals(other._ionosphericEffect) && _multipathDistortion.Equals(other._multipathDistortion) && _receiverNoise.Equals(other._receiverNoise) && _satelliteClockErrors.Equals(other._satelliteClockErrors) && _troposphericEffects.Equals(other._troposphericEffects);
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
            // Requires the exact same runtime type, so an instance of a derived type is never
            // equal to a base instance.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((GnssErrorSourceSettings)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiply-by-397 and XOR chaining over the same fields Equals compares, so equal
                // settings produce equal hashes; unchecked lets the products wrap instead of
                // throwing.
                return (((((_ephemerisErrors.GetHashCode() * 397 ^ _uere.GetHashCode()) * 397 ^ _ionosphericEffect.GetHashCode()) * 397 ^ _multipathDistortion.GetHashCode()) * 397 ^ _receiverNoise.GetHashCode()) * 397 ^ _satelliteClockErrors.GetHashCode()) * 397 ^ _troposphericEffects.GetHashCode();
            }
        }

        public static bool operator ==(GnssErrorSourceSettings left, GnssErrorSourceSettings right)
        {
            // Resolves to the static object.Equals, which handles null and same-reference cases
            // before calling the Equals(object) override.
            return Equals(left, right);
        }

        public static bool operator !=(GnssErrorSourceSettings left, GnssErrorSourceSettings right)
        {
            return !Equals(left, right);
        }
    }
}

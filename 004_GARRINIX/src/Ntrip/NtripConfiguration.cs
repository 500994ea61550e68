/*
 * Holds the user-editable NTRIP caster settings (address, port, username, password and whether to
 * send GGA) as five ordered configuration parameters. It validates them and copies them to and
 * from a setting store under fixed keys. HostAddress turns the caster text into IP bytes: dotted
 * digits are parsed directly, and any other text is handed to the socket provider for lookup. Save
 * uses HostAddress to reject an address that gives no four-byte result. OnRefresh, Refresh and a
 * successful Save raise IsValidChanged so listeners can recheck IsValid.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using SELVEREN.Common.Core.IO;
using GARRINIX.Devices.Configurations;
using GARRINIX.Properties;

namespace GARRINIX.Ntrip
{
    public class NtripConfiguration : ReceiverConfiguration, IPersistableConfiguration
    {
        private readonly ISocketProvider _socketProvider;
        // Not the best file to store this but is cleaner then other options
        public const int NtripConfigurationKey = int.MinValue;

        /// <summary>
        /// Keys under which OnPersistData writes each value and OnRefresh reads it back; renaming
        /// one leaves values stored under the old key unread.
        /// </summary>
        public const string CasterIpSetting = "ntrip_caster";
        public const string PortSetting = "ntrip_port";
        public const string UsernameSetting = "ntrip_username";
        public const string PasswordSetting = "ntrip_password";
        public const string SendGgaSetting = "ntrip_gga";

        public NtripConfiguration(ISocketProvider socketProvider) : base(NtripConfigurationKey)
        {
            _socketProvider = socketProvider;
            DisplayName = Resources.NTRIPConfiguration;

            // The caster address is checked by ValidateCasterAddress and the port by
            // ValidateIntValue; username and password have no validator and start empty, and the
            // GGA checkbox starts checked.
            Parameters.Add(new StringConfigurationParameter(this, Resources.CasterAddress, ValidateCasterAddress, true) { InputScope = InputScope.NumbersAndPunctuation });
            Parameters.Add(new StringConfigurationParameter(this, Resources.Port, ValidateIntValue, false) {InputScope = InputScope.NumberPad});
            Parameters.Add(new StringConfigurationParameter(this, Resources.UsernameCap, null, true) {Value = string.Empty});
            Parameters.Add(new StringConfigurationParameter(this, Resources.PasswordCap, null, true) { Value = string.Empty, InputScope = InputScope.Password});
            Parameters.Add(new CheckboxConfigurationParameter(this, Resources.SendGGAToCaster, false) {IsChecked = true});
        }

        private bool ValidateCasterAddress(string arg)
        {
            if (string.IsNullOrWhiteSpace(arg))
            {
                return false;
            }
            var str = arg.Trim();
            if (!str.Contains("."))
            {
                return false;
            }
            var dotIndex = str.IndexOf('.');
            // Only the first dot is checked: "a.b" fails because its dot at index 1 equals length
            // minus 2, while "ab.cd" (dot at 2, length 5) passes.
            if (dotIndex == 0 || dotIndex == str.Length - 1 || dotIndex == str.Length - 2)
            {
                return false;
            }
            if (str.StartsWith("http") && !str.StartsWith("http://") && !str.StartsWith("https://"))
            {
                return false;
            }
            str = RemoveUriScheme(str);

            if (Regex.IsMatch(str.Replace(".", ""), "^[0-9]*$") && !Regex.IsMatch(str, "^((25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\\.){3}(25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$"))
            {
                return false;
            }
            if (!Uri.IsWellFormedUriString(str, UriKind.RelativeOrAbsolute))
            {
                return false;
            }
            return true;
        }

        private static string RemoveUriScheme(string uri)
        {
            if (string.IsNullOrWhiteSpace(uri))
            {
                return uri;
            }
            if (!uri.StartsWith("http") || !uri.Contains("//"))
            {
                return uri;
            }
            return uri.Remove(0, uri.Split('/')[0].Length + 2);
        }

        /// <summary>
        /// These positional casts depend on the Add order in the constructor; reordering the
        /// parameters there breaks every accessor.
        /// </summary>
        public StringConfigurationParameter CasterParameter => (StringConfigurationParameter)Parameters[0];
        public StringConfigurationParameter PortParameter => (StringConfigurationParameter)Parameters[1];
        public StringConfigurationParameter UsernameParameter => (StringConfigurationParameter)Parameters[2];
        public StringConfigurationParameter PasswordParameter => (StringConfigurationParameter)Parameters[3];
        public CheckboxConfigurationParameter SendGgaParamater => (CheckboxConfigurationParameter)Parameters[4];

        public event EventHandler IsValidChanged;

        /// <summary>
        /// Stops at the first parameter whose Validate returns false; OnPersistData writes nothing
        /// unless all five pass.
        /// </summary>
        public bool IsValid
        {
            get
            {
                foreach (var parameter in Parameters)
                {
                    if (!parameter.Validate())
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public byte[] HostAddress
        {
            get
            {
                var host = RemoveUriScheme(CasterParameter.Value?.Trim());
                return GetHostAddress(host);
            }
        }

        /// <summary>
        /// A single character that is neither a number nor a dot sends the whole text to the socket
        /// provider. Otherwise each dot-separated part is parsed with byte.Parse, which throws for
        /// an empty part or one above 255, and the array gets one byte per part.
        /// </summary>
        private byte[] GetHostAddress(string casterAddress)
        {
            if (casterAddress == null)
            {
                throw new InvalidOperationException("Caster Address must be set to determine IP");
            }
            foreach (var c in casterAddress)
            {
                if (!char.IsNumber(c) && c != '.')
                {
                    return _socketProvider.GetHostAddress(casterAddress);
                }
            }
            return casterAddress.Split('.').Select(byte.Parse).ToArray();
        }

        /// <summary>
        /// int.Parse throws when the port text is not an integer, so read this after the
        /// configuration has validated.
        /// </summary>
        public int Port => int.Parse(PortParameter.Value);

        /// <summary>
        /// Writes all five values only when IsValid holds; an invalid set leaves the store as it
        /// was.
        /// </summary>
        public void OnPersistData(ISettingStore settingStorage)
        {
            if (IsValid)
            {
                settingStorage.Save(CasterIpSetting, CasterParameter.Value);
                settingStorage.Save(PortSetting, PortParameter.Value);
                settingStorage.Save(UsernameSetting, UsernameParameter.Value);
                settingStorage.Save(PasswordSetting, PasswordParameter.Value);
                settingStorage.Save(SendGgaSetting, SendGgaParamater.IsChecked);
            }
        }

        /// <summary>
        /// Missing username or password become empty strings. A missing GGA value defaults to
        /// checked, and any stored text other than exactly "true" (case-sensitive, so also "True")
        /// unchecks it.
        /// </summary>
        public void OnRefresh(ISettingStore settingStore)
        {
            CasterParameter.Value = settingStore.Get(CasterIpSetting);
            PortParameter.Value = settingStore.Get(PortSetting);
            UsernameParameter.Value = settingStore.Get(UsernameSetting) ?? string.Empty;
            PasswordParameter.Value = settingStore.Get(PasswordSetting) ?? string.Empty;
            var stringValue = settingStore.Get(SendGgaSetting);
            SendGgaParamater.IsChecked = (stringValue?.Equals("true") ?? true);
            RaiseIsValidChanged();
        }

        public static bool ValidateNotEmpty(string arg)
        {
            if (string.IsNullOrEmpty(arg))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Used for the port; any text int.TryParse accepts passes, including negative numbers and
        /// values above 65535.
        /// </summary>
        public static bool ValidateIntValue(string arg)
        {
            if (!int.TryParse(arg, out _))
            {
                return false;
            }
            return true;
        }
        
         public static bool ValidateIPAddress(string arg)
        {
            if (string.IsNullOrWhiteSpace(arg))
            {
                return false;
            }
            if (!arg.Contains("."))
            {
                return false;
            }
            var strArray = arg.Trim().Split('.');
            if (strArray.Length != 4)
            {
                return false;
            }
            foreach (var str in strArray)
            {
                if (!byte.TryParse(str, out _))
                {
                    return false;
                }
            }
            return true;
        }

        public override void Refresh(Devices.IGnssReceiver receiver)
        {
            RaiseIsValidChanged();
        }

        // Don't allow user to save a config with invalid ip
        public override void Save(Devices.IGnssReceiver receiver)
        {
            // Any exception raised while resolving, such as the InvalidOperationException for a
            // null address or a parse or lookup failure, is rethrown as a
            // ConfigurationWarningException that carries its message.
            byte[] hostAddress;
            try{
                hostAddress = HostAddress;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw new ConfigurationWarningException($"Caster Address does not resolve to an IP address. This may be due to a poor internet connection or invalid caster address: {e.Message}", "Invalid Caster Address");
            }
            
            // A null result or one that is not four bytes long is rejected too; "1.2.3.4.5" parses
            // to five bytes and ends here. Success only raises IsValidChanged, and persisting is
            // left to OnPersistData.
            if (hostAddress == null || hostAddress.Length != 4)
            {
            	 throw new ConfigurationWarningException("Caster Address does not resolve to an IP address. This may be due to a poor internet connection or invalid caster address.", "Invalid Caster Address");
             }
             RaiseIsValidChanged();
        }

        protected virtual void RaiseIsValidChanged()
        {
            IsValidChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

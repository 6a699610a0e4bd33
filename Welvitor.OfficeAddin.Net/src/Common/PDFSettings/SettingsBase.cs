/*
 * Base of the settings classes. The settings are the public read/write properties of simple types (bool, string,
 * numbers, enums) of the concrete class; Save writes them all to the storage given to the constructor, Load reads
 * them back (keys missing from the storage and values that do not convert leave the current value), and SetOption
 * sets one of them by name from an untyped value. Texts are invariant: enums by member name, bools True/False,
 * numbers in invariant culture. A null string is not written, so it keeps its default on Load.
 * Only settings may be public properties here: AddinManagerBase.DumpClass lists every public property.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Welvitor.OfficeAddin.Net.Common.LogUtils;

namespace Welvitor.OfficeAddin.Net.Common.PDFSettings
{
    /// <summary>
    /// Settings stored through an <see cref="ISettingsStorage"/>.
    /// </summary>
    public abstract class SettingsBase
    {
        #region Private members
        private readonly ISettingsStorage storage;
        #endregion

        #region Constructor
        /// <summary>
        /// Settings kept in that storage; nothing is read until <see cref="Load"/>.
        /// </summary>
        protected SettingsBase(ISettingsStorage storage)
        {
            this.storage = storage;
        }
        #endregion

        #region Protected members
        /// <summary>
        /// The storage given to the constructor.
        /// </summary>
        protected ISettingsStorage Storage
        {
            get { return storage; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Writes every setting to the storage.
        /// </summary>
        public void Save()
        {
            using (new StackTracer(GetType().Name + ".Save"))
            {
                var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (PropertyInfo property in GetSettingProperties())
                {
                    object value = property.GetValue(this, null);
                    if (value != null)
                        values[property.Name] = ToText(value);
                }
                storage.Write(values);
            }
        }

        /// <summary>
        /// Reads the settings from the storage. A setting missing from the storage, or whose stored text does not
        /// convert to its type, keeps its current value.
        /// </summary>
        public void Load()
        {
            using (new StackTracer(GetType().Name + ".Load"))
            {
                IDictionary<string, string> values = storage.Read();
                foreach (PropertyInfo property in GetSettingProperties())
                {
                    string text;
                    object value;
                    if (values.TryGetValue(property.Name, out text) && TryConvert(text, property.PropertyType, out value))
                        property.SetValue(this, value, null);
                    else if (text != null)
                        Tracer.Instance.TraceWL3("Setting {0}: value '{1}' ignored", property.Name, text);
                }
            }
        }

        /// <summary>
        /// Sets the setting of that name (case-insensitive) from the value, converted to the setting's type (enums
        /// from a member name or a number).
        /// </summary>
        /// <returns>false when there is no such setting or the value does not convert</returns>
        public bool SetOption(string name, object value)
        {
            using (new StackTracer(GetType().Name + ".SetOption", name))
            {
                try
                {
                    foreach (PropertyInfo property in GetSettingProperties())
                    {
                        object converted;
                        if (string.Equals(property.Name, name, StringComparison.OrdinalIgnoreCase))
                        {
                            if (!TryConvert(value, property.PropertyType, out converted))
                                return false;
                            property.SetValue(this, converted, null);
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Tracer.Instance.TraceWL3("Exception: {0}", ex.ToString());
                }
                return false;
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Public instance properties with a public getter and setter, of a simple type.
        /// </summary>
        private IEnumerable<PropertyInfo> GetSettingProperties()
        {
            foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                Type type = property.PropertyType;
                if (property.GetGetMethod() != null && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0 &&
                    (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)))
                    yield return property;
            }
        }

        /// <summary>
        /// Invariant text of a setting value.
        /// </summary>
        private static string ToText(object value)
        {
            var formattable = value as IFormattable;
            return formattable != null && !(value is Enum) ? formattable.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }

        /// <summary>
        /// Converts a value (or stored text) to the type: as it is when it already has the type; enums from a name
        /// or a number; other types through <see cref="Convert.ChangeType(object, Type, IFormatProvider)"/>.
        /// Null converts only to a reference type.
        /// </summary>
        private static bool TryConvert(object value, Type type, out object result)
        {
            result = null;
            try
            {
                if (value == null)
                    return !type.IsValueType;
                if (type.IsInstanceOfType(value))
                {
                    result = value;
                    return true;
                }
                string text = value as string;
                if (type.IsEnum)
                {
                    result = text != null
                        ? Enum.Parse(type, text.Trim(), true)
                        : Enum.ToObject(type, Convert.ChangeType(value, Enum.GetUnderlyingType(type), CultureInfo.InvariantCulture));
                    return true;
                }
                result = Convert.ChangeType(text != null ? text.Trim() : value, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception)
            {
                result = null;
                return false;
            }
        }
        #endregion
    }
}

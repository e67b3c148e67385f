/*
 * Reads or conditionally writes a property of any object, looked up by name through reflection. A
 * missing property gives default(T) on read and is silently skipped on write. A value that doesn't
 * fit T, or doesn't fit the property, throws from the cast or from PropertyInfo.SetValue.
 */
using System.Reflection;

namespace ZusiMeterGaugesLib.Extensions
{
    internal static class Helper
    {
        public static T GetPropertyValue<T>(this object obj,
                                            string propertyName)
        {
            var pi = obj.GetType().GetProperty(propertyName);

            if (pi != null)
                return (T)pi.GetValue(obj);
            else
                return default(T);
        }

        public static void SetPropertyValueIf(this object obj,
                                              string propertyName,
                                              object value,
                                              bool condition)
        {
            if (condition)
            {
                PropertyInfo pi = obj.GetType().GetProperty(propertyName);

                if (pi != null)
                    pi.SetValue(obj, value);
            }
        }
    }
}

using System;
using System.Windows;
using System.Windows.Controls;

namespace SolnetroLib.Utilities
{
    public static class ControlTemplateEx
    {
        /// <summary>
        /// Looks up a named part of the template applied to templatedParent and throws when it is
        /// missing or of another type.
        /// </summary>
        public static T FindMandatoryTemplatePart<T>(ControlTemplate template, string name, FrameworkElement templatedParent) where T : class
        {
            var part = template.FindName(name, templatedParent) as T;
            if (part == null)
            {
                throw new InvalidOperationException(string.Format("The template of {0} has no part '{1}' of type {2}.", templatedParent.GetType().Name, name, typeof(T).Name));
            }
            return part;
        }
    }
}

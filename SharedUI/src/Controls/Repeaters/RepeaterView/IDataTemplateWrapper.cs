/*
 * Pairs a DataTemplate with a Type and a flag marking it as the default.
 */
using System;
using Xamarin.Forms;

namespace SharedUI.Controls.Repeaters.RepeaterView
{
    public interface IDataTemplateWrapper
    {
        bool IsDefault { get; set; }
        DataTemplate WrappedTemplate { get; set; }

        Type Type { get; }
    }
}

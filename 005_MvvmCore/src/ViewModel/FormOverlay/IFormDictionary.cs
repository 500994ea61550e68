/*
 * Form items keyed by string, plus two Add overloads that take no separate key.
 */
using System.Collections.Generic;

namespace Mvvm.Core.ViewModel.FormOverlay
{
    public interface IFormDictionary : IDictionary<string, FormItem>
    {
        void Add(FormItem formItem);
        void Add(string label, bool isBold = false);
    }
}

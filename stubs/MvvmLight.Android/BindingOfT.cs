// Part of the stand-in for MvvmLight's Android data bindings (their package build needs Mono.Android): a binding
// between two properties named by expressions.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;

namespace GalaSoft.MvvmLight.Helpers
{
    /// <summary>
    /// Binds a target property to a source property. The objects that own the two properties are found once, when
    /// the binding is set, by evaluating the expressions' member chains. The target follows the source's
    /// PropertyChanged. In a two-way binding the source follows the target's PropertyChanged, or, for an Android
    /// view, the event the view raises when the property changes (TextChanged or AfterTextChanged for Text,
    /// CheckedChange for Checked); a target property that raises no change is not written back.
    /// </summary>
    /// <typeparam name="TSource">Type of the source property.</typeparam>
    /// <typeparam name="TTarget">Type of the target property.</typeparam>
    public class Binding<TSource, TTarget> : Binding
    {
        private static readonly Dictionary<string, string[]> _viewChangeEvents = new Dictionary<string, string[]>
        {
            { "Text", new[] { "TextChanged", "AfterTextChanged" } },
            { "Checked", new[] { "CheckedChange" } }
        };

        private readonly object _source;
        private readonly PropertyInfo _sourceProperty;
        private readonly object _target;
        private readonly PropertyInfo _targetProperty;
        private EventInfo _targetEvent;
        private Delegate _targetHandler;
        private bool _updating;

        internal Binding(
            Expression<Func<TSource>> sourcePropertyExpression,
            Expression<Func<TTarget>> targetPropertyExpression,
            BindingMode mode)
        {
            (_source, _sourceProperty) = Resolve(sourcePropertyExpression);
            (_target, _targetProperty) = Resolve(targetPropertyExpression);

            UpdateTarget();
            if (mode == BindingMode.OneTime)
            {
                return;
            }

            if (_source is INotifyPropertyChanged source)
            {
                source.PropertyChanged += OnSourcePropertyChanged;
            }

            if (mode == BindingMode.TwoWay)
            {
                AttachTarget();
            }
        }

        /// <inheritdoc/>
        public override void Detach()
        {
            if (_source is INotifyPropertyChanged source)
            {
                source.PropertyChanged -= OnSourcePropertyChanged;
            }

            if (_target is INotifyPropertyChanged target)
            {
                target.PropertyChanged -= OnTargetPropertyChanged;
            }

            _targetEvent?.RemoveEventHandler(_target, _targetHandler);
            _targetEvent = null;
        }

        private static (object Owner, PropertyInfo Property) Resolve(LambdaExpression expression)
        {
            if (expression.Body is MemberExpression member && member.Member is PropertyInfo property)
            {
                return (Evaluate(member.Expression), property);
            }

            throw new ArgumentException("The expression must name a property, such as () => ViewModel.Name", nameof(expression));
        }

        private static object Evaluate(Expression expression)
        {
            switch (expression)
            {
                case null:
                    return null;
                case ConstantExpression constant:
                    return constant.Value;
                case MemberExpression member when member.Member is FieldInfo field:
                    return field.GetValue(Evaluate(member.Expression));
                case MemberExpression member when member.Member is PropertyInfo property:
                    return property.GetValue(Evaluate(member.Expression));
                default:
                    throw new ArgumentException("Only a chain of fields and properties can be bound: " + expression);
            }
        }

        private static TOut ConvertValue<TOut>(object value)
        {
            return value is TOut same ? same : (TOut)Convert.ChangeType(value, typeof(TOut), CultureInfo.CurrentCulture);
        }

        private void AttachTarget()
        {
            if (_target is INotifyPropertyChanged target)
            {
                target.PropertyChanged += OnTargetPropertyChanged;
                return;
            }

            if (_target == null || !_viewChangeEvents.TryGetValue(_targetProperty.Name, out var eventNames))
            {
                return;
            }

            foreach (var eventName in eventNames)
            {
                var targetEvent = _target.GetType().GetEvent(eventName);
                if (targetEvent != null)
                {
                    _targetHandler = Delegate.CreateDelegate(targetEvent.EventHandlerType, this, new EventHandler(OnTargetChanged).Method);
                    targetEvent.AddEventHandler(_target, _targetHandler);
                    _targetEvent = targetEvent;
                    return;
                }
            }
        }

        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == _sourceProperty.Name)
            {
                UpdateTarget();
            }
        }

        private void OnTargetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == _targetProperty.Name)
            {
                UpdateSource();
            }
        }

        private void OnTargetChanged(object sender, EventArgs e)
        {
            UpdateSource();
        }

        private void UpdateTarget()
        {
            Update(() => _targetProperty.SetValue(_target, ConvertValue<TTarget>(_sourceProperty.GetValue(_source))));
        }

        private void UpdateSource()
        {
            Update(() => _sourceProperty.SetValue(_source, ConvertValue<TSource>(_targetProperty.GetValue(_target))));
        }

        /// <summary>
        /// Copies a value unless a copy is under way, so that the change the copy raises is not copied back.
        /// </summary>
        private void Update(Action copy)
        {
            if (_updating)
            {
                return;
            }

            _updating = true;
            try
            {
                copy();
            }
            finally
            {
                _updating = false;
            }
        }
    }
}

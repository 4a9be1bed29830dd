// Stand-in for the Android-only part of MVVM Light (the served MvvmLightLibsStd10 has it only for a
// real Android): data binding from view models to views, the dispatcher and ActivityBase.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using Android.Views;

namespace GalaSoft.MvvmLight.Helpers
{
    /// <summary>
    /// Lets a view model's properties drive view properties through Binding, which SetBinding
    /// creates, with a dispatcher set-up and an activity base class beside it. Only OneWayToSource
    /// differs from the default one-way flow. MVVM Light's own BindingMode also has OneTime, OneWay
    /// and TwoWay, which this stub lacks.
    /// </summary>
    public enum BindingMode { Default, OneWayToSource }

    public abstract class Binding
    {
        public abstract void Detach();
    }

    /// <summary>
    /// Follows the source expression's path, listens to INotifyPropertyChanged along it and writes
    /// the target at start and on each change; OneWayToSource writes the source when the target
    /// view's property is written instead.
    /// </summary>
    public class Binding<TSource, TTarget> : Binding
    {
        readonly MemberExpression source, target;
        readonly BindingMode mode;
        readonly List<(INotifyPropertyChanged owner, PropertyChangedEventHandler handler)> listening = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
        View targetView;

        internal Binding(Expression<Func<TSource>> source, Expression<Func<TTarget>> target, BindingMode mode)
        {
            this.source = (MemberExpression)source.Body;
            this.target = (MemberExpression)target.Body;
            this.mode = mode;
            if (mode == BindingMode.OneWayToSource)
            {
                targetView = Evaluate(this.target.Expression) as View;
                targetView.Written += OnTargetWritten;
            }
            else
            {
                Listen();
                Write(this.target, Evaluate(this.source));
            }
        }

        void Listen()
        {
            for (var member = source; member != null; member = member.Expression as MemberExpression)
            {
                string name = member.Member.Name;
                if (Evaluate(member.Expression) is INotifyPropertyChanged owner)
                {
                    PropertyChangedEventHandler handler = (s, e) =>
                    {
                        if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name) OnSourceChanged();
                    };
                    owner.PropertyChanged += handler;
                    listening.Add((owner, handler));
                }
            }
        }

        void OnSourceChanged()
        {
            StopListening();
            Listen();
            Write(target, Evaluate(source));
        }

        void OnTargetWritten(string property)
        {
            if (property == target.Member.Name) Write(source, Evaluate(target));
        }

        void StopListening()
        {
            foreach (var (owner, handler) in listening) owner.PropertyChanged -= handler;
            listening.Clear();
        }

        public override void Detach()
        {
            StopListening();
            if (targetView != null) targetView.Written -= OnTargetWritten;
        }

        static object Evaluate(Expression expression)
        {
            try
            {
                return Expression.Lambda<Func<object>>(Expression.Convert(expression, typeof(object))).Compile()();
            }
            catch (NullReferenceException)
            {
                return null;
            }
        }

        static void Write(MemberExpression member, object value)
        {
            var owner = Evaluate(member.Expression);
            if (owner == null) return;
            if (member.Member is PropertyInfo property) property.SetValue(owner, Convert(value, property.PropertyType));
            else if (member.Member is FieldInfo field) field.SetValue(owner, Convert(value, field.FieldType));
        }

        static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value)) return value ?? (type.IsValueType ? Activator.CreateInstance(type) : null);
            if (type == typeof(string)) return value.ToString();
            return System.Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type);
        }
    }

    public static class Extensions
    {
        public static Binding<TSource, TTarget> SetBinding<TSource, TTarget>(this object targetObject,
            Expression<Func<TSource>> sourcePropertyExpression, Expression<Func<TTarget>> targetPropertyExpression,
            BindingMode mode = BindingMode.Default) =>
            new Binding<TSource, TTarget>(sourcePropertyExpression, targetPropertyExpression, mode);
    }
}

namespace GalaSoft.MvvmLight.Threading
{
    /// <summary>
    /// Initialize is the only member here. MVVM Light's DispatcherHelper also offers
    /// CheckBeginInvokeOnUI and RunAsync for running code on the UI thread, and this stub provides
    /// neither.
    /// </summary>
    public static class DispatcherHelper
    {
        static SynchronizationContext uiDispatcher;

        /// <summary>Takes the UI thread's context, as the app calls it from the UI thread.</summary>
        public static void Initialize() => uiDispatcher = SynchronizationContext.Current;
    }
}

namespace GalaSoft.MvvmLight.Views
{
    public class ActivityBase : Android.App.Activity { }
}

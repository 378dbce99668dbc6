/*
 * Reflection hooks a handler onto a view event picked by name when the behavior is attached, and
 * passes each raise of that event on to a bindable command. The behavior copies the view's
 * BindingContext and follows its changes, so Command and CommandParameter bindings resolve against
 * the page's view model. _eventInfo and _handler are set together in OnAttachedTo, and
 * OnDetachingFrom uses them to remove exactly the delegate that was added. Detaching therefore
 * relies on an attach that completed.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Renrador.Mobile.Core.Behaviors
{
    /// <summary>
    /// Runs Command when the view raises the event named EventName. The command gets the event's
    /// arguments, or a CommandParameterEventArgs holding both when a CommandParameter is given.
    /// Bindings are resolved against the view's BindingContext.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        private EventInfo _eventInfo;
        private Delegate _handler;

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// EventName must be set before the behavior is added to the view.
        /// </summary>
        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            // A behavior does not inherit its view's BindingContext, so it is copied here and
            // again on every change; without this, Command would stay unbound.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;

            // GetRuntimeEvent also finds inherited public events. A name the view lacks fails the
            // attach at once, rather than leaving a handler that never fires.
            _eventInfo = bindable.GetType().GetRuntimeEvent(EventName)
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event {EventName}");
            // OnEvent is bound to this instance as the event's own handler type, e.g.
            // EventHandler<ItemTappedEventArgs>. That works because its (object, EventArgs)
            // parameters accept any narrower EventArgs.
            _handler = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent)).CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(bindable, _handler);
        }

        protected override void OnDetachingFrom(View bindable)
        {
            // Removal needs the same delegate instance that was added, which is why it was stored.
            _eventInfo.RemoveEventHandler(bindable, _handler);
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            BindingContext = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnViewBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = ((BindableObject)sender).BindingContext;
        }

        private void OnEvent(object sender, EventArgs e)
        {
            // For example, with no CommandParameter an ItemTapped raise passes its
            // ItemTappedEventArgs unchanged; with one set, the command gets the wrapper and must
            // unwrap EventArgs itself.
            var parameter = CommandParameter == null
                ? (object)e
                : new CommandParameterEventArgs { CommandParameter = CommandParameter, EventArgs = e };
            // CanExecute is asked about the same object that Execute then receives.
            if (Command != null && Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }
    }
}

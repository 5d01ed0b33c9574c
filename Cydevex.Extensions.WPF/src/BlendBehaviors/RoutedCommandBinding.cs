using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace Cydevex.Extensions.WPF.BlendBehaviors
{
    /// <summary>
    ///     Blend Behavior for binding RoutedCommand, which is an Application-Scope Defined Command, to Command Dependency
    ///     Property.
    /// </summary>
    public sealed class RoutedCommandBinding : Behavior<FrameworkElement>
    {
        
        /// <summary>
        ///     Dependency Property for Command.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(RoutedCommandBinding),
                new PropertyMetadata(null)
            );
        
        /// <summary>
        ///     Command is accessed via Command Dependency Property.
        /// </summary>
        public ICommand? Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
        
        /// <summary>
        ///     Selected Routed Command in the AssociatedObject.CommandBindings.
        /// </summary>
        public ICommand? RoutedCommand { get; set; }
        /// <summary>
        ///     Whether to pass event args to the Command Dependency Property.
        /// </summary>
        public bool PassEventArgs { get; set; }

        private CommandBinding? _commandBinding;

        
        /// <inheritdoc />
        /// <summary>
        ///     This method adds the Applications-Scope Defined Command to the AssociatedObject.CommandBindings.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            // With no RoutedCommand set when the behavior attaches, no binding is added and
            // setting it later has no effect.
            if (RoutedCommand is null) return;
            // The binding is added to the element's own CommandBindings, so it applies only when
            // the routed command reaches this element or its descendants.
            _commandBinding = new CommandBinding(RoutedCommand, HandleExecuted, HandleCanExecute);
            AssociatedObject.CommandBindings.Add(_commandBinding);
        }

        protected override void OnDetaching()
        {
            if (_commandBinding != null)
            {
                AssociatedObject.CommandBindings.Remove(_commandBinding);
                _commandBinding = null;
            }
            base.OnDetaching();
        }
        
        
        private void HandleCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // A null Command reports false, which disables sources bound to the routed command.
            e.CanExecute = Command?.CanExecute(e.Parameter) is true;
            // Marking the query handled stops it from bubbling to outer bindings for the same
            // command.
            e.Handled = true;
        }

        private void HandleExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // With PassEventArgs true the Command receives the ExecutedRoutedEventArgs instead of
            // the command parameter.
            Command?.Execute(PassEventArgs ? e : e.Parameter);
            e.Handled = true;
        }
    }
}

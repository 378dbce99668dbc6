using System;

namespace Renrador.Mobile.Core.Behaviors
{
    /// <summary>
    /// What EventToCommandBehavior hands to its command: the bound command parameter together with
    /// the event's own arguments.
    /// </summary>
    public class CommandParameterEventArgs : EventArgs
    {
        public object CommandParameter { get; set; }

        public EventArgs EventArgs { get; set; }
    }
}

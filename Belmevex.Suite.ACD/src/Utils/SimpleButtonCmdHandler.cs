/*
 * Implements part of WPF's ICommand. Subscribers attach to CanExecuteChanged to learn when
 * executability may change.
 */
using System;
using System.Windows.Input;

namespace Belmevex.Suite.ACD.Utils
{
    public partial class SimpleButtonCmdHandler : ICommand
    {
        public event EventHandler CanExecuteChanged;

#pragma warning disable 067
        private EventHandler m_event;
#pragma warning restore 067
    }
}

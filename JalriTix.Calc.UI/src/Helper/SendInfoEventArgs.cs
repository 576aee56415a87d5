using System.Windows;
using JalriTix.Calc.UI.DataStructure;

namespace JalriTix.Calc.UI.Helper
{
    /// <summary>
    /// A routed event that carries the configuration or the formula it is about.
    /// </summary>
    public class SendInfoEventArgs : RoutedEventArgs
    {
        public SendInfoEventArgs(RoutedEvent routedEvent, CalculationConfig calculationConfig) : base(routedEvent)
        {
            CalculationConfigProp = calculationConfig;
        }

        public SendInfoEventArgs(RoutedEvent routedEvent, Formula formula) : base(routedEvent)
        {
            FormulaProp = formula;
        }

        public CalculationConfig CalculationConfigProp { get; }
        public Formula FormulaProp { get; }
    }
}

namespace JalriTix.Calc.UI.View
{
    public class App : System.Windows.Application
    {
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            // The window takes the host's categories (none when it runs alone) and edits the shared configurations that import and export use.
            JalriTix.Calc.UI.DataStructure.StaticDataStructureVM.ParameterCalculationConfigs = new JalriTix.Calc.UI.DataStructure.ParameterCalculationConfigs();
            this.Startup += (s, e) => new ConfigurationsWindow(new System.Collections.Generic.List<JalriTix.Calc.UI.Models.BuiltInCategoryModel>()) { CalculationConfigsVM = new JalriTix.Calc.UI.DataStructure.DataStructureViewModel { ParameterCalculationConfigs = JalriTix.Calc.UI.DataStructure.StaticDataStructureVM.ParameterCalculationConfigs } }.ShowDialog();
        }
        
        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            JalriTix.Calc.UI.View.App app = new JalriTix.Calc.UI.View.App();
            app.InitializeComponent();
            app.Run();
        }
    }
}

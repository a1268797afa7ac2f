using System;
using System.Windows;
using System.IO;
using System.Reflection;
using System.Windows.Controls;
using System.Diagnostics;

namespace TechTool
{
    public class App : Application
    {
        #region Constructors

        public App()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                //This handler is called only when the common language runtime tries to bind to the assembly and fails.
                Assembly executingAssembly = Assembly.GetExecutingAssembly();

                //Looks for a library embedded as a resource in the main assembly.
                string[] arrResources = Array.FindAll(executingAssembly.GetManifestResourceNames(), s => s.EndsWith(new AssemblyName(args.Name).Name + ".dll"));
                if (arrResources.Length > 0)
                {
                    var resourceName = arrResources[0];
                    using (Stream stream = executingAssembly.GetManifestResourceStream(resourceName))
                    {
                        if (stream == null) return null; //return null if dll is not included in this assembly
                        var block = new byte[stream.Length];
                        stream.Read(block, 0, block.Length);
                        return Assembly.Load(block);
                    }
                }
                return null;
            };
        }

        #endregion
        #region Methods

        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            this.StartupUri = new System.Uri("View\\MainWindow.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\App.xaml"
            #line default
            #line hidden
            System.Uri resourceLocater = new System.Uri("/DrataTix;component/app.xaml", System.UriKind.Relative);
            
            #line 1 "..\..\App.xaml"
            System.Windows.Application.LoadComponent(this, resourceLocater);
            
            #line default
            #line hidden
        }

        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCode()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            SplashScreen splashscreen = new SplashScreen("images/splashscreen.jpg");
            splashscreen.Show(true);

            TechTool.App app = new TechTool.App();
            app.InitializeComponent();
            app.Run();
         }

        #endregion
        #region Fields

        private bool _contentLoaded;

        #endregion
    }
}

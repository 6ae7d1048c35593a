// Stand-in for the maker's application framework (Nfx.Wpf): a plain WPF Application that holds
// the product policy. It adds no licence check of its own.
using System.Globalization;
using System.Windows;
using Ellemex.Framework.Policy;
using Ellemex.Framework.Toolkit;

namespace Ellemex.Framework.Wpf
{
    /// <summary>
    /// Application base class of the product: sets up its policy at start-up.
    /// </summary>
    public class EllemexApplication : Application
    {
        protected EllemexApplication(ApplicationPolicy policy)
        {
            ApplicationPolicy = policy;
        }

        /// <summary>
        /// The policy the application was built with.
        /// </summary>
        protected ApplicationPolicy ApplicationPolicy { get; }

        /// <summary>
        /// The culture the user interface is shown in.
        /// </summary>
        public CultureInfo UICulture => CultureInfo.CurrentUICulture;

        /// <summary>
        /// Sets up the policy first; when that fails, OnStartupFailed is called.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                ApplicationPolicy.Initialize();
            }
            catch (FrameworkException ex)
            {
                OnStartupFailed(ex);
            }
            base.OnStartup(e);
        }

        protected virtual void OnStartupFailed(FrameworkException ex)
        {
            Logger.Error("Application start-up failed: " + ex.Message);
        }
    }
}

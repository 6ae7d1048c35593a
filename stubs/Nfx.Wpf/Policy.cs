// Stand-in for the maker's application policies (Nfx.Wpf). The licensing objects a real policy
// would hand out are not part of this build: every request for one is answered with none.
using System;
using Ellemex.Framework.Toolkit;
using Ellemex.License;

namespace Ellemex.Framework.Policy
{
    /// <summary>
    /// Policy of an application: which product it is and the objects it provides.
    /// </summary>
    public abstract class ApplicationPolicy
    {
        protected ApplicationPolicy(EllemexApplicationId applicationId)
        {
            ApplicationId = applicationId;
        }

        public EllemexApplicationId ApplicationId { get; }

        /// <summary>
        /// Fails for an application id the framework does not know.
        /// </summary>
        public virtual void Initialize()
        {
            if (!Enum.IsDefined(typeof(EllemexApplicationId), ApplicationId))
            {
                throw new FrameworkException("Unknown application id " + ApplicationId);
            }
        }

        /// <summary>
        /// No licence objects exist in this build, so there is none to return.
        /// </summary>
        public object GetUnderlyingObject(string objectName)
        {
            return null;
        }
    }

    /// <summary>
    /// Policy of the product generation the program belongs to.
    /// </summary>
    public class Ellemex11Policy : ApplicationPolicy
    {
        public Ellemex11Policy(EllemexApplicationId applicationId)
            : base(applicationId)
        {
        }
    }
}

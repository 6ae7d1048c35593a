/*
 * Declares the attached boolean property AllowsTransparencyOnXP, with static get and set accessors
 * that throw on a null target.
 */
using System;
using System.Windows;
using System.Windows.Shell;

namespace SelleVan
{
	public static class WindowHelper
	{
		public static bool GetAllowsTransparencyOnXP(DependencyObject target)
		{
			if (target == null)
			{
				throw new ArgumentNullException("target");
			}
			return (bool)target.GetValue(AllowsTransparencyOnXPProperty);
		}

		public static void SetAllowsTransparencyOnXP(DependencyObject target, bool value)
		{
			if (target == null)
			{
				throw new ArgumentNullException("target");
			}
			target.SetValue(AllowsTransparencyOnXPProperty, value);
		}

		/// <summary>
		/// No metadata is given, so a target that never had the property set reads false, the bool
		/// default.
		/// </summary>
		public static readonly DependencyProperty AllowsTransparencyOnXPProperty = DependencyProperty.RegisterAttached("AllowsTransparencyOnXP", typeof(bool), typeof(WindowHelper));

	}
}

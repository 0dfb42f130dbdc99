using System;

namespace Alrodor.Common.Events
{
	/// <summary>
	/// Activation event arguments class
	/// </summary>
	public class ActivationEventArgs : EventArgs
	{
		private bool _activate;
		private int _activationDays;

		/// <summary>
		/// Constructs an empty activation event argument instance
		/// </summary>
		public ActivationEventArgs()
		{
		}

		/// <summary>
		/// Constructs an activation event argument instance
		/// </summary>
		/// <param name="activate">Activate flag, true if the product is activated false if deactivating</param>
		/// <param name="activationDays">Activation days</param>
		public ActivationEventArgs(bool activate, int activationDays)
		{
			_activate = activate;
			_activationDays = activationDays;
		}

        /// <summary>
        /// Activation flag, true if the product is activated false if deactivating.
        /// If the expiration is 0 this flag will always be true
        /// </summary>
		public bool Activate
		{
			get { return _activate; }
			set { _activate = value; }
		}

		/// <summary>
		/// Number of activation days.  The AlrodorHost will use this property to query
		///  the activation status after a successful call to the OnActivateProduct event.
		/// </summary>
		public int ActivationDays
		{
			get { return _activationDays; }
			set { _activationDays = value; }
		}
	}

	/// <summary>
	/// Activation event helper class
	/// </summary>
	public class ActivationEventHelper
	{
		/// <summary>
		/// The event notification that the AlrodorSuite needs to be activated
		/// </summary>
		public static event ActivateProductEventHandler ActivateProduct;

		/// <summary>
		/// Call this to notify subscribers of activation request
		/// </summary>
		/// <param name="e">Activation event arguments</param>
		public static void OnActivateProduct(ActivationEventArgs e)
		{
			if (ActivateProduct != null)
			{
				ActivateProduct(null, e);
			}
		}
	}
}

/*
 * Runs a service call through the inherited ServiceCallerAgent behaviour, then activates one of
 * two nested service-caller agents depending on one returned value. Activation first makes sure
 * the named return parameter is requested. The base call then imports the results into the working
 * set. That value is compared with ConditionSuccessValue, and either OnSuccess or OnFailure is
 * activated with the same working set.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;

using Sage.AOF;
using Sage.Diagnostics;

namespace Sage.Business.Shared
{
	/// <summary>
	/// Summary description for ConditionalServiceCallerAgent.
	/// </summary>
	[
		Description("Conditionally makes calls based on the results of the main service call"),
		Category("Business"),
	]
	public class ConditionalServiceCallerAgent : ServiceCallerAgent
	{
		#region Fields
		/// <summary>
		/// Compared case-insensitively with the returned value. It must be non-null whenever the
		/// return parameter is present, because it is upper-cased.
		/// </summary>
		private string _successValue = null;
		private string _returnParamName = null;

		/// <summary>
		/// Created lazily by OnSuccess and OnFailure; while null, the matching sub-agent has never
		/// been touched through its property.
		/// </summary>
		private ServiceCallerAgent _successAgent = null;
		private ServiceCallerAgent _failureAgent = null;
		#endregion

		#region Constructor
		public ConditionalServiceCallerAgent() : base()
		{
		}
		#endregion

		#region Event Handlers
		protected override void OnActivate()
		{
			ArgumentValidator.ValidateNonEmptyString(ConditionalReturnParamName, "ConditionalReturnParamName", this.GetType().ToString());

			// Must run before base.OnActivate so the base call requests the conditional parameter
			// and imports it into the working set that MeetsConditions then reads.
			PrepareReturnParams();				// add some additional parameters we need
			base.OnActivate();					// response to our activation

			if (MeetsConditions())				// do we meet our triggering conditions to fire?
			{
				// A sub-agent fires when it exists with a static Service, or when it names a
				// working-set service key. Reading OnSuccess here creates an empty agent if none
				// exists, and its blank key then fails the test.
				if ((this._successAgent != null && OnSuccess.Service.Length > 0) || OnSuccess.WorkingSetServiceKey.Length > 0)
				{
					OnSuccess.Activate(workingSet);
				}
			}
			else
			{
				if ((this._failureAgent != null && OnFailure.Service.Length > 0) || OnFailure.WorkingSetServiceKey.Length > 0)
				{
					OnFailure.Activate(workingSet);
				}
			}
		}
		#endregion Event Handlers

		#region Informational Methods
		private void PrepareReturnParams()
		{
			if (!(ReturnParams.Contains(ConditionalReturnParamName)))
			{
				ReturnParams.Add(ConditionalReturnParamName);
			}
		}

		private bool MeetsConditions()
		{
			bool returnValue = false;

			// A missing return value counts as failure, so the OnFailure branch is taken. Example:
			// a returned "yes" and a success value "YES" both become "YES" and match.
			if (workingSet.Contains(ConditionalReturnParamName))
			{
				string returnValueFromDb = workingSet.GetValue(ConditionalReturnParamName).ToString();
				string returnValueFromDbUp = returnValueFromDb.ToUpper();
				string successValueUp = ConditionSuccessValue.ToUpper();

				if (returnValueFromDbUp == successValueUp)
				{
					returnValue = true;
				}
			}

			return returnValue;
		}
		#endregion Informational Methods

		#region Public Properties
		[
			Description("The value that is the return param is compared against when deciding to activate the sub-agents"),
			Category("Conditional evaluation"),
		]
		public string ConditionSuccessValue
		{
			get
			{
				return _successValue;
			}

			set
			{
				_successValue = value;
			}
		}

		[
			Description("The name of the return parameter that will be compared against the success value"),
			Category("Conditional evaluation"),
		]
		public string ConditionalReturnParamName
		{
			get
			{
				return _returnParamName;
			}

			set
			{
				_returnParamName = value;
			}
		}

		[
			Category("Conditional execution"),
		]
		public ServiceCallerAgent OnSuccess
		{
			get
			{
				if (_successAgent == null)
				{
					_successAgent = new ServiceCallerAgent();
				}
				return this._successAgent;
			}
		}

		[
			Category("Conditional execution"),
		]
		public ServiceCallerAgent OnFailure
		{
			get
			{
				if (_failureAgent == null)
				{
					_failureAgent = new ServiceCallerAgent();
				}
				return this._failureAgent;
			}
		}
		#endregion Public Properties
	}
}

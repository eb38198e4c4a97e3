/*
 * Calls an entity service command through EntityService on activation and moves parameters between
 * the working set and that call. The service and command come from static properties unless a
 * working-set key overrides them. Input values are gathered from three sources, and
 * return-parameter names from two. When there are return names, the results are imported into the
 * working set and, if ExportReturnParams is set, added to an existing OutputParameterNames list;
 * otherwise the request is just executed.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;

using Sage.AOF;
using Sage.Diagnostics;
using Sage.Business.AOF;

namespace Sage.Business.Shared
{
	/// <summary>
	/// Summary description for ServiceCallerAgent.
	/// </summary>
	[
		Description("Calls into the specified service on activation"),
		Category("Business"),
	]
	public class ServiceCallerAgent : Agent
	{
		#region Fields
		private string _workingSetServiceKey = "";
		private string _workingSetCommandKey = "";
		private string _workingSetReturnParamsKey = "";
		private string _workingSetInputParamsKey = "";
		private string _command = "";
		private string _service = "";
		private Hashtable _inputParams = new Hashtable();
		private StringCollection _inputParamNames = new StringCollection();
		private StringCollection _returnParams = new StringCollection();
		/// <summary>
		/// On by default, so result names are exported unless this is switched off.
		/// </summary>
		private bool _exportReturnParams = true;
		#endregion

		#region Constructor
		public ServiceCallerAgent() : base()
		{
		}

		#endregion

		#region Event Handlers
		protected override void OnActivate()
		{
			string entityService = GetService();
			string command = GetCommand();
			Hashtable inputParams = GetInputParams();
			// A null array means no return names were configured, which selects the Execute branch
			// below.
			string[] returnParams = GetReturnParamsNames();

			EntityService es = new EntityService(EntityService.GetDefaultConnection(workingSet));
			// Service and command are joined with a colon; for example, service "Customer" and
			// command "Load" give "Customer:Load".
			string completeRequest = String.Format("{0}:{1}", entityService, command);

			if (returnParams != null)
			{
				Hashtable resultParams = null;
				// A null input table, returned by GetInputParams when nothing was gathered,
				// selects the overload without inputs.
				if (inputParams != null)
				{
					resultParams = es.ExecuteAndReturn(completeRequest, inputParams, returnParams);
				}
				else
				{
					resultParams = es.ExecuteAndReturn(completeRequest, returnParams);
				}

				// Every returned key/value pair is written into the working set, where later
				// agents such as ConditionalServiceCallerAgent read them.
				this.workingSet.ImportValues(resultParams);

				if (ExportReturnParams)
				{
					// Names are appended only when an OutputParameterNames StringCollection is
					// already in the working set; none is created here.
					if (this.workingSet.Contains("OutputParameterNames"))
					{
						StringCollection outputParams = (StringCollection)workingSet.GetValue("OutputParameterNames");

						foreach (object key in resultParams.Keys)
						{
							string currentKey = key.ToString();

							// Empty keys and names already listed are skipped, so repeated calls
							// add no duplicate entries.
							if (currentKey.Length > 0 && !outputParams.Contains(currentKey))
							{
								outputParams.Add(currentKey);
							}
						}
					}
				}
			}
			else
			{
				// just execute, we have no return params
				if (inputParams != null)
				{
					es.Execute(completeRequest, inputParams);
				}
				else
				{
					es.Execute(completeRequest);
				}
			}
		}
		#endregion Event Handlers

		#region Informational Methods
		private string GetService()
		{
			string service = Service;
			// A non-empty WorkingSetServiceKey replaces Service entirely. The working-set value is
			// cast, so it must be a string, and the chosen value is then checked for being
			// non-empty.
			if (WorkingSetServiceKey.Length > 0)
			{
				service = (string)workingSet.GetValue(WorkingSetServiceKey);
			}
			ArgumentValidator.ValidateNonEmptyString(service, "Service", this.GetType().ToString());

			return service;
		}

		private string GetCommand()
		{
			string command = Command;
			// Same precedence as GetService: the working-set key, when set, replaces the static
			// Command.
			if (WorkingSetCommandKey.Length > 0)
			{
				command = (string)workingSet.GetValue(WorkingSetCommandKey);
			}
			ArgumentValidator.ValidateNonEmptyString(command, "Command", this.GetType().ToString());

			return command;
		}

		/// <summary>
		/// Earlier sources win on duplicate names: first the working-set name list, then
		/// InputParamNames, then the literal InputParams. Example: list {"A"}, InputParamNames
		/// {"A","B"} and InputParams {B=5, C=7}, with working-set values A=1 and B=2, give A=1,
		/// B=2, C=7.
		/// </summary>
		private Hashtable GetInputParams()
		{
			Hashtable inputParams = new Hashtable();

			if (WorkingSetInputParamsKey.Length > 0 && workingSet.Contains(WorkingSetInputParamsKey))
			{
				string[] includeParams = (string[])workingSet.GetValue(WorkingSetInputParamsKey);
				foreach (string param in includeParams)
				{
					// Names that are listed but absent from the working set are left out rather
					// than sent as null.
					if (workingSet.Contains(param))
					{
						inputParams.Add(param, workingSet.GetValue(param));
					}
				}
			}

			if (InputParamNames.Count > 0)
			{
				string[] include = new string[InputParamNames.Count];
				InputParamNames.CopyTo(include, 0);

				foreach (string currentParam in include)
				{
					if (workingSet.Contains(currentParam) && !inputParams.Contains(currentParam))
					{
						inputParams.Add(currentParam, workingSet.GetValue(currentParam));
					}
				}
			}

			foreach (object key in InputParams.Keys)
			{
				if (!(inputParams.Contains(key)))
				{
					inputParams.Add(key, InputParams[key]);
				}
			}

			// Returning null instead of an empty table lets OnActivate pick the overload without
			// inputs.
			if (inputParams.Count > 0)
			{
				return inputParams;
			}
			else
			{
				return null;
			}
		}

		private string[] GetReturnParamsNames()
		{
			StringCollection returnParamNames = new StringCollection();

			// Names from the working-set array come first, followed by any ReturnParams names not
			// already present. An empty result becomes null, so no return values are requested.
			if (WorkingSetReturnParamsKey.Length > 0 && workingSet.Contains(WorkingSetReturnParamsKey))
			{
				string[] returnFromWorkingSet = (string[])workingSet.GetValue(WorkingSetReturnParamsKey);
				if (returnFromWorkingSet != null)
				{
					returnParamNames.AddRange(returnFromWorkingSet);
				}
			}

			foreach (string param in ReturnParams)
			{
				if (!returnParamNames.Contains(param))
				{
					returnParamNames.Add(param);
				}
			}

			string[] returnValue = null;
			if (returnParamNames.Count > 0)
			{
				returnValue = new string[returnParamNames.Count];
				returnParamNames.CopyTo(returnValue, 0);
			}

			return returnValue;
		}
		#endregion Informational Methods

		#region Public Properties
		[
			Description("The name of a working set key that is the service to call.  Alternatively, statically specify the service to call using the Service property."),
			Category("WorkingSet Service Call Information"),
		]
		public string WorkingSetServiceKey
		{
			get
			{
				return _workingSetServiceKey;
			}

			set
			{
				_workingSetServiceKey = value;
			}
		}

		[
			Description("The name of a working set key that is the command to issue.  Alternatively, statically specify the command using the Command property."),
			Category("WorkingSet Service Call Information"),
		]
		public string WorkingSetCommandKey
		{
			get
			{
				return _workingSetCommandKey;
			}

			set
			{
				_workingSetCommandKey = value;
			}
		}

		[
			Description("Name of a WorkingSet value that is a string[] of input parameters to pass into the service.  The string[] will be used to export values from the working set before calling into the service in order to pass them into the service."),
			Category("WorkingSet Service Call Information"),
		]
		public string WorkingSetInputParamsKey
		{
			get
			{
				return _workingSetInputParamsKey;
			}

			set
			{
				_workingSetInputParamsKey = value;
			}
		}

		[
			Description("Name of a WorkingSet value that is a string[] of parameters to pass into the service"),
			Category("WorkingSet Service Call Information"),
		]
		public string WorkingSetReturnParamsKey
		{
			get
			{
				return _workingSetReturnParamsKey;
			}

			set
			{
				_workingSetReturnParamsKey = value;
			}
		}

		[
			Description("Specify the service to call or specify.  Alternatively use the WorkingSetServiceKey property."),
			Category("Static Service Call Information"),
		]
		public string Service
		{
			get
			{
				return _service;
			}

			set
			{
				_service = value;
			}
		}

		[
			Description("Specify the command to issue.  Alternatively use the WorkingSetCommandKey property."),
			Category("Static Service Call Information"),
		]
		public string Command
		{
			get
			{
				return _command;
			}

			set
			{
				_command = value;
			}
		}

		/// <summary>
		/// Get-only; callers and subclasses add names to this collection rather than replacing it.
		/// </summary>
		[
			Category("Static Service Call Information"),
			Description("collection of return parameters"),
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
			EditorAttribute("System.Windows.Forms.Design.StringCollectionEditor, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
		]
		public StringCollection ReturnParams
		{
			get
			{
				return _returnParams;
			}
		}

		[
			Category("Static Service Call Information"),
			Browsable(false),
			Description("string collection of input parameter names to be extracted from the working set"),
		]
		public StringCollection InputParamNames 
		{
			get 
			{ 
				return _inputParamNames; 
			}
		}

		/// <summary>
		/// Literal name/value pairs sent with every call; working-set values with the same name
		/// take precedence over them.
		/// </summary>
		[
			Category("Static Service Call Information"),
			Browsable(false),
			Description("hashtable of input params"),
		]
		public Hashtable InputParams
		{
			get
			{
				return _inputParams;
			}
		}

		[
			Category("Agent Properties"),
			Description("Control whether output parameters returned from this call are also to be returned by default from the calling service"),
		]
		public bool ExportReturnParams
		{
			get
			{
				return _exportReturnParams;
			}

			set
			{
				_exportReturnParams = value;
			}
		}
		#endregion Public Properties
	}
}

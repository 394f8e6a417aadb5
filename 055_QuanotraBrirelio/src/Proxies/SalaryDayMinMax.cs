/*
 * Client proxy for a SOAP salary declaration service, built on the WSE client protocol so that a
 * security policy can be attached to its calls. Each of the five operations has a blocking method
 * and a pair of async overloads. The blocking method passes its inputs to Invoke and unpacks the
 * returned object array by position. The async overloads create a completion callback once, hand
 * the inputs to InvokeAsync, and raise a public event whose event-args class reads the same array
 * layout. The constructor, the Url setter and the UseDefaultCredentials setter share one flag that
 * decides whether changing the URL may switch default credentials off.
 */
using System;

namespace Quanotra.Brirelio.Proxies
{
	/// <summary>
	/// Every call goes through the base Invoke or InvokeAsync, so the SOAP and XML attributes on
	/// each method decide the element names and namespaces sent on the wire; editing one changes
	/// the message the server receives.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
	[global::System.ComponentModel.DesignerCategoryAttribute("code")]
	[global::System.Web.Services.WebServiceBindingAttribute(Name = "SalaryDeclarationSOAPBinding", Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationService")]
	[global::System.Diagnostics.DebuggerStepThroughAttribute()]
	public class SalaryDeclarationServiceWse : Microsoft.Web.Services3.WebServicesClientProtocol
	{
		/// <summary>
		/// Completion callback for DeclareSalaryAsync; it is null until the first async call
		/// creates it, and every later call reuses the same delegate. The four fields below follow
		/// the same pattern for their operations.
		/// </summary>
		private global::System.Threading.SendOrPostCallback DeclareSalaryOperationCompleted;

		private global::System.Threading.SendOrPostCallback DeclareSalaryDeferredOperationCompleted;

		private global::System.Threading.SendOrPostCallback GetStatusFromDeferredDeclarationOperationCompleted;

		private global::System.Threading.SendOrPostCallback PingOperationCompleted;

		private global::System.Threading.SendOrPostCallback CheckInteroperabilityOperationCompleted;

		/// <summary>
		/// True once the caller has assigned UseDefaultCredentials, or once the constructor finds a
		/// non-local URL. While it stays false, the Url setter may turn default credentials off.
		/// </summary>
		private bool useDefaultCredentialsSetExplicitly;
				
		public SalaryDeclarationServiceWse()
		{
			// Callers aiming at another endpoint assign Url after construction, and that
			// assignment runs the Url setter below.
			this.Url = "http://declaration-test.example:8001/receiver/channel001/services/SalaryDeclaration";
			// Default credentials are switched on only for a localhost URL on port 1024 or higher.
			if ((this.IsLocalFileSystemWebService(this.Url) == true))
			{
				this.UseDefaultCredentials = true;
				// This must come after the assignment above, because the UseDefaultCredentials
				// setter has just set the flag to true. Resetting it keeps the credentials under
				// the proxy's control until the caller chooses.
				this.useDefaultCredentialsSetExplicitly = false;
			}
			else
			{
				// The URL is not local, so the flag is set to true and the Url setter will never
				// touch UseDefaultCredentials for this instance.
				this.useDefaultCredentialsSetExplicitly = true;
			}
		}
		
		/// <summary>
		/// Hides the base Url so that moving away from a local endpoint can withdraw the default
		/// credentials the constructor granted.
		/// </summary>
		public new string Url
		{
			get
			{
				return base.Url;
			}
			set
			{
				if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
							&& (this.useDefaultCredentialsSetExplicitly == false)) 
							&& (this.IsLocalFileSystemWebService(value) == false)))
				{
					// This writes the base property directly so the flag stays false; going
					// through the hiding property would mark the choice as explicit.
					base.UseDefaultCredentials = false;
				}
				// Assigned only after the check, since the check needs the previous URL.
				base.Url = value;
			}
		}

		#region Addtitional Functions
		/// <summary>
		/// Write-only; it forwards the WSE policy to SetPolicy, so the policy's assertions govern
		/// the calls made through this proxy afterwards.
		/// </summary>
		public Microsoft.Web.Services3.Design.Policy Policy
		{
			set
			{
				this.SetPolicy(value);
			}
		}

		/// <summary>
		/// Hides the base property so that every assignment, including the one in the constructor,
		/// marks the credentials as chosen.
		/// </summary>
		new public bool UseDefaultCredentials
		{
			get
			{
				return base.UseDefaultCredentials;
			}
			set
			{
				base.UseDefaultCredentials = value;
				this.useDefaultCredentialsSetExplicitly = true;
			}
		}

		#endregion

		/// <summary>
		/// Raised from OnDeclareSalaryOperationCompleted when an async DeclareSalary call ends,
		/// whether it succeeded, failed or was cancelled.
		/// </summary>
		public event DeclareSalaryCompletedEventHandler DeclareSalaryCompleted;
		
		public event DeclareSalaryDeferredCompletedEventHandler DeclareSalaryDeferredCompleted;
		
		public event GetStatusFromDeferredDeclarationCompletedEventHandler GetStatusFromDeferredDeclarationCompleted;
		
		public event PingCompletedEventHandler PingCompleted;
		
		public event CheckInteroperabilityCompletedEventHandler CheckInteroperabilityCompleted;
		
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes", ResponseNamespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: global::System.Xml.Serialization.XmlElementAttribute("ResponseContext", Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")]
		public ResponseContextType DeclareSalary([global::System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] RequestContextType RequestContext, [global::System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] JobType Job, [global::System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] SubstitutionType Substitution, [global::System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] SalaryDeclarationType SalaryDeclaration, [global::System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] out PlausibilityStateType PlausibilityState, [global::System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] out bool JobFinished)
		{
			// The request parts are positional and must match the declared parameter order; the
			// out parameters are not sent.
			object[] results = this.Invoke("DeclareSalary", new object[] {
						RequestContext,
						Job,
						Substitution,
						SalaryDeclaration});
			// The response array holds the return value at index 0, followed by the out values in
			// declaration order: 1 is PlausibilityState and 2 is JobFinished.
			PlausibilityState = ((PlausibilityStateType)(results[1]));
			JobFinished = ((bool)(results[2]));
			return ((ResponseContextType)(results[0]));
		}
		
		/// <summary>
		/// Convenience overload that starts the call with a null user state.
		/// </summary>
		public void DeclareSalaryAsync(RequestContextType RequestContext, JobType Job, SubstitutionType Substitution, SalaryDeclarationType SalaryDeclaration)
		{
			this.DeclareSalaryAsync(RequestContext, Job, Substitution, SalaryDeclaration, null);
		}
		
		public void DeclareSalaryAsync(RequestContextType RequestContext, JobType Job, SubstitutionType Substitution, SalaryDeclarationType SalaryDeclaration, object userState)
		{
			// The callback is created on first use, then stored and reused for later calls.
			if ((this.DeclareSalaryOperationCompleted == null))
			{
				this.DeclareSalaryOperationCompleted = new global::System.Threading.SendOrPostCallback(this.OnDeclareSalaryOperationCompleted);
			}
			this.InvokeAsync("DeclareSalary", new object[] {
						RequestContext,
						Job,
						Substitution,
						SalaryDeclaration}, this.DeclareSalaryOperationCompleted, userState);
		}
		
		/// <summary>
		/// arg is the InvokeCompletedEventArgs built by the base class. If no handler is
		/// subscribed, the outcome, including any error, is dropped silently.
		/// </summary>
		private void OnDeclareSalaryOperationCompleted(object arg)
		{
			if ((this.DeclareSalaryCompleted != null))
			{
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				// Results, Error, Cancelled and UserState are forwarded unchanged; the error is
				// only surfaced when a handler reads a result property.
				this.DeclareSalaryCompleted(this, new DeclareSalaryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes", ResponseNamespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: global::System.Xml.Serialization.XmlElementAttribute("ResponseContext", Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")]
		public ResponseContextType DeclareSalaryDeferred([global::System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] RequestContextType RequestContext, [global::System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] JobType Job, [global::System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] SubstitutionType Substitution, [global::System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] SalaryDeclarationType SalaryDeclaration, [global::System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] out string JobKey)
		{
			// Sends the same four parts as DeclareSalary but expects a job key back instead of a
			// finished result.
			object[] results = this.Invoke("DeclareSalaryDeferred", new object[] {
						RequestContext,
						Job,
						Substitution,
						SalaryDeclaration});
			// Index 1 carries the job key, which GetStatusFromDeferredDeclaration takes to ask
			// about this deferred job.
			JobKey = ((string)(results[1]));
			return ((ResponseContextType)(results[0]));
		}
		
		public void DeclareSalaryDeferredAsync(RequestContextType RequestContext, JobType Job, SubstitutionType Substitution, SalaryDeclarationType SalaryDeclaration)
		{
			this.DeclareSalaryDeferredAsync(RequestContext, Job, Substitution, SalaryDeclaration, null);
		}
		
		public void DeclareSalaryDeferredAsync(RequestContextType RequestContext, JobType Job, SubstitutionType Substitution, SalaryDeclarationType SalaryDeclaration, object userState)
		{
			if ((this.DeclareSalaryDeferredOperationCompleted == null))
			{
				this.DeclareSalaryDeferredOperationCompleted = new global::System.Threading.SendOrPostCallback(this.OnDeclareSalaryDeferredOperationCompleted);
			}
			this.InvokeAsync("DeclareSalaryDeferred", new object[] {
						RequestContext,
						Job,
						Substitution,
						SalaryDeclaration}, this.DeclareSalaryDeferredOperationCompleted, userState);
		}
		
		private void OnDeclareSalaryDeferredOperationCompleted(object arg)
		{
			if ((this.DeclareSalaryDeferredCompleted != null))
			{
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.DeclareSalaryDeferredCompleted(this, new DeclareSalaryDeferredCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes", ResponseNamespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: global::System.Xml.Serialization.XmlElementAttribute("ResponseContext", Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")]
		public ResponseContextType GetStatusFromDeferredDeclaration([global::System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] RequestContextType RequestContext, [global::System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] string JobKey, [global::System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] out PlausibilityStateType PlausibilityState, [global::System.Xml.Serialization.XmlElementAttribute(Namespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationContainer")] out bool JobFinished)
		{
			// Only the request context and the job key are sent.
			object[] results = this.Invoke("GetStatusFromDeferredDeclaration", new object[] {
						RequestContext,
						JobKey});
			// Same layout as the DeclareSalary response: 0 is ResponseContext, 1 is
			// PlausibilityState and 2 is JobFinished.
			PlausibilityState = ((PlausibilityStateType)(results[1]));
			JobFinished = ((bool)(results[2]));
			return ((ResponseContextType)(results[0]));
		}
		
		public void GetStatusFromDeferredDeclarationAsync(RequestContextType RequestContext, string JobKey)
		{
			this.GetStatusFromDeferredDeclarationAsync(RequestContext, JobKey, null);
		}
		
		public void GetStatusFromDeferredDeclarationAsync(RequestContextType RequestContext, string JobKey, object userState)
		{
			if ((this.GetStatusFromDeferredDeclarationOperationCompleted == null))
			{
				this.GetStatusFromDeferredDeclarationOperationCompleted = new global::System.Threading.SendOrPostCallback(this.OnGetStatusFromDeferredDeclarationOperationCompleted);
			}
			this.InvokeAsync("GetStatusFromDeferredDeclaration", new object[] {
						RequestContext,
						JobKey}, this.GetStatusFromDeferredDeclarationOperationCompleted, userState);
		}
		
		private void OnGetStatusFromDeferredDeclarationOperationCompleted(object arg)
		{
			if ((this.GetStatusFromDeferredDeclarationCompleted != null))
			{
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.GetStatusFromDeferredDeclarationCompleted(this, new GetStatusFromDeferredDeclarationCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes", ResponseNamespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public void Ping(ref string Echo)
		{
			// Echo is both sent and replaced. With a void return, index 0 of the results holds the
			// ref value.
			object[] results = this.Invoke("Ping", new object[] {
						Echo});
			Echo = ((string)(results[0]));
		}
		
		/// <summary>
		/// Async methods cannot take ref parameters, so the returned echo is read from
		/// PingCompletedEventArgs.Echo.
		/// </summary>
		public void PingAsync(string Echo)
		{
			this.PingAsync(Echo, null);
		}
		
		public void PingAsync(string Echo, object userState)
		{
			if ((this.PingOperationCompleted == null))
			{
				this.PingOperationCompleted = new global::System.Threading.SendOrPostCallback(this.OnPingOperationCompleted);
			}
			this.InvokeAsync("Ping", new object[] {
						Echo}, this.PingOperationCompleted, userState);
		}
		
		private void OnPingOperationCompleted(object arg)
		{
			if ((this.PingCompleted != null))
			{
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.PingCompleted(this, new PingCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		[global::System.Web.Services.Protocols.SoapDocumentMethodAttribute("", RequestNamespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes", ResponseNamespace = "http://www.brirelio.ch/schema/sd/20051002/SalaryDeclarationServiceTypes", Use = global::System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = global::System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		[return: global::System.Xml.Serialization.XmlElementAttribute("UmlautStringIsCorrect")]
		public bool CheckInteroperability(ref string UmlautString, decimal FirstOperand, decimal SecondOperand, ref System.DateTime SystemDateTime, string MonitoringID, out bool FirstOperandIsCorrect, out decimal AdditionResult, out decimal SubtractionResult)
		{
			// Only inputs are sent: the two ref parameters travel with the value parameters, and
			// the three out parameters are left out.
			object[] results = this.Invoke("CheckInteroperability", new object[] {
						UmlautString,
						FirstOperand,
						SecondOperand,
						SystemDateTime,
						MonitoringID});
			// Layout traced from the indices: 0 is the UmlautStringIsCorrect return value, 1 is
			// UmlautString, 2 is SystemDateTime, 3 is FirstOperandIsCorrect, 4 is AdditionResult
			// and 5 is SubtractionResult. The ref values come first, then the out values, in
			// declaration order.
			UmlautString = ((string)(results[1]));
			SystemDateTime = ((System.DateTime)(results[2]));
			FirstOperandIsCorrect = ((bool)(results[3]));
			AdditionResult = ((decimal)(results[4]));
			SubtractionResult = ((decimal)(results[5]));
			return ((bool)(results[0]));
		}
		
		/// <summary>
		/// The ref values are taken by value here; their updated versions are read from
		/// CheckInteroperabilityCompletedEventArgs.
		/// </summary>
		public void CheckInteroperabilityAsync(string UmlautString, decimal FirstOperand, decimal SecondOperand, System.DateTime SystemDateTime, string MonitoringID)
		{
			this.CheckInteroperabilityAsync(UmlautString, FirstOperand, SecondOperand, SystemDateTime, MonitoringID, null);
		}
		
		public void CheckInteroperabilityAsync(string UmlautString, decimal FirstOperand, decimal SecondOperand, System.DateTime SystemDateTime, string MonitoringID, object userState)
		{
			if ((this.CheckInteroperabilityOperationCompleted == null))
			{
				this.CheckInteroperabilityOperationCompleted = new global::System.Threading.SendOrPostCallback(this.OnCheckInteroperabilityOperationCompleted);
			}
			this.InvokeAsync("CheckInteroperability", new object[] {
						UmlautString,
						FirstOperand,
						SecondOperand,
						SystemDateTime,
						MonitoringID}, this.CheckInteroperabilityOperationCompleted, userState);
		}
		
		private void OnCheckInteroperabilityOperationCompleted(object arg)
		{
			if ((this.CheckInteroperabilityCompleted != null))
			{
				global::System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((global::System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.CheckInteroperabilityCompleted(this, new CheckInteroperabilityCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
			}
		}
		
		/// <summary>
		/// Passes userState to the base class to cancel the pending async call started with that
		/// state. That call's completion event then reports Cancelled.
		/// </summary>
		public new void CancelAsync(object userState)
		{
			base.CancelAsync(userState);
		}
		
		private bool IsLocalFileSystemWebService(string url)
		{
			if (((url == null) || (url == string.Empty)))
			{
				return false;
			}
			System.Uri wsUri = new System.Uri(url);
			if (((wsUri.Port >= 1024) && (string.Compare(wsUri.Host, "localHost", global::System.StringComparison.OrdinalIgnoreCase) == 0)))
			{
				return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// Handler type for DeclareSalaryCompleted; e exposes the unpacked response.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
	public delegate void DeclareSalaryCompletedEventHandler(object sender, DeclareSalaryCompletedEventArgs e);
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
	[global::System.Diagnostics.DebuggerStepThroughAttribute()]
	[global::System.ComponentModel.DesignerCategoryAttribute("code")]
	public partial class DeclareSalaryCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs
	{
		/// <summary>
		/// This is the result array from the async call, with the same index layout as the blocking
		/// DeclareSalary method.
		/// </summary>
		private object[] results;
		
		internal DeclareSalaryCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
				base(exception, cancelled, userState)
		{
			this.results = results;
		}
		
		public PlausibilityStateType PlausibilityState
		{
			get
			{
				// RaiseExceptionIfNecessary throws when the call failed or was cancelled, so the
				// array is never indexed after an unsuccessful call.
				this.RaiseExceptionIfNecessary();
				return ((PlausibilityStateType)(this.results[1]));
			}
		}
		
		public bool JobFinished
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((bool)(this.results[2]));
			}
		}
		
		public ResponseContextType Result
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((ResponseContextType)(this.results[0]));
			}
		}
	}
	
	/// <summary>
	/// Handler type for DeclareSalaryDeferredCompleted.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
	public delegate void DeclareSalaryDeferredCompletedEventHandler(object sender, DeclareSalaryDeferredCompletedEventArgs e);
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
	[global::System.Diagnostics.DebuggerStepThroughAttribute()]
	[global::System.ComponentModel.DesignerCategoryAttribute("code")]
	public partial class DeclareSalaryDeferredCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs
	{
		/// <summary>
		/// Index 0 is the ResponseContext and index 1 is the job key, matching
		/// DeclareSalaryDeferred.
		/// </summary>
		private object[] results;
		
		internal DeclareSalaryDeferredCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
				base(exception, cancelled, userState)
		{
			this.results = results;
		}
		
		public string JobKey
		{
			get
			{
				// A failed or cancelled call throws here instead of returning a job key.
				this.RaiseExceptionIfNecessary();
				return ((string)(this.results[1]));
			}
		}
		
		public ResponseContextType Result
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((ResponseContextType)(this.results[0]));
			}
		}
	}
	
	/// <summary>
	/// Handler type for GetStatusFromDeferredDeclarationCompleted.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
	public delegate void GetStatusFromDeferredDeclarationCompletedEventHandler(object sender, GetStatusFromDeferredDeclarationCompletedEventArgs e);
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
	[global::System.Diagnostics.DebuggerStepThroughAttribute()]
	[global::System.ComponentModel.DesignerCategoryAttribute("code")]
	public partial class GetStatusFromDeferredDeclarationCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs
	{
		/// <summary>
		/// Same three-slot layout as the DeclareSalary results.
		/// </summary>
		private object[] results;
		
		internal GetStatusFromDeferredDeclarationCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
				base(exception, cancelled, userState)
		{
			this.results = results;
		}
		
		public PlausibilityStateType PlausibilityState
		{
			get
			{
				// Reading any property re-checks Error and Cancelled before indexing the array.
				this.RaiseExceptionIfNecessary();
				return ((PlausibilityStateType)(this.results[1]));
			}
		}
		
		public bool JobFinished
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((bool)(this.results[2]));
			}
		}
		
		public ResponseContextType Result
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((ResponseContextType)(this.results[0]));
			}
		}
	}
	
	/// <summary>
	/// Handler type for PingCompleted.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
	public delegate void PingCompletedEventHandler(object sender, PingCompletedEventArgs e);
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
	[global::System.Diagnostics.DebuggerStepThroughAttribute()]
	[global::System.ComponentModel.DesignerCategoryAttribute("code")]
	public partial class PingCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs
	{
		/// <summary>
		/// Holds a single slot: the echoed string at index 0.
		/// </summary>
		private object[] results;
		
		internal PingCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
				base(exception, cancelled, userState)
		{
			this.results = results;
		}
		
		public string Echo
		{
			get
			{
				// Index 0 here is the ref value, because Ping has no return value.
				this.RaiseExceptionIfNecessary();
				return ((string)(this.results[0]));
			}
		}
	}
	
	/// <summary>
	/// Handler type for CheckInteroperabilityCompleted.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
	public delegate void CheckInteroperabilityCompletedEventHandler(object sender, CheckInteroperabilityCompletedEventArgs e);
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
	[global::System.Diagnostics.DebuggerStepThroughAttribute()]
	[global::System.ComponentModel.DesignerCategoryAttribute("code")]
	public partial class CheckInteroperabilityCompletedEventArgs : global::System.ComponentModel.AsyncCompletedEventArgs
	{
		/// <summary>
		/// This is the six-slot array described at the blocking CheckInteroperability method.
		/// </summary>
		private object[] results;
		
		internal CheckInteroperabilityCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
				base(exception, cancelled, userState)
		{
			this.results = results;
		}
		
		public string UmlautString
		{
			get
			{
				// Throws for a failed or cancelled call before the array is read.
				this.RaiseExceptionIfNecessary();
				return ((string)(this.results[1]));
			}
		}
		
		public System.DateTime SystemDateTime
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((System.DateTime)(this.results[2]));
			}
		}
		
		public bool FirstOperandIsCorrect
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((bool)(this.results[3]));
			}
		}
		
		public decimal AdditionResult
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((decimal)(this.results[4]));
			}
		}
		
		public decimal SubtractionResult
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((decimal)(this.results[5]));
			}
		}
		
		/// <summary>
		/// Index 0 is the server's verdict on the umlaut string; the returned string itself is in
		/// index 1.
		/// </summary>
		public bool Result
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((bool)(this.results[0]));
			}
		}
	}
}

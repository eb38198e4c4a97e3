using Sage.AOF;

namespace Sage.Business.Shared
{
	/// <summary>
	/// Takes an Xml node and/or an XmlDataSet and processes changes to records contained within them
	/// </summary>
	public class XmlDataUpdatesService : ServiceBase
	{
		public XmlDataUpdatesService()
		{
		}

    /// <summary>
    /// Specify the factory to use for creating agents.
    /// </summary>
    protected override void InitializeFactory()
    {
      // This uses the same resource name as SharedAgentFactory, but looks it up in the assembly of
      // the runtime type, which may differ for subclasses.
      this.Factory = new ResourceAgentFactory("Sage.Business.Shared.XmlDataUpdatesServiceAgents", this.GetType().Assembly);
    }

    /// <summary>
    /// Specify the runtime license to use for this service.
    /// </summary>
		protected override string RuntimeLicense
    {
			get
      {
				return "<runtime-license-key>";
			}			
		}

    /// <summary>
    /// Specify the development license to use for this service.
    /// </summary>
    protected override string DeveloperLicense
    {
			get
      {
				return "<developer-license-key>";
			}			
		}
	}
}

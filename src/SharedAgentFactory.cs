using System.Reflection;
using Sage.AOF;

namespace Sage.Business.Shared
{
  /// <summary>
  /// Creates agents from the XmlDataUpdatesServiceAgents resource.
  /// </summary>
  public class SharedAgentFactory : ResourceAgentFactory
  {
    /// <summary>
    /// Empty constructor.
    /// </summary>
    public SharedAgentFactory() : base("Sage.Business.Shared.XmlDataUpdatesServiceAgents", Assembly.GetExecutingAssembly())
    {
    }
  } // end class SharedAgentFactory
} // end namespace Sage.Business.Shared

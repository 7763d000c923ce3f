namespace BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin
{
/// <summary>
/// This interface provides property members for configuring and enabling audit 
/// settings specific to the cache server within the Business Objects Enterprise.
/// </summary>
/// <remarks>
/// Note: This interface is currently not supported.
/// </remarks>
public interface ICacheServerAuditAdmin : IServerAuditAdmin
{
   /// <summary>
   /// Gets or sets the value of the audit setting for viewing cached instances
   /// succeeding.
   /// </summary>
   /// <value>
   /// A bool representing if viewing cache instances succeeding is audited.
   /// </value>
   /// <remarks>
   /// Note: This property is currently not supported.
   /// </remarks>
   bool ViewSucceeded { get; set; }


   /// <summary>
   /// Gets or sets the value of the audit setting for viewing cached instances 
   /// failing.
   /// </summary>
   /// <value>
   /// A bool representing if viewing cache instances failing is audited.
   /// </value> 
   /// <remarks>
   /// Note: This property is currently not supported.
   /// </remarks>
   bool ViewFailed { get; set; }

}
}

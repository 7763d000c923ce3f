namespace BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin
{
using BusinessObjects.Enterprise.Plugin.Desktop.Server;

/// <summary>
/// This IAuditAdmin interface provides property members for configuring
/// and enabling audit settings in BusinessObjects Enterprise.
/// </summary>
/// <remarks>
/// Note: This interface is currently not supported.
/// </remarks>
public interface IAuditAdmin : IServerAdmin
{
   /// <summary>
   /// Gets the server kind for the audit of caching information.
   /// </summary>
   /// <remarks>
   /// Note: This property is currently not supported.
   /// </remarks>
   string ServerKind { get; }

   /// <summary>
   /// Gets the server audit admin object.
   /// </summary>
   /// <value>
   /// The server audit object implements the IServerAuditAdmin
   /// interface.
   /// <note>
   /// Note: This property is currently not supported.
   /// </note>
   /// </value>
   IServerAuditAdmin ServerAuditAdmin { get;  }

   /// <summary>
   /// Gets or sets a value indicating whether the audit of caching information 
   /// and activity is enabled within the CMS.
   /// </summary>
   /// <value>
   /// A bool representing if caching information is audited.
   /// </value>
   /// <remarks>
   /// Note: This property is currently not supported.
   /// </remarks>
   bool Enabled { get; set; }

   /// <summary>
   /// Gets or sets the value of the devices to which auditing will send output.
   /// </summary>
   /// <value>
   /// A string that contains a list of tags.
   /// </value>
   /// <remarks>
   /// Note: This property is currently not supported.
   /// </remarks>
   string LogDir { get; set; }

   /// <summary>
   /// Commit changes to all edited and supported property values of the 
   /// audit properties.
   /// </summary>
   /// <remarks>
   /// Note: This method is currently not supported.
   /// </remarks>
   void Commit();
}
}

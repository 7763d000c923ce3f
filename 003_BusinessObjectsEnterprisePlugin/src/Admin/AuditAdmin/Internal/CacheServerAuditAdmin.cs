/*
 * Exposes the cache server's two audit switches as booleans; each getter uses getBoolProp and each
 * setter uses setServerProperty, keyed by the decimal string of a numeric event ID.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin.Internal
{
   using Admin = BusinessObjects.Enterprise.Admin;
   using Convert = System.Convert;

   internal sealed class CacheServerAuditAdmin
      : Admin.Internal.AbstractServiceAdmin
      , ICacheServerAuditAdmin
      , IServerAuditAdmin
   {
      private const int eCacheServer  = 3;
      /// <summary>
      /// The block base is 3 × 0x10000 = 196608, so view success is keyed "196609" and view failure
      /// "196610".
      /// </summary>
      private const int eCS_AuditBase = eCacheServer  * 0x10000;

      private const int eCS_ViewSuccess=(eCS_AuditBase+1);
      private const int eCS_ViewFail   =(eCS_AuditBase+2);

      private static readonly string VIEW_SUCCESS = Convert.ToString(eCS_ViewSuccess);
      private static readonly string VIEW_FAIL = Convert.ToString(eCS_ViewFail);

# region ICacheServerAuditAdmin implementation

      public bool ViewFailed
      {
         get { return getBoolProp(VIEW_FAIL); }
         set { setServerProperty(VIEW_FAIL, value); }
      }

      public bool ViewSucceeded
      {
         get { return getBoolProp(VIEW_SUCCESS); }
         set { setServerProperty(VIEW_SUCCESS, value); }
      }

# endregion
   }
}

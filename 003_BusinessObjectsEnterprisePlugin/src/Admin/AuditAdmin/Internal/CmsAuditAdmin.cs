/*
 * Exposes the CMS audit switches as boolean properties over the wrapped service admin. Each getter
 * calls getBoolProp and each setter calls setServerProperty with the decimal string of a numeric
 * event ID. The folder properties carry no keys of their own and route to the object properties,
 * so one switch answers to two names.
 */
namespace BusinessObjects.Enterprise.Plugin.Admin.AuditAdmin.Internal
{
   using Admin = BusinessObjects.Enterprise.Admin;
   using Convert = System.Convert;

   internal sealed class CmsAuditAdmin
      : Admin.Internal.AbstractServiceAdmin
      , ICmsAuditAdmin
      , IServerAuditAdmin
   {
      /// <summary>
      /// IDs are this base plus a small offset: 0x10000 = 65536, so concurrent logon success is
      /// 65537 and rights modification is 65546.
      /// </summary>
      private const int eCMS_AuditBase          = 0x10000;
      private const int eCMS_ConcLogonSucceeded =eCMS_AuditBase+1;
      private const int eCMS_NamedLogonSucceeded=eCMS_AuditBase+2;
      private const int eCMS_LogonFailed        =eCMS_AuditBase+3;
      private const int eCMS_UserLogoff         =eCMS_AuditBase+4;
      private const int eCMS_PasswordChanged    =eCMS_AuditBase+5;
      private const int eCMS_ObjectCreation     =eCMS_AuditBase+6;
      private const int eCMS_ObjectDeletion     =eCMS_AuditBase+7;
      private const int eCMS_ObjectModification =eCMS_AuditBase+8;
      private const int eCMS_JobFailsUnresponsiveJSC =eCMS_AuditBase+9;
      private const int eCMS_RightsModification      =eCMS_AuditBase+10;
      // This is incository_server.h but isn't in the SDK
      private const int eCMS_MetNumSessions           =eCMS_AuditBase+10;

      /// <summary>
      /// Convert.ToString turns each ID into its decimal digits, which serve as the property keys:
      /// 65537 becomes "65537", and object creation, 65536 + 6, becomes "65542".
      /// </summary>
      private static readonly string CONC_LOGON_SUCCEEDED = Convert.ToString(eCMS_ConcLogonSucceeded);
      private static readonly string NAMED_LOGON_SUCCEEDED = Convert.ToString(eCMS_NamedLogonSucceeded);
      private static readonly string LOGON_FAILED = Convert.ToString(eCMS_LogonFailed);
      private static readonly string USER_LOGOFF = Convert.ToString(eCMS_UserLogoff);
      private static readonly string PASSWORD_CHANGED = Convert.ToString(eCMS_PasswordChanged);
      private static readonly string OBJECT_CREATION = Convert.ToString(eCMS_ObjectCreation);
      private static readonly string OBJECT_DELETION = Convert.ToString(eCMS_ObjectDeletion);
      private static readonly string OBJECT_MODIFICATION = Convert.ToString(eCMS_ObjectModification);
      private static readonly string JobFailsUnresponsiveJSC = Convert.ToString(eCMS_JobFailsUnresponsiveJSC);
      private static readonly string RIGHTS_MODIFICATION = Convert.ToString(eCMS_RightsModification);
      private static readonly string MET_NUM_SESSIONS = Convert.ToString(eCMS_MetNumSessions);

      # region ICmsAuditAdmin implementation

      public bool ConcurrentLogonSucceeded
      {
         get { return getBoolProp(CONC_LOGON_SUCCEEDED); }
         set { setServerProperty(CONC_LOGON_SUCCEEDED, value); }
      }

      public bool NamedLogonSucceeded
      {
         get { return getBoolProp(NAMED_LOGON_SUCCEEDED); }
         set { setServerProperty(NAMED_LOGON_SUCCEEDED, value); }
      }

      public bool LogonFailed
      {
         get { return getBoolProp(LOGON_FAILED); }
         set { setServerProperty(LOGON_FAILED, value); }
      }

      public bool UserLogoff
      {
         get { return getBoolProp(USER_LOGOFF); }
         set { setServerProperty(USER_LOGOFF, value); }
      }

      public bool PasswordChanged
      {
         get { return getBoolProp(PASSWORD_CHANGED); }
         set { setServerProperty(PASSWORD_CHANGED, value); }
      }

      /// <summary>
      /// Folder creation, deletion and modification delegate to ObjectCreation, ObjectDeletion and
      /// ObjectModification, so setting FolderCreation also turns ObjectCreation on or off; both
      /// use key "65542".
      /// </summary>
      public bool FolderCreation
      {
         get { return ObjectCreation; }
         set { ObjectCreation = value; }
      }

      /// <summary>
      /// Same switch as ObjectDeletion, key "65543".
      /// </summary>
      public bool FolderDeletion
      {
         get { return ObjectDeletion;  }
         set { ObjectDeletion = value; }
      }

      /// <summary>
      /// Same switch as ObjectModification, key "65544".
      /// </summary>
      public bool FolderModification
      {
         get { return ObjectModification;  }
         set { ObjectModification = value; }
      }

      /// <summary>
      /// JobIncomplete is stored under the JobFailsUnresponsiveJSC key, offset 9, which gives
      /// "65545".
      /// </summary>
      public bool JobIncomplete
      {
         get { return getBoolProp(JobFailsUnresponsiveJSC); }
         set { setServerProperty(JobFailsUnresponsiveJSC, value); }
      }

      /// <summary>
      /// Also the backing switch for FolderCreation, so reading either property gives the same
      /// value.
      /// </summary>
      public bool ObjectCreation
      {
         get { return getBoolProp(OBJECT_CREATION); }
         set { setServerProperty(OBJECT_CREATION, value); }
      }

      public bool ObjectDeletion
      {
         get { return getBoolProp(OBJECT_DELETION); }
         set { setServerProperty(OBJECT_DELETION, value); }
      }

      public bool ObjectModification
      {
         get { return getBoolProp(OBJECT_MODIFICATION); }
         set { setServerProperty(OBJECT_MODIFICATION, value); }
      }

      /// <summary>
      /// Offset 10 from the base, key "65546".
      /// </summary>
      public bool RightsModification
      {
         get { return getBoolProp(RIGHTS_MODIFICATION); }
         set { setServerProperty(RIGHTS_MODIFICATION, value); }
      }

      #endregion
   }
}

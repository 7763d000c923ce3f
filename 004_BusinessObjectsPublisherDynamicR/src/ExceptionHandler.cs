using System;
using System.Globalization;
using System.Resources;

namespace BusinessObjects.Publisher.DynamicRecipients.CrystalReports
{
	/// <summary>
	/// Holds numeric error codes and helpers that build error messages from resources through
	/// CRDataProviderResourceManager.
	/// </summary>
	public class ExceptionHandler
	{
		public ExceptionHandler()
		{

		}
  
		// Error codes  
		public static int ERR_ROWSET_NOT_FETCHED   = 0x0064;
		public static int ERR_RESULTSET_READONLY   = 0x0065;
		public static int ERR_RESULTSET_INVALID_COLUMN = 0x0066;
		public static int ERR_RESULTSET_ROW_ZERO   = 0x0067;
		public static int ERR_RESULTSET_NEGATIVE_ROW   = 0x0068;
		public static int ERR_RESULTSET_INVALID_ROW    = 0x0069;
                                           
		/// <summary>
		/// The codes are grouped in hexadecimal blocks: row and column codes from 0x64, cursor
		/// operations from 0xC8, and type and document codes from 0x12D.
		/// </summary>
		public static int ERR_RESULTSET_MOVETO     = 0x00C8;
		public static int ERR_RESULTSET_CLOSE      = 0x00C9;
		public static int ERR_RESULTSET_CONVERT_TO_STREAM = 0x00CA;
		public static int ERR_RESULTSET_GET_ROW_NUMBER = 0x00CB;
		public static int ERR_RESULTSET_DATA_TYPE_MISMATCH = 0x012D;
		public static int ERR_REPORTNOTFOUND       = 0x012E;
		public static int ERR_CLOSEDOC             = 0x012F;
        
	    public static ResourceSet resourceSet  = null;
	    
	    /// <summary>
	    /// Throws an exception with the message for the given resource key with the given substitution
	    /// parameters.
	    /// </summary>
	    /// <param name="resouceKey">the resource key of the message</param>
	    /// <param name="errorCode">the error code</param>
	    /// <param name="locale">the locale to use to look up the message</param>
	    /// <param name="subStrings">the replacement parameters</param>
	    public static void ThrowSQLException(string resouceKey, int errorCode, CultureInfo locale, object[] subStrings)
	    {
	        // The message is looked up for the given locale and filled with subStrings. The thrown
	        // exception carries only this text, not the error code.
	        string  errorMessage = CRDataProviderResourceManager.GetStringWithParams(resouceKey, locale, subStrings );
            throw new Exception(errorMessage);
	    }

	    /// <summary>
	    /// Throws an exception
	    /// </summary>
	    /// <param name="e">the error</param>
	    /// <param name="errorCode">the error code</param>
	    public static void ThrowSQLException(Exception  e, int errorCode)
		{
            throw new Exception(e.Message, e);
		}

		/// <summary>
		/// Throws an exception with the message for the given resource key with the given substitution parameters.
		/// </summary>
		/// <param name="resourceKey">the resource key of the message</param>
		/// <param name="errorCode">the error code</param>
		/// <param name="locale">the locale to use to look up the message</param>
		/// <param name="subStrings">the replacement parameters</param>
		public static void ThrowReportSDKException(string resourceKey, int errorCode , CultureInfo locale , Object[] subStrings)
		{
            string  errorMessage = CRDataProviderResourceManager.GetStringWithParams(resourceKey, locale, subStrings );
            throw new Exception(errorMessage);
		}		   
	}
}

using System;
using System.Data;
using System.Collections;
using System.Globalization;

namespace BusinessObjects.Publisher.DynamicRecipients
{
	/// <SUMMARY>
	///For Child class to return data
	/// </SUMMARY>
	public enum CeDataProviderType
	{
				CrystalReport,
				FullClient,
				Webi,
				Custom
			}


	/// <SUMMARY>
	///For dynamic recipients, child class to return data
	/// </SUMMARY>
	public interface IDataProvider
	{
		IUREDataReader GetRecipients(IDataProviderContext context);
        IList GetSources(IDataProviderContext context);
        /// <summary>
        /// Returning true keeps the provider cached for reuse as the default; returning false
        /// removes it from the cache.
        /// </summary>
        bool KeepAlive(); /* Return true to keep using as default - Return false to remove from cache */
        void Close();
    }

    	/// <SUMMARY>
	///For dynamic recipients, Context
	/// </SUMMARY>
    public interface IDataProviderContext
    {
        CrystalDecisions.Enterprise.EnterpriseSession EnterpriseSession { get; set; }
        int DocumentID { get; set; }
        string SourceName { get; set; }
        string GenericParameter { get; set; }
        IRecipientFilter RecipientFilter { get; set; }
        CultureInfo Locale { get; }
        /// <summary>
        /// Lets callers match contexts while disregarding the recipient filter.
        /// </summary>
        bool EqualsIgnoreFilter(object obj);
    }

    public interface IRecipientFilter
    {
        IList ParameterNames { get; }
        string ParameterValue { get; set; }
    }

    /// <summary>
    /// Besides forward reading, the reader can jump to the first, last or previous row or to a
    /// given row index; each move returns a bool.
    /// </summary>
    public interface IUREDataReader : System.Data.IDataReader, System.IDisposable, System.Data.IDataRecord
    {
        bool MoveTo(int row);
        bool MoveFirst();
        bool MoveLast();
        bool MovePrevious();
    }
}
